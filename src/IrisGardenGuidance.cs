/*
 * Plays a one-time guidance scene of two dialogue lines followed by a map popup in cutscene mode.
 * It runs only on non-Hard saves that have the "Iris" and "IrisShurikenTutorial" flags and an
 * IronStar, and that lack "GardenBossDefeated", "IrisGardenGuidance" and "PetalsActivated". Start
 * polls for a grounded player, no music-activating enemies and no running cutscene. IrisTutorial
 * writes its flag, removes "CavePinIconActivated" and plays the dialogue under skip input. It then
 * runs MapCutscene inline and leaves cutscene mode only after every popup has closed.
 */
using System.Collections;
using UnityEngine;

public class IrisGardenGuidance : SkippableCutsceneBase
{
	public UnityEngine.GameObject fairyBotPortrait;
	/// <summary>
	/// Handed to PopupManager.AddPopup. The added popup must carry a MapPopupController, because
	/// GetComponent is called on it directly and a null result would throw.
	/// </summary>
	public UnityEngine.GameObject mapPopup;

	IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronStar") == 0)
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisGardenGuidance"))
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("PetalsActivated"))
			yield break;
			
		// This scene requires the IrisShurikenTutorial flag to be set first.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisShurikenTutorial"))
			yield break;

		while (true)
		{
			yield return gameTime.WaitForSeconds(.5f);
			
			if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count == 0 && !PlayerInfo.cutscene)
				break;
		}

		StartCoroutine("IrisTutorial");
	}
	
	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisGardenGuidance");
		// CavePinIconActivated is removed at the same moment this scene's flag is written.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
		StartCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1;
		
		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "GardenGuidance0", gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Doubt"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "GardenGuidance1", gameObject, PortraitType.LeftPortrait, fairyBotPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		yield return gameTime.WaitForSeconds(.5f);

		// Skip input is stopped before the map part, so skipping covers only the dialogue.
		StopCoroutine("SkipCutsceneInput");
		
		// Yielding the enumerator makes Unity run MapCutscene to completion before the cleanup
		// lines below.
		yield return MapCutscene();
		
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
	
	public IEnumerator MapCutscene()
	{
		PseudoSingleton<PopupManager>.instance.AddPopup(mapPopup, gameObject);
			
		// This assumes AddPopup appends to currentPopups, so index Count - 1 is the map just
		// added. The one-element array names the single pin the map shows.
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(new string[] { "GardenPin" });
		yield return gameTime.IndependentWaitSeconds(.2f);
		// The loop waits until every popup is closed, not only the map, so any other open popup
		// also keeps the cutscene running.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
			yield return gameTime.IndependentWaitSeconds(.1f);
	}
}
