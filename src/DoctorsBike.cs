/*
 * Runs a short bike dialogue when the player interacts. The first interaction stores
 * InteractedWithDoctorsBike and shows two lines in separate boxes. Every later one shows a single
 * line. While the scene runs, Interaction moves the interaction trigger 355 units up so it cannot
 * fire again. The coroutine moves it back down by the same amount once cutscene mode ends, so the
 * two offsets must stay equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoctorsBike : MonoBehaviour
{
	public void Interaction(PlayerInfo targetPlayer)
	{
		// Clearing nearNPC drops the player's nearby-NPC state while the trigger is moved away.
		targetPlayer.myCharacter.nearNPC = false;
		base.StartCoroutine("MapTerminalCoroutine");
		this.interactionTrigger.transform.position += Vector3.up * 355f;
	}

	private IEnumerator MapTerminalCoroutine()
	{
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Time scale is forced to 1 so the waits below run at normal speed.
		Time.timeScale = 1f;
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("InteractedWithDoctorsBike"))
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorsBike", "Bike3", base.gameObject, PortraitType.LeftPortrait, null, "Idle", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else
		{
			// The flag is stored before the dialogue plays, so later interactions take the short
			// branch even if this one does not finish.
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("InteractedWithDoctorsBike");
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorsBike", "Bike1", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			// A 0.35 second pause separates the two boxes of the first conversation.
			yield return gameTime.WaitForSeconds(0.35f);
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorsBike", "Bike2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		// The short wait before restoring the trigger keeps it away for a moment after control
		// returns.
		yield return gameTime.WaitForSeconds(0.1f);
		this.interactionTrigger.transform.position -= Vector3.up * 355f;
		yield break;
	}

	public GameObject interactionTrigger;
}
