/*
 * Shows a one-time Iris remark about a debris path when something on physics layer 10 collides
 * with this object. The collision restarts CutsceneCoroutine, which drops out on any blocking save
 * flag, then polls until play is calm and hands off to IrisTutorial. IrisTutorial stores its flag,
 * locks players and pans the camera to cameraPos. It then plays two dialogue lines and pans back
 * to where the camera was.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisHighwaysDebrisPathTutorial : MonoBehaviour
{
	// DEBRIS PATH
	public Transform cameraPos;

	public void OnCollisionEnter2D(Collision2D hit)
	{
		if (hit.gameObject.layer == 10)
		{
			// Stopping by name first keeps a single polling loop alive when collisions repeat.
			// IrisTutorial runs as its own coroutine, so a restart here does not cut it short.
			StopCoroutine("CutsceneCoroutine");
			StartCoroutine("CutsceneCoroutine");
		}
	}

	IEnumerator CutsceneCoroutine()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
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

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisDebrisPathTutorial"))
		{
			yield break;
		}

		// The fake-boss-room scene adds this flag, so once that scene has played this hint never
		// shows.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisVisitedRailsFakeBoss"))
		{
			yield break;
		}

		// Checked every 0.2 seconds: waits until the first alive player is grounded, the
		// enemiesActivatingMusic list is empty and no cutscene is running.
		do
		{
			yield return gameTime.WaitForSeconds(0.2f);
		}
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded ||
			PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 ||
			PlayerInfo.cutscene);

		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisDebrisPathTutorial");

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(0.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 oldPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 0.7f).SetEase(Ease.InOutQuad);

		// The 0.7-second pan ends before this 1.3-second wait, so the camera sits at cameraPos for
		// 0.6 s before the dialogue opens.
		yield return gameTime.WaitForSeconds(1.3f);

		//Abrir dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		//Mostra dialogo
		yield return StartCoroutine(
			PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisHighways", "Debris", gameObject,
				PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true));
		yield return StartCoroutine(
			PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisHighways", "Debris1", gameObject,
				PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Doubt", true));

		//Fecha dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(0.5f);

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldPos, 0.7f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(0.7f);

		//Sai do modo cutscene
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

		Time.timeScale = 1;
	}
}
