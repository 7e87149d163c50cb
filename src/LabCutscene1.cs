/*
 * Runs a one-time opening sequence in the lab. Start waits one frame, then checks the loaded save
 * slot for either of two flags and disables the object if one is found. Otherwise it enters
 * cutscene mode, strips items, sets a checkpoint, darkens the world light and saves its own flag.
 * It then lays the players down, tweens depth-of-field focus while copying the settings each
 * frame, plays get-up animations and hands off to AfterCutscene. SkipCutsceneInput runs alongside,
 * and EndCutscene can cut everything short. The static customWorldLight flag and
 * PlayerInfo.cutscene are shared with other systems and restored by TurnOnLight and OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;

public partial class LabCutscene1 : UniqueCollectable
{
	/// <summary>
	/// Anchor for the checkpoint, the camera and the players; player j is placed 3j units to its
	/// right.
	/// </summary>
	public Transform playerPosition;
	/// <summary>
	/// Colour that TurnOffLight tweens the world light to over 0.1.
	/// </summary>
	public Color lightOffColor;
	public GameObject overlay;
	public GameObject lamp1;
	public GameObject lamp2;
	/// <summary>
	/// Skip presses counted by SkipCutsceneInput; the first press shows the skip prompt and the
	/// third ends the cutscene.
	/// </summary>
	private int numberOfPresses;

	/// <summary>
	/// Clears the custom-light flag so the level controller applies its time-of-day light again,
	/// then shows both lamps.
	/// </summary>
	public void TurnOnLight()
	{
		LevelPostProcessingController.customWorldLight = false;
		PseudoSingleton<LevelPostProcessingController>.instance.SetCurrentTimeLight(2f);
		lamp1.gameObject.SetActive(true);
		lamp2.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets the custom-light flag before tweening to lightOffColor, and hides both lamps.
	/// </summary>
	public void TurnOffLight()
	{
		LevelPostProcessingController.customWorldLight = true;
		PseudoSingleton<WorldLightController>.instance.TweenLightColor(lightOffColor, 0.1f, false);
		lamp1.gameObject.SetActive(false);
		lamp2.gameObject.SetActive(false);
	}

	/// <summary>
	/// Repeats the light half of TurnOnLight so that disabling the object, including the early
	/// exits in Start, never leaves the custom light in place.
	/// </summary>
	public void OnDisable()
	{
		LevelPostProcessingController.customWorldLight = false;
		PseudoSingleton<LevelPostProcessingController>.instance.SetCurrentTimeLight(2f);
	}

	/// <summary>
	/// Sets the cutscene flag before Start's first yield, so it already holds during the frame when
	/// the save checks run.
	/// </summary>
	public void OnEnable()
	{
		PlayerInfo.cutscene = true;
	}

	private IEnumerator Start()
	{
		PseudoSingleton<Helpers>.instance.GenerateAllNPCData();
		string dataName = "LabCutscene";
		// Yields one frame before any save data is read.
		yield return null;
		// Either flag cancels the sequence: the cutscene flag is cleared and the object is
		// disabled, which runs OnDisable.
		if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("FinishedFirstPart"))
		{
			PlayerInfo.cutscene = false;
			base.gameObject.SetActive(false);
			yield break;
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName))
		{
			PlayerInfo.cutscene = false;
			base.gameObject.SetActive(false);
			yield break;
		}
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("Iris");
		// Outside NGPlus, removes up to 99 syringes and replaces the syringe stat array with two
		// zeros.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode != GameMode.NGPlus)
		{
			PseudoSingleton<Helpers>.instance.ConsumeItem("Syringe", 99);
			PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentSyringe = new float[2];
		}
		overlay.gameObject.SetActive(true);
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(playerPosition.position, PseudoSingleton<MapManager>.instance.playerRoom.areaName, PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameHours = 19;
		TurnOffLight();
		// The flag is saved before the long part, so a later load fails the check above and skips
		// the sequence.
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add(dataName);
		yield return gameTime.WaitForSeconds(0.25);
		PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = true;
		// The settings are a struct, so this is a copy; edits take effect only when assigned back
		// to the profile, as on the next line and in the loop below.
		DepthOfFieldModel.Settings depthOfFieldSettings = PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings;
		depthOfFieldSettings.focusDistance = 0f;
		PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = depthOfFieldSettings;
		PlayerInfo.cutscene = true;
		PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(true);
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentGameplayTime.ResetTime();
		yield return gameTime.WaitForSeconds(0.05f);
		// Camera goes 15 units back along z and 0.5 up from the anchor.
		PseudoSingleton<CameraSystem>.instance.transform.position = playerPosition.position + Vector3.forward * -15f + Vector3.up * 0.5f;
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode != GameMode.NGPlus)
		{
			PseudoSingleton<Helpers>.instance.ResetPlayersEquipment();
		}
		for (int j = 0; j < PseudoSingleton<PlayersManager>.instance.players.Count; j++)
		{
			PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.transform.position = playerPosition.position + Vector3.right * j * 3f;
			PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.SetDeadPlayerSprite();
			PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.axis = Vector3.zero;
			PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.myPhysics.delta = Vector3.zero;
			// Below Hard difficulty, each player is left on 1 life with deathRisk set;
			// AfterCutscene waits for player 0's flag to clear.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard)
			{
				PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.deathRisk = true;
				PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.myInfo.currentLife = 1;
			}
			PseudoSingleton<PlayersManager>.instance.players[j].StartCoroutine("DelayedOnEnable");
		}
		// Started by name so the StopCoroutine call with the same name can end it.
		StartCoroutine("SkipCutsceneInput");
		yield return new WaitForSeconds(2f);
		_ = PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myTransform.position;
		for (int j = 0; j < PseudoSingleton<PlayersManager>.instance.players.Count; j++)
		{
			PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.SetDeadPlayerSprite();
		}
		// The tween writes only into the captured local copy, moving focus from 0 to 1000 over 4.5
		// seconds.
		DOTween.To(() => depthOfFieldSettings.focusDistance, delegate(float x)
		{
			depthOfFieldSettings.focusDistance = x;
		}, 1000f, 4.5f).SetEase(Ease.OutSine);
		float endingTime = Time.time + 5f;
		// Pushes the copy to the profile every frame for 5 seconds, which outlasts the 4.5-second
		// tween.
		while (Time.time < endingTime)
		{
			yield return null;
			PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = depthOfFieldSettings;
		}
		// Assigns the final focus value once more, then turns depth of field off.
		PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = depthOfFieldSettings;
		PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = false;
		for (int j = 0; j < PseudoSingleton<PlayersManager>.instance.players.Count; j++)
		{
			PseudoSingleton<PlayersManager>.instance.players[j].myCharacter.myAnimations.PlayAnimation("GettingUpSlow");
		}
		yield return new WaitForSeconds(2.4f);
		StopCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		// Stopping before starting keeps a single AfterCutscene running.
		StopCoroutine("AfterCutscene");
		StartCoroutine("AfterCutscene");
	}

	/// <summary>
	/// Clears the cutscene flag, then after 3 seconds shows the CollectSyringe tutorial if the
	/// player is below Hard difficulty and holds no syringes. It then polls once per game second
	/// until player 0's deathRisk clears, and only then restores room music, hides the tutorial and
	/// turns the light back on.
	/// </summary>
	private IEnumerator AfterCutscene()
	{
		PlayerInfo.cutscene = false;
		yield return new WaitForSeconds(3f);
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe") == 0)
		{
			PseudoSingleton<TutorialController>.instance.ShowTutorial("CollectSyringe", 12f, false);
		}
		while (PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.deathRisk)
		{
			yield return gameTime.WaitForSeconds(1d);
		}
		PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
		PseudoSingleton<TutorialController>.instance.HideTutorial(true);
		TurnOnLight();
	}

	/// <summary>
	/// Starts reading input after 0.3 seconds and checks once per frame. The loop has no exit of
	/// its own; StopCoroutine or StopAllCoroutines ends it.
	/// </summary>
	private IEnumerator SkipCutsceneInput()
	{
		yield return gameTime.WaitForSeconds(0.3f);
		while (true)
		{
			yield return null;
			if (PressedButton())
			{
				numberOfPresses++;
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

	/// <summary>
	/// StopAllCoroutines halts Start, SkipCutsceneInput and AfterCutscene on this object before the
	/// "Skip" coroutine is started by name.
	/// </summary>
	public void EndCutscene()
	{
		StopAllCoroutines();
		StartCoroutine("Skip");
	}

	/// <summary>
	/// True on an Escape key-down or on the skip button of the input profile for
	/// TButtonNavigation.myPlayer.
	/// </summary>
	public bool PressedButton()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}
}
