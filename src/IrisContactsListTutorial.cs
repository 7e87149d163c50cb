/*
 * Plays a one-time dialogue cutscene for a save that has the "Iris" flag, lacks the
 * "IrisContactsListTutorial" flag and holds at least one MeteorDust. Start checks these guards,
 * then polls until the first alive player stands grounded outside a cutscene, and gives up if
 * music-activating enemies appear. IrisTutorial writes its flag, freezes players in cutscene mode
 * and plays three dialogue lines. It then plays at most one follow-up conversation, chosen from
 * NPC data and item counts. The inherited skip-input coroutine runs for the length of the scene
 * and is stopped by name before cutscene mode is released.
 */
using System.Collections;
using UnityEngine;

public class IrisContactsListTutorial : SkippableCutsceneBase
{
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so each yield break below ends the whole
	/// check for this load and nothing is scheduled.
	/// </summary>
	IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisContactsListTutorial"))
			yield break;

		// PlayerHaveItem returns a count, so a count of 0 (or lower) cancels the scene.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorDust") <= 0)
			yield break;

		while (true)
		{
			yield return gameTime.WaitForSeconds(.5f);
			
			// The null check guards the Count read, and any listed enemy abandons the tutorial for
			// this load instead of waiting for the fight to end.
			if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic != null && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
				yield break;
			
			if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded && !PlayerInfo.cutscene)
				break;
		}

		// IrisTutorial starts as its own coroutine, so Start finishes here.
		StartCoroutine("IrisTutorial");
	}
	
	public IEnumerator IrisTutorial()
	{
		// The flag is added before the first yield, so a skipped or interrupted scene still makes
		// the second guard in Start exit on later loads.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisContactsListTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1;
		// The coroutine is started by its string name, which is what lets the
		// StopCoroutine("SkipCutsceneInput") call near the end stop it.
		StartCoroutine("SkipCutsceneInput");
		
		yield return gameTime.WaitForSeconds(.5f);

		// Each dialogue step is yielded as a nested coroutine, so a line only begins after the
		// previous step has finished.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "Iris", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "Alma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "Iris2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.25f);
		
		// Only one follow-up can play, and the ChipNPC check wins: if ChipNPC has 3 remainingHours
		// and no ChipBoard is held, the OlgaNPC branch is skipped even when it would also qualify.
		// If neither branch qualifies, the scene goes straight to the closing wait.
		if (PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").remainingHours > 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("ChipBoard") == 0)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "IrisSamuel", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
			// The extra "Sad" argument passes a portrait expression for the middle line only.
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "IrisSamuel2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "IrisSamuel3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("PortableCrafting") == 0)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "IrisOlga", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "IrisOlga2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisContactsTutorial", "IrisOlga3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		
		yield return gameTime.WaitForSeconds(.25f);

		StopCoroutine("SkipCutsceneInput");
		// Clearing scriptedMovement and resetting Time.timeScale on exit leave the camera and game
		// speed in their normal state after the scene.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
