/*
 * Runs a scripted encounter in which interacting with this NPC locks the camera into cutscene
 * mode, teleports the figure in and plays a greeting chosen from player data flags. Coroutines
 * hand off to each other by name: the greeting either ends in Disappear or, once Confirm runs,
 * opens a contacts popup in kill mode. Picking an NPC there calls KillNPC, which moves that NPC's
 * remaining hours to the player; picking this NPC itself goes to BattleBegin, which starts a boss
 * fight. The flags confirmedKill, killingNPC and skippedCutscene decide which coroutine finishes
 * the sequence. Disappear can only restore the camera correctly after MapTerminalCoroutine has
 * stored previousCameraPos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GrimReaperNPC : PseudoSingleton<GrimReaperNPC>
{
	public SpriteAnimator npcAnimator;
	public SpriteAnimator sickleAnimator;
	public SpriteAnimator sickleShadow;
	public GameObject interactionTrigger;
	public GameObject flash;
	public SpriteRenderer bloodFlash;
	public GameObject myPortrait;
	public GameObject contactsPopup;
	public int addedHours;
	/// <summary>
	/// Set to true on every completed kill and never cleared here; being static, it is shared
	/// across instances and scene reloads.
	/// </summary>
	public static bool justKilledAnNPC;
	public GameObject keyCard;
	[FMODUnity.EventRef]
	public string energySound;
	[FMODUnity.EventRef]
	public string enemyAppearSound;
	[FMODUnity.EventRef]
	public string teleportOutSound;
	[FMODUnity.EventRef]
	public string teleportInSound;
	[FMODUnity.EventRef]
	public string deathSound;
	/// <summary>
	/// Stored before the camera is moved to the NPC, and used by Disappear to tween the camera
	/// back.
	/// </summary>
	Vector3 previousCameraPos;
	/// <summary>
	/// Set by Confirm. After the greeting, MapTerminalCoroutine checks it to decide whether to
	/// leave the ending to ConfirmCoroutine; it is reset at the start of each interaction and in
	/// Disappear.
	/// </summary>
	public bool confirmedKill;
	/// <summary>
	/// Set by KillNPC while the contacts popup is open, so ConfirmCoroutine knows not to play
	/// Disappear itself.
	/// </summary>
	public bool killingNPC;
	public string npcToKill;
	public GameObject upDoor;
	public GameObject bossObject;
	/// <summary>
	/// Static, so it lasts for the session and switches later greetings to the angry lines; it is
	/// not written to player data.
	/// </summary>
	public static bool triedOnce;
	int numberOfPresses;
	/// <summary>
	/// When true, ConfirmCoroutine and BattleBegin skip their dialogue; it is reset only when
	/// SkipCutsceneInput starts.
	/// </summary>
	public bool skippedCutscene;
	public void Interaction(PlayerInfo targetPlayer)
	{
		// The trigger is moved 355 units up so it cannot fire again during the sequence. Disappear
		// moves it back by the same amount, while the battle path deactivates the whole object
		// instead.
		targetPlayer.myCharacter.nearNPC = false;
		StartCoroutine("MapTerminalCoroutine");
		interactionTrigger.transform.position += Vector3.up * 355f;
	}

	public void Start()
	{
		// When the boss is already beaten, the door is opened, the key card is shown only if the
		// player holds none, and this NPC is hidden for good.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GrimReaperDefeated"))
		{
			upDoor.gameObject.SetActive(true);
			if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("KeyCard") == 0)
			{
				keyCard.gameObject.SetActive(true);
			}
			gameObject.SetActive(false);
		}
	}

	IEnumerator MapTerminalCoroutine()
	{
		// Flags are cleared so that values left over from an earlier interaction do not steer this
		// one.
		confirmedKill = false;
		killingNPC = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Resets time scale, probably undoing any slowdown or pause caused by interacting.
		Time.timeScale = 1f;
		PseudoSingleton<Helpers>.instance.GetNPCData("GrimReaperNPC").met = true;
		// The skip listener runs only in the same state that leads to the full Hi/Confirm path
		// below; in the other state the short refusal plays and no skip is offered.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
		{
			StartCoroutine("SkipCutsceneInput");
		}
		yield return gameTime.WaitForSeconds(0.5f);
		previousCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Aims the camera 15 units toward the viewer and 4 units below the NPC's position.
		Vector3 newPos = npcAnimator.transform.position + Vector3.forward * -15f + Vector3.up * -4f;
		// SetUpdate(true) lets the tween ignore Time.timeScale, so the camera keeps moving even if
		// time is slowed.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(newPos, 1f, false).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.WaitForSeconds(1.5f);
		PseudoSingleton<CameraSystem>.instance.startShake(5, 10, false);
		// Turning the flash off and back on restarts it even if it is still active from an earlier
		// burst.
		flash.gameObject.SetActive(false);
		flash.gameObject.SetActive(true);
		AudioController.Play(enemyAppearSound, 0.75f, 1f);
		AudioController.Play(teleportInSound, 1f, 1.5f);
		npcAnimator.PlayAnimationOnce("TeleportIn");
		yield return gameTime.WaitForSeconds(1f);
		// Without the time-of-day flag, the NPC speaks one refusal line and leaves at once.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "DontNeed", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			StartCoroutine("Disappear");
			yield break;
		}
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		if (triedOnce)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "HiAngry", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
		}
		else
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Hi", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
		}
		// Presses are no longer counted once the greeting has finished.
		StopCoroutine("SkipCutsceneInput");
		// One frame is yielded so that a Confirm called at the end of the dialogue can set
		// confirmedKill before the check. If it was set, ConfirmCoroutine closes the box and ends
		// the scene instead.
		yield return null;
		if (!confirmedKill)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			StartCoroutine("Disappear");
		}
	}

	public void Confirm()
	{
		confirmedKill = true;
		// Started by name, like the other coroutines, so that StopAllCoroutines in EndCutscene can
		// cancel it.
		StartCoroutine("ConfirmCoroutine");
	}

	public IEnumerator ConfirmCoroutine()
	{
		// After a skip, the second greeting is dropped and the contacts popup opens right away.
		if (!skippedCutscene)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			if (triedOnce)
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "HiAngry2", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
			}
			else
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Hi2", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
			}
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		PseudoSingleton<PopupManager>.instance.AddPopup(contactsPopup, gameObject);
		// Assumes the popup that was just added is the last item in currentPopups, then switches
		// it into kill mode.
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<ContactsPopup>().EnableKillMode();
		// Waits one frame so the popup is registered, then polls every 0.1 s until no popups
		// remain open.
		yield return null;
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return gameTime.WaitForSeconds(0.1f);
		}
		// If the player closed the popup without choosing anyone, killingNPC is still false and
		// the NPC leaves.
		if (!killingNPC)
		{
			StartCoroutine("Disappear");
		}
	}

	public void KillNPC(string npcName)
	{
		npcToKill = npcName;
		killingNPC = true;
		StartCoroutine("KillNPCCoroutine");
	}

	public IEnumerator KillNPCCoroutine()
	{
		yield return gameTime.WaitForSeconds(0.25f);
		// Choosing this NPC from its own contacts list starts the boss path instead of a kill.
		if (npcToKill == "GrimReaperNPC")
		{
			StartCoroutine("BattleBegin");
			yield break;
		}
		GrimReaperNPC.justKilledAnNPC = true;
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Hi3", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<CameraSystem>.instance.startShake(5, 10, false);
		flash.gameObject.SetActive(false);
		flash.gameObject.SetActive(true);
		AudioController.Play(enemyAppearSound, 0.75f, 1f);
		AudioController.Play(teleportOutSound, 1f, 1.2f);
		npcAnimator.PlayAnimationOnce("TeleportOut");
		sickleAnimator.PlayAnimationOnce("TeleportOut");
		sickleShadow.PlayAnimationOnce("TeleportOut");
		// The overlay starts as fully transparent red. It fades in to solid red for the kill, and
		// fades back out two waits later.
		bloodFlash.color = new Color(1f, 0f, 0f, 0f);
		yield return gameTime.WaitForSeconds(1f);
		bloodFlash.DOColor(Color.red, 0.25f).SetEase(Ease.OutSine);
		yield return gameTime.WaitForSeconds(1.5f);
		AudioController.Play(deathSound, 1f, 1.5f);
		yield return gameTime.WaitForSeconds(1.5f);
		bloodFlash.DOColor(new Color(1f, 0f, 0f, 0f), 0.25f).SetEase(Ease.InSine);
		yield return gameTime.WaitForSeconds(1f);
		PseudoSingleton<CameraSystem>.instance.startShake(5, 10, false);
		flash.gameObject.SetActive(false);
		flash.gameObject.SetActive(true);
		AudioController.Play(enemyAppearSound, 0.75f, 1f);
		AudioController.Play(teleportInSound, 1f, 1.5f);
		npcAnimator.PlayAnimationOnce("TeleportIn");
		sickleAnimator.PlayAnimationOnce("TeleportIn");
		sickleShadow.PlayAnimationOnce("TeleportIn");
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Hi4", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// The overlay switches to transparent white, and that white wash fades in while the reward
		// is given.
		bloodFlash.color = new Color(1f, 1f, 1f, 0f);
		bloodFlash.DOColor(Color.white, 1f).SetEase(Ease.OutSine);
		yield return gameTime.WaitForSeconds(2f);
		// The hours must be read before the next lines set them to zero. For example, an NPC with
		// 20 remaining hours gives the player +20, ends at 0, and because 20 > 15 the
		// AlmaAlmostOutOfTime2 flag is also removed.
		addedHours = PseudoSingleton<Helpers>.instance.GetNPCData(npcToKill).remainingHours;
		if (npcToKill == "IrisNPC")
		{
			// Killing this particular NPC also removes the "Iris" data string.
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("Iris");
		}
		PseudoSingleton<Helpers>.instance.GetNPCData(npcToKill).remainingHours = 0;
		PseudoSingleton<Helpers>.instance.GetNPCData(npcToKill).killedByGrimReaper = true;
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours += addedHours;
		if (addedHours > 15)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("AlmaAlmostOutOfTime2");
		}
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("KilledNPC");
		AudioController.Play(energySound, 1f, 1f);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);
		// Builds a two-line message from translated terms joined by a newline.
		PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, ("" + TranslationSystem.FindTerm("Terms", "AbsorbedAnimaCore", false) + "\n" + TranslationSystem.FindTerm("Terms", "TimeIncreasedByX", false)), false);
		yield return null;
		// Waits frame by frame until the message popup is dismissed, then fades the white overlay
		// out.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		yield return gameTime.WaitForSeconds(0.5f);
		bloodFlash.DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetEase(Ease.InSine);
		yield return gameTime.WaitForSeconds(1f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Hi5", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(1);
		StartCoroutine("Disappear");
	}

	/// <summary>
	/// Shared exit for every path except the battle. It releases the camera only after tweening
	/// back to previousCameraPos, then makes the trigger usable again.
	/// </summary>
	public IEnumerator Disappear()
	{
		PseudoSingleton<CameraSystem>.instance.startShake(5, 10, false);
		flash.gameObject.SetActive(false);
		flash.gameObject.SetActive(true);
		AudioController.Play(enemyAppearSound, 0.75f, 1f);
		AudioController.Play(teleportOutSound, 1f, 1.2f);
		npcAnimator.PlayAnimationOnce("TeleportOut");
		yield return gameTime.WaitForSeconds(1f);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(previousCameraPos, 1f, false).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.WaitForSeconds(1.5f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		yield return gameTime.WaitForSeconds(0.1f);
		// Undoes the 355-unit offset applied in Interaction.
		interactionTrigger.transform.position -= Vector3.up * 355f;
		confirmedKill = false;
		yield break;
	}

	public IEnumerator BattleBegin()
	{
		if (!skippedCutscene)
		{
			// On a first attempt in a session with no saved fight, the NPC refuses, sets triedOnce
			// and leaves. The next attempt then reaches the fight. A skipped cutscene bypasses
			// this refusal and goes straight to the battle.
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FoughtGrimReaperOnce") && !triedOnce)
			{
				triedOnce = true;
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Battle1", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
				StartCoroutine("Disappear");
				yield break;
			}
			// Players who have fought before get the angry line. Otherwise the flag is saved now
			// and the exchange with Alma plays.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FoughtGrimReaperOnce"))
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "BattleAngry", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			}
			else
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FoughtGrimReaperOnce");
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Battle1Alma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Angry", true, false, false, "", 0));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Battle2", gameObject, PortraitType.LeftPortrait, myPortrait, "Idle", true, false, false, "", 0));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			}
		}
		PseudoSingleton<CameraSystem>.instance.startShake(5, 10, false);
		flash.gameObject.SetActive(false);
		flash.gameObject.SetActive(true);
		AudioController.Play(enemyAppearSound, 0.75f, 1f);
		AudioController.Play(teleportOutSound, 1f, 1.2f);
		npcAnimator.PlayAnimationOnce("TeleportOut");
		sickleAnimator.PlayAnimationOnce("TeleportOut");
		sickleShadow.PlayAnimationOnce("TeleportOut");
		// After a skip, the screen transition starts without waiting for the teleport-out
		// animation.
		if (!skippedCutscene)
		{
			yield return gameTime.WaitForSeconds(1);
		}
		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
		// Both players are placed at fixed arena coordinates 2 units apart. The camera is set 15
		// units toward the viewer from player one, so its z becomes -15.
		PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = new Vector3(156f, -9f, 0f);
		PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = new Vector3(158f, -9f, 0f);
		PseudoSingleton<CameraSystem>.instance.myTransform.position = PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position - Vector3.forward * 15f;
		PseudoSingleton<LevelController>.instance.irisBot.transform.position = PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position;
		// The first dog is moved only when the list exists and is not empty.
		if (PseudoSingleton<LevelController>.instance.currentDogs != null && PseudoSingleton<LevelController>.instance.currentDogs.Count > 0)
		{
			PseudoSingleton<LevelController>.instance.currentDogs[0].transform.position = new Vector3(154f, -9f, 0f);
		}
		upDoor.gameObject.SetActive(true);
		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		// The boss takes over from here and this NPC object is deactivated. The trigger offset
		// from Interaction is left as it is.
		bossObject.gameObject.SetActive(true);
		gameObject.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Counts skip presses during the greeting, ignoring any in the first 0.3 s. The loop never
	/// ends by itself: it stops through StopCoroutine in MapTerminalCoroutine or through
	/// StopAllCoroutines in EndCutscene.
	/// </summary>
	IEnumerator SkipCutsceneInput()
	{
		skippedCutscene = false;
		numberOfPresses = 0;
		yield return gameTime.WaitForSeconds(0.3f);
		while (true)
		{
			yield return null;
			if (PressedButton())
			{
				numberOfPresses++;
				// The first press shows the skip prompt, and the third press ends the cutscene.
				if (numberOfPresses >= 1)
				{
					PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
				}
				if (numberOfPresses >= 3)
				{
					EndCutscene();
				}
			}
		}
	}

	public void EndCutscene()
	{
		// Stops MapTerminalCoroutine and this skip loop. skippedCutscene must be set before
		// Confirm so that ConfirmCoroutine skips its dialogue.
		StopAllCoroutines();
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		skippedCutscene = true;
		Confirm();
	}

	public bool PressedButton()
	{
		// Escape on the keyboard, or the skip button of the input profile for
		// TButtonNavigation.myPlayer, counts as a press; it is checked once per frame by
		// SkipCutsceneInput.
		if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}
}
