/*
 * Plays a one-time Iris dialogue near the workshop, but only when the save's data strings contain
 * "Iris" and not "NearWorkshopCutscene". Start waits until no other cutscene is running and then
 * launches NearWorkshopCutscene. That coroutine enters cutscene mode and records the flag. It pans
 * the camera to cameraPos, picks dialogue lines from other save flags, and pans back before
 * leaving cutscene mode.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class IrisNearWorkshopCutscene : MonoBehaviour 
{
	public Transform cameraPos;

	// Use this for initialization
	IEnumerator Start()
	{
		// The flag is added inside NearWorkshopCutscene, so once it is set this check skips the
		// scene on every later Start.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("NearWorkshopCutscene"))
			yield break;
		
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;

		// The do-while always waits at least one 0.5 s tick before checking. It then keeps waiting
		// for as long as PlayerInfo.cutscene stays set.
		do
		{
			yield return gameTime.WaitForSeconds(500/1000f);
		}
		while(PlayerInfo.cutscene);

		StartCoroutine("NearWorkshopCutscene");
	}

	IEnumerator NearWorkshopCutscene()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(1);
		// The flag is written only after the first one-second wait, so the scene is not marked as
		// seen if the coroutine stops during that second.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NearWorkshopCutscene");

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// This saved camera position is where the camera is tweened back to at the end.
		Vector3 pos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// The target is cameraPos moved 15 units back on z and passed through ClampPosition. The
		// following one-second wait matches this one-second tween.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos.transform.position + Vector3.forward * -15), 1).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(1);

		// If the save has "IrisToldBackstory", Iris says "NearLabAfterFlash1", plus
		// "NearLabAfterLog" when "ReadCrystalLog" is also set. Otherwise she says "NearLab" with
		// the "Doubt" expression.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisToldBackstory"))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("NearLabAfterFlash1", "Iris", 
			gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true));


			if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("NearLabAfterLog", "Iris", 
				gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true));

			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("NearLab", "Iris", 
				gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Doubt", true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 1).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1);
		// Camera control is released only after the one-second wait for the return tween to
		// finish.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
