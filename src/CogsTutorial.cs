/*
 * Runs a one-time scripted tutorial when the scene loads. Start checks saved progress strings,
 * item ownership and buffs to decide whether anything runs, waits until a living player stands on
 * ground outside a cutscene, then starts either CogTutorial or TerminalTutorial by name. Both
 * coroutines add the CogsTutorial and TerminalTeleportTutorial strings to player data at once,
 * which makes Start exit early on any later run. Each one locks control through cutscene mode and
 * stopped players, plays dialogue in open, show, close order, may pan the camera with DOTween, and
 * hands control and the camera back when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class CogsTutorial : MonoBehaviour {
	public GameObject fairyBotPortrait;
	public Transform cameraPos1;
	public Transform cameraPos2;

	/// <summary>
	/// Selects the shorter TerminalTutorial branch. Start sets it when the CogsTutorial string is
	/// already present or when either player already has buffs.
	/// </summary>
	private bool terminalTutorial;

	private IEnumerator Start () {
		// Nothing runs unless both progress strings are present in player data.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") || !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart")) {
			yield break;
		}
		if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.dead) {
			yield break;
		}
		// Owning at least one JumpBoots item, or already having the TerminalTeleportTutorial
		// string, ends Start without running anything.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0) {
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TerminalTeleportTutorial")) {
			yield break;
		}
		// If the cogs part was already seen, or either player already holds buffs, the
		// terminal-only tutorial runs instead of handing out cogs.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CogsTutorial")) {
			terminalTutorial = true;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count != 0 || PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Count != 0) {
			terminalTutorial = true;
		}
		// Polls once per second, and the first check comes only after the first wait. The tutorial
		// therefore starts up to about a second after the first living player is grounded with no
		// cutscene active.
		do {
			yield return gameTime.WaitForSeconds(1);
		} while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PlayerInfo.cutscene);
		if (terminalTutorial) {
			// Started by method name, so renaming either coroutine requires changing the string
			// here.
			StartCoroutine("TerminalTutorial");
		}
		else if (PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count == 0) {
			StartCoroutine("CogTutorial");
		}
		yield break;
	}

	public IEnumerator CogTutorial () {
		// The flags are added to player data before any wait, so the tutorial counts as seen even
		// if it is interrupted midway.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CogsTutorial");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TerminalTeleportTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "EffectCogs", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// Points menu button navigation at player 0 before the item popups appear.
		TButtonNavigation.myPlayer = 0;
		// Both cogs are granted before either popup is shown. Each popup's text comes from
		// GetNewItemText for its own item.
		PseudoSingleton<Helpers>.instance.AddPlayerItem("AttackCog", 1, false, true);
		PseudoSingleton<Helpers>.instance.AddPlayerItem("DefenseCog", 1, false, true);
		string effectPopupText = PseudoSingleton<Helpers>.instance.GetNewItemText("AttackCog", true);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);
		PseudoSingleton<PopupManager>.instance.MessagePopup(transform.transform.gameObject, effectPopupText, false);
		// Spins every frame until all popups are closed, so the next item's text appears only
		// after this one is dismissed.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
			yield return null;
		}
		// After the popup wait, cutscene mode, stopped players and the default time scale are set
		// again before the next step, rather than relying on the state from before the popup.
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		effectPopupText = PseudoSingleton<Helpers>.instance.GetNewItemText("DefenseCog", true);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);
		PseudoSingleton<PopupManager>.instance.MessagePopup(transform.transform.gameObject, effectPopupText, false);
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
			yield return null;
		}
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "EffectCogs2", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "EffectCogsAlma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		// The camera pan and its two extra lines play only when GetRemainingNPCTime for that NPC
		// is above 30. At exactly 30 they are skipped.
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") > 30) {
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			// Moves the camera over 1 second to the clamped marker position, pulled back 15 units
			// along z. The following 1-second wait matches the tween, so dialogue opens once the
			// camera arrives.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos1.position) + Vector3.forward * -15, 1f, false).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(1);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "EffectCogs3", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos2.position) + Vector3.forward * -15, 1f, false).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(1);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "EffectCogs4", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		// Runs on both paths, so camera control is handed back even when the pan was skipped.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		// If player 1 already has an active buff, the on-screen hint is never shown.
		foreach (PlayerBuffs playerBuffs in PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs) {
			if (playerBuffs.active) {
				yield break;
			}
		}
		// Shows the CogsTutorial hint with 12 as its time argument, then checks every 0.4 seconds.
		// The hint is hidden as soon as any player-1 buff becomes active; the loop has no other
		// exit while the coroutine lives.
		PseudoSingleton<TutorialController>.instance.ShowTutorial("CogsTutorial", 12f, false);
		while (true) {
			yield return gameTime.WaitForSeconds(0.4f);
			foreach (PlayerBuffs playerBuffs in PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs) {
				if (playerBuffs.active) {
					PseudoSingleton<TutorialController>.instance.HideTutorial(true);
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Variant without cogs: the same progress flags and control lock, one line of dialogue, a
	/// single pan to cameraPos2, then a second line.
	/// </summary>
	public IEnumerator TerminalTutorial () {
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CogsTutorial");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TerminalTeleportTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "TerminalTutorialNoCog", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos2.position) + Vector3.forward * -15, 1f, false).SetEase(Ease.InOutSine);
		// Waits 1.5 seconds against the 1-second tween, leaving half a second with the camera at
		// rest before the dialogue box opens.
		yield return gameTime.WaitForSeconds(1.5f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "TerminalTutorialNoCog2", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield break;
	}
}
