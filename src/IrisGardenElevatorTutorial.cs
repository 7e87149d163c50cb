/*
 * Plays a skippable camera tour of four scene points for a non-Hard save that has the "Iris" flag.
 * The save must also hold "GardenPinIconActivated" while lacking "GardenBossDefeated" and
 * "IrisGardenElevatorTutorial", and the room must have been entered through a downward screen
 * transition. A save that has already seen the CavesShrineElevator room instead loses its
 * GardenPinIconActivated flag, and the scene ends. Start waits for a grounded player outside a
 * cutscene and makes no enemy check. IrisTutorial records its flag, starts skip input and tweens
 * the camera to the elevator, barrier, pillar and terminal points in that order, speaking at the
 * first two. Finally it returns the camera to its saved position and releases control.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class IrisGardenElevatorTutorial : SkippableCutsceneBase
{
	/// <summary>
	/// The four camera stops are visited in the order elevator, barrier, pillar, terminal, and each
	/// is shifted by -15 on z.
	/// </summary>
	public Transform elevatorPos;
	public Transform barrierPos;
	public Transform pillarPos;
	public UnityEngine.GameObject fairyBotPortrait;
	public Transform terminalPos;

	public IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			yield break;
			
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			yield break;

		// This removal runs before the return, so the GardenPinIconActivated guard further down
		// fails on every later load as well.
		if (PseudoSingleton<Helpers>.instance.SeenRoom("CavesShrineElevator"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GardenPinIconActivated");
			yield break;
		}

		// Any entry direction other than DOWN skips the scene for this load without writing the
		// flag, so a later entry from below can still trigger it.
		if (ScreenTransition.directionPlayerCamerFrom != AxisDirections.DOWN)
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
			yield break;
		
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GardenPinIconActivated"))
			yield break;

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisGardenElevatorTutorial"))
			yield break;

		while (true)
		{
			yield return gameTime.WaitForSeconds(.5f);
			
			// Unlike the sibling tutorials, this loop makes no music-enemy check, so the scene can
			// start while enemies are active.
			if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded && !PlayerInfo.cutscene)
				break;
		}

		StartCoroutine("IrisTutorial");
	}
	
	public IEnumerator IrisTutorial()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisGardenElevatorTutorial");
		// Here skip input starts before cutscene mode is entered, and it is stopped by name near
		// the end.
		StartCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1;
		
		yield return gameTime.WaitForSeconds(.5f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		var oldPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// A 2 s tween followed by a 2.5 s wait gives the camera 0.5 s of rest before the dialogue
		// box opens.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(elevatorPos.position + Vector3.forward * -15, 2f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(2.5f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "GardenEastElevator1", gameObject, PortraitType.LeftPortrait, fairyBotPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(.5f);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(barrierPos.position + Vector3.forward * -15, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "GardenEastElevator2", gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Doubt"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(.5f);
		// The pillar tween takes 1 s inside a 2 s wait, so the camera holds on the pillar for
		// about 1 s without dialogue. The terminal stop that follows holds for about 0.75 s.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pillarPos.position + Vector3.forward * -15, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(2f);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(terminalPos.position + Vector3.forward * -15, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.75f);
		// oldPos is the camera position captured before the first tween, and the 0.75 s wait after
		// this tween matches its duration.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldPos, .75f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(.75f);
		StopCoroutine("SkipCutsceneInput");
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;
	}
}
