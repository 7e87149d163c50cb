/*
 * Plays the factory arrival scene with Iris once, using the effect and boss preview inherited from
 * VisitingDungeonBase. Start clears "FactoryPinIconActivated" and exits when "Iris" is missing,
 * the preview was seen, the scene was played or the factory boss is defeated. Unlike the aquarium
 * and caves, it does not need the pin flag to be set. Before "FinishedFirstPart" it marks the
 * scene as played and exits. Otherwise it polls every 0.5 s for a grounded first player, no
 * music-holding enemies and no cutscene, then runs IrisTutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisVisitingFactory : VisitingDungeonBase
{

	private IEnumerator Start()
	{
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("FactoryPinIconActivated");
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("BossPreview" + bossName))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("FactoryPinIconActivated");
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("VisitingFactoryCutscene"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("FactoryPinIconActivated");
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("FactoryBossDefeated"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Remove("FactoryPinIconActivated");
			yield break;
		}
		// Adding the seen flag here means later loads stop at the "VisitingFactoryCutscene" check
		// above, even after "FinishedFirstPart" is set.
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Add("VisitingFactoryCutscene");
			yield break;
		}
		do
		{
			yield return gameTime.WaitForSeconds(0.5f);
		}
		while (!PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded 
             || LevelController.instance.enemiesActivatingMusic.Count != 0 
              || PlayerInfo.cutscene);
		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		Helpers.instance.GetPlayerData().dataStrings.Remove("FactoryPinIconActivated");
		Helpers.instance.GetPlayerData().dataStrings.Add("VisitingFactoryCutscene");
		StartCoroutine("SkipCutsceneInput");
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingFactory", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Unhappy"));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		// In this scene StartEffect runs after the first Iris line rather than before it.
		yield return StartEffect();
		yield return gameTime.WaitForSeconds(0.5f);
		// Skip input is paused for the boss preview and restarted for the closing lines.
		StopCoroutine("SkipCutsceneInput");
		yield return BossPreviewCutscene();
		StartCoroutine("SkipCutsceneInput");

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingFactoryAlma", base.gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Serious"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingFactory2", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle"));

		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		// Skip input stops before the final 0.5 s wait here, whereas the other visiting scenes
		// stop it after that wait.
		StopCoroutine("SkipCutsceneInput");
		yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		FmodMusicController.instance.PlayRoomMusic();
		yield break;
	}
}
