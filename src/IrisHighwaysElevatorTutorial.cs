/*
 * Plays a one-time skippable elevator hint in the Highways once Iris is present and the
 * "HighwaysPinIconActivated" flag is set. Start gates on save-data flags and clears the pin flag
 * when later story flags already exist. Otherwise it polls every 0.5 seconds until conditions
 * settle and starts IrisTutorial. IrisTutorial marks the scene seen, shows one line with
 * fairyBotPortrait and pans the camera to cameraPos and back. The inherited SkipCutsceneInput
 * coroutine runs for the whole scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisHighwaysElevatorTutorial : SkippableCutsceneBase
{
	public GameObject fairyBotPortrait;
	public Transform cameraPos;

	// Use this for initialization

	IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HighwaysPinIconActivated"))
		{
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HighwaysElevatorCutscene"))
		{
			yield break;
		}

		// With either of these later flags the hint is no longer wanted, so the pin flag is
		// dropped as well as the scene skipped.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VisitingHighwaysCutscene"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");

			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterEagleBossCutscene"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");

			yield break;
		}

		do
		{
			yield return gameTime.WaitForSeconds(0.5f);
		}
		// The pin flag is rechecked on each pass. If other code removes it, such as the fake boss
		// room's Start, the loop keeps waiting instead of playing.
		while (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HighwaysPinIconActivated") ||
			!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded ||
			PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 ||
			PlayerInfo.cutscene);

		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HighwaysElevatorCutscene");

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		Time.timeScale = 1;

		StartCoroutine("SkipCutsceneInput");

		yield return gameTime.WaitForSeconds(0.5f);

		//Abrir dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		//Mostra dialogo
		yield return StartCoroutine(
			PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "HighwaysElevator", gameObject,
				PortraitType.LeftPortrait, fairyBotPortrait, "Idle", true));

		//Fecha dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(0.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 oldPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

		// A 1.5-second pan with a 3.25-second wait keeps the camera at cameraPos for 1.75 s. The
		// return tween and its wait both take 1.5 s.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 1.5f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(3.25f);

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldPos, 1.5f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(1.5f);

		StopCoroutine("SkipCutsceneInput");

		//Sai do modo cutscene
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

		Time.timeScale = 1;
	}
}
