/*
 * Plays a one-time dialogue between Iris and Alma at the crater tower. Start does nothing during
 * RaquelBody.escapeCutscene or after "TraveledBackInTime". It clears "CraterTowerPinIconActivated"
 * when the save lacks "Iris" or already has "VisitingCraterTowerCutscene". Otherwise it polls
 * every second until the first alive player is grounded, no enemies hold the music and no cutscene
 * runs. IrisTutorial records the seen flag, shows six lines alternating between the two portraits,
 * and returns control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IrisVisitingCraterTower : SkippableCutsceneBase
{
	public GameObject fairyBotPortrait;

	private IEnumerator Start()
	{
		// These two exits leave the pin flag untouched, unlike the two checks below.
		if (RaquelBody.escapeCutscene || Helpers.instance.GetPlayerData().dataStrings.Contains("TraveledBackInTime"))
		{
			yield break;
		}
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("CraterTowerPinIconActivated");
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("VisitingCraterTowerCutscene"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("CraterTowerPinIconActivated");
			yield break;
		}
		do
		{
			yield return gameTime.WaitForSeconds(1.0);
		}
		// The pin flag is not required here, so any visit that passes the checks above plays the
		// scene once the conditions hold.
		while (!PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded 
             || LevelController.instance.enemiesActivatingMusic.Count != 0 
              || PlayerInfo.cutscene);
		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		// Set before any wait so Start's seen check rejects this save from then on. The pin flag
		// is not removed in this method.
		Helpers.instance.GetPlayerData().dataStrings.Add("VisitingCraterTowerCutscene");
		// Started by string so the StopCoroutine with the same name below can end it.
		StartCoroutine("SkipCutsceneInput");
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingCraterTower", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Angry"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingCraterTowerAlma", base.gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Serious"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingCraterTower2", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingCraterTower3", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "HappySad"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingCraterTowerAlma2", base.gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "HappySad"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingCraterTowerAlma3", base.gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "HappySad"));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		StopCoroutine("SkipCutsceneInput");
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		yield break;
	}

}
