/*
 * Plays a one-time entrance cutscene when the museum pin flag is set. Start checks player data
 * strings in order and clears "MuseumPinIconActivated" whenever the entrance is already handled.
 * It then polls every half second until the first alive player is grounded, no enemies are holding
 * the music and no cutscene is running, then starts IrisTutorial. IrisTutorial runs dialogue, the
 * boss preview and a camera pan. It runs SkipCutsceneInput across its own dialogue stretches and
 * puts the camera back where it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MuseumEntranceTutorial : VisitingDungeonBase
{
	public Transform cameraPos;

	private IEnumerator Start()
	{
		// Without "Iris" the method returns before any flag is touched, so the pin flag stays set
		// for a later visit.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}

		// bossName comes from the base class; once its preview is seen, the pin flag is cleared
		// and no tutorial plays.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BossPreview" + bossName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
			yield break;
		}

		// The tutorial only runs while the pin flag is set; the checks after this one clear that
		// flag whenever they return.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumPinIconActivated"))
		{
			yield break;
		}
            
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceTutorial"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
			yield break;
		}
            
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumSecretEntranceTutorial"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
			yield break;
		}
            
		// Either string means the entrance no longer needs explaining.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated") || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceOpen"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
			yield break;
		}

		// WAIT TIL THE PLAYER LANDS
		do yield return gameTime.WaitForSeconds(0.5f);
		while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene);

		// Started by name, like SkipCutsceneInput.
		StartCoroutine("IrisTutorial");
	}
	
	public IEnumerator IrisTutorial()
	{
		// Both flags change before the first yield, so the tutorial counts as seen even if the
		// cutscene is cut short.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumEntranceTutorial");

		// Started by name so the StopCoroutine calls with the same string can end it.
		StartCoroutine("SkipCutsceneInput");
		
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		// Time scale is reset to 1 so the waits and tweens below run at normal speed.
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(0.5f);

		yield return StartEffect();

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisVisitingMuseum", "Entrance1", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Unhappy"));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		// SkipCutsceneInput is stopped for the whole of BossPreviewCutscene and restarted after
		// it.
		StopCoroutine("SkipCutsceneInput");
		
		yield return BossPreviewCutscene();

		StartCoroutine("SkipCutsceneInput");
		
		yield return gameTime.WaitForSeconds(0.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisVisitingMuseum", "Entrance2", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Neutral"));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// Saved so the camera can return here once the third dialogue closes.
		Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Targets cameraPos pushed 15 units back on z; the 2.5 s tween finishes inside the 3 s
		// wait.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 2.5f).SetEase(Ease.InOutSine);
        
		yield return gameTime.WaitForSeconds(3f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisVisitingMuseum", "Entrance25", gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle"));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalPos, 2.5f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(3);

		StopCoroutine("SkipCutsceneInput");
		
		// Scripted camera control is released only after the return tween has had its 3 s.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1;

		PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();

	}
}
