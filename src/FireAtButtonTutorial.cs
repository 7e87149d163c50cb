using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// This is used in the tutorial for firing.
/// </summary>
public class FireAtButtonTutorial : MonoBehaviour
{
    // The position of the camera during the conversation.
    public Transform cameraPos;
    // The portrait used in the cutscene.
    public GameObject portraitPrefab;

    /// <summary>
    /// This is ran through a UnityEvent in a dialogue trigger.
    /// </summary>
    public void Cutscene()
    {
        // Plays at most once per save: the check fails once the cutscene's data string is
        // recorded, and also until Iris has been met and the Blaster is owned.
        if (CutsceneShouldPlay())
        {
            StartCoroutine("CutsceneCoroutine");
        }
    }

    /// <summary>
    /// This is the conversation.
    /// </summary>
    public IEnumerator CutsceneCoroutine()
    {
        // Register it.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(GetCutsceneDataName());

        // Start the cutscene.
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        // Players, time scale and camera are taken over before any dialogue so input and slow
        // motion can't move things while the camera pans.
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 lastCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // Offset of -15 on z keeps the camera in front of the scene; the 1.5 s wait leaves 0.5 s
        // of rest after the 1 s tween.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + (Vector3.forward * -15), 1f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        // Any tutorial prompt on screen is hidden so it doesn't overlap the dialogue box.
        PseudoSingleton<TutorialController>.instance.HideTutorial(true);
        
        // Open the dialogue box.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        // Show iris's portrait.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "ButtonGunTutorial", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle"));

        // Hide iris's portrait.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);

        // Returns to the position saved before the pan, not to the player, so the camera lands
        // where it started.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(lastCameraPosition, 1f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        // Camera control is handed back only after the return tween has had its 1 s plus margin.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        // If the Blaster isn't equipped, firing prompts would be useless, so the equip prompt is
        // shown first; both stay up for 12 s.
        if (!PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("Blaster"))
        {
            PseudoSingleton<TutorialController>.instance.ShowTutorial("EquipWeaponTutorial", 12f, false);
        }
        else
        {
            PseudoSingleton<TutorialController>.instance.ShowTutorial("FireTutorial", 12f, false);
        }
    }

    /// <summary>
    /// Gets the name of this cutscene.
    /// </summary>
    public string GetCutsceneDataName()
    {
        return "FireAtButtonTutorial";
    }

    /// <summary>
    /// Checks if the cutscene should play.
    /// </summary>
    public bool CutsceneShouldPlay()
    {
        // Any one failing condition blocks the cutscene: Iris not met, no Blaster owned, or
        // already played.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") || PseudoSingleton<Helpers>.instance.PlayerHaveItem("Blaster") == 0 || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetCutsceneDataName()))
        {
            return false;
        }
        return true;
    }
}
