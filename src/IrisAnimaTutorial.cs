/*
 * Plays Iris's one-time anima tutorial and, when conditions allow, opens the explorer options
 * popup once. Start checks the flags, the difficulty and Iris's remaining NPC time. It then waits
 * for a grounded player, no music-activating enemies and no cutscene before running IrisTutorial.
 * The normal end and a skip through EndCutscene both finish in EndCutsceneCoroutine, and
 * showedPopup, read by IrisTutorial and that coroutine, keeps the popup from opening twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class IrisAnimaTutorial : SkippableCutsceneBase
{
	public GameObject fairyBotPortrait;
	public GameObject explorerOptionsPopup;
	bool showedPopup;

	IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			yield break;

		// Needs at least 24 remaining; for example 23 ends here and 24 continues.
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("IrisNPC") < 24)
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AnimaTutorial"))
			yield break;

		do
		{
			yield return gameTime.WaitForSeconds(.5f);
		}
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene);

		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		// Set at the start, so a skip still records the tutorial as seen.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AnimaTutorial");

		StartCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AnimaTutorial", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Sad", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AnimaTutorial1", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AnimaTutorial2", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Sad", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AnimaTutorial3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "EyesClosed", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AnimaTutorial32", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

		StopCoroutine("SkipCutsceneInput");

		// Same condition as in EndCutsceneCoroutine: the popup is not yet shown, the difficulty is
		// not Hard and time assist is off.
		if (!showedPopup && PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard && !PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist)
		{
			PlayerInfo.cutscene = true;

			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

			yield return gameTime.WaitForSeconds(.25f);

			// Marked as shown before the popup opens, so a skip that reaches EndCutsceneCoroutine
			// does not open it again.
			showedPopup = true;
			ExplorerModeOptions.showWarningScreen = true;
			PseudoSingleton<PopupManager>.instance.AddPopup(explorerOptionsPopup, gameObject);

			do
				yield return gameTime.WaitForSeconds(.1f);
			while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);

			yield return gameTime.WaitForSeconds(.25f);

			// The box is reopened only when the "AnimaTutorial4" line below will use it.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("JumpBootsPinIconActivated"))
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			}
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("JumpBootsPinIconActivated"))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AnimaTutorial4", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true));
		}

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.5f);

		StopCoroutine("SkipCutsceneInput");

		// Started by name, after which this coroutine ends; the end coroutine then does the
		// cleanup and ActivateBools for the normal path too.
		StartCoroutine("EndCutsceneCoroutine");
	}

	public override void EndCutscene()
	{
		// Stops IrisTutorial and any other coroutine on this component first, so the dialogue
		// sequence cannot keep running alongside the cleanup.
		StopAllCoroutines();
		StartCoroutine("EndCutsceneCoroutine");
	}

	IEnumerator EndCutsceneCoroutine()
	{
		// Closed only if a dialogue is open, because EndCutscene can run while no dialogue box is
		// open.
		if (PseudoSingleton<DialogueSystem>.instance.alreadyInDialogue)
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.1f);

		// A skip that comes before the popup was shown still shows it here, under the same
		// conditions as in IrisTutorial.
		if (!showedPopup && PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard && !PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist)
		{
			PlayerInfo.cutscene = true;
			showedPopup = true;
			ExplorerModeOptions.showWarningScreen = true;
			PseudoSingleton<PopupManager>.instance.AddPopup(explorerOptionsPopup, gameObject);

			do
				yield return gameTime.WaitForSeconds(.1f);
			while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);
		}

		// in case the cutscene was skipped while the pop-up was opened
		StopAllCoroutines();

		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		// Called on the normal path as well as after a skip, since IrisTutorial also ends by
		// starting this coroutine.
		ActivateBools();
	}
}
