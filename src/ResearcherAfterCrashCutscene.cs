/*
 * Plays a one-time scripted meeting with the researcher after the eagle boss, once the player
 * enters this room moving from the left. Start first registers the room with
 * Helpers.InsertTeleportTo, then either hides the object or starts ResearcherCutscene. That
 * coroutine marks the meeting in save data, waits out any running cutscene, and then steps through
 * timed tweens, animations and dialogue boxes in strict sequence. It ends with a screen transition
 * that hides the researcher and leaves cutscene mode. ActivateBools runs the same closing steps
 * through CutsceneEndCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class ResearcherAfterCrashCutscene : SkippableCutsceneBase
{
	public void Start()
	{
		// This runs before the play check, so it happens even when the cutscene is disabled.
		PseudoSingleton<Helpers>.instance.InsertTeleportTo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
		if (!this.CutsceneShouldPlay())
		{
			base.gameObject.SetActive(false);
			return;
		}
		// Started by name, so StopCoroutine with the same string can end it.
		base.StartCoroutine("ResearcherCutscene");
	}

	private IEnumerator ResearcherCutscene()
	{
		// Raises the hours to a floor of 250 and never lowers them: 100 becomes 250, while 300
		// stays 300.
		if (PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours < 250)
		{
			PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours = 250;
		}
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetResearcher"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MetResearcher");
		}
		PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").met = true;
		this.researcher.transform.position = this.startingPos.position;
		this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Fear");
		// Marks this room's cutscene as seen before any waiting, so CutsceneShouldPlay returns
		// false if the room loads again, even when the sequence is cut short.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(this.GetThisCutsceneData());
		// Polls every 0.1 s while PlayerInfo.cutscene is true, so this sequence never overlaps
		// another cutscene.
		while (PlayerInfo.cutscene)
		{
			yield return gameTime.WaitForSeconds(0.1f);
		}
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(this.GetThisCutsceneData());
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Sets the normal time scale before the timed tweens and waits begin.
		Time.timeScale = 1f;
		// Skip input only listens from here until it is stopped just before the closing
		// transition, so a skip cannot break into the teardown.
		base.StartCoroutine("SkipCutsceneInput");
		yield return gameTime.WaitForSeconds(0.5f);
		this.researcher.transform.localScale = new Vector3(1f, 1f, 1f);
		this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Run");
		// The 1.5 s tween matches the 1.5 s wait below, so the fear pose starts on arrival.
		this.researcher.transform.DOMove(this.finalPos.position, 1.5f, false).SetEase(Ease.Linear);
		yield return gameTime.WaitForSeconds(1.5f);
		this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Fear");
		yield return gameTime.WaitForSeconds(0.2f);
		// Hops the sprite child up 0.5 units over 0.15 s and back down (two yoyo loops, 0.3 s in
		// total). Child 1 stays shown until the first dialogue box closes.
		this.researcher.GetChild(0).transform.DOLocalMoveY(0.5f, 0.15f, false).SetEase(Ease.InCubic).SetLoops(2, LoopType.Yoyo);
		this.researcher.GetChild(1).gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.5f);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash0", base.gameObject, PortraitType.RightPortrait, this.researcherPortrait, "Shock", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash1", base.gameObject, PortraitType.RightPortrait, this.researcherPortrait, "Shock", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		this.researcher.GetChild(1).gameObject.SetActive(false);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrashAlma", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash2", base.gameObject, PortraitType.RightPortrait, this.researcherPortrait, "Happy", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash3", base.gameObject, PortraitType.RightPortrait, this.researcherPortrait, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrashAlma2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "EyesClosed", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrashAlma3", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash35", base.gameObject, PortraitType.RightPortrait, this.researcherPortrait, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash4", base.gameObject, PortraitType.RightPortrait, this.researcherPortrait, "Sad", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrashAlma4", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		// A negative x scale mirrors the researcher to face the other way; 1 turns him back.
		this.researcher.transform.localScale = new Vector3(-1f, 1f, 1f);
		yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// Stores the camera position so it can be tweened back after the AfterCrash5 line.
		Vector3 tempCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Adding Vector3.forward * -15 gives (0, 0, -15), which puts the camera 15 units behind
		// the target point on z. The 2.5 s wait leaves a 1 s hold after the 1.5 s move.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(this.targetCameraPos.position + Vector3.forward * -15f, 1.5f, false).SetEase(Ease.OutCubic);
		yield return gameTime.WaitForSeconds(2.5f);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash5", base.gameObject, PortraitType.LeftPortrait, this.researcherPortrait, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(tempCameraPos, 1.5f, false).SetEase(Ease.OutCubic);
		yield return gameTime.WaitForSeconds(2f);
		this.researcher.transform.localScale = new Vector3(1f, 1f, 1f);
		yield return gameTime.WaitForSeconds(0.5f);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash6", base.gameObject, PortraitType.RightPortrait, this.researcherPortrait, "Happy", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		this.researcher.transform.localScale = new Vector3(-1f, 1f, 1f);
		this.researcher.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
		// Walks 10 units right over 3 s, but only 0.75 s passes before the screen transition, so
		// he is about 2.5 units along when it starts; he is then deactivated.
		this.researcher.transform.DOMove(this.researcher.transform.position + Vector3.right * 10f, 3f, false).SetEase(Ease.Linear);
		yield return gameTime.WaitForSeconds(0.75f);
		base.StopCoroutine("SkipCutsceneInput");
		// From here to the end, the steps match CutsceneEndCoroutine: cover the screen, release
		// the camera, leave cutscene mode, hide the researcher, then uncover.
		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
		yield return gameTime.WaitForSeconds(0.25f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		this.researcher.gameObject.SetActive(false);
		yield return gameTime.WaitForSeconds(0.25f);
		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);
		yield break;
	}

	/// <summary>
	/// Keeps the base behaviour and then runs the shared closing steps, so the camera, cutscene
	/// mode and researcher end in the same state as at the end of the full sequence.
	/// </summary>
	public override void ActivateBools()
	{
		base.ActivateBools();
		base.StartCoroutine("CutsceneEndCoroutine");
	}

	private IEnumerator CutsceneEndCoroutine()
	{
		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
		yield return gameTime.WaitForSeconds(0.25f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		this.researcher.gameObject.SetActive(false);
		yield return gameTime.WaitForSeconds(0.25f);
		yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);
		yield break;
	}

	public bool CutsceneShouldPlay()
	{
		// All five conditions must hold. The player data lacks "ClaraNPCunsighted",
		// "MetResearcher" and this room's cutscene key. The loaded slot's strings contain
		// "AfterEagleBossCutscene". The player came in from the left.
		return !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ClaraNPCunsighted") && PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("AfterEagleBossCutscene") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.GetThisCutsceneData()) && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetResearcher") && ScreenTransition.directionPlayerCamerFrom == AxisDirections.LEFT;
	}

	public string GetThisCutsceneData()
	{
		// The key is per room: a scene named "Lab" gives "ResearcherCutsceneLab".
		return "ResearcherCutscene" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
	}

	/// <summary>
	/// The root of the researcher. Child 0 holds the SpriteAnimator and is hopped; child 1 is
	/// switched on during the shocked lines.
	/// </summary>
	public Transform researcher;

	public Transform startingPos;

	public Transform finalPos;

	/// <summary>
	/// The camera looks at this point during the AfterCrash5 line.
	/// </summary>
	public Transform targetCameraPos;

	public GameObject researcherPortrait;
}
