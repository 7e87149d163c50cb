/*
 * Plays a one-time Iris cutscene in the highways once the player has activated a map pin. Start
 * checks flag strings in the saved player data. It stops if the "Iris" or pin flag is missing. If
 * any later-story or already-seen flag is present, it clears the pin flag and stops. Otherwise it
 * polls until the scene is calm, then starts IrisTutorial. That coroutine swaps the pin flag for a
 * seen flag, plays dialogue around a boss preview, and restores camera, control and music.
 */
using UnityEngine;
using System.Collections;

public class IrisVisitingHighways : VisitingDungeonBase 
{
	private IEnumerator Start ()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
		   yield break;
		}
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HighwaysPinIconActivated"))
		{
		    yield break;
		}
		// Each of these exits removes the pin flag, so the cutscene is not offered again once the
		// story has passed it.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadPrometeuLog"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BossPreview" + bossName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VisitingHighwaysCutscene"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterEagleBossCutscene"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");
			yield break;
		}
		// The do-while waits at least one second before checking. It keeps waiting while the pin
		// flag is gone, the first alive player is airborne, any music-activating enemy remains or
		// another cutscene runs.
		do
		{
			yield return gameTime.WaitForSeconds(1);
		}
		while (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HighwaysPinIconActivated") || !PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene);
		StartCoroutine("IrisTutorial");
	}
	
	public IEnumerator IrisTutorial ()
	{
		// Swapping flags before anything plays means a reload mid-cutscene hits the
		// VisitingHighwaysCutscene exit in Start instead of replaying it.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("VisitingHighwaysCutscene");
		StartCoroutine("SkipCutsceneInput");
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
	    PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
	    Time.timeScale = 1;
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartEffect();
	    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "VisitingHighways", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Neutral"));
	    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// Skip input is stopped for the boss preview and restarted afterwards, so it only covers
		// the dialogue sections.
		StopCoroutine("SkipCutsceneInput");
	    yield return BossPreviewCutscene();
	    StartCoroutine("SkipCutsceneInput");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "VisitingHighways1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Serious"));
	    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "VisitingHighways2", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle"));
	    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
	    yield return gameTime.WaitForSeconds(0.5f);
	    StopCoroutine("SkipCutsceneInput");
		// The camera is released from scripted movement before cutscene mode ends.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
		PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
	}
}
