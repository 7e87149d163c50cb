/*
 * Shows Iris's petal-village hint on non-Hard difficulty when the save has "Iris" and
 * "PetalsActivated" but not "StarJewel", and the player did not enter from below. Start polls
 * every half second until several conditions all hold: the first living player is grounded, no
 * cutscene is active, the barrier is enabled and active, the camera test passes, and a petal sits
 * below cameraPos. It then starts IrisTutorial, which pans the camera to cameraPos, plays
 * "PetalVillage", pans back and deactivates this object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class IrisPetalVillageTutorial : MonoBehaviour 
{
	public Transform cameraPos;
	public BoxCollider2D barrier;
	public Transform[] possiblePetals;

	public IEnumerator Start( ) 
	{
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;
		
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			yield break;

		// Entering with directionPlayerCamerFrom equal to DOWN skips the hint for this load.
		if(ScreenTransition.directionPlayerCamerFrom == AxisDirections.DOWN)
			yield break;
		
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("PetalsActivated") || 
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("StarJewel"))
			yield break;

		while(true)
		{
			yield return gameTime.WaitForSeconds(500/1000f);

			if(!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded)
				continue;
				
			if(PlayerInfo.cutscene)
				continue;

			if(!barrier.enabled)
				continue;

			if(!barrier.gameObject.activeInHierarchy)
				continue;

			// The tick is skipped only when this object is outside the camera view and the
			// camera's y is at or above this object's y. Example: with the object off-screen but
			// the camera below it, the check passes.
			if(!PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(transform.position) && PseudoSingleton<CameraSystem>.instance.transform.position.y >= transform.position.y)
				continue;

			bool petalBelow = false;

			// Every petal is checked, and any single one with y below cameraPos's y is enough to
			// end the wait.
			foreach(Transform p in possiblePetals)
			{
				if(p.transform.position.y < cameraPos.transform.position.y)
					petalBelow = true;
			}

			if(petalBelow)
				break;
		}

		StartCoroutine("IrisTutorial");
	}

	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 pos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 1).SetEase(Ease.InOutSine);

		// The 1.5 s wait against the one-second tween leaves a 0.5 s hold before the dialogue
		// opens.
		yield return gameTime.WaitForSeconds(1.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "PetalVillage", 
			gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true));
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(.5f);

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 1).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
		// No save flag is written, so the hint can appear again on a later load whenever the
		// conditions hold.
		gameObject.SetActive(false);
	}
}
