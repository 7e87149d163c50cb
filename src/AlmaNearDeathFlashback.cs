/*
 * Plays a scripted flashback. Start stops the music and starts the war ambiance, then steps
 * through camera moves, sprite animations and DialogueSystem lines in a fixed order, waiting on
 * each step before the next. It ends by loading the CraterTowerRoom1 scene through
 * TeleportToNextScene. SkipCutsceneInput, started in OnEnable, lets three skip presses end the
 * scene early through EndCutscene, which stops every coroutine on this behaviour before
 * teleporting. Update pins Time.timeScale to the default every frame, and OnDisable stops the
 * ambiance and clears the cutscene flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening;
using UnityEngine.SceneManagement;
using FMOD.Studio;

public class AlmaNearDeathFlashback : MonoBehaviour
{
	/// <summary>
	/// FMOD instance of the war ambiance, kept so its volume and pitch can change mid-scene and so
	/// it can be stopped and released in OnDisable.
	/// </summary>
	private EventInstance warAmbianceInstance;
	/// <summary>
	/// FMOD event paths, played and stopped through AudioController.
	/// </summary>
	[EventRefAttribute]
	public string warAmbiance;
	[EventRefAttribute]
	public string labAmbiance;
	
	/// <summary>
	/// Camera anchors; the camera is always placed or tweened to one of these shifted 15 units back
	/// along z.
	/// </summary>
	public Transform cameraPos1;
	public Transform cameraPos2;
	public Transform cameraPos3;
	public Transform cameraPos4;
	public Transform cameraPos5;
	/// <summary>
	/// Where Raquel stops after running in.
	/// </summary>
	public Transform raquelEndPos;
	
	public SpriteAnimator almaCorpseAnimator;
	public SpriteAnimator raquel1Animator;
	public SpriteAnimator doctor1Animator;
	public SpriteAnimator olgaAnimator;
	public SpriteAnimator bedAnimator;
	
	public GameObject transitionOverlay;
	public GameObject rainObject;
	public SpriteRenderer worldLightSpriteRenderer;
	
	public GameObject raquelPortrait;
	public GameObject doctorPortrait;
	public GameObject fadeOut;
	
	/// <summary>
	/// Static, so it can be read without an instance; Start sets it to true.
	/// </summary>
	public static bool duringNearDeathCutscene;

	public void OnEnable()
	{
		// Restores the default time scale and clears the cutscene and screen-transition flags
		// before the skip input starts.
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		PlayerInfo.cutscene = false;
		ScreenTransition.playerTransitioningScreens = false;
		
		StartCoroutine("SkipCutsceneInput");
	}
	
	IEnumerator SkipCutsceneInput()
	{
		// Polling starts 0.3 s after enable; presses made before then are not counted.
		yield return gameTime.WaitForSeconds(0.3f);
		while(true)
		{
			// Checked once per frame; the loop only ends when EndCutscene stops it.
			yield return null;
			
			if(PressedButton())
			{
				// The count lasts for the object's lifetime: the first press shows the skip
				// prompt, the second adds nothing, and the third ends the cutscene.
				numberOfPresses += 1;
				
				if(numberOfPresses >= 1)
				{
					PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
				}
				
				if(numberOfPresses >= 3)
				{
					EndCutscene();
				}
			}
		}
	}
	
	public void EndCutscene()
	{		
		// Stops Start's sequence, any dialogue coroutines it started, and this input loop, so the
		// sequence cannot go on to its own TeleportToNextScene call.
		StopAllCoroutines();
		
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
		
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		TeleportToNextScene();
	}
	
	private int numberOfPresses;
	public bool PressedButton()
	{
		// Escape, or the skip-cutscene button on the input profile of TButtonNavigation.myPlayer.
		if(Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())	
		{
			return true;
		}
		
		return false;
	}
	
	public void Update()
	{
		// Runs every frame, so any other time scale, including the 0 that Start sets, is replaced
		// on the next Update.
		if(Time.timeScale != PseudoSingleton<gameTime>.instance.defaultTimeScale)
		{
			Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		}
	}
	
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine on this behaviour, so EndCutscene's
	/// StopAllCoroutines cancels it too.
	/// </summary>
	IEnumerator Start () 
	{
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		warAmbianceInstance = AudioController.Play(warAmbiance);
		
		PseudoSingleton<CutsceneController>.instance.duringCutscene = true;
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		
		duringNearDeathCutscene = true;
		// Adds the "NearDeathCutscene" marker to the player's data strings as the scene starts;
		// nothing here removes it.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NearDeathCutscene");
		
		// Raquel stays hidden until she runs in after the first dialogue.
		raquel1Animator.gameObject.SetActive(false);
		
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		Time.timeScale = 0;
		
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;	
		
		// Snaps the camera to the first anchor; subtracting Vector3.forward * 15 puts it 15 units
		// back on z.
		PseudoSingleton<CameraSystem>.instance.transform.position = cameraPos1.transform.position - Vector3.forward * 15;	
		
		yield return gameTime.WaitForSeconds(5);
		
		// Pans to the second anchor over 3 s; the 3.5 s wait leaves half a second after it stops.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.transform.position - Vector3.forward * 15, 3f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(3.5f);
		
		// Each dialogue block opens the box, shows its lines in turn and closes it, and the yields
		// hold the scene until each one finishes.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));				
						
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel", gameObject, PortraitType.RightPortrait, raquelPortrait, "Scared", true));	
				
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			
		//Raquel enters scene
		
		raquel1Animator.gameObject.SetActive(true);
		
		raquel1Animator.PlayAnimationLoop("Running");
		
		// The run lasts 2.75 s and the wait matches, so Idle starts as she arrives.
		raquel1Animator.transform.DOMove(raquelEndPos.transform.position, 2.75f).SetEase(Ease.Linear);
		yield return gameTime.WaitForSeconds(2.75f);
		
		raquel1Animator.PlayAnimationLoop("Idle");
		
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos3.transform.position - Vector3.forward * 15, 1.5f).SetEase(Ease.InOutSine);		
		
		yield return gameTime.WaitForSeconds(2f);
		//Alma Gets Up
		
		almaCorpseAnimator.PlayAnimationOnce("GettingUp");
		
		yield return gameTime.WaitForSeconds(3f);
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));				
						
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));	
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel2", gameObject, PortraitType.RightPortrait, raquelPortrait, "ScaredCry", true));	
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());		
		
		//Alma Collapses again
		
		almaCorpseAnimator.PlayAnimationOnce("Falling");
		
		yield return gameTime.WaitForSeconds(1f);
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));				
						
		// Passes null as the portrait object for this line.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Alma2", gameObject, PortraitType.LeftPortrait, null, "Confused", true));	
				
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		//Raquel Crouches
		
		raquel1Animator.GetComponent<SpriteRenderer>().flipX = false;
		
		raquel1Animator.PlayAnimationOnce("Crouch");
		
		yield return gameTime.WaitForSeconds(1f);
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));				
						
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel3", gameObject, PortraitType.RightPortrait, raquelPortrait, "ScaredCry", true));			
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		//Raquel Gets Up
		
		raquel1Animator.PlayAnimationOnce("Cry");
		
		yield return gameTime.WaitForSeconds(3f);
		
		raquel1Animator.PlayAnimationOnce("GetUp");
		
		yield return gameTime.WaitForSeconds(0.5f);
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));				
						
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel4", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious", true));			
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		// The camera and doctor are repositioned 2 s after the overlay is enabled.
		transitionOverlay.gameObject.SetActive(true);	
		yield return gameTime.WaitForSeconds(2f);
		// The camera starts 4 units above the fourth anchor and drops to its y over 1.5 s.
		PseudoSingleton<CameraSystem>.instance.transform.position = cameraPos4.transform.position + Vector3.up * 4 - Vector3.forward * 15;	
		PseudoSingleton<CameraSystem>.instance.transform.DOMoveY(cameraPos4.transform.position.y, 1.5f);	
		// The doctor is moved 20 units right, then runs 20 back over 2.5 s, 8 units a second,
		// ending where he started.
		doctor1Animator.transform.position += Vector3.right * 20;
		yield return gameTime.WaitForSeconds(1f);
		doctor1Animator.transform.DOMoveX(doctor1Animator.transform.position.x - 20f, 2.5f).SetEase(Ease.Linear);
		doctor1Animator.PlayAnimationLoop("Running");	
		yield return gameTime.WaitForSeconds(2.5f);
		doctor1Animator.PlayAnimationLoop("Idle");
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));	
						
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel5", gameObject, PortraitType.LeftPortrait, raquelPortrait, "SilenceCry", true));	
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor", gameObject, PortraitType.RightPortrait, doctorPortrait, "Scared", true));			
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel6", gameObject, PortraitType.LeftPortrait, raquelPortrait, "SilenceCry", true));	
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor2", gameObject, PortraitType.RightPortrait, doctorPortrait, "Idle", true));			
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel7", gameObject, PortraitType.LeftPortrait, raquelPortrait, "SilenceCry", true));	
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Raquel8", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Angry", true));	
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor3", gameObject, PortraitType.RightPortrait, doctorPortrait, "EyesClosed", true));			
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor4", gameObject, PortraitType.RightPortrait, doctorPortrait, "Idle", true));	
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor5", gameObject, PortraitType.RightPortrait, doctorPortrait, "Idle", true));	
			
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());			
		
		// Disabling then enabling fires the overlay's OnDisable and OnEnable again, so it replays
		// even though it is already active.
		transitionOverlay.gameObject.SetActive(false);	
		transitionOverlay.gameObject.SetActive(true);		
		yield return gameTime.WaitForSeconds(2f);		
		// Writes to sharedMaterial, so every renderer using that material gets the 0.75-alpha
		// colour.
		worldLightSpriteRenderer.sharedMaterial.SetColor("_Color", new Color(1, 1, 1, 0.75f));		
		// The war ambiance keeps playing at 0.4 volume and 0.8 pitch under the lab ambiance, whose
		// instance is not stored and is stopped by path in OnDisable.
		warAmbianceInstance.setVolume(0.4f);	
		warAmbianceInstance.setPitch(0.8f);
		AudioController.Play(labAmbiance);
		
		rainObject.gameObject.SetActive(false);

		// The camera starts 4 units left of the fifth anchor and pans right to its x over 3 s, the
		// same length as the wait.
		PseudoSingleton<CameraSystem>.instance.transform.position = cameraPos5.transform.position - Vector3.right * 4 - Vector3.forward * 15;	
		PseudoSingleton<CameraSystem>.instance.transform.DOMoveX(cameraPos5.transform.position.x, 3);
		
		yield return gameTime.WaitForSeconds(3);			
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));			
						
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor6", gameObject, PortraitType.LeftPortrait, doctorPortrait, "Idle", true));			
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor7", gameObject, PortraitType.LeftPortrait, doctorPortrait, "EyesClosed", true));			

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());	
				
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.elevatorDoorClose, 1.75f);
			
		bedAnimator.PlayAnimationOnce("BedClose");		
		
		yield return gameTime.WaitForSeconds(1);		
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));			
						
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("FinalFlashback", "Doctor8", gameObject, PortraitType.LeftPortrait, doctorPortrait, "Idle", true));			

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());	
		
		yield return gameTime.WaitForSeconds(1f);			
		// Teleports 3 s after the fade-out object is enabled.
		fadeOut.gameObject.SetActive(true);						
		yield return gameTime.WaitForSeconds(3f);		
		TeleportToNextScene();
	}
	
	public void OnDisable()
	{
		// Stops both events by path, then fades out and frees the stored war instance.
		AudioController.Stop(warAmbiance);
		AudioController.Stop(labAmbiance);
		warAmbianceInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);	
		warAmbianceInstance.release();
		
		// Clears the flag Start set, whether the scene ended normally or was skipped.
		PseudoSingleton<CutsceneController>.instance.duringCutscene = false;
	}	
	
	
	public void TeleportToNextScene()
	{
		PseudoSingleton<TutorialController>.instance.HideTutorial(true);		
		// Static transition state for the next scene: arrival door "D", direction up, and no
		// running or spinner state carried over for either player.
		ScreenTransition.currentDoorName = "D";
		// Read before playerRoom is replaced below, so it names the scene being left.
		ScreenTransition.lastSceneName = PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
	
		ScreenTransition.player1Running = false;
		ScreenTransition.player2Running = false;
		ScreenTransition.player1StartedRunningWithDoubleTap = false;
		ScreenTransition.player2StartedRunningWithDoubleTap = false;
		ScreenTransition.player1Spinner = false;
		ScreenTransition.player2Spinner = false;
		
		ScreenTransition.teleportCheat = true;
		
		ScreenTransition.playerTransitioningScreens = true;
		ScreenTransition.direction = Vector3.up;
		
		// The destination is fixed: CraterTowerRoom1 becomes the player's room and gets
		// visited-room data before its scene loads.
		PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription("CraterTowerRoom1");
		PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(PseudoSingleton<MapManager>.instance.playerRoom);
		
		PlayerInfo.cutscene = true;
		// Unpauses and restores the default time scale so the loaded scene does not start frozen.
		gameTime.paused = false;
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		PlayerInfo.cutscene = false;
		
		PseudoSingleton<PopupManager>.instance.ResetPopupList();
		
		// Clears memory and resets the object pools, the latter only when an ObjectPoolManager
		// exists.
		PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
		if(ObjectPoolManager.instance != null)
		{
			ObjectPoolManager.instance.ResetPools();
		}	
	    // Loads the scene named by the new playerRoom set above.
	    SceneManager.LoadScene(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
	}
}
