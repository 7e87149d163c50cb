/*
 * Runs the interaction with a chip terminal. Interaction starts a coroutine that puts players in
 * cutscene mode and shows a one-time introduction dialogue. It then opens the chip popup and waits
 * until no popups remain before giving back control. The interaction trigger is lifted out of
 * reach for the whole sequence and put back at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChipTerminal : MonoBehaviour
{
	public GameObject interactionTrigger;

	public GameObject chipPopup;

	/// <summary>
	/// Static, so it is shared by every terminal: one terminal's introduction dialogue counts for
	/// all of them.
	/// </summary>
	public static bool seenChipTerminal;

	public void Interaction(PlayerInfo targetPlayer)
	{
		targetPlayer.myCharacter.nearNPC = false;
		// Started by name, so renaming the coroutine method breaks this call.
		base.StartCoroutine("MapTerminalCoroutine");
		this.interactionTrigger.transform.position += Vector3.up * 355f;
	}

	private IEnumerator MapTerminalCoroutine()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		if (!ChipTerminal.seenChipTerminal)
		{
			ChipTerminal.seenChipTerminal = true;
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ChipComputer", "chip", base.gameObject, PortraitType.LeftPortrait, null, string.Empty, true, false, false, string.Empty, 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		Terminal.interactingWithTerminal = true;
		PseudoSingleton<PopupManager>.instance.AddPopup(this.chipPopup, base.gameObject);
		// Polls once per frame; any open popup, not only this one, keeps the terminal busy.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		Terminal.interactingWithTerminal = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		yield return gameTime.WaitForSeconds(0.1f);
		// Restores the 355 unit lift from Interaction so the terminal can be used again.
		this.interactionTrigger.transform.position -= Vector3.up * 355f;
		yield break;
	}

	public void OnDisable()
	{
		Terminal.interactingWithTerminal = false;
	}
}
