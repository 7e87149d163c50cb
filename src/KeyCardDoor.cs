/*
 * Door opened by the key card. The "CraterKeyDoorOpened" player data string keeps it open across
 * reloads.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class KeyCardDoor : MonoBehaviour
{
	public GameObject doorTrigger, leftDoor, rightDoor, interactionTrigger;

	public void OnEnable()
	{
		// Already opened: the passage trigger is enabled, and both door halves and the interaction
		// trigger are hidden.
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("CraterKeyDoorOpened"))
		{
			doorTrigger.gameObject.SetActive(true);
			leftDoor.gameObject.SetActive(false);
			rightDoor.gameObject.SetActive(false);
			interactionTrigger.gameObject.SetActive(false);
		}
		else
		{
			doorTrigger.gameObject.SetActive(false);
		}
	}

	public void Interaction(PlayerInfo targetPlayer)
	{
		//o player não pode interagir mais com o NPC enquanto a conversa estiver rolando
		targetPlayer.myCharacter.nearNPC = false;

		StartCoroutine("MapTerminalCoroutine");

		// Moved up 355 units; the coroutine moves it back by the same amount at its end on both
		// paths.
		interactionTrigger.transform.position += Vector3.up * 355;
	}

	IEnumerator MapTerminalCoroutine()
	{
		CameraSystem.instance.scriptedMovement = true;
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();

		Time.timeScale = 1;

		// The card is only checked, never removed. Without it, the player gets a hint and the door
		// can be tried again.
		if (Helpers.instance.PlayerHaveItem("KeyCard") == 0)
		{
			yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("GrimReaperNPC", "InsertKeyCard", gameObject, PortraitType.LeftPortrait, null, "Idle", true));
			yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		}
		else
		{
			yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("GrimReaperNPC", "KeyCardInserted", gameObject, PortraitType.LeftPortrait, null, "Idle", true));
			yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

			// Saved before the animation so OnEnable shows the door as open next time.
			Helpers.instance.GetPlayerData().dataStrings.Add("CraterKeyDoorOpened");
			doorTrigger.gameObject.SetActive(true);

			CameraSystem.instance.startShake(5, 7);
			// The halves slide 6 units apart over 0.5 seconds, so the gap ends 12 units wider.
			leftDoor.transform.DOMoveX(leftDoor.transform.position.x - 6, 0.5f);
			rightDoor.transform.DOMoveX(rightDoor.transform.position.x + 6, 0.5f);

			AudioController.Play(GlobalGameManager.instance.gameSounds.enemyAppearSound);
			AudioController.Play(GlobalGameManager.instance.gameSounds.energySound);

			yield return gameTime.WaitForSeconds(0.75f);

			// Hidden after the 0.75 second wait. It is still moved back down below, but it stays
			// inactive.
			interactionTrigger.gameObject.SetActive(false);
		}

		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();

		yield return gameTime.WaitForSeconds(0.1f);

		interactionTrigger.transform.position -= Vector3.up * 355;
	}
}
