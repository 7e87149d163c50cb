/*
 * Plays a one-time shuriken tutorial for a save that has the "Iris" flag. Start gives up if the
 * save already owns any of the three star items, plays on Hard, has the garden boss flag or has
 * already seen the tutorial. Otherwise it polls until an IronStar is owned and the first alive
 * player stands grounded outside a cutscene. IrisTutorial then records the seen flag, shows two
 * dialogue lines and pans the camera to cameraPos and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisShurikenTutorial : MonoBehaviour
{
	public Transform cameraPos;
	public GameObject fairyBotPortrait;

	public IEnumerator Start()
	{
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}
		if (Helpers.instance.PlayerHaveItem("IronStar") > 0)
		{
			yield break;
		}
		if (Helpers.instance.PlayerHaveItem("IceStar") > 0)
		{
			yield break;
		}
		if (Helpers.instance.PlayerHaveItem("FireStar") > 0)
		{
			yield break;
		}
		if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
		{
			yield break;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("IrisShurikenTutorial"))
		{
			yield break;
		}
		// Polls every 0.4 s, and the condition is first tested only after the first wait, so an
		// IronStar picked up right away still waits one interval.
		do
		{
			yield return gameTime.WaitForSeconds(0.4f);
		}
		while (Helpers.instance.PlayerHaveItem("IronStar") <= 0 || !PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PlayerInfo.cutscene);
		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		// Added before any wait, so Start's last check rejects this save from then on. Removing
		// the cave pin flag also makes IrisVisitingCaves.Start exit at its second check.
		Helpers.instance.GetPlayerData().dataStrings.Add("IrisShurikenTutorial");
		Helpers.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "ShurikenTutorial1", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle"));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "ShurikenTutorial2", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle"));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		CameraSystem.instance.scriptedMovement = true;
		Vector3 camStartPos = CameraSystem.instance.myTransform.position;
		// The pan takes 0.75 s, and the 2.0 s wait below leaves the camera held at cameraPos
		// offset by -15 on z for about 1.25 s before it returns.
		CameraSystem.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15f, 0.75f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(2.0);
		CameraSystem.instance.myTransform.DOMove(camStartPos, 0.75f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(0.75f);
		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
	}
}
