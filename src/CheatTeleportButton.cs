/*
 * Moves the player to a chosen scene from the cheat menu. Terminal buttons write a
 * LastTerminalData for the scene and send the first alive player to it. Other buttons run
 * TeleportToScreen, which sets the static transition state of ScreenTransition or HoleTeleporter
 * and sets story flags for some scenes. It then starts the transition, sets the map manager's room
 * and loads that room's scene after two short waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheatTeleportButton : MonoBehaviour
{
	public string sceneName;
	public string nextDoorName;
	public bool terminal;
	public bool hole;
	public bool escapeSequence;

	public void OnClick()
	{
		if(terminal)
		{
			TeleportToTerminal();
		}
		else
		{
			// The coroutine is started by its name, so this string must match the method name.
			StartCoroutine("TeleportToScreen");
		}
	}

	public IEnumerator TeleportToScreen()
	{
		PseudoSingleton<TutorialController>.instance.HideTutorial(true);
		PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn = true;
		// Terminal buttons never reach this coroutine, so in practice only the hole flag decides
		// between a door entry and a hole fall.
		if(!hole && !terminal)
		{
			ScreenTransition.currentDoorName = nextDoorName;
			ScreenTransition.lastSceneName = PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
			ScreenTransition.player1Running = false;
			ScreenTransition.player2Running = false;
			ScreenTransition.player1StartedRunningWithDoubleTap = false;
			ScreenTransition.player2StartedRunningWithDoubleTap = false;
			ScreenTransition.player1Spinner = false;
			ScreenTransition.player2Spinner = false;
			ScreenTransition.teleportCheat = true;
			ScreenTransition.playerTransitioningScreens = true;

			// The door letter sets the direction opposite to the door, so "U" gives down and "L"
			// gives right. Any other door name leaves the direction unchanged.
			if(nextDoorName == "U")
			{
				ScreenTransition.direction = Vector3.down;
			}
			if(nextDoorName == "R")
			{
				ScreenTransition.direction = Vector3.left;
			}
			if(nextDoorName == "L")
			{
				ScreenTransition.direction = Vector3.right;
			}
			if(nextDoorName == "D")
			{
				ScreenTransition.direction = Vector3.up;
			}
		}
		else
		{
			HoleTeleporter.teleportCheat = true;
			HoleTeleporter.lastHoleID = 0;
			HoleTeleporter.fallingDownOnHole = true;
		}

		// Entering this room before the mecha is destroyed adds each mecha flag only if it is
		// missing, so no flag is added twice. It also turns the lava on and marks the mecha as
		// moving between screens.
		if(sceneName == "FactoryPreBossRoom" && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaDestroyed"))
		{
			if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaActivated"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MechaActivated");
			}
			if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaCannonUpgrade"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MechaCannonUpgrade");
			}
			if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaArmUpgrade"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MechaArmUpgrade");
			}
			PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn = true;

			MechaController.mechaTransitioningScreens = true;
		}

		// The escape sequence clears the transitioning flag that the door branch may have set
		// above.
		if(escapeSequence)
		{
			RaquelBody.escapeCutscene = true;
			ScreenTransition.playerTransitioningScreens = false;
		}

		// No transition-in is started for FinalBoss2Room or for the escape sequence.
		if(sceneName != "FinalBoss2Room" && !escapeSequence)
		{
			StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));
		}

		// The room is stored before loading, and LoadScene reads the scene name back from it.
		PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(sceneName);

		PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(PseudoSingleton<MapManager>.instance.playerRoom);

		PlayerInfo.cutscene = true;
		yield return gameTime.IndependentWaitSeconds(0.1f);
		EnemyLifeBarPool.instance.ClearBossName();
		yield return gameTime.IndependentWaitSeconds(0.5f);
		// The game is unpaused and the time scale restored just before the scene loads, since a
		// cheat menu may have frozen time.
		gameTime.paused = false;
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		PlayerInfo.cutscene = false;
		PseudoSingleton<PopupManager>.instance.ResetPopupList();
		PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
		SceneManager.LoadScene(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
	}

	/// <summary>
	/// Writes a terminal record with the scene's area and name into the loaded save slot, then uses
	/// the normal teleport-to-terminal path of the first alive player.
	/// </summary>
	public void TeleportToTerminal()
	{
		gameTime.paused = false;
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		LastTerminalData lastTerminalData = new LastTerminalData();
		lastTerminalData.areaName = PseudoSingleton<Helpers>.instance.GetArea(sceneName);
		lastTerminalData.sceneName = sceneName;
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = lastTerminalData;
		PseudoSingleton<PopupManager>.instance.ResetPopupList();
		PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.TeleportToLastTerminal();
	}
}
