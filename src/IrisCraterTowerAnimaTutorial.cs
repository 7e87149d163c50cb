/*
 * Runs a one-time three-line dialogue for a save that has the "Iris" flag, tracked by the
 * "IrisCraterTowerAnimaTutorial" flag. Start waits in 3.5-second steps for a grounded player
 * outside a cutscene and drops out if music-activating enemies are present. IrisTutorial then
 * records the flag, freezes players in cutscene mode, plays the lines and restores the camera and
 * time scale. This class derives from MonoBehaviour and starts no skip-input coroutine, so the
 * scene has no skip handling of its own.
 */
using System.Collections;
using UnityEngine;

public class IrisCraterTowerAnimaTutorial : MonoBehaviour
{
	IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisCraterTowerAnimaTutorial"))
			yield break;

		while (true)
		{
			// Because the wait comes before the first check, at least 3.5 seconds pass after load
			// before the scene can begin.
			yield return gameTime.WaitForSeconds(3.5f);
			
			if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic != null && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
				yield break;
			
			if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded && !PlayerInfo.cutscene)
				break;
		}

		StartCoroutine("IrisTutorial");
	}
	
	public IEnumerator IrisTutorial()
	{
		// The flag is written before any yield, so Start exits at its second guard on every later
		// load.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisCraterTowerAnimaTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1;
		
		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CraterTowerAnima", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CraterTowerAnimaAlma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CraterTowerAnima2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.25f);
		
		// Camera control and time scale are reset after the last dialogue closes.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}

}
