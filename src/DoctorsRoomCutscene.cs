/*
 * Runs a one-time scripted scene in the doctor's room when an object on layer 10 collides with
 * this trigger. The scene only starts if the save data's dataStrings contains neither
 * "FinishedFirstPart" nor "DoctorsRoomCutscene". The Cutscene coroutine then pans the camera, runs
 * a dialogue, plays cutscenePrefab, pans to a second point and returns to where the camera
 * started. Camera tweens use SetUpdate(true) and the waits use IndependentWaitSeconds, so the
 * timing follows real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DoctorsRoomCutscene : MonoBehaviour
{
	public Vector3 cameraOriginalPos;
	public GameObject cutscenePrefab;
	public Transform cameraTargetPos;
	public Transform cameraTargetPos2;
	
	public void OnCollisionEnter2D (Collision2D collision)
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart")) return;
		if (collision.gameObject.layer == 10 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DoctorsRoomCutscene"))
		{
			// The coroutine is started by its name as a string, so renaming Cutscene will stop it
			// from starting without any compile error.
			StartCoroutine("Cutscene");
		}
	}
	
	IEnumerator Cutscene ()
	{
		PseudoSingleton<FmodMusicController>.instance.CombatCutscene = false;
		// The flag is added before the first yield, so further collisions during the scene find it
		// and do not start a second copy.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DoctorsRoomCutscene");
		// The position is saved before any tween moves the camera, so the final pan can return to
		// it.
		cameraOriginalPos = PseudoSingleton<CameraSystem>.instance.transform.position;
		
		PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
		
		yield return gameTime.IndependentWaitSeconds(1f);
		
		// Adding Vector3.forward * -15 keeps the camera 15 units back on z from the target point.
		PseudoSingleton<CameraSystem>.instance.transform.DOMove(cameraTargetPos.position + Vector3.forward * -15, 1f).SetUpdate(true).SetEase(Ease.InOutQuad);
		
		yield return gameTime.IndependentWaitSeconds(1f);
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorAyceeCutscene", "0", gameObject, PortraitType.LeftPortrait, null,"",true,false,false,"",0));
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		yield return gameTime.IndependentWaitSeconds(1f);
		
		yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(cutscenePrefab, false, true, false, false, true, false);
		
		// Time scale is forced back to 1 after the prefab cutscene, whatever value the cutscene
		// left it at.
		Time.timeScale = 1f;
		
		PlayerInfo.cutscene = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		
		PseudoSingleton<CameraSystem>.instance.transform.DOMove(cameraTargetPos2.position + Vector3.forward * -15, 1.5f).SetUpdate(true).SetEase(Ease.InOutQuad);
		
		// The pan takes 1.5 seconds and the wait lasts 2.5 seconds, so the camera holds at the
		// second target for about one second.
		yield return gameTime.IndependentWaitSeconds(2.5f);
		
		PseudoSingleton<CameraSystem>.instance.transform.DOMove(cameraOriginalPos, 1.5f).SetUpdate(true).SetEase(Ease.InOutQuad);
		
		yield return gameTime.IndependentWaitSeconds(1.5f);
		
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
	}
}
