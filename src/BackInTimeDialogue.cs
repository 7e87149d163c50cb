/*
 * Runs a one-off dialogue after the player has travelled back in time. Start checks a static flag
 * on TimeTravelInteraction, clears it, then polls until the scene is calm before launching
 * IrisTutorial by name. IrisTutorial puts the game into cutscene mode and picks one of three
 * dialogue scripts from the player's data strings "Iris" and "RevivedIris". It then removes
 * "RevivedIris" and hands control back. The skip-input coroutine is started and stopped by its
 * string name, so both calls must keep the same name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackInTimeDialogue : MonoBehaviour
{
	private IEnumerator Start()
	{
		// Without the back-in-time flag the coroutine ends at once and no dialogue plays.
		if (!TimeTravelInteraction.traveledBackInTime)
		{
			yield break;
		}
		// The flag is cleared before the wait, so one trip leads to at most one run of this
		// dialogue even if the wait takes a while.
		TimeTravelInteraction.traveledBackInTime = false;
		// The check runs every half second and always waits at least once because it is a
		// do-while. The dialogue starts only when the first alive player is grounded, the
		// music-activating enemy list is empty and PlayerInfo.cutscene is false. For example, a
		// player who has landed while one enemy is still listed keeps the loop going.
		do
		{
			yield return gameTime.WaitForSeconds(0.5f);
		}
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene);
		base.StartCoroutine("IrisTutorial");
		yield break;
	}

	public IEnumerator IrisTutorial()
	{
		// Started by name so that StopCoroutine with the same string can end it after the
		// dialogue.
		base.StartCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Time scale is set to the default here and again at the end, so the cutscene runs at
		// normal speed whatever scale was active when it began.
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(0.5f);
		// The first branch needs "Iris" without "RevivedIris", and the second needs both keys.
		// Every other case, including "RevivedIris" without "Iris", falls through to the Alma-only
		// script.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RevivedIris"))
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Iris", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Alma", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Iris2", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "HappyTears", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Iris3", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Alma2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaExplanation", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Curious", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "IrisExplanation", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RevivedIris"))
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Alma", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Iris", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaIrisRevived", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaIrisRevived2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Iris3", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "DoubtFlip", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Alma2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaExplanation", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Curious", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "IrisExplanation", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else
		{
			// Alma speaks alone when "Iris" is not among the data strings.
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "Alma", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaAlone", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BackInTime", "AlmaAlone2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		// Whichever branch ran, "RevivedIris" is then taken out of the data strings, so a later
		// run picks between the first and last scripts unless the key is added again. Each
		// List.Remove call drops at most one matching entry.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("RevivedIris");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("RevivedIris");
		yield return gameTime.WaitForSeconds(0.5f);
		base.StopCoroutine("SkipCutsceneInput");
		// Camera control and cutscene mode are given back only after the half-second pause that
		// follows the closed dialogue box.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield break;
	}
}
