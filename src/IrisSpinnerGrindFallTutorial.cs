/*
 * Shows a one-time spinner fall tutorial that starts only when outside code calls CheckTutorial,
 * and only if the save has the "Iris" flag, owns a Spinner and lacks "SpinnerFallTutorial".
 * Tutorial sets that flag at once and pans the camera to cameraPos. It shows the highlighter
 * during one dialogue line, then moves the camera back and deactivates this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisSpinnerGrindFallTutorial : SkippableCutsceneBase
{
	public GameObject portraitPrefab;
	public Transform cameraPos;
	public GameObject highlighter;

	public void CheckTutorial()
	{
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("SpinnerFallTutorial"))
		{
			return;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") && Helpers.instance.PlayerHaveItem("Spinner") != 0)
		{
			StartCoroutine("Tutorial");
		}
	}

	private IEnumerator Tutorial()
	{
		Helpers.instance.GetPlayerData().dataStrings.Add("SpinnerFallTutorial");
		// Hard saves still receive the flag above but get no scene, so the tutorial is skipped for
		// good on Hard.
		if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			CutsceneController.instance.ExitCutsceneMode();
			CameraSystem.instance.scriptedMovement = false;
			gameObject.SetActive(false);
			yield break;
		}
		// Started by string so the StopCoroutine("SkipCutsceneInput") near the end can stop it,
		// since Unity matches name-based stops only to name-based starts.
		StartCoroutine("SkipCutsceneInput");
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(1.0);
		CameraSystem.instance.scriptedMovement = true;
		Vector3 initCamPosition = CameraSystem.instance.myTransform.position;
		CameraSystem.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.0);
		highlighter.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.0);
		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "SpinnerGrindFall", base.gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle"));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5);
		// The highlighter is hidden before the camera moves away, so it is shown only while the
		// camera sits at cameraPos.
		highlighter.gameObject.SetActive(false);
		CameraSystem.instance.myTransform.DOMove(initCamPosition + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.0);
		StopCoroutine("SkipCutsceneInput");
		CutsceneController.instance.ExitCutsceneMode();
		CameraSystem.instance.scriptedMovement = false;
		gameObject.SetActive(false);
	}
}
