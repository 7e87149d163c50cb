/*
 * Runs two Iris dialogues around the jump boots and then a map cutscene, each gated by player-data
 * flags. Start polls until the player owns the boots and "RotatingSpiderDefeated" has become set,
 * then plays IrisTutorial, which ends by opening the map popup through MapCutscene. Interaction
 * runs IrisBeforeJumpBootsCoroutine, which shows a lore line on each use and an extra Iris line
 * once, marked by "BeforeJumpBootsTutorial". IrisTutorial starts the base class's skip input, and
 * ActivateBools adds two map pin flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class IrisAfterJumpBootsTutorial : SkippableCutsceneBase
{
	public GameObject mapPopup;
	public GameObject fairyBotPortrait;
	public InteractionTrigger myInteractionTrigger;

	public IEnumerator Start()
	{
		// All three flags must be present; any missing one ends the coroutine.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") ||
			!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithCutscene") ||
			!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("JumpBootsPinIconActivated"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterJumpBootsTutorial"))
			yield break;

		// Because the loop below needs "RotatingSpiderDefeated", this exit means the scene plays
		// only when that flag is absent at start and becomes set later.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RotatingSpiderDefeated"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
			yield break;

		// The break below is the only way out. Until the player has the boots, the spider flag is
		// set and the player is grounded outside a cutscene, this keeps polling every 0.4 seconds.
		while (true)
		{
			yield return gameTime.WaitForSeconds(.4f);

			if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
			{
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RotatingSpiderDefeated"))
				{
					// Removed on each pass once the boots and the spider flag are both present,
					// even on passes where the player is still airborne and the loop goes on.
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("JumpBootsPinIconActivated");

					if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded && !PlayerInfo.cutscene)
						break;
				}
			}
		}

		StartCoroutine("IrisTutorial");

		yield return null;
	}

	public void Interaction(PlayerInfo targetPlayer)
	{
		StartCoroutine("IrisBeforeJumpBootsCoroutine");
	}

	public IEnumerator IrisBeforeJumpBootsCoroutine()
	{
		// The lore line below plays on each interaction; the gates after it decide whether the
		// one-time Iris line follows.
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JumpBootsLore1", "1", gameObject, PortraitType.LeftPortrait, null, "Sad", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;

		// Every failing gate restores the trigger before ending, as does the normal end, so each
		// interaction leaves the trigger restored.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") ||
			!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithCutscene") ||
			!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("JumpBootsPinIconActivated"))
		{
			myInteractionTrigger.RestoreTrigger();
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
		{
			myInteractionTrigger.RestoreTrigger();
			yield break;
		}

		// Unlike Start, this path also stops once "BeforeJumpBootsTutorial" is set, so the Iris
		// line shows only on the first qualifying interaction.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BeforeJumpBootsTutorial"))
		{
			myInteractionTrigger.RestoreTrigger();
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterJumpBootsTutorial"))
		{
			myInteractionTrigger.RestoreTrigger();
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RotatingSpiderDefeated"))
		{
			myInteractionTrigger.RestoreTrigger();
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated"))
		{
			myInteractionTrigger.RestoreTrigger();
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
		{
			myInteractionTrigger.RestoreTrigger();
			yield break;
		}


		// The flag is set before the dialogue, and cutscene mode is entered again because the lore
		// dialogue above already left it.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("BeforeJumpBootsTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisBeforeJumpBoots", "0", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Sad", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;

		myInteractionTrigger.RestoreTrigger();
	}

	public IEnumerator IrisTutorial()
	{
		// Set before the skip input starts, so the scene is recorded as seen whether it is watched
		// or skipped.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AfterJumpBootsTutorial");

		StartCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots", "0", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots", "1", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots", "Alma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots", "2", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterJumpBoots", "3", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.5f);

		// Stopped by the same name it was started with, which ends the skip input before the map
		// popup opens.
		StopCoroutine("SkipCutsceneInput");

		// Yielding the enumerator runs MapCutscene inside this coroutine, so the camera release
		// and cutscene exit wait until the popups close.
		yield return MapCutscene();

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}

	/// <summary>
	/// Runs only when the cutscene is skipped (SkippableCutsceneBase.EndCutscene); the Contains checks keep each
	/// pin flag from being added twice.
	/// </summary>
	public override void ActivateBools()
	{
		base.ActivateBools();

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumPinIconActivated"))
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumPinIconActivated");

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CavePinIconActivated"))
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CavePinIconActivated");
	}

	public IEnumerator MapCutscene()
	{
		PseudoSingleton<PopupManager>.instance.AddPopup(mapPopup, gameObject);

		// Relies on the popup just added being the last entry of currentPopups; its
		// MapPopupController enters cutscene mode with the pin names "MuseumPin" and "CavePin".
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(new string[] { "MuseumPin", "CavePin" });

		yield return gameTime.IndependentWaitSeconds(.2f);

		// Waits until the popup list is empty, not just until this map popup closes, so any other
		// open popup also holds the cutscene.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return gameTime.IndependentWaitSeconds(.1f);
		}

		Debug.Log("Fechou!");
	}
}
