/*
 * Key card pickup. It hides itself when the player already has a KeyCard. Otherwise interacting
 * plays a short cutscene, adds the item and deactivates the object.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class KeyCard : MonoBehaviour
{
	public GameObject interactionTrigger;

	public void OnEnable()
	{
		if (Helpers.instance.PlayerHaveItem("KeyCard") > 0)
		{
			gameObject.SetActive(false);
		}
	}

	public void Interaction(PlayerInfo targetPlayer)
	{
		//o player não pode interagir mais com o NPC enquanto a conversa estiver rolando
		targetPlayer.myCharacter.nearNPC = false;

		StartCoroutine("MapTerminalCoroutine");

		// Moves the trigger 355 units up so it can't fire again during the cutscene.
		interactionTrigger.transform.position += Vector3.up * 355;
	}

	IEnumerator MapTerminalCoroutine()
	{
		CameraSystem.instance.scriptedMovement = true;
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();

		// Time scale is forced to 1 so the waits below advance.
		Time.timeScale = 1;

		AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle);

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("GrimReaperNPC", "KeyCard", gameObject, PortraitType.LeftPortrait, null, "Idle", true));

		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

		// The item is added only after the dialogue box has closed.
		Helpers.instance.AddPlayerItem("KeyCard");

		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();

		yield return gameTime.WaitForSeconds(0.1f);

		gameObject.SetActive(false);
	}
}
