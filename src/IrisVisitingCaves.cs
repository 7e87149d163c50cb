/*
 * Plays the cave entrance scene with Iris while the "CavePinIconActivated" flag is set, using
 * helpers inherited from VisitingDungeonBase. Start clears that flag and exits if the boss preview
 * was already seen or the garden boss flag is set. Otherwise it polls every 0.5 s until the flag
 * is still set and the first alive player is grounded outside a cutscene. IrisTutorial consumes
 * the flag and runs StartEffect, one Iris line, the boss preview, then Alma and two Iris lines,
 * and hands camera and control back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisVisitingCaves : VisitingDungeonBase
{
	private IEnumerator Start()
	{
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("CavePinIconActivated"))
		{
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("BossPreview" + bossName))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
			yield break;
		}
		do
		{
			yield return gameTime.WaitForSeconds(0.5f);
		}
		while (!Helpers.instance.GetPlayerData().dataStrings.Contains("CavePinIconActivated") || !PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PlayerInfo.cutscene);
		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		// No seen flag is added here, unlike the aquarium and factory scenes. Removing the pin
		// flag is what makes Start exit on later loads, and IrisShurikenTutorial removes the same
		// flag.
		Helpers.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		Time.timeScale = 1f;
		StartCoroutine("SkipCutsceneInput");
		yield return gameTime.WaitForSeconds(0.5f);

		yield return StartEffect();

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisVisitingCaves", "Entrance1", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Unhappy"));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		
        // Skip input is paused for the boss preview and resumed for the dialogue that follows.
        StopCoroutine("SkipCutsceneInput");
		yield return BossPreviewCutscene();
		StartCoroutine("SkipCutsceneInput");

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisVisitingCaves", "EntranceAlma1", base.gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Serious"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisVisitingCaves", "Entrance2Iris", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Sad"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisVisitingCaves", "Entrance2", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle"));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		StopCoroutine("SkipCutsceneInput");
		// Camera scripted movement and cutscene mode are reset before the room music is started
		// again.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		FmodMusicController.instance.PlayRoomMusic();
		yield break;
	}
}
