/*
 * Plays a one-time skippable Iris scene in a fake boss room for non-Hard runs. Start clears the
 * Highways pin flag and drops out on blocking flags. It then polls every 0.5 seconds until the
 * first alive player is grounded, no music-activating enemies remain and no cutscene runs, and
 * starts IrisTutorial. IrisTutorial records "IrisVisitedRailsFakeBoss", pans the camera to
 * cameraPos and plays two dialogue lines. It then pans to cameraPos2 and returns to the saved
 * camera position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisHighwaysFakeBossRoomTutorial : SkippableCutsceneBase
{
	// FAKE BOSS ROOM
	public Transform cameraPos;
	public Transform cameraPos2;

	IEnumerator Start()
	{
		// Removed before any check, so loading this room clears the pin flag even when the scene
		// does not play. The elevator hint waits on this flag and cannot play while it is absent.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterEagleBossCutscene"))
		{
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MeteorShardHighways"))
		{
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisVisitedRailsFakeBoss"))
		{
			yield break;
		}

		do
		{
			yield return gameTime.WaitForSeconds(0.5f);
		}
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded ||
			PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 ||
			PlayerInfo.cutscene);

		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		// Adding this flag also stops the debris-path hint, whose coroutine exits when it finds
		// it.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisVisitedRailsFakeBoss");

		StartCoroutine("SkipCutsceneInput");

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(0.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 oldPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 1.3f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(1.5f);

		//Abrir dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		//Mostra dialogo
		yield return StartCoroutine(
			PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisHighways", "FakeBossRoom", gameObject,
				PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true));
		yield return StartCoroutine(
			PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisHighways", "FakeBossRoom1", gameObject,
				PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true));

		//Fecha dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(1f);

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.position + Vector3.forward * -15, 1.3f).SetEase(Ease.InOutQuad);

		// The 1.3-second pan finishes inside this 2.8-second wait, leaving the camera at
		// cameraPos2 for 1.5 s.
		yield return gameTime.WaitForSeconds(1.5f + 1.3f);

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldPos, 0.7f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(0.7f);

		// Skip input is stopped only after the camera is back, so it stays active over the entire
		// scene.
		StopCoroutine("SkipCutsceneInput");

		//Sai do modo cutscene
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

		Time.timeScale = 1;
	}
}
