/*
 * Plays a guidance scene that pans the camera to a marked point and back. It runs only on non-Hard
 * saves that have the "Iris" and "CraterTowerPinIconActivated" flags, lack the
 * "BlacksmithCutscene" and "CraterTowerGuidanceCutscene" flags, and have not seen the
 * DowntownCraterTowerEntrance room. Start polls every half second until the player is grounded, no
 * cutscene is running, no music-activating enemies remain and the camera lies inside a fixed
 * window. IrisTutorial records its flag, speaks one line, tweens the camera to cameraPos with
 * DOTween and adds two lines only when no Blaster is held. It then tweens back to the saved camera
 * position before releasing control.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class IrisCraterTowerGuidance : MonoBehaviour
{
	/// <summary>
	/// Portrait object passed to every ShowDialogue call in this scene.
	/// </summary>
	public UnityEngine.GameObject fairyBotPortrait;
	/// <summary>
	/// World point the camera pans to, shifted by -15 on z when it is used.
	/// </summary>
	public Transform cameraPos;

	IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;

		// Hard difficulty never receives this guidance.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			yield break;
			
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraterTowerPinIconActivated"))
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithCutscene")) //spoilers
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraterTowerGuidanceCutscene"))
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.SeenRoom("DowntownCraterTowerEntrance"))
			yield break;

		while (true)
		{
			yield return gameTime.WaitForSeconds(.5f);
			
			// The camera must satisfy -15 < y < 2 and x > -10. For example, (0, -5) passes, (0, 3)
			// fails on y and (-12, -5) fails on x, so polling simply continues until the camera
			// enters the window.
			if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded && !PlayerInfo.cutscene && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count == 0 && 
			PseudoSingleton<CameraSystem>.instance.transform.position.y > -15 && PseudoSingleton<CameraSystem>.instance.transform.position.x > -10 && PseudoSingleton<CameraSystem>.instance.transform.position.y < 2)
				break;
		}

		StartCoroutine("IrisTutorial");
	}
	
	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CraterTowerGuidanceCutscene");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1;
		
		yield return gameTime.WaitForSeconds(1f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CraterTowerGuidance", gameObject, PortraitType.LeftPortrait, fairyBotPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(.5f);	
		// scriptedMovement stays true across both tweens and is cleared only after the return
		// tween's wait.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// The starting camera position is saved here so the camera can tween back to it at the
		// end.
		var oldPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// The target keeps cameraPos' x and y and adds -15 to z, so a cameraPos of (4, 2, 0) gives
		// (4, 2, -15). The 0.75 s tween finishes inside the 2 s wait, leaving about 1.25 s of
		// hold.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, .75f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(2f);
				
		// The two extra lines play only when the Blaster count is 0.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Blaster") == 0)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CraterTowerGuidance2", gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Doubt"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CraterTowerGuidance3", gameObject, PortraitType.LeftPortrait, fairyBotPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		
		yield return gameTime.WaitForSeconds(.5f);
		// The 0.75 s return tween is matched by the 0.75 s wait, so the camera has arrived before
		// control is released.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldPos, .75f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(.75f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
