/*
 * Runs a shop NPC whose life depends on the remaining time reported by the Helpers singleton.
 * While time remains she walks a waypoint loop, sleeps at night, or rests at a near-death spot;
 * when time runs out she walks to a death position and deactivates herself. OnEnable places her
 * and starts NPCBehaviour, which re-checks nearDeath, timesUp and SleepHours between moves.
 * Interaction picks one of three dialogue coroutines, and gifts of meteor dust extend her time and
 * raise affinity. The behaviour loop and the dialogue code both use duringInteraction, sleeping
 * and interactedOnce.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class GrandmaNPC : StoreNPC
{
	/// <summary>
	/// Only one cog is shown at a time, chosen by AdjustCog from lookingRight: leftCog while
	/// looking right, rightCog otherwise. DisableMyRenderer hides both.
	/// </summary>
	public GameObject leftCog;
	public GameObject rightCog;

	/// <summary>
	/// Visited in array order on each awake pass, and the pass starts again from the first entry.
	/// </summary>
	public Transform[] walkingPath;
	public Transform nearDeathPosition;
	public Transform deathPosition;

	public Transform sleepPosition;
	public GameObject sleepParticles;

	/// <summary>
	/// Set only by StartSleeping and StopSleeping. The sleep loop uses it to wake her during a
	/// conversation, and ShopInteraction uses it to add the sleepy greeting.
	/// </summary>
	public bool sleeping;

	/// <summary>
	/// Set by ShopInteraction and never cleared in this class. Once true, SleepHours returns false,
	/// so she stops going to bed.
	/// </summary>
	public bool interactedOnce;

	/// <summary>
	/// Camera target for the third line of the cog tutorial.
	/// </summary>
	public Transform olgaHousePosition;

	/// <summary>
	/// True below 24, e.g. 23.5 gives true and 24 gives false. It is therefore also true once
	/// timesUp holds.
	/// </summary>
	public bool nearDeath ()
	{
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime ("GrandmaNPC") < 24) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// At zero or below, this call also hides the interaction trigger. Every condition that checks
	/// it can therefore switch the trigger off.
	/// </summary>
	public bool timesUp ()
	{
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime ("GrandmaNPC") <= 0) {
			interactionTrigger.gameObject.SetActive (false);
			return true;
		}

		return false;
	}

	public override void OnEnable ()
	{
		base.OnEnable ();

		// If her time is already over she disappears at once and no behaviour coroutine starts.
		if (timesUp ()) {
			gameObject.SetActive (false);
		} else {
			// Snaps her to her starting spot instead of making her walk there. Near death takes
			// priority over night.
			if (nearDeath ()) {
				transform.position = nearDeathPosition.transform.position;
			} else if (PseudoSingleton<Helpers>.instance.GetCurrentDayStage () == DayStages.Night) {
				transform.position = sleepPosition.transform.position;
			}

			StartCoroutine (NPCBehaviour ());
		}
	}

	/// <summary>
	/// An hour above 20 or below 5 counts as sleep time, e.g. 21 or 4 gives true, while 20 or 5
	/// gives false.
	/// </summary>
	public bool SleepHours ()
	{
		if (interactedOnce) {
			return false;
		}

		if (PseudoSingleton<Helpers>.instance.GetCurrentTimeData ().inGameHours > 20 || PseudoSingleton<Helpers>.instance.GetCurrentTimeData ().inGameHours < 5) {
			return true;
		} else {
			return false;
		}
	}

	IEnumerator NPCBehaviour ()
	{
		// Each pass takes one of two branches: the walk-or-sleep routine while healthy, or resting
		// in place while near death.
		while (!timesUp ()) {
			if (!timesUp () && !nearDeath ()) {
				// Guarantees at least one frame per pass, so an empty walkingPath cannot make this
				// loop spin within a single frame.
				yield return null;

				if (!SleepHours ()) {
					foreach (Transform t in walkingPath) {
						// BasicAnimations is started and stopped by name, because StopCoroutine
						// with a string only stops coroutines that were started with the same
						// string.
						StopCoroutine ("BasicAnimations");
						StartCoroutine ("BasicAnimations");

						yield return MoveTo (t.transform.position);
						yield return gameTime.WaitForSeconds (2d);

						// Checked after each waypoint's 2-second pause, so a change of state takes
						// effect after at most one move.
						if (nearDeath () || timesUp () || (SleepHours ())) {
							break;
						}
					}
				} else {
					StopCoroutine ("BasicAnimations");
					StartCoroutine ("BasicAnimations");
					yield return MoveTo (sleepPosition.position);

					StartSleeping ();
					// Polled every 0.2 seconds of game time. A conversation wakes her, and she
					// lies down again once it ends.
					while (SleepHours ()) {
						yield return gameTime.WaitForSeconds (0.2f);

						if (sleeping && duringInteraction) {
							StopSleeping ();
						}
						if (!sleeping && !duringInteraction) {
							StartSleeping ();
						}

						// Leaves the sleep loop when her time becomes critical, so the outer loop
						// can switch to the near-death branch.
						if (nearDeath () || timesUp ()) {
							StopSleeping ();
							break;
						}
					}
				}

				// Runs after both the walk branch and the sleep branch, so each pass ends in Idle
				// with the particles off.
				StopSleeping ();
			} else if (nearDeath () && !timesUp ()) {
				StopCoroutine ("BasicAnimations");
				StartCoroutine ("BasicAnimations");
				yield return MoveTo (nearDeathPosition.transform.position);
				// Stops the walking animation so the Resting loop is not overridden.
				StopCoroutine ("BasicAnimations");

				LookLeft ();
				myAnimator.PlayAnimationLoop ("Resting");

				// Waits in 1-second steps until a gift lifts her back to 24 or more, or until her
				// time runs out.
				while (nearDeath () && !timesUp ()) {
					yield return gameTime.WaitForSeconds (1d);
				}
			}
		}

		StopCoroutine ("BasicAnimations");
		StartCoroutine ("BasicAnimations");
		// Disabled before the final walk so nobody can start a conversation on the way.
		// Deactivating the object also ends this coroutine.
		interactionTrigger.gameObject.SetActive (false);
		yield return MoveTo (deathPosition.transform.position);
		gameObject.SetActive (false); //Death
	}

	/// <summary>
	/// Always faces left while sleeping, which also swaps the cogs through the LookLeft override.
	/// </summary>
	public void StartSleeping ()
	{
		LookLeft ();
		sleepParticles.gameObject.SetActive (true);
		StopCoroutine ("BasicAnimations");
		myAnimator.PlayAnimationLoop ("Resting");
		sleeping = true;
	}

	public void StopSleeping ()
	{
		sleepParticles.gameObject.SetActive (false);
		StopCoroutine ("BasicAnimations");
		myAnimator.PlayAnimationLoop ("Idle");
		sleeping = false;
	}

	public override void LookRight ()
	{
		base.LookRight ();

		AdjustCog ();
	}

	public override void LookLeft ()
	{
		base.LookLeft ();

		AdjustCog ();
	}

	public override void DisableMyRenderer ()
	{
		base.DisableMyRenderer ();

		leftCog.gameObject.SetActive (false);
		rightCog.gameObject.SetActive (false);
		myPhysics.shadowSprite.gameObject.SetActive (false);
	}

	/// <summary>
	/// Each SetActive happens only when the current state differs from the state wanted.
	/// </summary>
	public void AdjustCog ()
	{
		if (lookingRight) {
			if (!leftCog.gameObject.activeInHierarchy) {
				leftCog.gameObject.SetActive (true);
			}

			if (rightCog.gameObject.activeInHierarchy) {
				rightCog.gameObject.SetActive (false);
			}
		} else {
			if (!rightCog.gameObject.activeInHierarchy) {
				rightCog.gameObject.SetActive (true);
			}

			if (leftCog.gameObject.activeInHierarchy) {
				leftCog.gameObject.SetActive (false);
			}
		}
	}

	public override void Interaction (PlayerInfo currentChar)
	{
		// Records which player drives menu navigation during this conversation.
		TButtonNavigation.myPlayer = currentChar.playerNum;
		// Near death she stays facing her resting direction.
		if (!nearDeath ()) {
			FacePlayer ();
		}

		duringInteraction = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

		PseudoSingleton<Helpers>.instance.GetNPCData (npcName).met = true;

		// Near-death dialogue wins. The tutorial runs only if its flag is absent and neither
		// player has any buffs; otherwise the shop opens.
		if (nearDeath ()) {
			StartCoroutine ("NearDeathDialogue");
		} else if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("CogsTutorial") && PseudoSingleton<Helpers>.instance.GetPlayerData ().p1Buffs.Count == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData ().p2Buffs.Count == 0) {
			StartCoroutine ("CogTutorial");
		} else {
			StartCoroutine ("ShopInteraction");
		}
	}

	public IEnumerator ShopInteraction ()
	{
		dontFlipShopPortrait = true;

		duringInteraction = true;
		// Within 0.3 units of the near-death spot she keeps her resting direction.
		if (Vector3.Distance (nearDeathPosition.transform.position, transform.position) > 0.3f) {
			FacePlayer ();
		}

		// The portrait goes on the side opposite her facing: looking right gives a left portrait.
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight) {
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers (false);
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));

		if (sleeping) {
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "HiSleep", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		}

		// Set before any greeting. From here SleepHours is false, so the sleep loop ends on its
		// next poll and she will not go back to sleep.
		interactedOnce = true;
		// The friendly greeting needs affinity of at least 2 and a recorded dust gift.
		if (PseudoSingleton<Helpers>.instance.GetNPCData (npcName).affinity >= 2 && PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("gaveDustTo" + npcName)) {
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "HiFriend", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		}

		// The choices dialogue is left open; this coroutine neither closes the box nor unpauses.
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
	}

	public IEnumerator NearDeathDialogue ()
	{
		duringInteraction = true;
		if (Vector3.Distance (nearDeathPosition.transform.position, transform.position) > 0.3f) {
			FacePlayer ();
		}

		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight) {
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers (false);
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
	}

	public IEnumerator AskedAbout ()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight) {
			currentPortraitDirection = PortraitType.LeftPortrait;
		}

		// Opens, shows and closes its own box, then hands control back through UnpauseGame.
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());
		UnpauseGame ();
	}

	public override IEnumerator MeteorDustGivenCoroutine ()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		// Alma's portrait always goes on the side opposite the NPC's portrait.
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
		if (lookingRight) {
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}

		AudioController.Play (PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		// The gift flag is added only once, however many times dust is given.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("gaveDustTo" + npcName)) {
			PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("gaveDustTo" + npcName);
		}

		PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement ("GiveDust");
		PseudoSingleton<Helpers>.instance.ConsumeItem ("MeteorDust", 1);
		// Each gift adds 25 to her remaining hours and 1 to affinity. For example, 10 hours become
		// 35, which lifts her out of nearDeath because 35 is at least 24.
		PseudoSingleton<Helpers>.instance.GetNPCData (npcName).remainingHours += 25;
		PseudoSingleton<Helpers>.instance.GetNPCData (npcName).affinity += 1;
		// The MaxHearts flag makes the special-item scene play only once, the first time affinity
		// is at 4 or more.
		if (PseudoSingleton<Helpers>.instance.GetNPCData (npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains ("MaxHearts" + npcName)) {
			PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("MaxHearts" + npcName);

			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "SpecialItemAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad", true, false));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "SpecialItem2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
			yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

			yield return GiveItem ("CogChip");
		}

		UnpauseGame ();
	}

	public override void UnpauseGame ()
	{
		// Releases the game only when no popups remain. Otherwise duringInteraction stays true and
		// the camera stays scripted.
		if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0) {
			base.UnpauseGame ();
			duringInteraction = false;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		}
	}

	public IEnumerator CogTutorial ()
	{
		// The flag is added first, so Interaction will not choose the tutorial again even if this
		// sequence is cut short.
		PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add ("CogsTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode ();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers (false);
		// The time scale is set back to 1 after each cutscene and popup step.
		Time.timeScale = 1f;
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
		if (lookingRight) {
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}

		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "1", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		// Menu navigation goes back to player 0 before the item popups are shown.
		TButtonNavigation.myPlayer = 0;
		PseudoSingleton<Helpers>.instance.AddPlayerItem ("AttackCog", 1, false, true);
		PseudoSingleton<Helpers>.instance.AddPlayerItem ("DefenseCog", 1, false, true);
		string endMessageText = PseudoSingleton<Helpers>.instance.GetNewItemText ("AttackCog", true);
		AudioController.Play (PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		PseudoSingleton<PopupManager>.instance.MessagePopup (transform.transform.gameObject, endMessageText, false);

		// Waits until the popup is dismissed before showing the next item.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
			yield return null;
		}

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode ();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers (false);
		Time.timeScale = 1f;
		endMessageText = PseudoSingleton<Helpers>.instance.GetNewItemText ("DefenseCog", true);
		AudioController.Play (PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		PseudoSingleton<PopupManager>.instance.MessagePopup (transform.transform.gameObject, endMessageText, false);

		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
			yield return null;
		}

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode ();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers (false);
		Time.timeScale = 1f;
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.transform.position;
		// Pans the camera to the clamped house position, pulled back 15 units on z. The 1.5-second
		// wait matches the tween length, so the dialogue starts once the camera arrives.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (PseudoSingleton<CameraSystem>.instance.ClampPosition (olgaHousePosition.position) + (Vector3.forward * -15f), 1.5f).SetEase (Ease.InOutSine);
		yield return gameTime.WaitForSeconds (1.5f);
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "3", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (originalCameraPosition, 1.5f).SetEase (Ease.InOutSine); //Let it go to invalid positions
		yield return gameTime.WaitForSeconds (1.5f);
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox (transform.position));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.ShowDialogue (npcName, "3Alma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false));
		yield return StartCoroutine (PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox ());

		// Hands the camera and the player back only after the last line has closed.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		duringInteraction = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode ();
		Time.timeScale = 1f;

		// The on-screen tutorial is skipped if player 1 already has an active buff.
		foreach (PlayerBuffs pb in PseudoSingleton<Helpers>.instance.GetPlayerData ().p1Buffs) {
			if (pb.active) {
				yield break;
			}
		}
	
		// After a 0.4-second delay, this is checked every frame. The tutorial is hidden early once
		// a player 1 buff is active or a dialogue box opens. Both checks sit inside the buff loop,
		// so with no player 1 buffs neither check runs and the tutorial stays until
		// TutorialController clears shown.
		PseudoSingleton<TutorialController>.instance.ShowTutorial ("CogsTutorial", 12f);
		yield return gameTime.WaitForSeconds (.4f);
		while (PseudoSingleton<TutorialController>.instance.shown) {
			foreach (PlayerBuffs pb in PseudoSingleton<Helpers>.instance.GetPlayerData ().p1Buffs) {
				if (pb.active || PseudoSingleton<DialogueSystem>.instance.boxTransform.gameObject.activeInHierarchy) {
					PseudoSingleton<TutorialController>.instance.HideTutorial (true);
					yield break;
				}
			}
		
			yield return null;
		}
	}
}
