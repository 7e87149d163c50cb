/*
 * Runs a one-time weapon tutorial for a player who has neither the JumpBoots nor the Blaster item
 * and has not got "FinishedFirstPart" in their data strings. Start polls until the Blaster is
 * obtained and no cutscene is running. If the Blaster is not equipped, it shows the equip tutorial
 * and waits for it to be equipped. It then hides that tutorial, starts the scripted camera pan and
 * shows the fire tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DowntownMinibossTutorialController : MonoBehaviour {

	public Transform cameraPos1;
	public Transform cameraPos2;

	// Use this for initialization
	private IEnumerator Start () {
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart")){
			yield break;
		}

		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0) {
			Debug.Log("Jogador ja tem jb");
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Blaster") > 0) {
			Debug.Log("Jogador ja tem blaster");
			yield break;
		}
		// Only reached when the player holds neither item, so this polls once per second until the
		// Blaster appears.
		while (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Blaster") == 0) {
			yield return gameTime.WaitForSeconds(1);
		}
		// Keeps tutorials from appearing while a cutscene is active.
		while (PlayerInfo.cutscene) {
			yield return gameTime.WaitForSeconds(0.1f);
		}



		if (!PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("Blaster")) {
			PseudoSingleton<TutorialController>.instance.ShowTutorial("EquipWeaponTutorial", 12f, false);
			// Keeps waiting while the weapon is unequipped or a cutscene is active, checking and
			// logging once per second.
			while (!PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("Blaster") || PlayerInfo.cutscene) {
				Debug.Log("ainda nao equipou");
				yield return gameTime.WaitForSeconds(1);
			}
			PseudoSingleton<TutorialController>.instance.HideTutorial(true);
			CathedralCameraTutorial();
			// The 0.2 s wait outlasts the pan coroutine's own 0.1 s delay, so its conditions have
			// been evaluated before the cutscene check below.
			yield return gameTime.WaitForSeconds(0.2f);
			while (PlayerInfo.cutscene) {
				yield return gameTime.WaitForSeconds(0.2f);
			}
			PseudoSingleton<TutorialController>.instance.ShowTutorial("FireTutorial", 12f, false);
		}
	}

	public void CathedralCameraTutorial(){
		// Started by name, so this string must match the coroutine method's name exactly.
		StartCoroutine("CathedralCameraTutorialCoroutine");
	}
	
	public IEnumerator CathedralCameraTutorialCoroutine(){
		yield return gameTime.WaitForSeconds(0.1f);
		// The pan runs only if every condition holds: "Iris" is present, camera y is strictly
		// between -49 and -18, the first part is unfinished, the Blaster is held and the level's
		// enemiesActivatingMusic list is empty. Otherwise the coroutine ends with no effect.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<CameraSystem>.instance.myTransform.position.y > -49f && PseudoSingleton<CameraSystem>.instance.myTransform.position.y < -18f && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart") && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Blaster") > 0 && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count == 0){
			PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
			Time.timeScale = 1;
		
			yield return gameTime.WaitForSeconds(1f);
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			// Saved so the last tween can return the camera to where it started.
			Vector3 lastCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
			// The target gets a z offset of -15, because Vector3.forward * -15 is (0, 0, -15).
			// Each 1.75 s tween is followed by a 2 s wait, so the camera holds for 0.25 s at each
			// point.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos1.position + Vector3.forward * -15, 1.75f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(2f);
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.position + Vector3.forward * -15, 1.75f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(2f);
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(lastCamPos, 1.75f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(2f);
			// Camera control is released only after the return tween has had time to finish.
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			Time.timeScale = 1;
		}
	}
}
