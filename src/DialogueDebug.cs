/*
 * Runs a one-time dialogue scene once play has settled. Start polls every half second until three
 * things are true: the first alive player is grounded, no enemies are holding combat music, and no
 * cutscene is running. Then it starts IrisTutorial. That coroutine locks the game into cutscene
 * mode and stops the players. It shows five dialogue lines in a single box, waiting for each to
 * finish because each is yielded as a nested coroutine. It then returns camera and control.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogueDebug : MonoBehaviour
{
	private IEnumerator Start()
	{
		for (;;)
		{
			yield return gameTime.WaitForSeconds(0.5);
			// Because this is checked every 0.5 seconds, the scene can start up to half a second
			// after the conditions are met.
			if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count == 0 && !PlayerInfo.cutscene)
			{
				break;
			}
		}
		base.StartCoroutine("IrisTutorial");
		yield break;
	}

	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Time scale is forced to 1 so the timed waits and dialogue run at normal speed.
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(1.0);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaIrisRevived", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaIrisRevived2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaAlone", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaAlone2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
		// This line comes from the CatRescue table rather than BackInTime. It uses AlmaAlone as
		// both its key and its expression.
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CatRescue", "AlmaAlone", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "AlmaAlone", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5);
		// Clears scripted camera movement before leaving cutscene mode, so normal camera following
		// resumes.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		yield break;
	}
}
