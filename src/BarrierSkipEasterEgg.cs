/*
 * Runs a one-time dialogue scene once the player has climbed past a barrier, unless the player
 * carries a weapon flagged as a meteor weapon. Start polls every half second until the scene can
 * safely begin, then launches IrisTutorial. IrisTutorial records a data string, freezes players in
 * cutscene mode, and plays one of two dialogue exchanges. It then releases the camera and leaves
 * cutscene mode.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BarrierSkipEasterEgg : MonoBehaviour {
	IEnumerator Start () {
		// If any current weapon has meteorWeapon set, the coroutine ends here and the dialogue
		// never plays.
		foreach (EquipmentData item in PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons)
		{
			if(PseudoSingleton<Helpers>.instance.GetWeaponObject(item.equipmentName).meteorWeapon == true)
			{
				yield break;
			}
		}
		// The do-while always waits one 0.5 s tick before the first check, so the scene can't fire
		// on the object's first frame.
		do
		{
			yield return gameTime.WaitForSeconds (0.5f);
		}
		// All four conditions must hold together: the player is grounded, no enemy is holding the
		// music, no cutscene is running, and the player is strictly above y = 11.5. A player
		// standing exactly at 11.5 keeps the loop waiting.
		while(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded == false ||
			PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 ||
			PlayerInfo.cutscene || PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.transform.position.y <= 11.5f);
		// Started by name, so StopCoroutine("IrisTutorial") can cancel it.
		StartCoroutine("IrisTutorial");
	}


	public IEnumerator IrisTutorial()
	{
		// The flag is written before any dialogue, so it is already stored even if the scene is
		// interrupted.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CraterTowerGuidanceCutscene");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Forces normal time scale so the timed waits and dialogue advance at real speed.
		Time.timeScale = 1;


        yield return gameTime.WaitForSeconds(1);

        // An existing "Iris" entry selects the four-line exchange from the "BarrierSkip" table.
        // Without it, Alma speaks two lines from "BarrierSkipAlone".
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			// Each yield return StartCoroutine blocks until that dialogue step finishes, so the
			// lines play strictly in order.
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BarrierSkip", "Iris", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised", true));

			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BarrierSkip", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Happy", true));

			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BarrierSkip", "Iris2", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true));

			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BarrierSkip", "Alma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));

        
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        }
		else
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BarrierSkipAlone", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true));
			
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BarrierSkipAlone", "Alma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));
			                    
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}

        
        yield return gameTime.WaitForSeconds(0.5f);

        // Scripted camera movement is cleared before cutscene mode ends, so the camera follows the
        // player again.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
