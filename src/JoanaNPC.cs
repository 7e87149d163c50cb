/*
 * Runs a store NPC that stands at an idle spot until her remaining NPC time runs out, then walks
 * to finalPos and deactivates. On enable she either walks there through walkPos1 and walkPos2 or
 * is placed there directly, and NPCBehaviour then takes over. Talking to her sets
 * duringInteraction, which stops her idle LookLeft, and marks her as met. UnpauseGame clears
 * duringInteraction only once no popups remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JoanaNPC : StoreNPC
{
	public bool walkToIdlePos;

	public Transform walkPos1, walkPos2, idlePos, finalPos;

	public override void OnEnable()
	{
		base.OnEnable();

		// Stopped so only the coroutines started below drive the NPC after re-enabling.
		StopCoroutine("FollowPlayerWithEye");

		if (walkToIdlePos)
		{
			StartCoroutine("WalkToIdlePos");
		}
		else
		{
			transform.position = idlePos.transform.position;

			if (timesUp())
			{
				gameObject.SetActive(false);
			}

			StartCoroutine(NPCBehaviour());
		}
	}

	IEnumerator WalkToIdlePos()
	{
		// Stopped before starting so only one BasicAnimations instance runs during the walk.
		StopCoroutine("BasicAnimations");
		StartCoroutine("BasicAnimations");

		// Each MoveTo is awaited, so the three legs run one after another.
		yield return MoveTo(walkPos1.transform.position);
		yield return MoveTo(walkPos2.transform.position);
		yield return MoveTo(idlePos.transform.position);

		StopCoroutine("BasicAnimations");

		StartCoroutine(NPCBehaviour());
	}

	IEnumerator NPCBehaviour()
	{
		while (!timesUp())
		{
			yield return null;

			// Once a second the idle loop is replayed, and she looks left unless a conversation is
			// running.
			while (!timesUp())
			{
				myAnimator.PlayAnimationLoop("Idle");

				if (!duringInteraction)
				{
					LookLeft();
				}

				yield return gameTime.WaitForSeconds(1);

				if (timesUp())
				{
					break;
				}
			}
		}

		// Leaving: the trigger is disabled so she can't be talked to while walking to finalPos.
		interactionTrigger.gameObject.SetActive(false);

		StopCoroutine("BasicAnimations");
		StartCoroutine("BasicAnimations");

		yield return MoveTo(finalPos.transform.position);

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns true once one second or less is left, e.g. 1 remaining gives true and 2 gives false.
	/// Each true call also disables the interaction trigger.
	/// </summary>
	public bool timesUp()
	{
		if (Helpers.instance.GetRemainingNPCTime(npcName) <= 1)
		{
			interactionTrigger.gameObject.SetActive(false);
			return true;
		}

		return false;
	}

	public override void UnpauseGame()
	{
		// With a popup still open the game stays paused and duringInteraction stays true.
		if (PopupManager.instance.currentPopups.Count == 0)
		{
			base.UnpauseGame();

			duringInteraction = false;
		}

	}

	public override void Interaction(PlayerInfo currentChar)
	{
		// Menu button navigation follows the player who started the talk.
		TButtonNavigation.myPlayer = currentChar.playerNum;

		FacePlayer();

		duringInteraction = true;

		CameraSystem.instance.scriptedMovement = true;

		Helpers.instance.GetNPCData(npcName).met = true;

		StartCoroutine("NearDeathDialogue");
	}

	public IEnumerator NearDeathDialogue()
	{
		duringInteraction = true;
		FacePlayer();

		// The portrait goes on the opposite side from where she faces: looking right gives the
		// left portrait.
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		PlayersManager.instance.StopAllPlayers();

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "AskAboutGabi", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
	}

	public IEnumerator AskedAbout()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

		// Unpauses only when no popups are left.
		UnpauseGame();
	}

	public override IEnumerator MeteorDustGivenCoroutine()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "MeteorShard", gameObject, currentPortraitDirection, portraitPrefab, "Happy", true, flipPortrait));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

		UnpauseGame();
	}
}
