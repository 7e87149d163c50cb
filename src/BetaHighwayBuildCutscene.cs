/*
 * Plays a one-time dialogue with a camera pan when the static playBetaHighwayBuildCutscene flag
 * has been set elsewhere. Start returns at once if the flag is false or the save already holds
 * "BetaHighwayBuildCutscene". It then waits for any running cutscene to finish and records the
 * save string. It pans the camera to cameraPos between two dialogue boxes and moves it back to
 * where it started.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class BetaHighwayBuildCutscene : MonoBehaviour
{
    public static bool playBetaHighwayBuildCutscene = false;

    public GameObject portraitPrefab;
    public Transform cameraPos;

    IEnumerator Start()
    {
        if (!playBetaHighwayBuildCutscene)
        {
            yield break;
        }

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BetaHighwayBuildCutscene"))
        {
            yield break;
        }

        yield return gameTime.WaitForSeconds(0.5f);

        // This polls every 0.5 seconds until no other cutscene is active, so the two scenes do not
        // overlap.
        while (PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(0.5f);
        }

        // Both the save string and the static flag are set before the scene plays, so a later
        // scene load will not replay it.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("BetaHighwayBuildCutscene");

        playBetaHighwayBuildCutscene = false;

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;

        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "BetaHighwayBuild1", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true, false, false, "", 0));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The camera position is saved so the second tween can return to the exact starting point.
        Vector3 initialCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The target is offset -15 on z, so cameraPos (10, 5, 0) gives a camera target of (10, 5,
        // -15).
        PseudoSingleton<CameraSystem>.instance.myTransform
            .DOMove(cameraPos.position + Vector3.forward * -15, 1)
            .SetEase(Ease.InOutSine);

        // This waits 1.5 seconds for a 1-second tween, leaving 0.5 seconds of rest before the next
        // dialogue.
        yield return gameTime.WaitForSeconds(1.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "BetaHighwayBuild2", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true, false, false, "", 0));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.myTransform
            .DOMove(initialCameraPos, 1)
            .SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1.5f);

        // scriptedMovement stays true through both tweens and is cleared only after the return
        // tween has had time to finish.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }
}
