using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.PostProcessing;

/// <summary>
/// Opening cutscene for the space level: players lie at playerPos, the blurred view refocuses,
/// optional dialogue plays, then control returns. It can be skipped with three presses.
/// </summary>
public class SpaceCutscene1 : MonoBehaviour
{
    public GameObject overlay;
    public Transform playerPos;
    public Transform cameraPos;
    public GameObject irisPortrait;
    private IEnumerator Start()
    {
        DepthOfFieldModel.Settings dofSettings;

        overlay.gameObject.SetActive(true);

        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        yield return gameTime.WaitForSeconds(0.1f);

        // In true co-op story the flag stays false here, so the dialogue branches below can still
        // play. Other modes mark the scene seen before it runs.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.trueCoopStory)
        {
            SpaceCutscene1.seenThisCutscene = true;
        }

        int i = 0;

        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

        // On a player restart the scene is skipped entirely: players are placed, cutscene mode is
        // exited and the coroutine ends.
        if (LevelController.restartingPlayer)
        {
            // The camera sits 15 units back on z and half a unit up from the spawn point, the same
            // framing the full cutscene uses.
            PseudoSingleton<CameraSystem>.instance.transform.position = playerPos.transform.position + Vector3.forward * -15f + Vector3.up * 0.5f;

            for (i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; i++)
            {
                PseudoSingleton<PlayersManager>.instance.players[i].transform.position = playerPos.transform.position + Vector3.right * i * 1.5f;
            }

            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
            PlayerInfo.cutscene = true;
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
            overlay.gameObject.SetActive(false);

            yield break;
        }

        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = true;
        // DepthOfFieldModel.Settings is a struct, so the edited copy has to be assigned back for
        // the change to take effect.
        dofSettings = PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings;
        // A focus distance of 0 starts the scene fully blurred. It is tweened up to 1000 later.
        dofSettings.focusDistance = 0;
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;

        PlayerInfo.cutscene = true;

        yield return gameTime.WaitForSeconds(0.05f);

        // Cutscene mode and the flag are set again after the short wait, so they survive anything
        // that reset them during that frame.
        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        PlayerInfo.cutscene = true;

        PseudoSingleton<CameraSystem>.instance.transform.position = playerPos.transform.position + Vector3.forward * -15f + Vector3.up * 0.5f;

        // Each character is placed 1.5 units to the right of the previous one, e.g. the third
        // player is at playerPos + 3 on x.
        for (i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; i++)
        {
            if (PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.deltaTween != null)
            {
                PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.deltaTween.Kill();
            }
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.axis = Vector3.zero;
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myPhysics.delta = Vector3.zero;
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.transform.position = playerPos.transform.position + Vector3.right * i * 1.5f;
            // Movement is zeroed both before and after the sprite change, so nothing carried over
            // from the previous level moves the bodies.
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.SetDeadPlayerSprite();
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.axis = Vector3.zero;
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myPhysics.delta = Vector3.zero;
            PseudoSingleton<PlayersManager>.instance.players[i].StartCoroutine("DelayedOnEnable");
        }

        if (PseudoSingleton<LevelController>.instance.currentDogs != null)
        {
            foreach (GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs)
            {
                // Dogs copy the physics state of the first alive player and are then moved 2 units
                // right, beside the group.
                dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>());
                dog.transform.position += Vector3.right * 2;
            }
        }

        // For 2 seconds every frame re-pins the players and their myPosition, overriding any late
        // movement or physics while they load in.
        float timeToEnablePlayers = Time.time;
        while (Time.time < timeToEnablePlayers + 2f)
        {
            yield return null;

            PlayerInfo.cutscene = true;
            Debug.Log(PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.transform.position);

            for (i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; i++)
            {
                if (PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.deltaTween != null)
                {
                    PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.deltaTween.Kill();
                }
                PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.axis = Vector3.zero;
                PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myPhysics.delta = Vector3.zero;
                PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.transform.position = playerPos.transform.position + Vector3.right * i * 1.5f;
                PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myPosition = PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.transform.position;
                Debug.Log("repositioning character");
            }
        }

        // The skip listener starts only after players are pinned, so an early skip cannot leave
        // them unpositioned.
        StartCoroutine("SkipCutsceneInput");

        yield return new WaitForSeconds(6);

        Vector3 lastPos = PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myTransform.position;

        for (i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; i++)
        {
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.SetDeadPlayerSprite();
        }

        // The tween writes only to the local struct copy. The loop below pushes that copy into the
        // profile each frame for 5 s, covering the 4.5 s tween. SetUpdate(true) makes the tween
        // ignore time scale.
        DG.Tweening.Tweener tween = DOTween.To(() => dofSettings.focusDistance, x => dofSettings.focusDistance = x, 1000f, 4.5f).SetEase(Ease.Linear).SetUpdate(true);
        float time = Time.time + 5f;
        while (Time.time < time)
        {
            yield return null;

            PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
        }

        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
        // Depth of field is switched off once focus reaches 1000, so the level renders without it.
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = false;

        yield return new WaitForSeconds(0.5f);

        // The first Iris line plays only on an unseen run and only when the save data holds the
        // "Iris" string.
        if (!SpaceCutscene1.seenThisCutscene)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("SpaceScene", "Iris", gameObject, PortraitType.LeftPortrait, irisPortrait, "Unhappy"));

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
        }

        for (i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; i++)
        {
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myAnimations.PlayAnimation("GettingUpSlow", 1, 0, 1.0f, false, true);
        }

        yield return new WaitForSeconds(2.0f);

        if (!SpaceCutscene1.seenThisCutscene)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("SpaceScene", "Iris2", gameObject, PortraitType.LeftPortrait, irisPortrait, "Unhappy"));

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("SpaceScene", "Alma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }

            yield return new WaitForSeconds(0.5f);

            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            Vector3 initialCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            // The camera pans to cameraPos at the same -15 z offset, then returns to its stored
            // start after Alma's line.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15f, 2.5f).SetEase(Ease.OutSine);

            yield return gameTime.WaitForSeconds(3.0f);

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("SpaceScene", "Alma2", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Serious"));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(initialCameraPos, 2.0f).SetEase(Ease.OutSine);

            yield return gameTime.WaitForSeconds(2.5f);
            initialCameraPos = new Vector3();
        }
        else
        {
            yield return new WaitForSeconds(1.4f);
        }

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        LevelController.playerInteractedWithScene = true;
        overlay.gameObject.SetActive(false);
        PlayerInfo.cutscene = false;

        // This is set after the run so a later entry in any mode takes the short path.
        SpaceCutscene1.seenThisCutscene = true;

        this.StopAllCoroutines();
    }

    public static bool seenThisCutscene;
    private int numberOfPresses;
    private IEnumerator Skip()
    {
        yield return null;
    }
    /// <summary>
    /// Presses are ignored for the first 0.3 s. The first counted press shows the skip hint, and
    /// the third ends the cutscene.
    /// </summary>
    private IEnumerator SkipCutsceneInput()
    {
        yield return gameTime.WaitForSeconds(0.3f);
        while (true)
        {
            yield return null;

            if (PressedButton())
            {
                numberOfPresses++;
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
    /// This stops every coroutine on this object, including Start and this listener, and closes any
    /// open dialogue.
    /// </summary>
    public void EndCutscene()
    {
        StopAllCoroutines();
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        StartCoroutine("Skip");
    }
    public bool PressedButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
        {
            return true;
        }

        return false;
    }
}
