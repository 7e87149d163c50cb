/*
 * Runs the scripted intro to the final boss fight. PlayCutscene starts Cutscene, which freezes the
 * players and pans the camera. On a first viewing it also plays the dialogue and a prefab
 * cutscene, then makes Raquel shake, rise and hover. The static seenThisCutsceneOnce sends later
 * attempts down a short flash-and-pan path. A skip goes through ActivateBools, which plays a
 * faster rise and starts the music directly. Both routes end in EndCutsceneCoroutine, which swaps
 * the corridor for the arena and hands control back.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;

public partial class RaquelFinalBossTrigger : SkippableCutsceneBase
{
	/// <summary>
	/// Its transform is tweened for the shake, rise and hover, and FlashRaquelSprite swaps its
	/// renderer's material.
	/// </summary>
	public SpriteAnimator raquelInGame;

	public GameObject trigger;

	public Transform cameraPos1;

	public Transform cameraPos2;

	public Transform playerPosY;

	public SpriteRenderer groundOverlay;

	public GameObject corridorParent;

	public GameObject finalBossBattleParent;

	public GameObject preBossCutscene;

	public GameObject floatParticles;

	public SortingGroup grassSorting;

	public GameObject raquelFinalBossPortrait;

	public GameObject irisPortrait;

	/// <summary>
	/// Static, so it outlives this component; PlayCutscene clears it at the start of every attempt.
	/// </summary>
	public static bool gotHitDuringFinalBoss;

	/// <summary>
	/// The FMOD attribute lets this string be picked as an event path in the inspector.
	/// </summary>
	[EventRef]
	public string finalBossMusic;

	/// <summary>
	/// Static and set only in EndCutsceneCoroutine, so after the first run, whether played or
	/// skipped, every retry takes the short branch.
	/// </summary>
	public static bool seenThisCutsceneOnce;

	/// <summary>
	/// ActivateBools sets this before starting ManageRaquelInGame, which reads it to decide whether
	/// to play the appear sound.
	/// </summary>
	public bool skippedCutscene;

	public void PlayCutscene()
	{
		gotHitDuringFinalBoss = false;
		StartCoroutine(Cutscene());
	}

	public IEnumerator Cutscene()
	{
		// Hiding the trigger keeps it from starting the cutscene a second time.
		trigger.gameObject.SetActive(false);
		PseudoSingleton<FmodMusicController>.instance.StopMusic(allowfade: true);
		// It is started by name because only the string form of StopCoroutine can stop it later.
		StartCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(0.5);
		if (seenThisCutsceneOnce)
		{
			raquelInGame.PlayAnimationLoop("Head2");
			StartCoroutine("FlashRaquelSprite");
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			// Adding Vector3.forward * -15 puts the camera 15 units back on z from the target
			// point, so only x and y come from cameraPos2.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(1.5);
		}
		else
		{
			// Iris only speaks if the player data holds that entry; otherwise the scene opens on
			// the camera pan.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Iris", base.gameObject, PortraitType.RightPortrait, irisPortrait, "Surprised", animationLoop: true));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			}
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos1.position + Vector3.forward * -15f, 3f).SetEase(Ease.InOutSine);
			// The tween takes 3 s and the wait is 5 s, so the camera holds on cameraPos1 for 2 s.
			yield return gameTime.WaitForSeconds(5.0);
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.position + Vector3.forward * -15f, 2f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(2.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Alma", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Raquel", base.gameObject, PortraitType.RightPortrait, raquelFinalBossPortrait, "Talk", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Alma2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Sad", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Raquel2", base.gameObject, PortraitType.RightPortrait, raquelFinalBossPortrait, "Idle", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			raquelInGame.PlayAnimationLoop("Head1");
			yield return gameTime.WaitForSeconds(0.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Raquel3", base.gameObject, PortraitType.RightPortrait, raquelFinalBossPortrait, "Talk", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Alma3", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "AngrySad", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return gameTime.WaitForSeconds(0.5);
			raquelInGame.PlayAnimationLoop("Head2");
			yield return gameTime.WaitForSeconds(0.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Raquel4", base.gameObject, PortraitType.RightPortrait, raquelFinalBossPortrait, "Idle", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Alma4", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Angry", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			StartCoroutine("FlashRaquelSprite");
			yield return gameTime.WaitForSeconds(0.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PreFinalBoss", "Raquel5", base.gameObject, PortraitType.RightPortrait, raquelFinalBossPortrait, "Pain", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		// Past this point the scene can no longer be skipped, so the rise and the music start
		// always run to the end together.
		StopCoroutine("SkipCutsceneInput");
		// Each leg moves 0.2 in 0.05 s, and 25 legs would take 1.25 s. Killing the tween at 0.6 s
		// stops it after about 12 legs, wherever Raquel happens to be in the shake.
		raquelInGame.transform.DOMoveX(raquelInGame.transform.position.x + 0.2f, 0.05f).SetLoops(25, LoopType.Yoyo);
		yield return gameTime.WaitForSeconds(0.6f);
		DOTween.Kill(raquelInGame.transform);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound, 0.6f, 0.6f);
		floatParticles.gameObject.SetActive(value: true);
		raquelInGame.PlayAnimationLoop("Floating");
		// OutBack overshoots past the 2.25 rise before it settles.
		raquelInGame.transform.DOMoveY(raquelInGame.transform.position.y + 2.25f, 0.75f).SetEase(Ease.OutBack);
		yield return gameTime.WaitForSeconds(0.75);
		// This reads the position after the rise has finished. Raquel then bobs without end
		// between that height and 0.32 below it, taking 1 s per leg.
		raquelInGame.transform.DOMoveY(raquelInGame.transform.position.y - 0.32f, 1f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		yield return gameTime.WaitForSeconds(0.7f);
		PseudoSingleton<FmodMusicController>.instance.StopAmbiance(allowfade: true);
		// The music start runs in its own coroutine, so its 0.5 s delay doesn't hold up the prefab
		// cutscene.
		StartCoroutine("WaitAndStartMusic");
		// seenThisCutsceneOnce is still false here on a first run, because it is only set at the
		// end.
		if (!seenThisCutsceneOnce)
		{
			yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(preBossCutscene);
		}
		yield return gameTime.WaitForSeconds(0.5);
		yield return EndCutsceneCoroutine();
	}

	/// <summary>
	/// Both paths end here: the arena replaces the corridor, the cutscene counts as seen and the
	/// players get control back.
	/// </summary>
	private IEnumerator EndCutsceneCoroutine()
	{
		StopCoroutine("SkipCutsceneInput");
		seenThisCutsceneOnce = true;
		corridorParent.gameObject.SetActive(false);
		finalBossBattleParent.gameObject.SetActive(true);
		// This waits one frame after enabling the arena, so the arena has a frame to set itself up
		// before the players get control back.
		yield return null;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PlayerInfo.cutscene = false;
	}

	private IEnumerator WaitAndStartMusic()
	{
		yield return gameTime.WaitForSeconds(0.5);
		PseudoSingleton<FmodMusicController>.instance.PlayMusic(finalBossMusic);
	}

	/// <summary>
	/// This is the skip route. It rebuilds the end state by hand: cutscene mode, stopped players,
	/// music loaded by database name rather than from finalBossMusic, then the rise and the arena
	/// swap.
	/// </summary>
	public override void ActivateBools()
	{
		base.ActivateBools();
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1f;
		PseudoSingleton<FmodMusicController>.instance.StopAmbiance(allowfade: true);
		PseudoSingleton<FmodMusicController>.instance.PlayMusicFromDatabase("FinalBossPhase1");
		// This must come before StartCoroutine(ManageRaquelInGame()), whose first synchronous run
		// reaches the check.
		skippedCutscene = true;
		StartCoroutine(ManageRaquelInGame());
		StartCoroutine(EndCutsceneCoroutine());
	}

	private IEnumerator ManageRaquelInGame()
	{
		// This is the same shake as in Cutscene but killed after 0.05 s, which is a single leg.
		raquelInGame.transform.DOMoveX(raquelInGame.transform.position.x + 0.2f, 0.05f).SetLoops(25, LoopType.Yoyo);
		yield return gameTime.WaitForSeconds(0.05f);
		DOTween.Kill(raquelInGame.transform);
		if (!skippedCutscene)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound, 0.6f, 0.6f);
		}
		floatParticles.gameObject.SetActive(value: true);
		raquelInGame.PlayAnimationLoop("Floating");
		// This rise takes 0.3 s, against 0.75 s on the played path, so the skip settles quickly.
		raquelInGame.transform.DOMoveY(raquelInGame.transform.position.y + 2.25f, 0.3f).SetEase(Ease.OutBack);
		yield return gameTime.WaitForSeconds(0.3f);
		raquelInGame.transform.DOMoveY(raquelInGame.transform.position.y - 0.32f, 1f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	/// <summary>
	/// Each pass of the loop gives two quick flashes. A flash is 0.06 s of flash material and 0.06
	/// s of default material, followed by a 0.3 s pause, so one pass lasts 0.84 s. It is started by
	/// name, so StopCoroutine("FlashRaquelSprite") can stop it.
	/// </summary>
	public IEnumerator FlashRaquelSprite()
	{
		while (true)
		{
			// Setting sharedMaterial swaps the asset directly instead of creating a per-renderer
			// material instance on each flash.
			raquelInGame.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
			yield return gameTime.WaitForSeconds(0.06f);
			raquelInGame.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
			yield return gameTime.WaitForSeconds(0.06f);
			yield return gameTime.WaitForSeconds(0.3f);
			raquelInGame.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
			yield return gameTime.WaitForSeconds(0.06f);
			raquelInGame.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
			yield return gameTime.WaitForSeconds(0.06f);
			yield return gameTime.WaitForSeconds(0.3f);
		}
	}
}
