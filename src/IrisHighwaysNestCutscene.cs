/*
 * Start runs each gate against the save data. When all pass, it polls every 0.5 seconds until the
 * first alive player is grounded, no enemies sit in enemiesActivatingMusic and no cutscene is
 * active. IrisTutorial then records its own flag first, so the scene never repeats. It enters
 * cutscene mode with the skip input running and pans the camera to cameraPos. Last it shows one
 * angry Iris line and pans back to the saved camera position before releasing control.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Nest scene, skippable, needing the "ReadFentaraLog" flag, outside Hard difficulty and before
/// later Highways flags.
/// </summary>
public class IrisHighwaysNestCutscene : SkippableCutsceneBase
{
	public Transform cameraPos;

	IEnumerator Start()
	{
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

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadFentaraLog"))
		{
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisHighwaysNestCutscene"))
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
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisHighwaysNestCutscene");

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		Time.timeScale = 1;

		// SkipCutsceneInput comes from SkippableCutsceneBase and runs until it is stopped by name
		// after the camera returns.
		StartCoroutine("SkipCutsceneInput");

		yield return gameTime.WaitForSeconds(0.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 oldPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

		// A 1.3 s pan against a 1.5 s wait gives a 0.2 s hold at cameraPos before the dialogue box
		// opens.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 1.3f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(1.5f);

		//Abrir dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		//Mostra dialogo
		yield return StartCoroutine(
			PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisHighways", "IrisNest", gameObject,
				PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Angry", true));

		//Fecha dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(1);

		// oldPos was read before the first pan, so the camera returns to where the player left it.
		// The 0.7 s wait matches the tween.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldPos, 0.7f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(0.7f);

		StopCoroutine("SkipCutsceneInput");

		//Sai do modo cutscene
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

		// Time scale is set back to normal speed after leaving cutscene mode, as at the start.
		Time.timeScale = 1;
	}
}
