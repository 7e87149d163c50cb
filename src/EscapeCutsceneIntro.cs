/*
 * Plays a one-time intro for an escape sequence: the players lie at a set spot under blurred depth
 * of field, the blur clears, dialogue runs depending on whether the player data holds "Iris",
 * escape music starts and a countdown timer is spawned on the global canvas. Start drives the
 * whole flow as a coroutine. SkipCutsceneInput runs beside it, and after three presses EndCutscene
 * stops everything and Skip jumps straight to the same end state. After control returns, Start
 * keeps waiting until RaquelBody reports either player carrying, then plays one more dialogue when
 * "Iris" is present.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EscapeCutsceneIntro : MonoBehaviour
{
	public GameObject overlay;

	public Transform playerPos;

	public GameObject escapeSequenceTimer;

	[FMODUnity.EventRef]
	public string escapeMusic;
	
	public GameObject irisPortrait;


	/// <summary>
	/// Static, so it survives scene loads; once it is set, every later Start of this component
	/// skips the intro entirely.
	/// </summary>
	public static bool seenTheIntro;

	/// <summary>
	/// Counts skip presses during the cutscene; the first press shows the skip hint and the third
	/// ends the cutscene.
	/// </summary>
	private int numberOfPresses;

	private IEnumerator Start()
	{	
		if (seenTheIntro == false)
		{	
			// Set before the first yield, so a second instance whose Start runs afterwards already
			// sees it and does nothing.
			seenTheIntro = true;
			this.overlay.gameObject.SetActive(true);
			// One frame passes with the overlay shown before player interfaces, music and cutscene
			// mode are changed.
			yield return null;
			PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
			PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
			PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
			PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
			PlayerInfo.cutscene = true;
			yield return gameTime.WaitForSeconds(0.1f);
			PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = true;
			// The settings are read out, changed and assigned back to the profile; a focus
			// distance of 0 is the starting point of the blur that the tween below clears toward
			// 1000.
			DepthOfFieldModel.Settings dofSettings = PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings;
			dofSettings.focusDistance = 0;
			PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
			PlayerInfo.cutscene = true;
			yield return gameTime.WaitForSeconds(0.05f);
			// Started by name so that the string StopCoroutine before the timer spawns can end it;
			// the input loop itself waits 0.3 seconds before reading presses.
			this.StartCoroutine("SkipCutsceneInput");
			// The camera sits 15 units back along z and 0.5 up from the spawn point.
			PseudoSingleton<CameraSystem>.instance.transform.position = playerPos.transform.position + Vector3.forward * -15f + Vector3.up * 0.5f;
			for(int i = 0; i< PseudoSingleton<PlayersManager>.instance.players.Count; i++){
				// Players are lined up 1.5 units apart to the right, so the third player (i = 2)
				// stands 3 units right of playerPos; axis and physics delta are zeroed so no
				// leftover movement carries into the scene.
				PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.transform.position = playerPos.transform.position + Vector3.right * i * 1.5f;
				PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.SetDeadPlayerSprite();
				PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.axis = Vector3.zero;
				PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myPhysics.delta = Vector3.zero;
				PseudoSingleton<PlayersManager>.instance.players[i].StartCoroutine("DelayedOnEnable");
			}
			if(PseudoSingleton<LevelController>.instance.currentDogs != null){
				foreach(GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs){
					// Each dog copies the physics of the first alive player and is then moved 2
					// units right of that spot.
					dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>(), false);
					dog.transform.position = dog.transform.position + Vector3.right * 2;
					Debug.Log("Changed dog position");
				}
			}
			
			yield return new WaitForSeconds(2);
			
			for(int i = 0; i< PseudoSingleton<PlayersManager>.instance.players.Count; i++){
				PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.SetDeadPlayerSprite();
			}

			yield return new WaitForSeconds(4); 

			for(int i = 0; i< PseudoSingleton<PlayersManager>.instance.players.Count; i++){
				PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.SetDeadPlayerSprite();
			}
			
			// Tweens the local settings from 0 to 1000 over 4.5 seconds on an update that ignores
			// Time.timeScale; the tween only changes dofSettings and does not touch the profile by
			// itself.
			DOTween.To(()=> dofSettings.focusDistance, x=> dofSettings.focusDistance = x, 1000, 4.5f).SetEase(Ease.Linear).SetUpdate(true);

			// For 5 seconds, slightly longer than the tween, the changed settings are written back
			// to the profile each frame, then once more after the loop so the final focus distance
			// lands before depth of field is turned off.
			float endingTime = Time.time + 5f;
			while(Time.time < endingTime){
				yield return null;
				PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
			}
			PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
			PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = false;
			
			// The lines differ by whether the player data strings contain "Iris": with it, Iris
			// speaks before and after the getting-up animation; without it, only Alma speaks.
			if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")){
				yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.gameObject.transform.position));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Escape", "Iris", this.gameObject, PortraitType.RightPortrait, irisPortrait, "Cry", true, false, false, "", 0));
				yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			}
			
			if (PseudoSingleton<FmodMusicController>.instance != null)
            {
                PseudoSingleton<FmodMusicController>.instance.PlayMusic(escapeMusic);
            }

			for(int i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; i++){
				PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myAnimations.PlayAnimation("GettingUpSlow", 1, 0, 1, false, true);
			}
			
			yield return new WaitForSeconds(2f);
			if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")){
				yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.gameObject.transform.position));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Escape", "Iris2", this.gameObject, PortraitType.RightPortrait, irisPortrait, "Cry", true, false, false, "", 0));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Escape", "Alma", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true, false, false, "", 0));
				yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

			}else{
				yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.gameObject.transform.position));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Escape", "Alma", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true, false, false, "", 0));
				yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			}
			// Skip input ends here, before the timer is instantiated, so the input loop can no
			// longer start Skip and spawn a second timer once this path has created one.
			this.StopCoroutine("SkipCutsceneInput");
			UnityEngine.Object.Instantiate<GameObject>(escapeSequenceTimer, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
			
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			PlayerInfo.cutscene = false;
			
			// Polls every half second after control returns until RaquelBody reports either player
			// carrying; this wait runs for every save, but the dialogue after it only plays when
			// "Iris" is present.
			do {
				yield return gameTime.WaitForSeconds(0.5f);
			}while(!RaquelBody.player1Carrying && !RaquelBody.player2Carrying);
			yield return gameTime.WaitForSeconds(0.2f);
			if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")){
					// Cutscene mode, stopping the players and resetting the time scale are
					// reapplied after each wait, so these states hold again at every dialogue step
					// whatever changed during the yield; from Iris's line on, the scale is set to
					// 1 instead of the default.
					PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
					PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
					Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
					yield return gameTime.WaitForSeconds(0.5f);
					PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
					PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
					Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
					
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.gameObject.transform.position));
					PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
					PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
					Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Escape", "Alma2", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Serious", true, false, false, "", 0));
					
					PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
					PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
					Time.timeScale = 1;
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Escape", "Iris3", this.gameObject, PortraitType.RightPortrait, irisPortrait, "Unhappy", true, false, false, "", 0));
					yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
					
					
					PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
					PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
					Time.timeScale = 1;
					yield return gameTime.WaitForSeconds(0.5f);
					PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
					PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
					Time.timeScale = 1;
					PlayerInfo.cutscene = false;
			}	
			

		}
		yield break;
	}

	/// <summary>
	/// Brings the game in one frame to the state the full intro reaches at its end: dialogue
	/// closed, overlay hidden, camera at the origin at z -15, depth of field off with focus at
	/// 1000, escape music playing and a timer spawned; PlayersManager.Skip handles the player side.
	/// </summary>
	private IEnumerator Skip()
	{
		Debug.Log("STARTED COROUTINE SKIP");
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		PseudoSingleton<UpgradeHistory>.instance.mostRecentUpgrades.Clear();
		PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PseudoSingleton<CameraSystem>.instance.transform.position = new Vector3(0f, 0f, -15f);
		PlayerInfo.cutscene = false;
		this.overlay.gameObject.SetActive(false);
		// Copies the current camera bounds into the room bounds so both agree after the jump.
		PseudoSingleton<CameraSystem>.instance.minRoomX = PseudoSingleton<CameraSystem>.instance.minX;
		PseudoSingleton<CameraSystem>.instance.maxRoomX = PseudoSingleton<CameraSystem>.instance.maxX;
		PseudoSingleton<CameraSystem>.instance.minRoomY = PseudoSingleton<CameraSystem>.instance.minY;
		PseudoSingleton<CameraSystem>.instance.maxRoomY = PseudoSingleton<CameraSystem>.instance.maxY;
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		PseudoSingleton<FmodMusicController>.instance.PlayMusic(escapeMusic);
		DepthOfFieldModel.Settings dofSettings = PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings;
		dofSettings.focusDistance = 1000;
		PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
		PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = false;
		UnityEngine.Object.Instantiate<GameObject>(escapeSequenceTimer, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
		PseudoSingleton<PlayersManager>.instance.Skip();
		yield break;
	}

	/// <summary>
	/// Runs beside Start until it is stopped by name or by EndCutscene; each loop step yields
	/// first, so a press is counted at most once per frame.
	/// </summary>
	private IEnumerator SkipCutsceneInput()
	{
		yield return gameTime.WaitForSeconds(0.3f);
		while (true)
		{
			yield return null;
			if (this.PressedButton())
			{
				this.numberOfPresses++;
				// Always true after the increment, so the first press shows the skip hint.
				if (this.numberOfPresses >= 1)
				{
					PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
				}
				if (this.numberOfPresses >= 3)
				{
					
					this.EndCutscene();
				}
			}
		}
	}

	/// <summary>
	/// StopAllCoroutines ends Start and the input loop, including the loop that called this method,
	/// so no later intro step runs; Skip is then started as a fresh coroutine.
	/// </summary>
	public void EndCutscene()
	{
		this.StopAllCoroutines();
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		this.StartCoroutine("Skip");
	}

	public bool PressedButton()
	{
		// True on the frame Escape goes down, or the skip button goes down on the input profile
		// for TButtonNavigation.myPlayer.
		if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}
}
