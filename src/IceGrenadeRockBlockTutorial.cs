/*
 * Plays a one-time cutscene that pans the camera to cameraPos, shows a dialogue, and pans back.
 * StartCutscene runs it only if the rock collider is still enabled, the player holds at least one
 * "IceGranade", the tutorial flag is absent, the "Iris" flag is present, and the camera came in
 * from DOWN or MIDDLE. Tutorial records the flag, takes control of the players and camera, and
 * then deactivates this object.
 */
using System.Collections;
using UnityEngine;

using DG.Tweening;

public class IceGrenadeRockBlockTutorial : MonoBehaviour
{
    public GameObject portraitPrefab;
    public GameObject trigger;
    public Transform cameraPos;
    public BoxCollider2D rockCollider;

    public void StartCutscene()
    {
        if (!rockCollider.enabled) return;
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("IceGranade") == 0) return;
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IceGrenadeRockBlockTutorial")) return;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            if (ScreenTransition.directionPlayerCamerFrom == AxisDirections.DOWN || ScreenTransition.directionPlayerCamerFrom == AxisDirections.MIDDLE)
            {
                StartCoroutine("Tutorial");
            }
        }
    }

    IEnumerator Tutorial()
    {
        // The flag is written before anything else, so the tutorial will not replay even if it is
        // interrupted.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IceGrenadeRockBlockTutorial");

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        // Forces normal time so the timed waits and tweens below play at full speed.
        Time.timeScale = 1;

        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        // The starting camera position is saved so the camera can pan back to it afterwards.
        Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        // The target is clamped to the camera's allowed area and kept at z -15; the 1.3 s wait
        // after the 0.7 s pan leaves a 0.6 s pause.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos.position + Vector3.forward * -15), 0.7f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1.3f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "IceGrenadeRockBlock", gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle"));



        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalPos + Vector3.forward * -15, 0.7f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(0.7f);

        // Control returns only after the return pan's 0.7 s has passed.
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        gameObject.SetActive(false);

    }
}
