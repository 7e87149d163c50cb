/*
 * Plays Iris's one-time axe-context scene once the camera has moved past x = 46. Start stops on
 * Hard difficulty, without "Iris", or when any of three axe flags is set. It then polls every half
 * second for a grounded player, no music-activating enemies, no cutscene and a camera x above 46.
 * IrisTutorial sets "AxeContext", shows a line, pans the camera to cameraPos for two more lines,
 * then pans to cameraPos2 before releasing the camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class IrisAxeContext : MonoBehaviour
{
	public GameObject fairyBotPortrait;
	public Transform cameraPos;
	public Transform cameraPos2;

	private IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			yield break;

		// Any one of these three flags skips the scene; IrisTutorial adds "AxeContext", which
		// keeps the scene from playing again.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AxeFlashback") ||
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AxeContext") ||
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("PreAxeCutscene"))
			yield break;

		// The loop keeps waiting while the camera x is 46 or less. For example, x = 46 keeps
		// waiting, while 46.1 lets the loop end if the other conditions hold.
		do
		{
			yield return gameTime.WaitForSeconds(.5f);

		}
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene || PseudoSingleton<CameraSystem>.instance.transform.position.x <= 46);

		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AxeContext");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreAxe", "Iris", gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 initialPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

		// The target is cameraPos moved 15 units back on z; for example, a marker at (50, 3, 0)
		// gives (50, 3, -15). The 0.75-second tween finishes well inside the 2-second wait that
		// follows.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, .75f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(2);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreAxe", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreAxe", "Iris2", gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Neutral", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// The second marker gets the same z offset, and the 1.5-second wait lets this 0.75-second
		// move finish before scripted movement is turned off.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.position + Vector3.forward * -15, .75f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(1.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
