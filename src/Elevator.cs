/*
 * Runs a lift that carries players between rooms. On scene start, Start reads the room's
 * connection data to decide whether this lift goes down, then sets the attached GrandPlatform's
 * height range. If this is the lift the players just rode, found through the static lastElevatorID
 * and ridingElevator, Start places the players on it and plays the arrival ride. Interaction
 * checks the jam, energy and password flags, which are stored as player data strings, then runs
 * MoveElevator alongside PlayerScreenTransition. PlayerScreenTransition records the static ride
 * state and loads the target room. The dialogue coroutines freeze time with Time.timeScale 0 and
 * set it back to 1 when they finish.
 */
using DG.Tweening;
using DG.Tweening.Core.Surrogates;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class Elevator : BasicNPC
{
	/// <summary>
	/// Index into the current room's elevators connection list, also compared with lastElevatorID
	/// to recognise the lift the players arrived on.
	/// </summary>
	public int elevatorID;
	public SortingObject elevatorTerminal;
	private GrandPlatform myGrandPlatform;
	public SpriteRenderer computerShadow;
	public Transform singlePlayerPosition;
	public Transform[] multiPlayerPosition;
	public Transform downwardShadow;
	public GameObject elevatorCable;
	public GameObject labDarkOverlay;
	public Transform[] rotatableCogs;
	/// <summary>
	/// Start replaces this with the room connection data; it then picks the platform's height
	/// range, the arrow direction and the jam rule.
	/// </summary>
	public bool downElevator;
	/// <summary>
	/// Player data string that marks this lift as powered; an empty value means the lift is always
	/// powered.
	/// </summary>
	public string energyDataName;
	/// <summary>
	/// When non-empty, the lift moves only once the player data holds "ElevatorPassword" followed
	/// by this value.
	/// </summary>
	public string password;
	public GameObject energyLights;
	public SpriteRenderer arrowSprite;
	public SpriteRenderer energyLightsSprite;
	/// <summary>
	/// Floor-level height: a down lift travels between bottomHeight and this, an up lift between
	/// this and topHeight; with the defaults (0, -4, 6) that is -4..0 or 0..6.
	/// </summary>
	public float groundHeight;
	public float bottomHeight = -4f;
	public float topHeight = 6f;
	/// <summary>
	/// When set, Start resets the terminal height to zero after a short delay, so it sits at floor
	/// level.
	/// </summary>
	public bool reafirmElevatorHeight = true;
	public BoxCollider2D[] collidersToDeactivateOnceItsDown;
	public GameObject[] objectsToDeactivateOnceItsDown;
	/// <summary>
	/// Set to the Ground layer at order -6 while the lift is below ground, and back to Default at
	/// order 0 when a ride ends near floor level.
	/// </summary>
	public SortingGroup[] sortingGroupsToChangeOnceItsDown;
	public bool jammedLabElevator;
	public GameObject passwordPopup;
	public SortingGroup[] otherSortingGroups;
	/// <summary>
	/// Static ride state that survives room loads. PlayerScreenTransition writes it and the next
	/// room's Start reads it; ridingElevator is cleared once the arrival ride begins.
	/// </summary>
	public static int lastElevatorID = 0;
	public static bool ridingElevator = false;
	public static bool goingDownElevator = false;
	public GameObject cutscenePrefab;
	private IEnumerator Start()
	{
		// An arriving ride restores normal time before the scene continues.
		if (ridingElevator)
		{
			Time.timeScale = 1f;
		}
		this.myGrandPlatform = base.gameObject.GetComponent<GrandPlatform>();
		yield return gameTime.IndependentWaitSeconds(0.05f);
		if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			this.balloonPosition.transform.parent.localScale = new Vector3(-1f, 1f, 1f);
		}
		if (this.elevatorID == lastElevatorID)
		{
			if (goingDownElevator)
			{
				this.downElevator = false;
			}
			else
			{
				this.downElevator = true;
			}
		}
		// The room connection entry for this elevatorID sets the direction used from here on.
		this.downElevator = PseudoSingleton<MapManager>.instance.GetRoomConnectionInfo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName).elevators[this.elevatorID].downElevator;
		// A down lift rests at groundHeight, with startGrand true; an up lift rests at
		// groundHeight with startGrand false. The arriving lift takes the opposite start flag, and
		// the arrival ride started below then moves it.
		if (this.downElevator)
		{
			this.myGrandPlatform.groundShadow.gameObject.SetActive(false);
			this.myGrandPlatform.bottomValue = this.bottomHeight;
			this.myGrandPlatform.topValue = this.groundHeight;
			this.myGrandPlatform.startGrand = true;
			if (this.elevatorID == lastElevatorID && ridingElevator)
			{
				this.myGrandPlatform.startGrand = false;
			}
			this.elevatorCable.gameObject.SetActive(false);
		}
		else
		{
			this.myGrandPlatform.groundShadow.gameObject.SetActive(true);
			this.myGrandPlatform.bottomValue = this.groundHeight;
			this.myGrandPlatform.topValue = this.topHeight;
			this.myGrandPlatform.startGrand = false;
			if (this.elevatorID == lastElevatorID && ridingElevator)
			{
				this.myGrandPlatform.startGrand = true;
			}
			this.elevatorCable.gameObject.SetActive(true);
		}
		// The platform is enabled only after its range and start flag are set.
		this.myGrandPlatform.enabled = true;
		yield return gameTime.IndependentWaitSeconds(0.05f);
		// After a second short wait, the terminal re-reads the ground under it and redraws its
		// sprites at that height.
		this.elevatorTerminal.CheckCurrentGround(false, false, true, false, true);
		this.elevatorTerminal.SetSpritesAtHeight();
		this.VerifyEnergy();
		// Arrival: players are placed and the ride starts. Cutscene mode and scripted camera stay
		// on for one animationDuration of unscaled time.
		if (this.elevatorID == lastElevatorID && ridingElevator)
		{
			this.PositionPlayersOnElevator();
			base.StartCoroutine("MoveElevator");
			ridingElevator = false;
			yield return gameTime.IndependentWaitSeconds(this.myGrandPlatform.animationDuration);
			PlayerInfo.cutscene = false;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		}
		// Each alive player marks its current ground as safe, here and again after the height is
		// reaffirmed.
		int i = 0;
		for (; i < PlayerInfo.NumberOfAlivePlayers(); i++)
		{
			PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.RegisterSafeGround(true);
		}
		yield return gameTime.WaitForSeconds(0.2f);
		if (this.reafirmElevatorHeight)
		{
			this.elevatorTerminal.height = 0f;
			this.elevatorTerminal.SetSpritesAtHeight();
			this.elevatorTerminal.objectSprite.transform.localPosition = Vector3.zero;
		}
		i = 0;
		for (; i < PlayerInfo.NumberOfAlivePlayers(); i++)
		{
			PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.RegisterSafeGround(true);
		}
		yield break;
	}
	/// <summary>
	/// Powered means no energyDataName, or that name is in player data. Powered lifts show the
	/// lights and flip the arrow vertically for a down lift; unpowered lifts hide the lights. The
	/// result gates Interaction.
	/// </summary>
	public bool VerifyEnergy()
	{
		if (string.IsNullOrEmpty(this.energyDataName) || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.energyDataName))
		{
			this.energyLights.gameObject.SetActive(true);
			if (!this.downElevator)
			{
				this.arrowSprite.flipY = false;
			}
			else
			{
				this.arrowSprite.flipY = true;
			}
			return true;
		}
		this.energyLights.gameObject.SetActive(false);
		return false;
	}
	/// <summary>
	/// PasswordCoroutine stores the matching flag after a correct entry, so later calls pass
	/// without asking again.
	/// </summary>
	public bool VerifyPassword()
	{
		return string.IsNullOrEmpty(this.password) || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ElevatorPassword" + this.password);
	}
	/// <summary>
	/// Only one or two players are placed; any other count leaves players where they are, but still
	/// moves the camera and dogs.
	/// </summary>
	public void PositionPlayersOnElevator()
	{
		if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 1)
		{
			PseudoSingleton<PlayersManager>.instance.players[0].transform.position = this.singlePlayerPosition.position;
			PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround(true, false, false, false, false);
			// In flipped rooms players are mirrored horizontally, matching the balloon mirroring
			// in Start.
			if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
			{
				PseudoSingleton<PlayersManager>.instance.players[0].transform.localScale = new Vector3(-1f, 1f, 1f);
			}
		}
		if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2)
		{
			PseudoSingleton<PlayersManager>.instance.players[0].transform.position = this.multiPlayerPosition[0].position;
			PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround(true, false, false, false, false);
			PseudoSingleton<PlayersManager>.instance.players[1].transform.position = this.multiPlayerPosition[1].position;
			PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.CheckCurrentGround(true, false, false, false, false);
			if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
			{
				PseudoSingleton<PlayersManager>.instance.players[0].transform.localScale = new Vector3(-1f, 1f, 1f);
				PseudoSingleton<PlayersManager>.instance.players[1].transform.localScale = new Vector3(-1f, 1f, 1f);
			}
		}
		// The camera is placed 15 units along -z from the single-player spot, then clamped by
		// CameraSystem.
		PseudoSingleton<CameraSystem>.instance.myTransform.position = PseudoSingleton<CameraSystem>.instance.ClampPosition(this.singlePlayerPosition.position - Vector3.forward * 15f);
		if (PseudoSingleton<LevelController>.instance.currentDogs != null)
		{
			foreach (GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs)
			{
				// Each dog copies the first alive player's physics state, then shifts one unit
				// right so it does not overlap.
				dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>(), false);
				dog.transform.position += Vector3.right;
			}
		}
	}
	public override void Interaction()
	{
		LevelController.playerInteractedWithScene = true;
		// Jammed lab lift: going down is refused until UnjammedLabElevator is stored. Riding up
		// after both LabEscapeCutscene and FinishedFirstPart stores that flag, and the ride
		// carries on.
		if (this.jammedLabElevator)
		{
			if (this.downElevator && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("UnjammedLabElevator"))
			{
				base.StartCoroutine("JammedElevatorWarning");
				return;
			}
			if (!this.downElevator && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("LabEscapeCutscene") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("UnjammedLabElevator"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("UnjammedLabElevator");
			}
		}
		// Power is checked before the password, so an unpowered lift shows the energy warning and
		// never asks for the password.
		if (this.VerifyEnergy())
		{
			if (this.VerifyPassword())
			{
				if (PseudoSingleton<LevelController>.instance.currentDogs != null)
				{
					foreach (GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs)
					{
						dog.GetComponent<TopdownPhysics>().largeCreature = false;
					}
				}
				this.myBalloon.gameObject.SetActive(false);
				base.StartCoroutine("MoveElevator");
				// The room load starts halfway through the platform animation, while MoveElevator
				// is still running.
				base.StartCoroutine("PlayerScreenTransition", this.myGrandPlatform.animationDuration * 0.5f);
			}
			else
			{
				base.StartCoroutine("PasswordCoroutine");
			}
		}
		else
		{
			base.StartCoroutine("OutOfEnergyWarning");
		}
	}
	private IEnumerator PasswordCoroutine()
	{
		PlayerInfo.cutscene = true;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Time stays frozen through dialogue and popup. Every exit path clears cutscene mode and
		// sets timeScale back to 1.
		Time.timeScale = 0f;
		// The popup reads the expected password and reports its result through these statics.
		PasswordPopup.currentPassword = this.password;
		PasswordPopup.correctPassword = false;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElevatorOutOfEnergy", "3", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<PopupManager>.instance.AddPopup(this.passwordPopup, base.gameObject);
		// Waits frame by frame until every open popup, including the password one, is closed.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		if (PasswordPopup.pressedConfirm)
		{
			if (PasswordPopup.correctPassword)
			{
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound, 1f, 1f);
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElevatorOutOfEnergy", "4", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
				PlayerInfo.cutscene = false;
				Time.timeScale = 1f;
				// The stored flag lets VerifyPassword pass on the re-entered Interaction, so the
				// ride starts right after the success dialogue.
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ElevatorPassword" + this.password);
				this.Interaction();
			}
			else
			{
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.negativeSound, 1f, 1f);
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElevatorOutOfEnergy", "2", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
				base.EndInteraction();
				PlayerInfo.cutscene = false;
				Time.timeScale = 1f;
			}
		}
		else
		{
			base.EndInteraction();
			PlayerInfo.cutscene = false;
			Time.timeScale = 1f;
		}
		yield break;
	}
	private IEnumerator JammedElevatorWarning()
	{
		PlayerInfo.cutscene = true;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 0f;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElevatorOutOfEnergy", "5", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		base.EndInteraction();
		PlayerInfo.cutscene = false;
		Time.timeScale = 1f;
		yield break;
	}
	private IEnumerator OutOfEnergyWarning()
	{
		PlayerInfo.cutscene = true;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 0f;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElevatorOutOfEnergy", "1", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		base.EndInteraction();
		PlayerInfo.cutscene = false;
		Time.timeScale = 1f;
		yield break;
	}
	private IEnumerator MoveElevator()
	{
		PlayerInfo.cutscene = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// When TeleportAllPlayersTo reports that it moved players, half a second of game time
		// passes before the platform starts.
		if (PseudoSingleton<Helpers>.instance.TeleportAllPlayersTo(this.singlePlayerPosition.position, 0f, 1.5f))
		{
			yield return gameTime.WaitForSeconds(0.5f);
		}
		this.elevatorTerminal.currentElevatedGround = this.myGrandPlatform.GetComponent<ElevatedGround>();
		this.myGrandPlatform.forceSoundPlay = true;
		this.myGrandPlatform.SendMessage("EyeButtonHit");
		// The end time is based on scaled Time.time, so the loop lasts animationDuration seconds
		// of game time.
		float timer = Time.time + this.myGrandPlatform.animationDuration;
		if (this.myGrandPlatform.bottomValue < this.groundHeight)
		{
			this.myGrandPlatform.groundShadow.gameObject.SetActive(false);
		}
		// Heading below floor level: the shadows grow from zero over the ride, and the listed
		// colliders and objects are switched off. The listed sorting groups drop to Ground -6.
		if (this.myGrandPlatform.targetValue < this.groundHeight)
		{
			this.downwardShadow.transform.localScale = new Vector3(0f, 1f, 1f);
			this.downwardShadow.transform.DOScaleX(1f, this.myGrandPlatform.animationDuration);
			this.computerShadow.size = new Vector2(0f, this.computerShadow.size.y);
			DOTween.To(() => this.computerShadow.size, delegate(Vector2Wrapper x)
			{
				this.computerShadow.size = x;
			}, new Vector2(2.75f, this.computerShadow.size.y), this.myGrandPlatform.animationDuration).SetEase(Ease.OutSine);
			PseudoSingleton<Helpers>.instance.EnableOrDisableColliders(this.collidersToDeactivateOnceItsDown, false);
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(this.objectsToDeactivateOnceItsDown, false);
			int i = 0;
			while (i < this.sortingGroupsToChangeOnceItsDown.Length)
			{
				SortingGroup sortingGroup = this.sortingGroupsToChangeOnceItsDown[i];
				sortingGroup.sortingLayerName = "Ground";
				sortingGroup.sortingOrder = -6;
				i++;
			}
		}
		// Rising back to or above floor level from a range that reaches below it: the shadows
		// shrink to zero instead.
		if (this.myGrandPlatform.targetValue >= this.groundHeight && this.myGrandPlatform.bottomValue < this.groundHeight)
		{
			this.downwardShadow.transform.localScale = new Vector3(1f, 1f, 1f);
			this.downwardShadow.transform.DOScaleX(0f, this.myGrandPlatform.animationDuration);
			this.computerShadow.size = new Vector2(2.75f, this.computerShadow.size.y);
			DOTween.To(() => this.computerShadow.size, delegate(Vector2Wrapper x)
			{
				this.computerShadow.size = x;
			}, new Vector2(0f, this.computerShadow.size.y), this.myGrandPlatform.animationDuration).SetEase(Ease.OutSine);
		}
		while (Time.time < timer)
		{
			this.RotateCogs();
			this.elevatorTerminal.SetSpritesAtHeight();
			// Once the elevated ground's Zsize falls below -1.5, the terminal is drawn as
			// underground and both sorting-group lists drop behind the floor. This repeats every
			// frame past that point.
			if (this.elevatorTerminal.currentElevatedGround.Zsize < -1.5f)
			{
				this.elevatorTerminal.SetCharacterUnderground(false);
				foreach (SortingGroup sortingGroup2 in this.otherSortingGroups)
				{
					sortingGroup2.sortingLayerName = "Ground";
					sortingGroup2.sortingOrder = -6;
				}
				foreach (SortingGroup sortingGroup3 in this.sortingGroupsToChangeOnceItsDown)
				{
					sortingGroup3.sortingLayerName = "Ground";
					sortingGroup3.sortingOrder = -6;
				}
			}
			yield return null;
		}
		// A ride ending near floor level (Zsize above -0.1) sets otherSortingGroups to Ground -2
		// and the other list to Default 0.
		if (this.elevatorTerminal.currentElevatedGround.Zsize > -0.1f)
		{
			foreach (SortingGroup sortingGroup4 in this.otherSortingGroups)
			{
				sortingGroup4.sortingLayerName = "Ground";
				sortingGroup4.sortingOrder = -2;
			}
			foreach (SortingGroup sortingGroup5 in this.sortingGroupsToChangeOnceItsDown)
			{
				sortingGroup5.sortingLayerName = "Default";
				sortingGroup5.sortingOrder = 0;
			}
		}
		yield return gameTime.WaitForSeconds(1.0);
		yield break;
	}
	public void RotateCogs()
	{
		for (int i = 0; i < this.rotatableCogs.Length; i++)
		{
			// Unscaled delta keeps the cogs turning at 200 degrees per second about z even at
			// timeScale 0; at 60 fps each call adds about 3.3 degrees.
			this.rotatableCogs[i].eulerAngles += Vector3.forward * Time.unscaledDeltaTime * 200f;
		}
	}
	private IEnumerator PlayerScreenTransition(float delay)
	{
		// The static ride state is written before the wait, so the next room's Start sees which
		// lift was used and in which direction.
		Elevator.lastElevatorID = this.elevatorID;
		ridingElevator = true;
		if (this.downElevator)
		{
			goingDownElevator = true;
		}
		else
		{
			goingDownElevator = false;
		}
		PseudoSingleton<TutorialController>.instance.HideTutorial(true);
		yield return gameTime.IndependentWaitSeconds(delay);
		ScreenTransition.playerTransitioningScreens = false;
		// On the first ride while a LabEmergencyController exists and LabEscapeCutscene is unset,
		// this block runs once before the load. It sets the clock to hour 19, stores the flag and
		// ends the emergency. It hides the monster one second later and plays cutscenePrefab.
		if (PseudoSingleton<LabEmergencyController>.instance != null && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("LabEscapeCutscene"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameHours = 19;
			PseudoSingleton<FmodMusicController>.instance.CombatCutscene = false;
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("LabEscapeCutscene");
			LabEmergencyController.isInEmergency = false;
			base.StartCoroutine("DestroyMonster");
			PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
			PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("monster", 0f);
			if (this.labDarkOverlay != null)
			{
				this.labDarkOverlay.gameObject.SetActive(true);
			}
			yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(this.cutscenePrefab, false, false, true, false, true, false);
		}
		// Loads the targetNodeName listed for this elevatorID in the current room's connection
		// info.
		PseudoSingleton<MapManager>.instance.LoadRoom(PseudoSingleton<MapManager>.instance.GetRoomConnectionInfo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName).elevators[this.elevatorID].targetNodeName, true);
		yield return null;
		yield break;
	}
	private IEnumerator DestroyMonster()
	{
		yield return gameTime.IndependentWaitSeconds(1.0);
		PseudoSingleton<LabEmergencyController>.instance.darkMonsterInstance.gameObject.SetActive(false);
		yield break;
	}
	/// <summary>
	/// Powers up a lift that has an energyDataName not yet stored; it does nothing once the lift is
	/// powered.
	/// </summary>
	public void IndependentBulbLit()
	{
		if (!string.IsNullOrEmpty(this.energyDataName) && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.energyDataName))
		{
			base.StartCoroutine("ElevatorTurnOn");
		}
	}
	/// <summary>
	/// Same check as IndependentBulbLit, so either signal starts the power-up only once.
	/// </summary>
	public void EveryBulbLit()
	{
		if (!string.IsNullOrEmpty(this.energyDataName) && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.energyDataName))
		{
			base.StartCoroutine("ElevatorTurnOn");
		}
	}
	private IEnumerator ElevatorTurnOn()
	{
		// The flag is stored first, so VerifyEnergy later in this coroutine lights the lift.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.energyDataName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(this.energyDataName);
		}
		yield return gameTime.IndependentWaitSeconds(0.75);
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		PlayerInfo.cutscene = true;
		Time.timeScale = 0f;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		Vector3 targetPos = base.transform.position;
		targetPos.z = originalPos.z;
		// The camera pans at 26 units per second, measured before clamping; a 13-unit gap takes
		// 0.5 s each way. SetUpdate(true) lets the tween run while timeScale is 0.
		float dist = Vector3.Distance(originalPos, targetPos);
		float duration = dist / 26f;
		targetPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(targetPos);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(targetPos, duration, false).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(duration);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.terminalActivated, 1f, 1f);
		this.VerifyEnergy();
		yield return this.ElevatorFlashLights();
		yield return gameTime.IndependentWaitSeconds(1.0);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalPos, duration, false).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(duration);
		PlayerInfo.cutscene = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		Time.timeScale = 1f;
		yield break;
	}
	/// <summary>
	/// Blinks the arrow and the energy lights five times, 0.15 s off then 0.15 s on, 1.5 s in
	/// total, and leaves both shown.
	/// </summary>
	private IEnumerator ElevatorFlashLights()
	{
		int i = 0;
		while (i < 5)
		{
			yield return gameTime.IndependentWaitSeconds(0.15f);
			this.arrowSprite.enabled = false;
			this.energyLightsSprite.enabled = false;
			yield return gameTime.IndependentWaitSeconds(0.15f);
			this.arrowSprite.enabled = true;
			this.energyLightsSprite.enabled = true;
			i++;
		}
		yield break;
	}
}
