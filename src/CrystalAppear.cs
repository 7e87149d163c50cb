/*
 * Plays the crystal reveal after a boss fight and then handles the player collecting that crystal,
 * using string flags in the player's dataStrings as the shared state. OnEnable reads the flags
 * "<boss>Defeated", "<boss>CrystalCollected" and "FinishedFirstPart" to rebuild the scene on
 * re-entry. SpawnCrystal runs the timed reveal and writes the flags. CollectedByPlayer, or
 * ActivateBools when the reveal is skipped, runs CollectionCoroutine. That coroutine fades to
 * white and either loads FlashbackRoom or loads nextSceneName. The FMOD light loop is started with
 * StartLightLoopSound and stopped in EndLightLoopSound and OnDisable.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CrystalAppear : SkippableCutsceneBase
{
	private bool alreadyCollectedMode;
	public string myBossName;
	public string nextSceneName;
	public GameObject groundLight;
	public GameObject teleportEffect;
	public GameObject crystalObject;
	public GameObject crystalExplosion;
	public GameObject whiteFade;
	public GameObject crystalItemShadow;
	public GameObject crystalItem;
	public GameObject softLight;

	/// <summary>
	/// One instance at a time: StartLightLoopSound overwrites it, and EndLightLoopSound and
	/// OnDisable stop whichever instance was stored last.
	/// </summary>
	private FMOD.Studio.EventInstance loopSoundInstance;

	/// <summary>
	/// Set only by ActivateBools; CollectionCoroutine reads it to shorten its waits and the fade
	/// and to skip the dialogue.
	/// </summary>
	public bool skippedMyCutscene;

	public void OnEnable()
	{
		// The collider stays off until the crystal is actually on the ground, so it cannot be
		// collected before it appears.
		GetComponent<BoxCollider2D>().enabled = false;
		// Before the first part is finished, the inspector value is replaced, so collecting the
		// crystal always leads to DowntownTerminal.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
		{
			nextSceneName = "DowntownTerminal";
		}
		// Re-entering after the fight rebuilds the end state of the reveal without replaying it.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(myBossName + "Defeated"))
		{
			groundLight.gameObject.SetActive(value: true);
			softLight.gameObject.SetActive(value: true);
			GetComponent<BoxCollider2D>().enabled = true;
			StartLightLoopSound();
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(myBossName + "CrystalCollected"))
			{
				crystalItem.transform.parent = base.transform;
				crystalItem.gameObject.SetActive(value: true);
				crystalItemShadow.gameObject.SetActive(value: true);
				// The crystal drops onto a point 0.5 units above its shadow, the same target the
				// reveal cutscene uses.
				crystalItem.transform.DOMove(crystalItemShadow.transform.position + Vector3.up * 0.5f, 1.5f).SetEase(Ease.OutBounce);
			}
			else
			{
				// The crystal was already taken, so the trigger shrinks; the Vector3 converts to a
				// Vector2 of (0.5, 0.5).
				GetComponent<BoxCollider2D>().size = Vector3.one * 0.5f;
			}
		}
	}

	public void SpawnCrystal()
	{
		StartCoroutine("SpawnCrystalCutscene");
	}

	public IEnumerator SpawnCrystalCutscene()
	{
		// Flags are written before the first wait, so leaving mid-cutscene still counts the boss
		// as defeated on the next OnEnable.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(myBossName + "Defeated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(myBossName + "CrystalSpawned");
		// Listens for the skip input during the reveal; it is stopped by name at the end, since a
		// skip jumps to ActivateBools instead.
		StartCoroutine("SkipCutsceneInput");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		// Resets any slowed or frozen time left from the fight, so the gameTime waits below run at
		// normal speed.
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(1.0);
		Vector3 startingCameraPosition = PseudoSingleton<CameraSystem>.instance.transform.position;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// The camera sits 2 units above the crystal and at z -15; the old position is kept so the
		// camera can return to it afterwards.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(base.transform.position + Vector3.up * 2f + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.0);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shardBallAppear);
		groundLight.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(1.0);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shardLightAppear);
		StartLightLoopSound();
		teleportEffect.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(2.0);
		crystalObject.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(3.0);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shardShudder);
		Vector3 posi = crystalObject.transform.position;
		// 20 rounds of two 0.025 s steps shake the crystal ±0.06 on x for 1 s, and it is then put
		// back exactly at posi.
		for (int i = 0; i < 20; i++)
		{
			crystalObject.transform.position = posi + Vector3.right * 0.06f;
			yield return gameTime.WaitForSeconds(0.025f);
			crystalObject.transform.position = posi - Vector3.right * 0.06f;
			yield return gameTime.WaitForSeconds(0.025f);
		}
		crystalObject.transform.position = posi;
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shardBreak);
		crystalExplosion.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(0.5);
		crystalItemShadow.gameObject.SetActive(value: true);
		crystalItem.transform.DOMove(crystalItemShadow.transform.position + Vector3.up * 0.5f, 1.5f).SetEase(Ease.OutBounce);
		// The bounce sound plays 0.58 s into the 1.5 s OutBounce drop.
		yield return gameTime.WaitForSeconds(0.58f);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shardBounce);
		yield return gameTime.WaitForSeconds(1.0);
		// Both lights shrink to 70%, the size ActivateBools also gives them when the reveal is
		// skipped.
		softLight.transform.DOScale(Vector3.one * 0.7f, 0.6f).SetEase(Ease.InBack);
		groundLight.transform.DOScale(Vector3.one * 0.7f, 0.6f).SetEase(Ease.InBack);
		yield return gameTime.WaitForSeconds(1.0);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(startingCameraPosition, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.0);
		PseudoSingleton<LevelController>.instance.duringBoss = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		// Only now can the player touch the crystal and start the collection.
		GetComponent<BoxCollider2D>().enabled = true;
		StopCoroutine("SkipCutsceneInput");
	}

	public void CollectedByPlayer()
	{
		StartCoroutine("CollectionCoroutine");
	}

	private IEnumerator CollectionCoroutine()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(0.5);
		_ = PseudoSingleton<CameraSystem>.instance.transform.position;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(base.transform.position + Vector3.up * 1f + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
		// When skipped, the 2.5 s camera pause is dropped and the white fade is cut to 1 s.
		if (!skippedMyCutscene)
		{
			yield return gameTime.WaitForSeconds(2.5);
		}
		if (skippedMyCutscene)
		{
			whiteFade.GetComponent<TweenColor>().duration = 1f;
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.flashbackTransition);
		EndLightLoopSound();
		// The fade is detached from this object before it is shown, so it no longer sits under
		// this object's transform.
		whiteFade.transform.parent = null;
		whiteFade.gameObject.SetActive(value: true);
		if (!skippedMyCutscene)
		{
			yield return gameTime.WaitForSeconds(3.0);
		}
		else
		{
			yield return gameTime.WaitForSeconds(1.0);
		}
		// If the crystal was collected before, both branches are skipped and the player teleports
		// straight to nextSceneName.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(myBossName + "CrystalCollected"))
		{
			// Early collection gives an achievement, a life refill and the collected flag, then
			// falls through to the teleport below.
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
			{
				PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("MeteorShardEarly");
				PseudoSingleton<PlayersManager>.instance.RefillAllPlayerLife();
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(myBossName + "CrystalCollected");
				// A shard is added only while the player holds fewer than 5, so the count never
				// grows past 5 here.
				if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") < 5)
				{
					PseudoSingleton<Helpers>.instance.AddPlayerItem("MeteorShard");
				}
			}
			else
			{
				if (!skippedMyCutscene)
				{
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CollectCrystal", myBossName, base.gameObject));
					// The line key is the shard count after this one, so holding 2 shards shows
					// line "3".
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CollectCrystal", (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") + 1).ToString(), base.gameObject));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
					yield return gameTime.WaitForSeconds(1.0);
				}
				// Static fields pass the boss and the destination to the flashback room; yield
				// break stops the teleport below from running.
				FlashbackRoomController.myBossName = myBossName;
				FlashbackRoomController.nextSceneName = nextSceneName;
				PseudoSingleton<MapManager>.instance.LoadRoom("FlashbackRoom");
				yield break;
			}
		}
		// Marks the next room load as a crystal teleport before nextSceneName is loaded.
		CrystalTeleportExit.usingCrystalTeleport = true;
		PseudoSingleton<MapManager>.instance.LoadRoom(nextSceneName);
	}

	public void StartLightLoopSound()
	{
		loopSoundInstance = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shardLightLoop);
		// The loop's "shardDistance" parameter is fixed at 0.1.
		loopSoundInstance.setParameterValue("shardDistance", 0.1f);
	}

	public void EndLightLoopSound()
	{
		loopSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}

	public void OnDisable()
	{
		EndLightLoopSound();
		// The instance is released after the fade-out stop, so a later StartLightLoopSound needs a
		// new instance.
		loopSoundInstance.release();
	}

	/// <summary>
	/// The skip path forces the revealed end state with 0.1 s tweens, kills the camera's running
	/// tween and goes straight to the collection, so the player does not have to touch the crystal.
	/// </summary>
	public override void ActivateBools()
	{
		base.ActivateBools();
		PseudoSingleton<LevelController>.instance.duringBoss = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		GetComponent<BoxCollider2D>().enabled = true;
		crystalItemShadow.gameObject.SetActive(value: true);
		crystalItem.gameObject.SetActive(value: true);
		crystalItem.transform.DOMove(crystalItemShadow.transform.position + Vector3.up * 0.5f, 0.1f).SetEase(Ease.OutBounce);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
		softLight.transform.DOScale(Vector3.one * 0.7f, 0.1f).SetEase(Ease.InBack);
		groundLight.transform.DOScale(Vector3.one * 0.7f, 0.1f).SetEase(Ease.InBack);
		crystalExplosion.gameObject.SetActive(value: false);
		crystalObject.gameObject.SetActive(value: false);
		skippedMyCutscene = true;
		StartCoroutine("CollectionCoroutine");
	}
}
