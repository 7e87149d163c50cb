/*
 * Plays a sequence of dialogue steps once, started on enable or when something on layer 10
 * collides with it, and disables itself when done or skipped. Save-data strings control it.
 * dataName is recorded when playback starts and hides the trigger afterwards. dontShowIfThisData
 * hides it outright. DialogueCoroutine stops the players, pans the camera for steps with a target
 * and shows each line, then closes the box and invokes onFinish. ActivateBools is the skip path.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class DialogueTrigger : SkippableCutsceneBase {
	public string dataName;
	public string dontShowIfThisData;
	public DialogueObject[] dialogueList;
	private bool activatedDialogue;
	public UnityEngine.Events.UnityEvent onFinish;
	public bool playOnEnable;
	public bool irisDialogue;
	public bool onlyIfNoChipsEquipped;
	public GivePlayerItems itemsToGiveAfterwards;

	public void OnEnable () {
		if (irisDialogue) {
			// Each disabling check returns, so playOnEnable never starts the dialogue on
			// an object that was just switched off.
			if (!Helpers.instance.GetPlayerData().dataStrings.Contains("Iris")) {
				gameObject.SetActive(false);
				return;
			}
		}
		if (!string.IsNullOrEmpty(dataName)) {
			if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName)) {
				gameObject.SetActive(false);
				return;
			}
		}
		if (!string.IsNullOrEmpty(dontShowIfThisData)) {
			if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dontShowIfThisData)) {
				gameObject.SetActive(false);
				return;
			}
		}
		if (playOnEnable) {
			PlayDialogue();
		}
	}

	public void OnCollisionEnter2D (Collision2D hit) {
		// The collision path repeats the gates and adds the no-chips check; when the save strings
		// are already present it only returns and does not disable the object.
		if (irisDialogue) {
			if (!Helpers.instance.GetPlayerData().dataStrings.Contains("Iris")) {
				gameObject.SetActive(false);
				return;
			}
		}
		if (onlyIfNoChipsEquipped) {
			// Checks the equip data of player slots 0 and 1, and a chip on either one disables the
			// trigger.
			if (Helpers.instance.GetPlayerData().playersEquipData[0].chips.Count != 0 || Helpers.instance.GetPlayerData().playersEquipData[1].chips.Count != 0) {
				gameObject.SetActive(false);
				return;
			}
		}
		if (!string.IsNullOrEmpty(dataName)) {
			if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName)) {
				return;
			}
		}
		if (!string.IsNullOrEmpty(dontShowIfThisData)) {
			if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dontShowIfThisData)) {
				return;
			}
		}
		// Only layer-10 colliders start it, and activatedDialogue blocks a second start once
		// playback has begun.
		if (hit.gameObject.layer == 10) {
			if (activatedDialogue) {
				return;
			}
			PlayDialogue();
		}
	}

	public void PlayDialogue () {
		activatedDialogue = true;
		if (!string.IsNullOrEmpty(dataName)) {
			// Recorded as soon as playback begins, so leaving mid-dialogue still counts it as seen
			// for this save slot.
			PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add(dataName);
		}
		StartCoroutine("DialogueCoroutine");
	}

	IEnumerator DialogueCoroutine () {
		if (PlayersManager.instance != null) {
			PlayersManager.instance.StopAllPlayers();
			PlayerInfo.cutscene = true;
		}
		bool opened = false;
		Vector3 tempPosition = Vector3.zero;
		// SkipCutsceneInput runs alongside the dialogue and is stopped by name after the last
		// step.
		StartCoroutine("SkipCutsceneInput");
		foreach (DialogueObject d in dialogueList) {
			if (d.cameraTarget != null) {
				// A camera pan first closes any open box, so the box reopens after the pan for
				// that step.
				if (opened) {
					opened = false;
					yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
				}
				if (CameraSystem.instance != null) {
					CameraSystem.instance.scriptedMovement = true;
				}
				tempPosition = d.cameraTarget.position;
				// The camera keeps z at -15 and the target is clamped by CameraSystem before the
				// tween.
				tempPosition.z = -15;
				tempPosition = CameraSystem.instance.ClampPosition(tempPosition);
				if (CameraSystem.instance != null) {
					// SetUpdate(true) makes the tween ignore Unity's time scale, and the coroutine
					// then waits the same cameraAnimationTime.
					CameraSystem.instance.myTransform.DOMove(tempPosition, d.cameraAnimationTime).SetUpdate(true).SetEase(Ease.OutSine);
				}
				yield return gameTime.WaitForSeconds(d.cameraAnimationTime);
			}
			if (!opened) {
				opened = true;
				yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
			}
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(d.dialogueName, d.dialogueID, gameObject, d.portraitType, d.dialoguePortrait, d.portraitAnimation, d.loopPortraitAnimation, false, false, "", 0));
		}
		StopCoroutine("SkipCutsceneInput");
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		onFinish.Invoke();
		if (CameraSystem.instance != null) {
			CameraSystem.instance.scriptedMovement = false;
		}
		// Cleared even when PlayersManager was absent and the flag was never set here.
		PlayerInfo.cutscene = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Skip path: marks the follow-up item grant as skipped, runs onFinish and disables the object.
	/// </summary>
	public override void ActivateBools() {
		if (itemsToGiveAfterwards != null) {
			itemsToGiveAfterwards.skippedCutscene = true;
		}
		onFinish.Invoke ();
		gameObject.SetActive (false);
	}
}
