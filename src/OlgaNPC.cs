/*
 * Runs a town NPC's routine and dialogue as coroutines, based on her remaining hours, the in-game
 * clock and story flags stored in the player data's string list. OnEnable picks a starting state:
 * the meteor-shard crafting scene, the near-death pose, or NPCBehaviour, an endless loop that
 * moves through a near-death phase, an awake work phase (idle, fix left, fix right) and a sleep
 * phase. The checks nearDeath, timesUp and SleepHours are re-run after each step, so a phase is
 * left soon after the state changes. Interaction picks one of three dialogue coroutines, and the
 * routines poll duringInteraction to pause while a conversation runs. Giving meteor dust adds
 * hours and affinity, and at affinity 4 unlocks a one-time gift.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class OlgaNPC : NPCCharacter
{
    /// <summary>
    /// Static, so it is shared by every instance; when set, OlgaDialogue swaps the greetings for
    /// the sad line and always ends on the choices menu.
    /// </summary>
    public static bool superSad;
    public bool sleeping;
	public Transform idlePosition;
	public Transform fixingLeftPosition;
	public Transform fixingRightPosition;
	public Transform sleepPathPosition;
	public Transform nearDeathPosition;
    public Transform sleepPosition;
    public GameObject sleepParticles;
    /// <summary>
    /// When true, SleepHours returns false, so the NPC never enters the sleep phase.
    /// </summary>
    public bool dontSleep;
	/// <summary>
	/// True when fewer than 24 hours remain and time is passing. For example, 10 hours left gives
	/// true, 30 gives false. While LevelController.dontPassTime is set (OnEnable sets it in the
	/// shard case), this returns false whatever the hours.
	/// </summary>
	public bool nearDeath()
	{
		//You can add more conditions here like if you have low energy, or if you need to sleep
		if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") < 24 && !PseudoSingleton<LevelController>.instance.dontPassTime)
		{
		return true;
		}
		else
		{
		return false;
		}
	}

	/// <summary>
	/// True once remaining hours reach 0 or below. It also hides the interaction trigger each time
	/// it returns true, so any caller that polls it has that side effect.
	/// </summary>
	public bool timesUp()
	{
		//You can add more conditions here like if you have low energy, or if you need to sleep
		if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") <= 0)
		{
			interactionTrigger.gameObject.SetActive(false);
			return true;
		}
		else
		{
		return false;
		}
	}

	/// <summary>
	/// Static reference to the active NPC object. It is set in OnEnable and cleared in OnDisable,
	/// so it is null while she is disabled.
	/// </summary>
	public static GameObject instance;
	public Transform craftingTableCamera;

	public GameObject noteObject;
	public GameObject collectedMeteorShardsCutsceneTrigger;
	/// <summary>
	/// Set when she is waiting next to the furnace; Interaction then sends every talk to
	/// MeteorBladeCraftDialogue.
	/// </summary>
	public bool waitingForMeteorBladeCraft;

	

	public GameObject furnaceObject;
	/// <summary>
	/// Only ever set to true in this class. Once she has been spoken to, SleepHours returns false
	/// for the rest of this object's life and the greeting lines are skipped.
	/// </summary>
	private bool alreadyInteracted;
	public GameObject shopPopupPrefab;
	public GameObject blacksmithNPC;
	/// <summary>
	/// The early returns below skip base.OnEnable and NPCBehaviour, so in the shard and note cases
	/// the normal routine never starts.
	/// </summary>
	public override void OnEnable()
	{
		instance = gameObject;
		// With 5 or more shards and no crafted weapon, the clock is frozen and the furnace shown.
		// The frozen clock also makes nearDeath false.
		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") >= 5 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"))
		{
			PseudoSingleton<LevelController>.instance.dontPassTime = true;
			furnaceObject.gameObject.SetActive(true);
		}
		// A note left on an earlier visit takes priority: she is replaced by the note and the
		// cutscene trigger, and deactivating herself runs OnDisable, which clears instance.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("OlgaLeftNote"))
		{
			collectedMeteorShardsCutsceneTrigger.gameObject.SetActive(true);
			noteObject.gameObject.SetActive(true);
			gameObject.SetActive(false);
			return;
		}
		Debug.Log("Number of shards = " + PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard"));
		Debug.Log("Crafted  = " + PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"));

		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") >= 5 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"))
		{
			// With fewer than 2 hours left she leaves instead of waiting. The flag is added only
			// once, so the check above catches every later enable.
			if(PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours < 2)
			{
				if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("OlgaLeftNote"))
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("OlgaLeftNote");
				}
				PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
				collectedMeteorShardsCutsceneTrigger.gameObject.SetActive(true);
				noteObject.gameObject.SetActive(true);
				gameObject.SetActive(false);
				return;
			}
			else
			{
				// With 2 or more hours left she stays idle and waits for the player to trigger the
				// crafting conversation.
				collectedMeteorShardsCutsceneTrigger.gameObject.SetActive(true);
				waitingForMeteorBladeCraft = true;
				myAnimator.PlayAnimationLoop("Idle");
			return;	
			}
		}

		base.OnEnable();
		
		// When time has run out she is posed near death, at the sleep path spot if the player data
		// holds the "<npcName>unsighted" flag and at the near-death spot otherwise. This branch
		// returns before NPCBehaviour starts.
		if(timesUp())
		{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(npcName + "unsighted"))
		{
			transform.position = sleepPathPosition.transform.position;
		}
		else
		{
			transform.position = nearDeathPosition.position;
		}
		myAnimator.PlayAnimationLoop("NearDeath");
		LookRight();
		StartCoroutine(WaitForTransformation());
		return;
		}

		

		// Snaps her straight to the spot that matches the current state, so she does not visibly
		// walk there on load. NPCBehaviour then takes over from that position.
		if(nearDeath())
		{
		transform.position = nearDeathPosition.transform.position;
		}
		else
		if(SleepHours())
		{
		transform.position = sleepPosition.transform.position;
		}
		StartCoroutine(NPCBehaviour());
	}

	/// <summary>
	/// The outer loop never exits on its own. The only exit is the yield break after the
	/// transformation cutscene.
	/// </summary>
	IEnumerator NPCBehaviour()
	{
		while(true)
		{
		// Near-death phase. She walks to the near-death spot, plays the pose, and polls each
		// second until her hours change. If hours are added (for example by meteor dust) and she
		// is no longer near death, she is woken and the loop re-checks.
		while(nearDeath() || timesUp())
		{
			if(nearDeath() && !timesUp())
			{
			// StopCoroutine with a string only stops coroutines started with the same string,
			// which is why BasicAnimations is always started by name. Restarting it here resets
			// the walking animation before MoveTo.
			StopCoroutine("BasicAnimations");
			StartCoroutine("BasicAnimations");
			yield return MoveTo(nearDeathPosition.transform.position);
			StopCoroutine("BasicAnimations");
			LookRight();
			myAnimator.PlayAnimationLoop("NearDeath");
			while(nearDeath() && !timesUp())
			{
				yield return gameTime.WaitForSeconds(1);
			}
			if(!nearDeath() && !timesUp())
			{
				StopSleeping();
				yield return gameTime.WaitForSeconds(1);
			}
			}
			// Reached when hours hit 0 while near death or on entry. The transformation plays once
			// and the whole behaviour ends.
			if(timesUp())
			//Do her transformation
			{
				yield return TransformationCutscene();
				yield break;
			}
		}
		// Waits one frame between phases, so the outer loop never spins within a single frame.
		yield return null;
		while(!SleepHours() && !timesUp() && !nearDeath())
		{
			// The integer overload excludes the upper bound, so the result is 0 to 3. Once the
			// HeadquartersCutscene flag is set, 1, 2 and 3 pick a two-step routine, and 0 falls
			// through to the default three-step one.
			int randomNumber = Random.Range(0, 4);
			if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HeadquartersCutscene") && randomNumber != 0)
			{
				if(randomNumber == 1)
				{
					yield return FixLeftCoroutine();
					//Once She's done fixing she waits a little bit
					if(SleepHours() || timesUp() || nearDeath()) break;
					yield return IdleCoroutine();
					if(SleepHours() || timesUp()) break;
					if(nearDeath()) break;
				}
				else
				if(randomNumber == 2)
				{
					yield return FixRightCoroutine();
					//Once She's done fixing she waits a little bit
					if(SleepHours() || timesUp() || nearDeath()) break;
					yield return FixLeftCoroutine();
					if(SleepHours() || timesUp()) break;
					if(nearDeath()) break;
				}
				else
				if(randomNumber == 3)
				{
					yield return IdleCoroutine();
					if(SleepHours() || timesUp() || nearDeath()) break;
					yield return FixRightCoroutine();
					//Once She's done fixing she waits a little bit
					if(SleepHours() || timesUp() || nearDeath()) break;
				}
			}
			else
			{
				// Default routine, and the only one used before the HeadquartersCutscene flag
				// exists: idle, then fix left, then fix right.
				yield return IdleCoroutine();
				//Once done idling she will go fix the left wing
				if(SleepHours() || timesUp() || nearDeath()) break;
				yield return FixLeftCoroutine();
				//Once She's done fixing she waits a little bit
				if(SleepHours() || timesUp()) break;
				if(nearDeath()) break;
				yield return FixRightCoroutine();
				//Once She's done fixing she waits a little bit
				if(SleepHours() || timesUp()) break;
				if(nearDeath()) break;
			}
		}
		// Sleep phase. It is entered only when the work loop ended because of sleep hours, not
		// because of near death or time running out.
		if(SleepHours() && !timesUp() && !nearDeath())
		{
			StopCoroutine("BasicAnimations");
			StartCoroutine("BasicAnimations");
			// If she is more than 1 unit from the bed she first walks to sleepPathPosition, so she
			// approaches along the path and not in a straight line.
			if(Vector3.Distance(transform.position, sleepPosition.position) > 1)
			yield return MoveTo(sleepPathPosition.position);
			yield return MoveTo(sleepPosition.position);
			StartSleeping();
			// Polls every 0.2 seconds. Near death or time running out wakes her for good. A
			// conversation wakes her only for its length, and she then goes back to sleep.
			while(SleepHours())
			{
				yield return gameTime.WaitForSeconds(0.2f);
				if(nearDeath() || timesUp())
				{
					StopSleeping();
					break;
				}
				else
				if(duringInteraction)
				{
					StopSleeping();
					while(duringInteraction)
					{
						yield return gameTime.WaitForSeconds(0.3f);
					}
					StartSleeping();	
				}
			}
			StopSleeping();
			yield return gameTime.WaitForSeconds(1);
		}
		// Clears the sleep state on every pass, including when the near-death phase ran and the
		// sleep phase did not.
		StopSleeping();
		}
	}

	/// <summary>
	/// Public and never cleared here. While it is true, SleepHours returns false, so a dust gift
	/// keeps her awake.
	/// </summary>
	public bool justRecievedDust;
	public bool SleepHours()
	{
		if (dontSleep || alreadyInteracted) return false;
		if (justRecievedDust) return false;
		// Sleep window is after hour 22 or before hour 5. For example, 23 and 4 count, while 22
		// and 5 do not.
		if(PseudoSingleton<Helpers>.instance.GetCurrentTimeData().inGameHours > 22 || PseudoSingleton<Helpers>.instance.GetCurrentTimeData().inGameHours < 5)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Walks to the idle spot and stands there for 3 to 7 seconds, measured with Time.time. It
	/// stops early on near death or when time runs out.
	/// </summary>
	IEnumerator IdleCoroutine()
	{
		//Here we decide how long she wants to stay idle
		float duration = Random.Range(3f,7f);

		StopCoroutine("BasicAnimations");
		StartCoroutine("BasicAnimations");
		yield return MoveTo(idlePosition.transform.position);
		StopCoroutine("BasicAnimations");

		LookRight();
		myAnimator.PlayAnimationLoop("Idle");

		float startingTime;
		startingTime = Time.time;
		// Polls every 0.3 seconds, so the end of the wait can overshoot the chosen duration by up
		// to one poll.
		while(Time.time < (startingTime + duration))
		{
			yield return gameTime.WaitForSeconds(0.3f);
			// After a conversation, the start is moved to 2 seconds in the past. For example, with
			// a duration of 5 she idles about 3 more seconds. The smallest duration is 3, so at
			// least 1 second is left.
			if(duringInteraction)
			{
				while(duringInteraction)
				{
				yield return gameTime.WaitForSeconds(0.3f);
				}
				myAnimator.PlayAnimationLoop("Idle");
				LookRight();
				//To give her a buffer.
				startingTime = Time.time - 2;
			}
			if(timesUp() || nearDeath()) break;
		}
	}

	/// <summary>
	/// Walks to the left fixing spot, faces left and plays Fixing for 3 to 9 seconds. It switches
	/// to Idle while a conversation runs, then resumes with the same 2-second offset as
	/// IdleCoroutine, and ends with a 1-second idle pause.
	/// </summary>
	IEnumerator FixLeftCoroutine()
	{
		//Here we decide how long she wants to keep fixing
		float duration = Random.Range(3f,9f);

		StopCoroutine("BasicAnimations");
		StartCoroutine("BasicAnimations");
		yield return MoveTo(fixingLeftPosition.transform.position);
		StopCoroutine("BasicAnimations");

		myAnimator.PlayAnimationLoop("Fixing");

		LookLeft();

		float startingTime;
		startingTime = Time.time;
		while(Time.time < (startingTime + duration))
		{
			yield return gameTime.WaitForSeconds(0.3f);
			if(duringInteraction)
			{
				myAnimator.PlayAnimationLoop("Idle");
				while(duringInteraction)
				{
				yield return gameTime.WaitForSeconds(0.3f);
				}
				myAnimator.PlayAnimationLoop("Fixing");
				LookLeft();
				//To give her a buffer.
				startingTime = Time.time - 2;
			}
			if(timesUp() || nearDeath()) break;
		}
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(1);
	}

	/// <summary>
	/// Mirror of FixLeftCoroutine at the right fixing spot, facing right.
	/// </summary>
	IEnumerator FixRightCoroutine()
	{
		//Here we decide how long she wants to keep fixing
		float duration = Random.Range(3f,9f);

		StopCoroutine("BasicAnimations");
		StartCoroutine("BasicAnimations");
		yield return MoveTo(fixingRightPosition.transform.position);
		StopCoroutine("BasicAnimations");

		myAnimator.PlayAnimationLoop("Fixing");

		LookRight();

		float startingTime;
		startingTime = Time.time;
		while(Time.time < (startingTime + duration))
		{
			yield return gameTime.WaitForSeconds(0.3f);
			if(duringInteraction)
			{
				myAnimator.PlayAnimationLoop("Idle");
				while(duringInteraction)
				{
				yield return gameTime.WaitForSeconds(0.3f);
				}
				myAnimator.PlayAnimationLoop("Fixing");
				LookRight();
				//To give her a buffer.
				startingTime = Time.time - 2;
			}
			if(timesUp() || nearDeath()) break;
		}
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(1);
	}


	/// <summary>
	/// Reuses the NearDeath loop as the sleeping pose and shows the sleep particles. It also stops
	/// BasicAnimations so the walk animation cannot override the pose.
	/// </summary>
	public void StartSleeping()
	{
		LookLeft();
		sleepParticles.gameObject.SetActive(true);
		StopCoroutine("BasicAnimations");
		myAnimator.PlayAnimationLoop("NearDeath");
		sleeping = true;
	}

	/// <summary>
	/// Undoes StartSleeping. It is safe to call when she is already awake, and NPCBehaviour calls
	/// it at the end of every outer pass.
	/// </summary>
	public void StopSleeping()
	{
		sleepParticles.gameObject.SetActive(false);
		StopCoroutine("BasicAnimations");
		myAnimator.PlayAnimationLoop("Idle");
		sleeping = false;
	}

	/// <summary>
	/// Priority order: the pending meteor-blade scene first, then the near-death talk, then the
	/// normal dialogue.
	/// </summary>
	public void Interaction()
	{
		if(waitingForMeteorBladeCraft)
		{
			StartCoroutine("MeteorBladeCraftDialogue");
			return;
		}
		if(nearDeath())
		{
			StartCoroutine("OlgaNearDeathDialogue");
			return;
		}

		StartCoroutine("OlgaDialogue");
	}

	/// <summary>
	/// Sets alreadyInteracted, so she will not fall asleep afterwards. Before crafting, it plays
	/// the intro lines and pans the camera to the furnace. After crafting, it only plays the
	/// follow-up line.
	/// </summary>
	public IEnumerator MeteorBladeCraftDialogue()
	{
		alreadyInteracted = true;
		FacePlayer();
		// The portrait goes on the side opposite her facing: looking right puts it on the left.
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if(lookingRight)
		currentPortraitDirection = PortraitType.LeftPortrait;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"))
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("MeteorBladeCutsceneOlga", "Olga2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 beforePosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Moves the camera to the furnace, pulled back 15 units on z and clamped to the camera
		// bounds, over 0.5 seconds. The 1.5-second wait gives the tween time to finish.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(furnaceObject.transform.position + (Vector3.forward * -15f)), 0.5f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.5f);
		}
		else
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("MeteorBladeCutsceneOlga", "OlgaAfter", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}


		// Shared exit for both branches: it releases the camera, leaves cutscene mode and
		// re-enables talking.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		RestoreInteractionTrigger();
		duringInteraction = false;
	}

	/// <summary>
	/// Normal conversation. It adds greeting lines depending on sleep hours, superSad, earlier
	/// talks and friendship. It then either goes straight to the choices menu, or runs the crafting
	/// tutorial once and gives a blueprint.
	/// </summary>
	public IEnumerator OlgaDialogue()
	{
		duringInteraction = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

		FacePlayer();
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if(lookingRight)
		currentPortraitDirection = PortraitType.LeftPortrait;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		// The woken-up line only plays on the first talk while in the sleep window.
		// alreadyInteracted is set just after, so later talks skip both greetings.
		if(SleepHours() && !superSad && !alreadyInteracted)
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiSleep", gameObject, currentPortraitDirection, portraitPrefab, "Surprised", true, flipPortrait));
		}

		if(!alreadyInteracted && !superSad)
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		}

		alreadyInteracted = true;

		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon") && !superSad)
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("MeteorBladeCutsceneOlga", "OlgaAfter", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		}

		// The friends line needs affinity of at least 2 and at least one dust gift recorded
		// through the "gaveDustTo<npcName>" flag.
		if(PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 2 && !superSad && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiFriends1", gameObject, currentPortraitDirection, portraitPrefab, "Laugh", true, flipPortrait));
		}
		string emotion = "Idle";
		if(superSad)
		emotion = "Sad";
		if(superSad)
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiSad", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
		}

		// Returning players, players who have already crafted, and the superSad state go straight
		// to the choices menu. The coroutine then returns right after that line.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlreadyCrafted") || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TalkedToOlgaOnce") || superSad)
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, emotion, true, flipPortrait));
		yield break;
		}
		else
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "CraftTutorial1", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		}
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// Gives the War Axe blueprint if the player has no War Axe, and the grenade launcher
		// blueprint otherwise.
		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("WarAxe") == 0)
		{
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		PseudoSingleton<Helpers>.instance.AddPlayerItem("WarAxeBlueprint", 1, false, false);
		yield return PseudoSingleton<PopupManager>.instance.MessagePopupCoroutine(gameObject, TranslationSystem.FindTerm("Terms", "YouGot", false) + " " + PseudoSingleton<Helpers>.instance.GetCorrectItemName("WarAxeBlueprint"));
		}
		else
		{
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		PseudoSingleton<Helpers>.instance.AddPlayerItem("GranadeLauncherBlueprint", 1, false, false);
		yield return PseudoSingleton<PopupManager>.instance.MessagePopupCoroutine(gameObject, TranslationSystem.FindTerm("Terms", "YouGot", false) + " " + PseudoSingleton<Helpers>.instance.GetCorrectItemName("GranadeLauncherBlueprint"));
		}

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 beforePosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Pans to the crafting table, pulled back 15 units on z, over 1 second. The starting
		// position is saved in beforePosition so the camera can return to it after the second
		// tutorial line.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(craftingTableCamera.position + (Vector3.forward * -15f), 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "CraftTutorial2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(beforePosition, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "CraftTutorial3", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		// Recording the first talk here sends every later conversation down the short choices path
		// above.
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TalkedToOlgaOnce"))
		{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TalkedToOlgaOnce");
		}
		duringInteraction = false;
	}

	/// <summary>
	/// Closes the current popup and the dialogue box and opens the shop. The extra frame comes
	/// before AddPopup, and the new shop is taken as the last entry in currentPopups. The game
	/// unpauses only after every popup has closed.
	/// </summary>
	public IEnumerator OpenShopWindow()
	{
		PseudoSingleton<PopupManager>.instance.ClosePopup();
		StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		//We need to wait a frame because the dialog box only closes at the end of the frame.
		yield return null;
		PseudoSingleton<PopupManager>.instance.AddPopup(shopPopupPrefab, gameObject);
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<ShopPopup>().GenerateShopWindow(npcName, true);
		while(PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		UnpauseGame();
	}

    /// <summary>
    /// Ends the interaction only when no popup remains open, so a shop or message popup keeps her
    /// in conversation.
    /// </summary>
    public override void UnpauseGame()
    {
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            duringInteraction = false;
            base.UnpauseGame();
        }
    }

    public void OnDisable()
	{
		instance = null;
	}

	/// <summary>
	/// Conversation used while she is near death. It faces the player only when she is more than
	/// 0.3 units from the near-death spot, so she keeps her pose when she is already lying there.
	/// </summary>
	public IEnumerator OlgaNearDeathDialogue()
	{
		duringInteraction = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		if(Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
		FacePlayer();
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if(lookingRight)
		currentPortraitDirection = PortraitType.LeftPortrait;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		alreadyInteracted = true;

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
	}

	/// <summary>
	/// Plays the AskAbout line in a box of its own and then unpauses through the override above.
	/// </summary>
	public IEnumerator AskedAbout()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if(lookingRight)
		currentPortraitDirection = PortraitType.LeftPortrait;
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		UnpauseGame();
	}

	/// <summary>
	/// Runs when meteor dust is given. If the blacksmith is active, has fewer hours than her and
	/// fewer than 24, she only sends the player to him and no dust is used. For example, blacksmith
	/// 10 and her 30 takes that branch.
	/// </summary>
	public override IEnumerator MeteorDustGivenCoroutine()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
		if(lookingRight == true)
		{
		currentPortraitDirection = PortraitType.LeftPortrait;
		almaPortraitDirection = PortraitType.RightPortrait;
		}

		if((blacksmithNPC != null && blacksmithNPC.gameObject.activeInHierarchy && PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") < PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") && PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") < 24))
		{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "MeteorDustBlacksmith", gameObject, currentPortraitDirection, portraitPrefab, "HappySad", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else
		if((blacksmithNPC != null && blacksmithNPC.gameObject.activeInHierarchy == false && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped")))
		{
		// Blacksmith present in the scene but inactive, with the BlacksmithEscaped flag set: she
		// plays the longer lines and then accepts the dust as in the default branch.
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "MeteorDustBlacksmithGone", gameObject, currentPortraitDirection, portraitPrefab, "Surprised", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "MeteorDustBlacksmithGone2", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "MeteorDustBlacksmithGone3", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "ThankYou", gameObject, currentPortraitDirection, portraitPrefab, "HappySad", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
		{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("gaveDustTo" + npcName);
		}
		PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
		PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);
		justRecievedDust = true;
		// Each accepted gift uses 1 dust and adds 25 hours and 1 affinity. For example, 5
		// remaining hours become 30, which ends near death because 30 is not below 24.
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity += 1;
		}
		else
		{
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "ThankYou", gameObject, currentPortraitDirection, portraitPrefab, "HappySad", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
		{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("gaveDustTo" + npcName);
		}
		PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
		PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);
		justRecievedDust = true;
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity += 1;
		}

		// The first time affinity reaches 4, for example going from 3 to 4 with this gift, the
		// gift scene plays once.
		if(PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
		{
		// The flag is added before the scene plays, so a later gift at affinity 5 or more does not
		// repeat it.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "HappySad", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "SpecialItem2", gameObject, currentPortraitDirection, portraitPrefab, "Laugh", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "SpecialItem3", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		// This line uses the Lists portrait on the opposite side and passes no flip argument.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "SpecialItemAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaNPC", "SpecialItem4", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return GiveItem("PortableCrafting");
		}

		// Every branch ends here, so the game resumes once no popups remain.
		UnpauseGame();
	}
}
