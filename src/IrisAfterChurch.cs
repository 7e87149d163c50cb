/*
 * Plays a one-time reaction from Iris and Alma after an NPC was just killed. Start passes only if
 * "Iris" is set, GrimReaperNPC.justKilledAnNPC is true and "KilledSomeoneReaction" is not yet set.
 * It then polls until the player is grounded outside a cutscene and runs IrisTutorial, which sets
 * that flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class IrisAfterChurch : MonoBehaviour
{
	private IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;

		if (!GrimReaperNPC.justKilledAnNPC)
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("KilledSomeoneReaction"))
			yield break;

		do
		{
			yield return gameTime.WaitForSeconds(.25f);

			// Rechecked on every poll, so losing the "Iris" flag while waiting cancels the
			// reaction.
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
				yield break;
		}
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PlayerInfo.cutscene);

		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(.5f);
		// Added only after the first half-second wait, so if the coroutine stops before this point
		// the reaction is still eligible on a later start.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("KilledSomeoneReaction");

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "IrisAfter", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "IrisAfterAlma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
