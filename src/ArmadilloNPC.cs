/*
 * Drives a shop character whose stay is counted down by GetRemainingNPCTime. While 24 or more
 * hours remain it wanders between three idle spots. Under 24 it stands at a near-death spot, but
 * only if the player has met it. At zero it walks a final path and deactivates itself. OnEnable
 * picks the starting state and launches NPCBehaviour, which polls nearDeath and timesUp between
 * moves. Interaction routes to the near-death or shop dialogue, and the shared duringInteraction
 * flag pauses idling until UnpauseGame clears it once no popups remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArmadilloNPC : StoreNPC
{
	/// <summary>
	/// Spot the character stands at once fewer than 24 hours remain; the dialogue coroutines also
	/// measure against it to tell whether the character is already standing there.
	/// </summary>
	public Transform nearDeathPos;
	public bool lookRightNearDeath;
	/// <summary>
	/// Waypoints walked in order when the character leaves, before the last move to finalPos.
	/// </summary>
	public Transform[] finalWalkingPath;
	public Transform finalPos;

	/// <summary>
	/// Three idle spots picked at random while time remains, each paired with the facing flag of
	/// the same number.
	/// </summary>
	public Transform idlePos1, idlePos2, idlePos3;
	public bool lookRightPos1, lookRightPos2, lookRightPos3;
	/// <summary>
	/// lastPosition keeps the spot just visited so the next pick differs from it.
	/// </summary>
	Transform nextPosition, lastPosition;
	bool lookRightNext;

	bool interactedOnce;

	/// <summary>
	/// True once fewer than 24 hours remain, so 23.5 gives true and 24 gives false; it is also true
	/// whenever timesUp is.
	/// </summary>
	public bool nearDeath()
	{
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24)
			return true;
		return false;
	}
	/// <summary>
	/// Besides answering, this disables the interaction trigger once the time is used up, so any
	/// poll of it can switch the trigger off.
	/// </summary>
	public bool timesUp()
	{
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
		{
			interactionTrigger.gameObject.SetActive(false);
			return true;
		}
		return false;
	}

	public override void OnEnable()
	{
		base.OnEnable();

		// On enable, a character out of time stays hidden, and one near death is shown only if
		// already met, placed straight at its near-death spot rather than walking there.
		if (timesUp())
		{
			gameObject.SetActive(false);
			return;
		}
		if (nearDeath())
		{
			if (!PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met)
			{
				gameObject.SetActive(false);
				return;
			}
			else
			{
				transform.position = nearDeathPos.transform.position;
			}
		}

		StartCoroutine(NPCBehaviour());
	}

	public bool SleepHours()
	{
		return false;
	}

	IEnumerator NPCBehaviour()
	{
		// Each pass idles while time is comfortable, then holds at the near-death spot; the pass
		// repeats if time rises again, and the loop is left only when time is up or the character
		// is near death and unmet.
		while (true)
		{
			if (!timesUp() && !nearDeath())
			{
				yield return null;
				while (!timesUp() && !nearDeath())
				{
					// Integer Random.Range excludes the upper bound, so each round makes 1 or 2
					// moves.
					int numberOfTimes = UnityEngine.Random.Range(1, 3);
					for (int i = 0; i < numberOfTimes; i++)
					{
						do
						{
							// Each branch draws its own roll from 0 to 2, so a pass can match
							// none; nextPosition then still equals lastPosition (both null on the
							// very first pick) and the do-while rolls again.
							if (UnityEngine.Random.Range(0, 3) == 0)
							{
								nextPosition = idlePos1;
								lookRightNext = lookRightPos1;
							}
							else if (UnityEngine.Random.Range(0, 3) == 1)
							{
								nextPosition = idlePos2;
								lookRightNext = lookRightPos2;
							}
							else if (UnityEngine.Random.Range(0, 3) == 2)
							{
								nextPosition = idlePos3;
								lookRightNext = lookRightPos3;
							}
						} while (nextPosition == lastPosition);

						lastPosition = nextPosition;
						yield return IdleCoroutine(nextPosition.position, lookRightNext);
						if (timesUp() || nearDeath())
							break;
					}
					if (timesUp() || nearDeath())
						break;
				}
				// Reached when time runs short; the condition above is now false, so the next pass
				// falls through to the near-death checks.
				continue;
			}

			if (nearDeath() && !timesUp() && PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met)
			{
				// Stopping then starting by name restarts the walking animation coroutine so only
				// one copy runs during the move.
				StopCoroutine("BasicAnimations");
				StartCoroutine("BasicAnimations");
				yield return MoveTo(nearDeathPos.transform.position);
				StopCoroutine("BasicAnimations");

				if (lookRightNearDeath)
					LookRight();
				else
					LookLeft();

				myAnimator.PlayAnimationLoop("Idle");

				// Holds here, checking once per game second; if the remaining time rises to 24 or
				// more, this ends and the outer loop returns to idling.
				while (nearDeath() && !timesUp())
					yield return gameTime.WaitForSeconds(1);
			}

			// Leaving the loop means walking away: either time ran out or the character reached
			// near death without ever being met.
			if (timesUp() || (nearDeath() && !PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met))
				break;
		}

		StopCoroutine("BasicAnimations");
		StartCoroutine("BasicAnimations");
		// Switched off before the walk so no conversation can start while the character leaves.
		interactionTrigger.gameObject.SetActive(false);

		for (int i = 0; i < finalWalkingPath.Length; i++)
		{
			yield return MoveTo(finalWalkingPath[i].transform.position);
		}
		yield return MoveTo(finalPos.transform.position);

		gameObject.SetActive(false);
	}

	IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
	{
		// Integer overload of Random.Range, so the pause is 2 or 3 seconds.
		float duration = UnityEngine.Random.Range(2, 4);

		StopCoroutine("BasicAnimations");
		StartCoroutine("BasicAnimations");
		yield return MoveTo(position);
		StopCoroutine("BasicAnimations");

		myAnimator.PlayAnimationLoop("Idle");

		float startingTime = Time.time;
		while (Time.time < startingTime + duration)
		{
			yield return gameTime.WaitForSeconds(0.3f);

			// A conversation freezes the idle timer, and afterwards the stored facing for this
			// spot is restored.
			if (duringInteraction)
			{
				while (duringInteraction)
					yield return gameTime.WaitForSeconds(0.3f);

				myAnimator.PlayAnimationLoop("Idle");

				if (lookRight)
					LookRight();
				else
					LookLeft();
				// Backdates the start by 2 seconds so only duration minus 2 remains: 1 second for
				// a 3-second pause, none for a 2-second one.
				startingTime = Time.time - 2;
			}

			if (timesUp() || nearDeath())
				break;
		}
	}

	public override void Interaction(PlayerInfo currentChar)
	{
		// Records which player drives menu navigation during the dialogue.
		TButtonNavigation.myPlayer = currentChar.playerNum;

		// Near death the character keeps its fixed facing.
		if (!nearDeath())
			FacePlayer();

		duringInteraction = true;

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

		// Uses the same 24-hour rule that placed the character to choose which conversation runs.
		if (nearDeath())
		{
			StartCoroutine("NearDeathDialogue");
		}
		else StartCoroutine("ShopInteraction");
	}

	public IEnumerator ShopInteraction()
	{
		duringInteraction = true;

		// Faces the player only when away from the near-death spot, since that spot has its own
		// fixed facing.
		if (Vector3.Distance(nearDeathPos.position, transform.position) > 0.1f)
			FacePlayer();

		// The portrait goes on the side opposite the direction the character faces.
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
			currentPortraitDirection = PortraitType.LeftPortrait;

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		// The first conversation marks the character as met, which lets it stay in view near
		// death; later visits get the "Hi2" greeting key.
		if (!PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met)
		{
			PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
		}
		else
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
	}

	public IEnumerator NearDeathDialogue()
	{
		// Setting met here keeps later enables showing the character near death instead of hiding
		// it.
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

		duringInteraction = true;

		if (Vector3.Distance(nearDeathPos.position, transform.position) > 0.3f)
			FacePlayer();

		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		// The second speaker's portrait sits on the side opposite the character's own.
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeathAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, flipPortrait, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
	}

	public IEnumerator AskedAbout()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
			currentPortraitDirection = PortraitType.LeftPortrait;

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		// Shows the line with the Sad expression, then closes the box and hands control back
		// through UnpauseGame.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		UnpauseGame();
	}

	public override IEnumerator MeteorDustGivenCoroutine()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
			currentPortraitDirection = PortraitType.LeftPortrait;

		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
		PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust");
		// Adds 25 to the hours stored in this character's data.
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;

		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity++;
		// The MaxHearts flag in player data means the chip reward runs only the first time
		// affinity is found at 4 or more here.
		if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return StartCoroutine(GiveItem("MerchantChip"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}

		UnpauseGame();
	}

	public override void UnpauseGame()
	{
		// While any popup is still open the interaction stays active, keeping idling paused and
		// the camera scripted.
		if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
		{
			base.UnpauseGame();
			duringInteraction = false;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		}
	}
}
