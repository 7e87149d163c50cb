/*
 * Runs the scripted scenes around rescuing Iris. Two trigger scenes pan the camera to her and play
 * short dialogue. Interaction runs the long rescue scene: debris breaks, a flashback plays, the
 * camera shows the tower vista, a map popup appears, and a war axe may be given. The scene ends by
 * setting save flags and swapping this set piece for the Iris bot. A watcher coroutine runs beside
 * each scene and counts skip presses; on the third it calls EndCutscene, which stops every
 * coroutine and applies whatever ending state the rescue would have set.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class IrisCutscene1 : MonoBehaviour {
	public SpriteAnimator irisAnimator;
    public GameObject portraitPrefab;
    public Transform craterTowerVistaPosition;
    public GameObject smoke;
    public GameObject irisBigDebris, irisGroundDebris;
    [FMODUnity.EventRef]
    public string breakFreeSound;
    public GameObject miniFlashback;
    public GameObject fadeToRed;
    public GameObject fadeOutWhite;
    public GameObject irisShadow;
    /// <summary>
    /// Set as soon as the rescue scene starts, so a skip from any point in it still completes the
    /// rescue in EndCutscene.
    /// </summary>
    public bool rescuedIris;

    /// <summary>
    /// Skip presses counted by the current SkipCutsceneInput run; each new run resets it to zero.
    /// </summary>
    int numberOfPresses;


    private PortraitType irisPortraitOrientation = PortraitType.RightPortrait;

    public void Start() {
        // Either flag in the loaded save slot means the rescue is already behind the player. In
        // that case the scene shows its end state (ground debris only, Iris and her shadow
        // hidden), and this trigger object deactivates itself so no scene can start again.
        if(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("Iris") || PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("FinishedFirstPart")) {
            irisBigDebris.gameObject.SetActive(false);
            irisGroundDebris.gameObject.SetActive(true);
            irisAnimator.gameObject.SetActive(false);
            irisShadow.gameObject.SetActive(false);
            gameObject.SetActive(false);
        } else {
            irisPortraitOrientation = PortraitType.RightPortrait;
        }
    }

	public void IrisTrigger1() {
		// Started by name, like the other scenes, so that StopCoroutine with the same string can
		// stop it.
		StartCoroutine("IrisTrigger1Cutscene");
	}

	public IEnumerator IrisTrigger1Cutscene() {
        // On Hard difficulty this scene is skipped completely: no cutscene mode, no dialogue and
        // no camera move.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard) { yield break; }

        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        // SkipCutsceneInput is started by name because Unity's StopCoroutine(string) only stops
        // coroutines started with the string overload. The stops at the end of each scene depend
        // on this.
        StartCoroutine("SkipCutsceneInput");
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "1", gameObject, irisPortraitOrientation, portraitPrefab, "Cry", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(1f);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 prevPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The camera target is Iris's position moved 15 units back on z. For example, Iris at (10,
        // 4, 0) gives (10, 4, -15).
        Vector3 pos = irisAnimator.transform.position + Vector3.forward * -15f;
        // SetUpdate(true) runs the tween on unscaled time, so the pan still moves if the cutscene
        // mode pauses time.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 1f).SetEase(Ease.OutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(1f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "2", gameObject, irisPortraitOrientation, portraitPrefab, "Cry", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);
        // Returns to the position saved before the first pan, so the player's view is restored
        // after the aside.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(prevPos, 1f).SetEase(Ease.OutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(1f);

        StopCoroutine("SkipCutsceneInput");
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }

    public void IrisTrigger2() {
        StartCoroutine("IrisTrigger2Cutscene");
    }

    /// <summary>
    /// A shorter form of the first scene: no difficulty check, no player stop and no
    /// scripted-movement flag. It pans to Iris for one line, then pans back.
    /// </summary>
    public IEnumerator IrisTrigger2Cutscene() {
        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        StartCoroutine("SkipCutsceneInput");
        Vector3 prevPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        Vector3 pos = irisAnimator.transform.position + Vector3.forward * -15f;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 1f).SetEase(Ease.OutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(1f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "3", gameObject, irisPortraitOrientation, portraitPrefab, "Cry", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(prevPos, 1f).SetEase(Ease.OutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(1f);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        StopCoroutine("SkipCutsceneInput");
    }

    public void Interaction() {
		StartCoroutine("Rescued");
    }

	public void IrisIdleTween() {
		// Loops forever, moving Iris's local Y toward 1.6 and back over 0.55 s each way. Iris
		// starts from the height the rescue's hop leaves her at.
		irisAnimator.transform.DOLocalMoveY(1.6f, 0.55f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	/// <summary>
	/// Main rescue scene. Skipping is allowed in every stretch except the flashback and the map
	/// popup, which run after the skip watcher is stopped.
	/// </summary>
	public IEnumerator Rescued() {
        rescuedIris = true;
        StartCoroutine("SkipCutsceneInput");

        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        Vector3 pos = irisAnimator.transform.position + Vector3.forward * -15f;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 1f).SetEase(Ease.InOutSine).SetUpdate(true);
		yield return gameTime.WaitForSeconds(1.25f);
		// The shake, the debris swap, the smoke and the sound all fire on the same frame as the
		// camera arrives, 0.25 s after its 1 s pan ends.
		PseudoSingleton<CameraSystem>.instance.startShake(8, 8);
        irisBigDebris.gameObject.SetActive(false);
        irisGroundDebris.gameObject.SetActive(true);
        smoke.gameObject.SetActive(true);
        AudioController.Play(breakFreeSound);

        // Recorded early and only if absent, so the flag is already saved even if the scene is
        // skipped or cut off later.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RescuedIris")) {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("RescuedIris");
        }

        // A 0.3 s hop up to local Y 2. OnComplete then starts the endless bob between 2 and 1.6.
        irisAnimator.transform.DOLocalMoveY(2f, 0.3f).OnComplete(IrisIdleTween);
		yield return gameTime.WaitForSeconds(1f);
		irisAnimator.PlayAnimationLoop("Relief");

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "4", gameObject, irisPortraitOrientation, portraitPrefab, "Idle"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "5", gameObject, irisPortraitOrientation, portraitPrefab, "DoubtFlip"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAlma", "1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		fadeToRed.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.3f);
        // The watcher stops 0.3 s after the red fade begins, so the flashback that follows cannot
        // be skipped by this script.
        StopCoroutine("SkipCutsceneInput");
        // Runs in parallel and hides the red overlay 4 s after it was shown, while the flashback
        // is already playing.
        StartCoroutine("DeactivateRed");

        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(miniFlashback, returnToGameAfter: false, fadeInAfter: false, stopTime: false, whiteFadeAtEnd: true, fadeOutAtTheBeginning: true);

        // After the flashback, the controller's fade sprite is turned off and this scene's own
        // white overlay covers the 2 s return to the level.
        PseudoSingleton<CutsceneController>.instance.fadeSprite.enabled = false;
        fadeOutWhite.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(2f);
        fadeOutWhite.gameObject.SetActive(false);

        // Restarting the watcher also resets the press count and hides the skip prompt. Presses
        // made before the flashback do not carry over.
        StartCoroutine("SkipCutsceneInput");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAlma", "2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "6", gameObject, irisPortraitOrientation, portraitPrefab, "DoubtFlip"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAlma", "3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "7", gameObject, irisPortraitOrientation, portraitPrefab, "DoubtFlip"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "8", gameObject, irisPortraitOrientation, portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        pos = craterTowerVistaPosition.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 2f).SetEase(Ease.InOutSine).SetUpdate(true);
        // The pan to the vista takes 2 s and the wait is 4 s, so the camera holds on the tower for
        // about 2 s.
        yield return gameTime.WaitForSeconds(4f);
        pos = transform.position + Vector3.forward * -15f;
        // This return target is based on this trigger object, not on Iris, and it is clamped by
        // the camera system, unlike the earlier pans.
        pos = PseudoSingleton<CameraSystem>.instance.ClampPosition(pos);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 2f).SetEase(Ease.InOutSine).SetUpdate(true);

        yield return gameTime.WaitForSeconds(2f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "9", gameObject, irisPortraitOrientation, portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAlma", "4", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "10", gameObject, irisPortraitOrientation, portraitPrefab, "Unhappy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "11", gameObject, irisPortraitOrientation, portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Stopped before the map popup, so the map sequence and everything after it run to the
        // end.
        StopCoroutine("SkipCutsceneInput");
        yield return MapCutscene();

        // Give the player the war axe if they have no iron edge
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronEdge") == 0) {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "GiveWarAxe", gameObject, irisPortraitOrientation, portraitPrefab, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, PseudoSingleton<Helpers>.instance.GetNewItemText("WarAxe", true), false);
            // One frame is waited so the popup just requested is counted before the loop polls for
            // an empty popup list.
            yield return null;
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
            PseudoSingleton<Helpers>.instance.AddPlayerItem("WarAxe", 1, false);
        }

        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		// Written directly to the loaded slot without a duplicate check. Its presence makes Start
		// retire this scene on later loads.
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add("Iris");
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RescuedIris")) {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("RescuedIris");
        }
        PseudoSingleton<Helpers>.instance.GenerateAllNPCData();
        PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").met = true;
        // Iris becomes a separate bot spawned at her current position. The set-piece Iris (the
        // animator's parent) and this trigger are then disabled.
        PseudoSingleton<LevelController>.instance.EnableIrisBot(irisAnimator.transform.position);
        irisAnimator.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    IEnumerator DeactivateRed() {
        yield return gameTime.WaitForSeconds(4f);
        fadeToRed.gameObject.SetActive(false);
    }

    public IEnumerator MapCutscene() {
        // The popup just added is assumed to be the last in currentPopups. Its map controller is
        // put into cutscene mode with the CraterTowerPin entry.
        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(new string[] { "CraterTowerPin" });

        yield return gameTime.IndependentWaitSeconds(0.2f);

        // Polls every 0.1 s and returns once every popup is closed, not only the map.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }

    /// <summary>
    /// Skip watcher. Presses in the first 0.3 s are ignored. After that, any counted press shows
    /// the skip prompt, since the count is at least 1 once raised. The third press calls
    /// EndCutscene.
    /// </summary>
    IEnumerator SkipCutsceneInput() {
        numberOfPresses = 0;
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        yield return gameTime.WaitForSeconds(0.3f);
        while (true) {
            yield return null;
            if (PressedButton()) {
                numberOfPresses++;
                if (numberOfPresses >= 1) {
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }
                if (numberOfPresses >= 3) {
                    // EndCutscene stops all coroutines, including this loop, so it runs once per
                    // watcher.
                    EndCutscene();
                }
            }
        }
    }

    public void EndCutscene() {
        // This stops the running scene, the watcher and DeactivateRed alike. Everything the scene
        // would have cleaned up is then reset here by hand.
        StopAllCoroutines();
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();

        // Only the rescue sets rescuedIris. Skipping trigger scene 1 or 2 only restores normal
        // play.
        if (rescuedIris) {
            // Each flag is added only if absent, so this cannot duplicate flags the scene already
            // wrote before the skip.
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RescuedIris")) {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("RescuedIris");
            }
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")) {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("Iris");
            }
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraterTowerPinIconActivated")) {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CraterTowerPinIconActivated");
            }
            // This check also counts a WarAxe already given before the skip. The return leaves the
            // rest of the ending to GiveWarAxeAfter so it is not done twice.
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronEdge") == 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("WarAxe") == 0) { //since cutscene is skipped, manually give the war axe
                StartCoroutine("GiveWarAxeAfter");
                return;
            }
            PseudoSingleton<Helpers>.instance.GenerateAllNPCData();
            PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").met = true;
            PseudoSingleton<LevelController>.instance.EnableIrisBot(irisAnimator.transform.position);
            irisAnimator.transform.parent.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ending used after a skip when the axe is still owed. Unlike the scene, it adds the item
    /// before showing the popup, and it uses EnterCutsceneMode rather than the in-game variant.
    /// </summary>
    IEnumerator GiveWarAxeAfter() {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<Helpers>.instance.AddPlayerItem("WarAxe", 1, false);
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, "You got: War Axe \n Equip it in the pause menu.", false);
        yield return null;
        // The frame wait lets the popup register first. Iris's ending then waits until every popup
        // is closed.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        PseudoSingleton<Helpers>.instance.GenerateAllNPCData();
        PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").met = true;
        PseudoSingleton<LevelController>.instance.EnableIrisBot(irisAnimator.transform.position);
        irisAnimator.transform.parent.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public bool PressedButton() {
        // Both checks report a press made on this frame only, so holding a button counts once.
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown()) {
            return true;
        }

        return false;
    }
}
