/*
 * Runs the first-meeting version of Tobias in two places told apart by isGarden. In the garden he
 * leaves after the first in-game day; in the pet shop he stays. OnEnable hides him once the
 * meeting is over or can no longer happen, and otherwise starts NPCBehaviour. That coroutine
 * wanders between three idle points through IdleCoroutine until FirstDayPassed turns true, then
 * walks him out along two path points. Interaction marks him met and starts TobiasDialogue1, whose
 * closing transition swaps in the regular Tobias and his arm (shop) or just hides this object
 * (garden).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;

public class TobiasNPCPart1 : StoreNPC
{
	public Transform idlePosition1;
	public Transform idlePosition2;
	public Transform idlePosition3;
	/// <summary>
	/// Walked to in order, endPath1 then endPath2, before the garden Tobias disables himself.
	/// </summary>
	public Transform endPath1;
	public Transform endPath2;
	/// <summary>
	/// Camera target for the garden pan in TobiasDialogue1, offset 15 units along negative z and
	/// clamped by the camera system.
	/// </summary>
	public Transform petShopLocation;

	/// <summary>
	/// Hidden when the meeting dialogue begins.
	/// </summary>
	public GameObject emotionBalloon;

	public bool isGarden;

	/// <summary>
	/// The regular Tobias and his arm, enabled at the end of the shop meeting.
	/// </summary>
	public GameObject tobiasNPC;
	public GameObject tobiasArm;

	private Transform nextPosition;
	private Transform lastPosition;
	private bool lookRightNext;

	public override void OnEnable()
	{
		base.OnEnable();

		StopCoroutine ("FollowPlayerWithEye");

		if (timesUp ())
		{	
			gameObject.SetActive (false);
		}

		// Any of these means the meeting is over or can no longer happen: the garden day has
		// passed, he was met, or the player has rescued a dog.
		if (FirstDayPassed () || PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met || PlayerHasDog ())
		{
			gameObject.SetActive (false);
		}

		// The shop copy writes VisitedPetShop, so after a shop visit the garden copy stays hidden.
		if (isGarden && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains ("VisitedPetShop"))
		{
			gameObject.SetActive (false);
		}

		StartCoroutine(NPCBehaviour());
	}

	public bool FirstDayPassed ()
	{
		// Only the garden copy has a deadline; the shop copy always gets false and so wanders
		// without end.
		if (!isGarden)
		{
			return false;
		}

		// Example: inGameDays 1 returns false, 2 returns true.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameDays > 1)
		{	
			return true;
		}

		return false;
	}

	/// <summary>
	/// True as soon as any dog is rescued, whatever its ID.
	/// </summary>
	public bool PlayerHasDog ()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs == null)
		{
			return false;
		}
			
		foreach (PlayerDogData dog in PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs)
		{			
			if (dog.rescued)
			{
				return true;
			}
		}

		return false;
	}

	IEnumerator NPCBehaviour()
	{
		// Only the shop copy records the visit, which later hides the garden copy in OnEnable.
		if (!isGarden && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains ("VisitedPetShop"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add ("VisitedPetShop");
		}

		while (true)
		{
			if (!FirstDayPassed ())
			{
				yield return null;

				while (!FirstDayPassed ())
				{
					// Exclusive upper bound, so 1 or 2 walks happen per batch. Point selection
					// draws a fresh number per branch, as in TobiasNPC, and repeats until the pick
					// differs from the last point.
					int numberOfTimes = Random.Range (1, 3);

					for (int i = 0; i < numberOfTimes; i++)
					{
						while (nextPosition == lastPosition)
						{
							if (Random.Range (0, 3) == 0)
							{
								nextPosition = idlePosition1;
								lookRightNext = false;
							}
							else if (Random.Range (0, 3) == 1)
							{
								nextPosition = idlePosition2;
								lookRightNext = true;
							}
							else if (Random.Range (0, 3) == 2)
							{
								nextPosition = idlePosition3;
								lookRightNext = false;
							}
						}

						lastPosition = nextPosition;

						yield return IdleCoroutine (nextPosition.position, lookRightNext);

						// Both breaks let the day change end the wandering right after the current
						// idle instead of after the whole batch.
						if (FirstDayPassed ())
						{
							break;
						}
					}

					if (FirstDayPassed ())
					{
						break;
					}
				}
			}

			// Only the garden copy gets here: it walks both path points with the walk animation
			// and then deactivates, which also stops this coroutine.
			if (FirstDayPassed ())
			{
				StopCoroutine ("BasicAnimations");
				StartCoroutine ("BasicAnimations");
				yield return MoveTo (endPath1.transform.position);
				yield return MoveTo (endPath2.transform.position);
				StopCoroutine ("BasicAnimations");

				gameObject.SetActive (false);
			}
		}
	}

	IEnumerator IdleCoroutine (Vector3 position, bool lookRight)
	{
		// 2 or 3 seconds, from the integer overload.
		float duration = Random.Range (2, 4);

		StopCoroutine ("BasicAnimations");
		StartCoroutine ("BasicAnimations");
		yield return MoveTo (position);
		StopCoroutine ("BasicAnimations");
	
		if (position != idlePosition3.position)
		{
			if (lookRight)
			{
				LookRight ();
			}
			else
			{
				LookLeft ();
			}
		}

		myAnimator.PlayAnimationLoop ("Idle");

		float startingTime = Time.time;
		while (Time.time < startingTime + duration)
		{
			yield return gameTime.WaitForSeconds (0.3f);

			if (duringInteraction)
			{
				while (duringInteraction)
				{
					yield return gameTime.WaitForSeconds (0.3f);
				}

				myAnimator.PlayAnimationLoop ("Idle");

				if (lookRight)
				{
					LookRight ();
				}
				else
				{
					LookLeft ();
				}

				// After a talk, about duration minus 2 seconds of idling are left: 1 second when
				// duration is 3, none when it is 2.
				startingTime = Time.time - 2f;
			}

			// Ends the idle early once the first day has passed, so NPCBehaviour can start the
			// exit walk.
			if (FirstDayPassed ())
			{
				break;
			}
		}
	}

	public bool timesUp ()
	{
		// Also disables the interaction trigger when no time remains.
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime (npcName) <= 0)
		{
			interactionTrigger.gameObject.SetActive (false);
			return true;
		}

		return false;
	}

	public override void Interaction(PlayerInfo currentChar)
	{
		TButtonNavigation.myPlayer = currentChar.playerNum;
		FacePlayer();
		duringInteraction = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

		// Once met, OnEnable here and TobiasSpawnController no longer show this first-meeting
		// copy.
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

		StartCoroutine("TobiasDialogue1");
	}

	// --------------------------------------------------------
	//                        Dialogue
	// --------------------------------------------------------

	public IEnumerator TobiasDialogue1()
	{
		duringInteraction = true;

		FacePlayer ();

		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;

		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}

		// Turning off the trigger keeps the meeting from starting again while it plays.
		interactionTrigger.gameObject.SetActive (false);

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers ();

		emotionBalloon.gameObject.SetActive (false);

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Tobias", gameObject, currentPortraitDirection, portraitPrefab, "Surprised", true, false, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Alma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Tobias2", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, false, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		// Captured before the pan so the camera can be moved back after Tobias3.
		Vector3 cameraStartPosition = PseudoSingleton<CameraSystem>.instance.transform.position;

		if (isGarden)
		{
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			// In the garden the camera glides over 1.5 seconds toward the pet shop; the 2-second
			// wait lets the tween finish before the next line.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (PseudoSingleton<CameraSystem>.instance.ClampPosition (petShopLocation.position + Vector3.forward * -15f), 1.5f).SetEase (Ease.InOutSine);
			yield return gameTime.WaitForSeconds (2);
		}

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Tobias3", gameObject, currentPortraitDirection, portraitPrefab, "Worried", true, false, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		if (isGarden)
		{
			// The camera returns over 1.25 seconds; waiting 1.5 seconds keeps the dialogue from
			// opening mid-move.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (cameraStartPosition, 1.25f).SetEase (Ease.InOutSine);
			yield return gameTime.WaitForSeconds (1.5f);
		}

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Tobias4", gameObject, currentPortraitDirection, portraitPrefab, "Cry", true, false, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Alma2", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Tobias5", gameObject, currentPortraitDirection, portraitPrefab, "Tired", true, false, false, "", 0));

		// Garden and shop copies end the meeting with different closing lines.
		if (isGarden)
		{
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Tobias6", gameObject, currentPortraitDirection, portraitPrefab, "Tired", true, false, false, "", 0));
		}
		else
		{
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasMeet", "Tobias6Alt", gameObject, currentPortraitDirection, portraitPrefab, "Tired", true, false, false, "", 0));
		}

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());
		// The swap below happens while the transition covers the screen. The game is unpaused and
		// this Tobias's animator object is hidden; in the shop, the regular Tobias and his arm are
		// enabled before the transition out.
		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn (AxisDirections.MIDDLE);

		UnpauseGame ();
		myAnimator.gameObject.SetActive (false);

		if (!isGarden)
		{
			tobiasNPC.gameObject.SetActive (true);
			tobiasArm.gameObject.SetActive (true);
		}

		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut (AxisDirections.MIDDLE);

		// Deactivating ends this coroutine as well.
		gameObject.SetActive (false);
	}

	public override void UnpauseGame()
	{
		// Same release steps as the regular Tobias: cutscene mode off, base unpause, idle loop
		// resumed and camera control returned.
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode ();

		base.UnpauseGame ();
		duringInteraction = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
	}
}
