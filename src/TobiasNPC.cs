/*
 * Runs the regular pet shop version of Tobias. He idles forever between three set points, and he
 * talks when a player interacts or hands over meteor dust. NPCBehaviour drives IdleCoroutine,
 * which holds still while the shared duringInteraction flag is set. Interaction sets that flag and
 * starts TobiasDialogue1, and UnpauseGame clears it so idling resumes. TobiasDialogue1 does not
 * close the dialogue box. AskedAboutProject1, AskedAboutProject2 and MeteorDustGivenCoroutine each
 * close it and end with UnpauseGame. Progress is kept as strings in player data and as NPC data
 * fields read through Helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;

public class TobiasNPC : StoreNPC
{
	/// <summary>
	/// Idle points picked at random by NPCBehaviour; at idlePosition3 no facing is forced, so he
	/// keeps the direction he walked in.
	/// </summary>
	public Transform idlePosition1;
	public Transform idlePosition2;
	public Transform idlePosition3;

	public GameObject exclamationSign;

	/// <summary>
	/// nextPosition and lastPosition start out null and equal, so the first pass of NPCBehaviour
	/// always picks a point; lookRightNext holds the facing that goes with that pick.
	/// </summary>
	private Transform nextPosition;
	private Transform lastPosition;
	private bool lookRightNext;

	public override void OnEnable()
	{
		base.OnEnable();

		// Stops the eye-tracking coroutine by name; a string-based StopCoroutine only stops
		// instances started with the same string.
		StopCoroutine ("FollowPlayerWithEye");

		// timesUp also disables the interaction trigger when the NPC has no remaining time.
		if (timesUp ())
		{	
			gameObject.SetActive (false);
		}

		StartCoroutine(NPCBehaviour());
	}

	IEnumerator NPCBehaviour()
	{
		// Records the pet shop visit once; the Contains check keeps the string from being added
		// again on every enable.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains ("VisitedPetShop"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add ("VisitedPetShop");
		}

		while (true)
		{
			// Each branch draws its own number, so one pass picks point 1 with chance 1/3, point 2
			// with 2/9, point 3 with 4/27, and otherwise leaves nextPosition unchanged. The loop
			// repeats until the pick differs from the last point, so the same idle point is never
			// used twice in a row.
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

			// Remembered so the next round excludes this point.
			lastPosition = nextPosition;

			yield return IdleCoroutine (nextPosition.position, lookRightNext);
		}
	}

	IEnumerator IdleCoroutine (Vector3 position, bool lookRight)
	{
		// Integer overload with an exclusive upper bound, so the idle lasts 2 or 3 seconds.
		float duration = Random.Range (2, 4);

		// Stopping before starting keeps a single walk-animation coroutine running; it is stopped
		// again on arrival so the Idle loop can take over.
		StopCoroutine ("BasicAnimations");
		StartCoroutine ("BasicAnimations");
		yield return MoveTo (position);
		StopCoroutine ("BasicAnimations");

		// Compares world positions rather than transforms; at idlePosition3 the facing from the
		// walk is kept.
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

		// Time.time measures the idle span, while each step waits 0.3 seconds through gameTime.
		float startingTime = Time.time;
		while (Time.time < startingTime + duration)
		{
			yield return gameTime.WaitForSeconds (0.3f);

			// While a conversation runs the idle clock is held; afterwards Idle and the facing are
			// restored, since Interaction calls FacePlayer and may have turned him.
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

				// Leaves duration minus 2 seconds of idling after a conversation: with duration 3,
				// about one more second; with duration 2, the loop ends at its next check.
				startingTime = Time.time - 2f;
			}
		}
	}

	/// <summary>
	/// Returns true when Helpers reports zero or less remaining time for npcName, and disables the
	/// interaction trigger as a side effect so he can no longer be talked to.
	/// </summary>
	public bool timesUp ()
	{
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime (npcName) <= 0)
		{
			interactionTrigger.gameObject.SetActive (false);
			return true;
		}

		return false;
	}

	public override void Interaction(PlayerInfo currentChar)
	{
		// Records which player's input drives the dialogue buttons.
		TButtonNavigation.myPlayer = currentChar.playerNum;
		FacePlayer();
		// Setting duringInteraction holds IdleCoroutine in place until UnpauseGame clears it.
		duringInteraction = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

		StartCoroutine("TobiasDialogue1");
	}

	/// <summary>
	/// Counts rescued dogs, skipping the one with dogID 4, and returns 0 when the dog list is null.
	/// Example: dogs 1, 2 and 4 rescued and dog 3 not gives 2.
	/// </summary>
	public int NumberOfDogsRescued ()
	{
		int count = 0;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs == null)
		{
			return 0;
		}

		foreach (PlayerDogData dog in PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs)
		{
			if (dog.dogID != 4)
			{
				if (dog.rescued)
				{
					count++;
				}
			}
		}

		return count;
	}

	// --------------------------------------------------------
	//                        Dialogue
	// --------------------------------------------------------

	public IEnumerator TobiasDialogue1()
	{
		duringInteraction = true;

		FacePlayer ();

		// His portrait goes on the side opposite his facing: facing right puts it on the left.
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;

		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		// Players are halted before the box opens so no one moves during the talk.
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers ();
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasNPC", "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, false, false, "", 0));

		// With fewer than four rescued dogs (dog 4 not counted), an extra line about finding dogs
		// is shown.
		if (NumberOfDogsRescued () < 4)
		{
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasNPC", "FindingDogs", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, false, false, "", 0));
		}

		// The TobiasExplainedAboutArm flag chooses between the two project lines. The box stays
		// open here; AskedAboutProject1 and AskedAboutProject2 are the methods that close it and
		// call UnpauseGame.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("TobiasExplainedAboutArm"))
		{
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasNPC", "Project1", gameObject, currentPortraitDirection, portraitPrefab, "Worried", true, false, false, "", 0));
		}
		else
		{
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue ("TobiasNPC", "Project2", gameObject, currentPortraitDirection, portraitPrefab, "Worried", true, false, false, "", 0));
		}
	}

	public IEnumerator AskedAboutProject1()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;

		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		// Marks the arm as explained, so later talks through TobiasDialogue1 show Project2.
		PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("TobiasExplainedAboutArm");

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project1Explain", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project1Explain2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project1Explain3", gameObject, currentPortraitDirection, portraitPrefab, "Cry", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project1Explain4", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project1Explain5", gameObject, currentPortraitDirection, portraitPrefab, "Worried", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project1Explain6", gameObject, currentPortraitDirection, portraitPrefab, "Happy", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		// Releases the player, the camera and the idle loop after the six lines.
		UnpauseGame ();
	}

	public IEnumerator AskedAboutProject2()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;

		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		// Adds the flag only when it is missing, so this path also switches later talks to
		// Project2.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("TobiasExplainedAboutArm"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("TobiasExplainedAboutArm");
		}

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project2Explain", gameObject, currentPortraitDirection, portraitPrefab, "Worried", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "Project2Explain2", gameObject, currentPortraitDirection, portraitPrefab, "Happy", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		UnpauseGame ();
	}

	public override void UnpauseGame()
	{
		// Leaves cutscene mode before the base unpause, then clears duringInteraction so
		// IdleCoroutine resumes, and hands camera control back.
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode ();

		base.UnpauseGame ();
		duringInteraction = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
	}

	public override IEnumerator MeteorDustGivenCoroutine ()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		// Alma's portrait goes on the side opposite to Tobias's.
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;

		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}

		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Worried", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "MeteorDustAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "MeteorDust2", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, "", 0));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		// Rewards apply only after the dialogue box has closed: one MeteorDust is consumed, 25
		// hours are added to his remaining time and affinity rises by one.
		PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement ("GiveDust");
		PseudoSingleton<Helpers>.instance.ConsumeItem ("MeteorDust", 1);
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity ++;

		// The MaxHearts flag is written before the special dialogue, so the DogChip is given once.
		// Raising affinity from 3 to 4 triggers it, while later gifts at 5 or more find the flag
		// and skip it.
		if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4)
		{
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add ("MaxHearts" + npcName);

				yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
				yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, "", 0));
				yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());
				yield return StartCoroutine (GiveItem ("DogChip"));
			}
		}

		// Reached on both the plain and the special-item path, so the gift always ends with
		// control handed back.
		UnpauseGame ();
	}
}
