/*
 * Plays a one-time crater cutscene when an object on layer 10 collides with this object, using a
 * "CraterCutscene" entry in the player's data strings as the played flag. The sequence runs
 * optional dialogue, pans the camera, and plays a prefab cutscene through CutsceneController that
 * ends on a white fade. The camera then returns to its saved position, more dialogue follows, and
 * the in-game cutscene mode is exited. Both dialogue blocks run only when "Iris" is in the data
 * strings. The SkipCutsceneInput coroutine runs during the in-game parts and is stopped around the
 * prefab cutscene and at the end.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CraterCutscene : SkippableCutsceneBase
{

    public Vector3 cameraOriginalPos;
    public GameObject cutscenePrefab;
    public Transform cameraTargetPos;
    public GameObject portraitPrefab;
    public GameObject whiteFadeIn;
    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Only layer 10 collisions count, and only until the played flag has been stored.
        if (collision.gameObject.layer == 10 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraterCutscene"))
        {
            StartCoroutine("Cutscene");
        }
    }

    IEnumerator Cutscene()
    {
        // The flag is stored before the first yield, so further collisions during the sequence are
        // already filtered out by OnCollisionEnter2D.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CraterCutscene");
        StartCoroutine("SkipCutsceneInput");
        // Saved so the camera can be tweened back here after the prefab cutscene.
        cameraOriginalPos = PseudoSingleton<CameraSystem>.instance.transform.position;

        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CraterCutscene", "1", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle"));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        yield return gameTime.IndependentWaitSeconds(1.0);
        // The target gets the usual -15 z camera offset, and the tween ignores timeScale; the 3 s
        // wait covers the 2 s move plus 1 s of hold.
        PseudoSingleton<CameraSystem>.instance.transform.DOMove(cameraTargetPos.position + Vector3.forward * -15, 2).SetUpdate(true).SetEase(Ease.InOutSine);
        yield return gameTime.IndependentWaitSeconds(3.0);

        // timeScale is restored to the game default before the prefab cutscene, which is told not
        // to stop time.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        // Skip input is suspended for the prefab cutscene and restarted once it finishes.
        StopCoroutine("SkipCutsceneInput");
        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(cutscenePrefab, returnToGameAfter: false, fadeInAfter: false, stopTime: false, whiteFadeAtEnd: true, fadeOutAtTheBeginning: true, whiteFadeAtBeginning: false);
        // The controller's own fade sprite is hidden and this object's white fade-in is shown
        // instead, matching the white fade the prefab cutscene ends on.
        PseudoSingleton<CutsceneController>.instance.fadeSprite.enabled = false;
        whiteFadeIn.gameObject.SetActive(true);
        PseudoSingleton<FmodMusicController>.instance.PlayRoomAmbiance();
        StartCoroutine("SkipCutsceneInput");

        yield return gameTime.IndependentWaitSeconds(2.0);
        // timeScale is reset again after the 2 s fade-in before players are locked and the camera
        // is scripted back.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<CameraSystem>.instance.transform.DOMove(cameraOriginalPos, 2).SetUpdate(true).SetEase(Ease.InOutSine);
        yield return gameTime.IndependentWaitSeconds(2.0);


        // The second dialogue block alternates this object's portrait on the right with the Alma
        // portrait on the left.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CraterCutscene", "2", gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CraterCutsceneAlma", "1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CraterCutsceneAlma", "2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Serious"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CraterCutscene", "25", gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        // Skip input stops only after all dialogue, then cutscene mode is exited.
        StopCoroutine("SkipCutsceneInput");
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }

}
