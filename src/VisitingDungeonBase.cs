/*
 * Cutscene base for dungeon entrances. StartEffect stops the music, plays the entrance sound,
 * spawns a red vignette in front of the camera and shakes the camera for three seconds.
 * BossPreviewCutscene plays boss music, records the boss as previewed in player data and plays the
 * preview cutscene with pausable sounds paused. The ActivateBools override and DeactivateRedEffect
 * both hide the vignette and stop the camera tween, so StartEffect must run first, because
 * redEffect is only created there.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;

public class VisitingDungeonBase : SkippableCutsceneBase
{
	public GameObject fairyBotPortrait;
	
	public GameObject bossPreview;
	
	public string bossName;
	
	private GameObject redEffect;
	
	public bool musicStopped;
	
	public IEnumerator StartEffect()
	{
		this.musicStopped = true;
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dungeonEntranceSoundEffect, 1f, 1f);
		this.redEffect = UnityEngine.Object.Instantiate<GameObject>(PseudoSingleton<Lists>.instance.redVignetteEffect);
		this.redEffect.gameObject.SetActive(true);
		this.redEffect.transform.position = PseudoSingleton<CameraSystem>.instance.transform.position + Vector3.forward * 15f;
		// Moves 0.1 units right over 0.1 s, 30 yoyo loops, so the shake lasts about 3 s, matching
		// the wait below.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.right * 0.1f, 0.1f, false).SetLoops(30, LoopType.Yoyo);
		yield return gameTime.WaitForSeconds(3.0);
		yield break;
	}
	
	public IEnumerator BossPreviewCutscene()
	{
		PseudoSingleton<FmodMusicController>.instance.PlayMusic(PseudoSingleton<GlobalGameManager>.instance.gameSounds.miniFinalBossMusic);
		// The check keeps dataStrings free of duplicate entries when the same boss preview is seen
		// again.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BossPreview" + this.bossName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("BossPreview" + this.bossName);
		}
		// Started by name so it runs alongside the cutscene; after one second it hides the
		// vignette and ends the shake.
		base.StartCoroutine("DeactivateRedEffect");
		AudioController.PausePausableSounds();
		yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(this.bossPreview, false, true, false, false, true, false);
		AudioController.UnpausePausableSounds();
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		yield break;
	}
	
	public override void ActivateBools()
	{
		base.ActivateBools();
		this.redEffect.gameObject.SetActive(false);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOKill(false);
		// musicStopped is set by StartEffect, so room music is restarted only if the entrance
		// effect ran.
		if (this.musicStopped)
		{
			PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
			PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
		}
	}
	
	private IEnumerator DeactivateRedEffect()
	{
		yield return gameTime.WaitForSeconds(1.0);
		this.redEffect.gameObject.SetActive(false);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOKill(false);
		yield break;
	}
}
