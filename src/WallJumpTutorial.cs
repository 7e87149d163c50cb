/*
 * Wall-jump tutorial started by interaction. It enters cutscene mode, stops players, shows one
 * dialogue line, pans the camera to cameraPos, shows the wallJumpAnimation object and pans back.
 * After control returns, the animation stays visible until either player stands grounded at a
 * height of at least 4. Interaction stops any running copy first, so a repeat trigger restarts the
 * sequence instead of running two at once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;

public class WallJumpTutorial : MonoBehaviour
{
	public GameObject wallJumpAnimation;
	
	public Transform cameraPos;
	
	public InteractionTrigger myInteractionTrigger;
	
	public void Interaction()
	{
		base.StopCoroutine("DialogueCoroutine");
		base.StartCoroutine("DialogueCoroutine");
	}
	
	private IEnumerator DialogueCoroutine()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Resets the time scale to 1 before the dialogue, camera tweens and timed waits below.
		Time.timeScale = 1f;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("WallJumpTutorial", "1", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// The starting camera position is saved so the camera can tween back to it later.
		Vector3 originalCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// The target sits 15 units toward negative z from cameraPos, and the 0.5 s tween matches
		// the wait that follows.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(this.cameraPos.position + Vector3.forward * -15f, 0.5f, false).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(0.5);
		this.wallJumpAnimation.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(2.0);
		yield return gameTime.WaitForSeconds(0.5);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalCameraPos, 0.5f, false).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(0.5);
		// The trigger is lifted 100 units while cutscene mode ends and is put back 0.1 s later.
		this.myInteractionTrigger.transform.position += Vector3.up * 100f;
		yield return gameTime.WaitForSeconds(0.1f);
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		this.myInteractionTrigger.transform.position -= Vector3.up * 100f;
		// Requires playerObjects to hold at least two entries, since indexes 0 and 1 are read
		// directly.
		PseudoSingleton<PlayersManager>.instance.playerObjects[0].GetDependencies();
		PseudoSingleton<PlayersManager>.instance.playerObjects[1].GetDependencies();
		PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.GetDependencies();
		PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.GetDependencies();
		for (;;)
		{
			// Checked every half second. A player grounded at height 4.2 ends the loop; one in
			// mid-air at height 5 does not.
			yield return gameTime.WaitForSeconds(0.5);
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.myPhysics.globalHeight >= 4f && PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.myPhysics.grounded)
			{
				break;
			}
			if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.myPhysics.globalHeight >= 4f && PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.myPhysics.grounded)
			{
				break;
			}
		}
		this.wallJumpAnimation.gameObject.SetActive(false);
		yield break;
	}
}
