/*
 * Runs a time portal. Interaction moves the trigger away, enters cutscene mode and opens a
 * confirmation popup. The popup is given this object and the name EnterTimePortal, which matches
 * the public coroutine below. If the portal was not entered by the time the popups close, control
 * returns to the player and the trigger is put back. EnterTimePortal fades to white and plays the
 * time travel cutscene. TeleportToGarden then sets the shared transition state and player data and
 * loads the garden room's scene.
 */
using System.Collections;
using UnityEngine;

public class TimeTravelInteraction : MonoBehaviour
{
	public GameObject interactionTrigger;

	public GameObject timeTravelCutscene;

	public GameObject whiteFade;

	/// <summary>
	/// Set only by EnterTimePortal; MapTerminalCoroutine reads it to tell an accepted portal from a
	/// declined one.
	/// </summary>
	private bool enteredTimePortal;

	public static bool traveledBackInTime;

	public void Interaction (PlayerInfo targetPlayer)
	{
		targetPlayer.myCharacter.nearNPC = false;
		StartCoroutine("MapTerminalCoroutine");
		// Moves the trigger 355 units up, away from the player; it moves back down by the same
		// amount only when the portal is declined.
		interactionTrigger.transform.position += Vector3.up * 355;
	}

	private IEnumerator MapTerminalCoroutine ()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		Time.timeScale = 1;
		PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "EnterTimePortal", TranslationSystem.FindTerm("Terms", "EnterTimePortal", false));
		// Polls each frame until every popup is gone, whether it was closed by accepting or by
		// declining.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		yield return gameTime.WaitForSeconds(0.25f);
		// Still false after the popups close and the 0.25 second wait, so the player declined:
		// cutscene mode and camera control are handed back.
		if (!enteredTimePortal)
		{
			CameraSystem.instance.scriptedMovement = false;
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			yield return gameTime.WaitForSeconds(0.1f);
			interactionTrigger.transform.position -= Vector3.up * 355f;
		}
	}

	public IEnumerator EnterTimePortal ()
	{
		enteredTimePortal = true;
		AudioController.Play(GlobalGameManager.instance.gameSounds.flashbackTransition);
		whiteFade.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.5f);
		// Started without being waited for, so the fade turns black one frame later while the
		// cutscene is already starting.
		StartCoroutine("MakeWhiteFadeBlack");
		yield return CutsceneController.instance.PlayCutscene(timeTravelCutscene, false, false, false, false);
		// Reached only after PlayCutscene's returned instruction finishes, so the teleport always
		// follows the cutscene.
		StartCoroutine("TeleportToGarden");
	}
	
	private IEnumerator MakeWhiteFadeBlack ()
	{
		yield return null;
		whiteFade.GetComponent<SpriteRenderer>().color = Color.black;
	}

	public void OnDisable ()
	{
		// Clears the static Terminal flag whenever this component is disabled, including when the
		// scene unloads.
		Terminal.interactingWithTerminal = false;
	}

	public IEnumerator TeleportToGarden ()
	{
		LevelController.instance.GoBackInTime();
		PseudoSingleton<TutorialController>.instance.HideTutorial(true);
		// These statics tell the next scene to place the player as arriving through door "U" from
		// Headquarters, moving down, not running, not spinning, and not teleporting by cheat.
		ScreenTransition.currentDoorName = "U";
		ScreenTransition.lastSceneName = "Headquarters";
		ScreenTransition.player1Running = false;
		ScreenTransition.player2Running = false;
		ScreenTransition.player1StartedRunningWithDoubleTap = false;
		ScreenTransition.player2StartedRunningWithDoubleTap = false;
		ScreenTransition.player1Spinner = false;
		ScreenTransition.player2Spinner = false;
		ScreenTransition.teleportCheat = false;
		ScreenTransition.playerTransitioningScreens = true;
		ScreenTransition.direction = Vector3.down;
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GardenVillageIntro");
		// The Contains check keeps the flag from being added twice on repeated trips.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TraveledBackInTime"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TraveledBackInTime");
		}
		TimeTravelInteraction.traveledBackInTime = true;
		// The room and its visited record are set before loading, because LoadScene takes its
		// scene name from this room.
		MapManager.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription("GardenVillage");
		PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(MapManager.instance.playerRoom);
		PlayerInfo.cutscene = true;
		// The waits here use IndependentWaitSeconds, and gameTime.paused and Time.timeScale are
		// only reset after them.
		yield return gameTime.IndependentWaitSeconds(0.1f);
		EnemyLifeBarPool.instance.ClearBossName();
		yield return gameTime.IndependentWaitSeconds(0.5f);
		gameTime.paused = false;
		Time.timeScale = 1;
		PlayerInfo.cutscene = false;
		PseudoSingleton<PopupManager>.instance.ResetPopupList();
		GlobalGameManager.instance.CleanMemory();
		if (ObjectPoolManager.instance != null)
		{
			ObjectPoolManager.instance.ResetPools();
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene(MapManager.instance.playerRoom.sceneName);
	}
}
