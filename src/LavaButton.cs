/*
 * Toggles the saved lava state through a short camera cutscene and, the first time lava is turned
 * on, plays a tutorial that can be skipped. EyeButtonHit blocks re-entry with playingCutscene and
 * starts LavaChangeCutscene. That coroutine flips lavaOn in the player data, updates the music and
 * room light, and then raises lavaChanged so subscribers such as LavaHoleController can rebuild.
 * During the tutorial, SkipCutsceneInput counts skip presses and calls EndCutscene on the third,
 * which records the tutorial as seen and restores camera and cutscene state. Every ending path
 * clears playingCutscene, since EyeButtonHit ignores hits while it is true.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LavaButton : PseudoSingleton<LavaButton>
{
    public delegate void VoidDelegate();
    /// <summary>
    /// Raised once per toggle, after lavaOn has been flipped, so handlers read the new value;
    /// LavaHoleController instances add and remove themselves here.
    /// </summary>
    public VoidDelegate lavaChanged;
    /// <summary>
    /// The camera moves to this point, offset 15 units toward the viewer on z, while the lava
    /// changes.
    /// </summary>
    public Transform cameraPos;
    /// <summary>
    /// Re-entry guard: it is true from a hit until the cutscene ends or is skipped, and further
    /// hits are ignored meanwhile.
    /// </summary>
    public bool playingCutscene;

    /// <summary>
    /// The camera pans between these two points during the first-time tutorial; if tutorialCamera1
    /// is unset, the tutorial is never played.
    /// </summary>
    public Transform tutorialCamera1;
    public Transform tutorialCamera2;
    public GameObject portraitPrefab;
    /// <summary>
    /// Counts skip presses since SkipCutsceneInput last started, which resets it to 0.
    /// </summary>
    int numberOfPresses;

    public void EyeButtonHit()
    {
        if (playingCutscene == false)
        {
            playingCutscene = true;
        }
        else
        {
            return;
        }

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.lavaFillSound);
        StartCoroutine("LavaChangeCutscene");
    }

    IEnumerator LavaChangeCutscene()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        // Resets the time scale to 1 so the scaled waits and the camera tweens proceed even if the
        // game was slowed or paused.
        Time.timeScale = 1;


        // Hands the camera to this cutscene; it is cleared again on each ending path below and in
        // EndCutscene.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 oldCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 0.4f).SetEase(Ease.OutQuad);

        // The 0.3 s wait lets most of the 0.4 s camera move finish before the toggle happens on
        // screen.
        yield return gameTime.WaitForSeconds(0.3f);

        //Change Lava
        PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn = !PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn;
        // The music parameter follows the new state: 1 when lava is now on, 0 when it is off.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn)
        {
            PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("hot", 1);
        }
        else
        {
            PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("hot", 0);
        }

        // Rooms with custom light colors keep them; otherwise the ambient light tweens over 2 s to
        // alpha 90 with lava on, or 140 with lava off.
        if (PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors == false)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn)
            {
                PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(255, 255, 255, 90), 2, false);
            }
            else
            {
                PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(255, 255, 255, 140), 2, false);
            }
        }


        // Checked for null because no handler may be subscribed.
        if (lavaChanged != null)
        {
            lavaChanged();
        }

        PseudoSingleton<CameraSystem>.instance.startShake(6, 145);

        // The wait outlasts the 2 s light tween before the tutorial decision is made.
        yield return gameTime.WaitForSeconds(2.8f);

        // The tutorial runs only when a tutorial camera is assigned, LavaTutorial is not yet in
        // dataStrings, and this toggle turned lava on; turning lava off never shows it.
        if(tutorialCamera1 != null) {  if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("LavaTutorial") == false && PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn == true)
               {
                // The skip listener runs alongside the tutorial and is stopped by name if the
                // tutorial finishes unskipped.
                StartCoroutine("SkipCutsceneInput");
                yield return gameTime.WaitForSeconds(0.5f);
                // Saves the position reached by the first move so that the camera returns to the
                // button view at the end.
                oldCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(tutorialCamera1.position + Vector3.forward * -15, 1.5f).SetEase(Ease.OutQuad);
                yield return gameTime.WaitForSeconds(2.2f);
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(tutorialCamera2.position + Vector3.forward * -15, 2f).SetEase(Ease.OutQuad);
                yield return gameTime.WaitForSeconds(2.7f);

                // The dialogue box is opened here, and closed after the line, only when the Iris
                // flag is present.
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                }

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "LavaTutorial", this.gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true));

                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }

                yield return gameTime.WaitForSeconds(0.5f);

                StopCoroutine("SkipCutsceneInput");

                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldCameraPos, 1).SetEase(Ease.OutQuad);
                yield return gameTime.WaitForSeconds(1f);

                // Written only after the full tutorial; a skip writes the flag in EndCutscene
                // instead, so either way the tutorial is shown once.
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("LavaTutorial");
                PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

                PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

                playingCutscene = false;
                // Ends here because this branch has already done the cleanup that follows the
                // popup wait below.
                yield break;
               }}

        // Waits for any open popups to close, checking every 0.1 s, before giving control back.
        while(PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        playingCutscene = false;

    }

    /// <summary>
    /// Hides the skip prompt and ignores input for 0.3 s, then checks once per frame. The first
    /// press shows the prompt and the third calls EndCutscene, whose StopAllCoroutines ends this
    /// loop.
    /// </summary>
    IEnumerator SkipCutsceneInput()
    {
        numberOfPresses = 0;
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        yield return gameTime.WaitForSeconds(0.3f);

        while (true)
        {
            yield return null;
            if(PressedButton())
            {
                numberOfPresses += 1;

                if (numberOfPresses >= 1)
                {
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }

                if (numberOfPresses >= 3)
                {
                    EndCutscene();
                }
            }
        }
    }

    /// <summary>
    /// Works in two passes. If the tutorial flag is missing, it stops all coroutines, adds the flag
    /// and starts LavaButtonTutorial, which calls back here. On that second call the flag is
    /// present, so the cleanup runs: the prompt is hidden, the dialogue is closed, camera tweens
    /// are killed and cutscene mode is exited.
    /// </summary>
    public void EndCutscene()
    {
        playingCutscene = false;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("LavaTutorial") == false)
        {
            StopAllCoroutines();
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("LavaTutorial");
            StartCoroutine("LavaButtonTutorial");
            return;
        }

        StopAllCoroutines();
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        // Killing in-flight camera tweens stops a pending DOMove from pulling the camera after
        // scriptedMovement is released.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }

    IEnumerator LavaButtonTutorial()
    {
        playingCutscene = false;

        EndCutscene();
        yield break;
    }

    /// <summary>
    /// True on the frame Escape, or the skip button in the input profile of
    /// TButtonNavigation.myPlayer, goes down.
    /// </summary>
    public bool PressedButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown() == true)
        {
            return true;
        }
        return false;
    }
}
