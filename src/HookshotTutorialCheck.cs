/*
 * Runs a tutorial sequence once the player first gets a hookshot. It exits at Start if either
 * hookshot is already owned, otherwise it polls every 0.5 s until one is. It shows the equip
 * prompt if neither is equipped and waits until one is. It then enters cutscene mode, pans the
 * camera to cameraPos and back, with an Iris dialogue in between when that flag is set. No flag is
 * stored here; ownership at Start alone prevents a repeat.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class HookshotTutorialCheck : MonoBehaviour
{
    public GameObject portraitPrefab;
    public Transform cameraPos;

    IEnumerator Start()
    {
        // PlayerHaveItem is compared as a count; 0 or less for both hookshots means none is owned.
        if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot1") <= 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") <= 0)
        {
            while (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot1") == 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") == 0)
            {
                yield return gameTime.WaitForSeconds(0.5f);
            }
        }
        else
        {
            Debug.Log("Jogador ja tem hookshot");
            yield break;
        }

        yield return gameTime.WaitForSeconds(0.5f);

        if (!PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("Hookshot1") && !PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("Hookshot2"))
        {
            PseudoSingleton<TutorialController>.instance.ShowTutorial("EquipWeaponTutorial", 12);
        }

        // Checks every 0.2 s. If a hookshot is already equipped, the loop exits at once and no
        // prompt is shown.
        while (!PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("Hookshot1") && !PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("Hookshot2"))
        {
            yield return gameTime.WaitForSeconds(0.2f);
        }

        yield return gameTime.WaitForSeconds(1f);

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        Time.timeScale = 1f;

        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 cameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The saved position lets the camera return; the 1 s pan has 1.5 s to finish before the
        // dialogue.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + (Vector3.forward * -15), 1).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1.5f);


        // Without the "Iris" flag, the camera pans out and straight back with no dialogue, and the
        // tutorial prompt is not hidden.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            PseudoSingleton<TutorialController>.instance.HideTutorial(true);

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "HookshotTutorial", gameObject,
                PortraitType.RightPortrait, portraitPrefab, "Idle", true));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            yield return gameTime.WaitForSeconds(0.5f);
        }

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPosition, 1).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1.5f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }
}
