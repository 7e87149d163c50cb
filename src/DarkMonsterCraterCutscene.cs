/*
 * Runs a crater boss encounter. A collision from an object on layer 10 starts the Cutscene
 * coroutine, which drops one or two DarkMonster objects into the arena, closes four barrier doors
 * and polls until every assigned monster's EnemyController reports dead. It then branches on the
 * "FinishedFirstPart" player data string. Without that string, a dialogue with Vana plays, the
 * Flameblade may be granted, progress strings and a checkpoint are written and the "Blacksmith"
 * room loads. With it, the bridge lights and cliff colliders are switched and the doors reopen.
 * SkipCutsceneInput runs beside the post-fight dialogue and can cut to Skip, which writes the same
 * progress; DeathCutscene is a separate public entry that ends in the same room load.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class DarkMonsterCraterCutscene : PseudoSingleton<DarkMonsterCraterCutscene>
{
	/// <summary>
	/// Camera position captured when Cutscene starts, so the camera can be tweened back after it
	/// has shown the monster falling.
	/// </summary>
	public Vector3 cameraOriginalPos;

	/// <summary>
	/// OnEnable and Cutscene both check DarkMonsterDead on this object, and the end-of-fight loop
	/// waits on its EnemyController.dead flag.
	/// </summary>
	public GameObject darkMonster1;

	public GameObject darkMonster2;

	/// <summary>
	/// The camera is tweened here, offset by -15 on z, while the first monster falls; OnEnable also
	/// places dead monsters relative to this point.
	/// </summary>
	public Transform cameraTargetPos;

	/// <summary>
	/// Each monster is moved here just before CutsceneFall is called on it.
	/// </summary>
	public Transform darkMonsterSpawnPos;

	public GameObject darkMonsterJumpObject;

	public GameObject portraitPrefab;

	public GameObject myCollider;

	public GameObject fadeEffect;

	public GameObject corpseCutscenePrefab;

	public BarrierDoor barrierDoor;

	public BarrierDoor barrierDoor2;

	public BarrierDoor barrierDoor3;

	public BarrierDoor barrierDoor4;

	/// <summary>
	/// Static, so the value is shared by all instances; Cutscene sets it true as its first step.
	/// </summary>
	public static bool craterCutsceneDeath;

	public SpriteRenderer vanaSprite;

	public GameObject vanaPortrait;

	public GameObject irisPortrait;

	[EventRef]
	public string bridgeOnSound;

	[EventRef]
	public string musicEventName;

	/// <summary>
	/// Disabled, while greenLights are enabled, when the bridge is switched on.
	/// </summary>
	public GameObject[] redLights;

	public GameObject[] greenLights;

	public GameObject bridgeTrigger;

	/// <summary>
	/// Swapped with cliffColliderClosed when the bridge is switched on: this one is enabled and the
	/// closed one disabled.
	/// </summary>
	public GameObject cliffColliderOpen;

	public GameObject cliffColliderClosed;

	/// <summary>
	/// Set true at the start of DeathCutsceneCoroutine.
	/// </summary>
	public bool deathCutscene;

	/// <summary>
	/// Set true partway through DeathCutsceneCoroutine, after the fade and the hiding of both
	/// monsters.
	/// </summary>
	public bool stopClock;

	/// <summary>
	/// Counts skip presses seen by SkipCutsceneInput; the third press ends the cutscene.
	/// </summary>
	private int numberOfPresses;

	/// <summary>
	/// The coroutine is started by its string name. myCollider is only disabled after the intro and
	/// dialogue, so until then further qualifying collisions can start more runs.
	/// </summary>
	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.layer == 10)
		{
			StartCoroutine("Cutscene");
		}
	}

	/// <summary>
	/// Places already-dead monsters at fixed diagonal offsets around cameraTargetPos. For example,
	/// a target at (10,5,0) puts monster 1 at (8,3,0) and monster 2 at (12,7,0).
	/// </summary>
	public void OnEnable()
	{
		if (darkMonster1.GetComponent<DarkMonster>().DarkMonsterDead())
		{
			darkMonster1.transform.position = cameraTargetPos.transform.position - Vector3.right * 2f - Vector3.up * 2f;
			darkMonster1.gameObject.SetActive(value: true);
		}
		if (darkMonster2.GetComponent<DarkMonster>().DarkMonsterDead())
		{
			darkMonster2.transform.position = cameraTargetPos.transform.position + Vector3.right * 2f + Vector3.up * 2f;
			darkMonster2.gameObject.SetActive(value: true);
		}
	}

	private IEnumerator Cutscene()
	{
		craterCutsceneDeath = true;
		cameraOriginalPos = PseudoSingleton<CameraSystem>.instance.transform.position;
		PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
		yield return gameTime.WaitForSeconds(1.0);
		darkMonsterJumpObject.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(1.0);
		// SetUpdate(true) makes the tween run independently of Time.timeScale, so the camera moves
		// even while cutscene mode changes time.
		PseudoSingleton<CameraSystem>.instance.transform.DOMove(cameraTargetPos.position + Vector3.forward * -15f, 0.5f).SetUpdate(isIndependentUpdate: true).SetEase(Ease.InOutSine);
		bool secondMonsterFellFirst = false;
		// Holds whichever monster falls first. It later receives the boss life bar and decides
		// whether the 10 s delay before the second drop applies.
		GameObject darkmonsterToStomp = darkMonster1;
		// Monster 1 is used when it is alive. Otherwise monster 2 becomes the first to fall, and
		// secondMonsterFellFirst records this so monster 2 is not dropped again later.
		if (darkMonster1 && !darkMonster1.GetComponent<DarkMonster>().DarkMonsterDead())
		{
			darkMonster1.name = "DarkMonster";
			darkMonster1.gameObject.SetActive(value: true);
			darkMonster1.transform.parent = base.transform.parent;
			darkMonster1.GetComponent<DarkMonster>().DeactivateColliders();
			// Before "FinishedFirstPart" is set, the hitbox damage is forced to 3; both monsters
			// get a boss bar and the shared boss name "DarkMonster".
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
			{
				darkMonster1.GetComponent<EnemyController>().myHitBox.myAtributes.damage = 3;
			}
			darkMonster1.GetComponent<EnemyController>().myHitBox.bossBar = true;
			darkMonster1.GetComponent<EnemyController>().myHitBox.myAtributes.bossName = "DarkMonster";
			darkMonster1.transform.position = darkMonsterSpawnPos.transform.position;
			darkMonster1.GetComponent<DarkMonster>().CutsceneFall();
			darkMonster1.GetComponent<DarkMonster>().myHitBox.dropValue = 1000f;
		}
		else if (darkMonster2)
		{
			// Monster 1 is dead or unassigned, so monster 2 takes its place and gets the same
			// setup.
			darkmonsterToStomp = darkMonster2;
			secondMonsterFellFirst = true;
			darkMonster2.name = "DarkMonster2";
			darkMonster2.gameObject.SetActive(value: true);
			darkMonster2.transform.parent = base.transform.parent;
			darkMonster2.GetComponent<DarkMonster>().DeactivateColliders();
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
			{
				darkMonster2.GetComponent<EnemyController>().myHitBox.myAtributes.damage = 3;
			}
			darkMonster2.GetComponent<EnemyController>().myHitBox.bossBar = true;
			darkMonster2.GetComponent<EnemyController>().myHitBox.myAtributes.bossName = "DarkMonster";
			darkMonster2.transform.position = darkMonsterSpawnPos.transform.position;
			darkMonster2.GetComponent<DarkMonster>().CutsceneFall();
			darkMonster2.GetComponent<DarkMonster>().myHitBox.dropValue = 1000f;
		}
		yield return gameTime.WaitForSeconds(2.0);
		// Returns the camera to the saved position; the 0.5 s wait that follows matches the tween
		// duration.
		PseudoSingleton<CameraSystem>.instance.transform.DOMove(cameraOriginalPos, 0.5f).SetUpdate(isIndependentUpdate: true).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(0.5);
		// The intro line is shown only when the player data contains "Iris".
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CraterCutscene", "3", base.gameObject, PortraitType.LeftPortrait, portraitPrefab, "Cry"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PseudoSingleton<FmodMusicController>.instance.PlayMusic(musicEventName);
		PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("monster", 1f);
		// Both active monsters resume, but only darkmonsterToStomp is given the boss life bar at
		// this point.
		if (darkMonster1 && darkMonster1.activeInHierarchy)
		{
			darkMonster1.GetComponent<DarkMonster>().ResumeBehaviour();
		}
		if (darkMonster2 && darkMonster2.activeInHierarchy)
		{
			darkMonster2.GetComponent<DarkMonster>().ResumeBehaviour();
		}
		if (darkmonsterToStomp && darkmonsterToStomp.gameObject.activeInHierarchy)
		{
			EnemyLifeBarPool.instance.ApplyLifeBar(darkmonsterToStomp.GetComponent<EnemyController>().myHitBox.myAtributes);
		}
		// The trigger collider is disabled so collisions cannot start another run, and the four
		// doors close to lock the arena.
		myCollider.SetActive(value: false);
		barrierDoor.CloseDoorCaller();
		barrierDoor2.CloseDoorCaller();
		barrierDoor3.CloseDoorCaller();
		barrierDoor4.CloseDoorCaller();
		// The 10 s delay before the second monster drops applies only while the first monster is
		// still active.
		if (darkmonsterToStomp && darkmonsterToStomp.gameObject.activeInHierarchy)
		{
			yield return gameTime.WaitForSeconds(10.0);
		}
		// Drops the second monster in only if it was not already used as the first one
		// (secondMonsterFellFirst), is not active yet, and is not dead. It falls immediately, with
		// no cutscene, about 10 s after the first one if that one was still alive.
		if (darkMonster2 && !darkMonster2.activeInHierarchy && !secondMonsterFellFirst && !darkMonster2.GetComponent<DarkMonster>().DarkMonsterDead())
		{
			darkMonster2.name = "DarkMonster2";
			darkMonster2.gameObject.SetActive(value: true);
			darkMonster2.transform.parent = base.transform.parent;
			darkMonster2.GetComponent<DarkMonster>().DeactivateColliders();
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
			{
				darkMonster2.GetComponent<EnemyController>().myHitBox.myAtributes.damage = 3;
			}
			darkMonster2.GetComponent<EnemyController>().myHitBox.bossBar = true;
			darkMonster2.GetComponent<EnemyController>().myHitBox.myAtributes.bossName = "DarkMonster";
			darkMonster2.transform.position = darkMonsterSpawnPos.transform.position;
			// Unlike the intro fall, this one passes resumeBehaviourAutomatically, because no
			// later ResumeBehaviour call follows it here.
			darkMonster2.GetComponent<DarkMonster>().CutsceneFall(resumeBehaviourAutomatically: true);
			darkMonster2.GetComponent<DarkMonster>().myHitBox.dropValue = 1000f;
		}
		yield return gameTime.WaitForSeconds(1.0);
		// Polls once per second. An unassigned monster fails its Unity null check and counts as
		// finished, so the loop ends when every assigned monster's EnemyController.dead is true.
		while ((darkMonster1 && !darkMonster1.GetComponent<EnemyController>().dead) || (darkMonster2 && !darkMonster2.GetComponent<EnemyController>().dead))
		{
			yield return gameTime.WaitForSeconds(1.0);
		}
		yield return gameTime.WaitForSeconds(2.0);
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		// First completion gets the Vana dialogue and the room change. Otherwise the else branch
		// only opens the bridge.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
		{
			yield return gameTime.WaitForSeconds(2.0);
			// If no player is alive, this branch does nothing more and the coroutine ends.
			if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() != null)
			{
				PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
				PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
				Time.timeScale = 1f;
				PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("DarkMonsterEarly");
				// The skip listener runs only during this post-fight sequence. It is stopped
				// before the progress strings are added, so they are written once whether the
				// player skips or not.
				StartCoroutine("SkipCutsceneInput");
				yield return gameTime.WaitForSeconds(1.5);
				PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
				PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(vanaSprite.transform.parent.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
				yield return gameTime.WaitForSeconds(1.5);
				vanaSprite.transform.parent.gameObject.SetActive(value: true);
				PortraitType portraitType = PortraitType.LeftPortrait;
				PortraitType portraitType2 = PortraitType.RightPortrait;
				// When the player stands left of Vana, the portrait sides swap and her sprite's
				// parent is mirrored with a negative x scale.
				if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position.x < vanaSprite.transform.position.x)
				{
					portraitType = PortraitType.RightPortrait;
					portraitType2 = PortraitType.LeftPortrait;
					vanaSprite.transform.parent.localScale = new Vector3(-1f, 1f, 1f);
				}
				yield return gameTime.WaitForSeconds(1.5);
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
				{
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Iris", base.gameObject, portraitType2, irisPortrait, "Idle"));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Vana0", base.gameObject, portraitType, vanaPortrait, "Idle"));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Iris1", base.gameObject, portraitType2, irisPortrait, "Idle"));
				}
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Vana1", base.gameObject, portraitType, vanaPortrait, "Idle"));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Alma", base.gameObject, portraitType2, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Vana2", base.gameObject, portraitType, vanaPortrait, "Idle"));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Alma2", base.gameObject, portraitType2, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DefeatedDarkMonster", "Vana3", base.gameObject, portraitType, vanaPortrait, "Idle"));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
				// A count of 0 means the player lacks the Flameblade. Vana's extra line plays and
				// GiveFlameblade grants it.
				if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Flameblade") == 0)
				{
					yield return gameTime.WaitForSeconds(0.5);
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("VanaFlameblade", "1", base.gameObject, portraitType, vanaPortrait, "Idle"));
					yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
					yield return GiveFlameblade();
				}
				StopCoroutine("SkipCutsceneInput");
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DefeatedDarkMonsters");
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DuringBlacksmithAndHeadquartersCutscene");
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FinishedFirstPart");
				// Clears the last terminal and sets a checkpoint at (1,-3,0) with the names
				// "Garden" and "Blacksmith" in the loaded save slot, before the room load.
				PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = null;
				PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(new Vector3(1f, -3f, 0f), "Garden", "Blacksmith");
				yield return gameTime.WaitForSeconds(1.0);
				// Resets the in-game clock to hour 9 of day 1 and refills every player's life
				// before loading the room.
				PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameHours = 9;
				PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameDays = 1;
				PseudoSingleton<PlayersManager>.instance.RefillAllPlayerLife();
				PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
				PseudoSingleton<MapManager>.instance.LoadRoom("Blacksmith");
			}
		}
		else
		{
			yield return gameTime.WaitForSeconds(4.0);
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DefeatedDarkMonsters");
			PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
			Time.timeScale = 1f;
			yield return gameTime.WaitForSeconds(1.5);
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			// The current camera position is saved so the camera can return after showing the
			// bridge.
			Vector3 position = PseudoSingleton<CameraSystem>.instance.myTransform.position;
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(vanaSprite.transform.parent.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(1.5);
			// Switches the bridge state: lights change, the bridge trigger activates and the open
			// cliff collider replaces the closed one.
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(redLights, status: false);
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(greenLights, status: true);
			bridgeTrigger.gameObject.SetActive(value: true);
			cliffColliderOpen.gameObject.SetActive(value: true);
			cliffColliderClosed.gameObject.SetActive(value: false);
			AudioController.Play(bridgeOnSound);
			yield return gameTime.WaitForSeconds(1.5);
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(position, 1f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(1.5);
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			barrierDoor.OpenDoorCaller();
			barrierDoor2.OpenDoorCaller();
			barrierDoor3.OpenDoorCaller();
			barrierDoor4.OpenDoorCaller();
			// Deactivating this object ends the encounter; the doors were reopened just before.
			base.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Shows the item text, plays the jingle and adds one Flameblade. It waits one frame so the
	/// popup is registered, then yields until PopupManager has no popups left.
	/// </summary>
	public IEnumerator GiveFlameblade()
	{
		string itemGained = PseudoSingleton<Helpers>.instance.GetNewItemText("Flameblade");
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, itemGained, automaticallySkipLines: false);
		PseudoSingleton<Helpers>.instance.AddPlayerItem("Flameblade", 1, fragile: false);
		yield return null;
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
	}

	public void DeathCutscene()
	{
		StartCoroutine("DeathCutsceneCoroutine");
	}

	/// <summary>
	/// Hides the HUD and takes scripted control of the camera, then fades out and hides both
	/// monsters. Afterwards it writes the same progress as a first completion, except
	/// "DefeatedDarkMonsters", and plays corpseCutscenePrefab before loading "Blacksmith".
	/// </summary>
	private IEnumerator DeathCutsceneCoroutine()
	{
		deathCutscene = true;
		PlayerInfo.cutscene = true;
		PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(value: false);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		yield return gameTime.WaitForSeconds(5.0);
		fadeEffect.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(2.0);
		PseudoSingleton<CameraSystem>.instance.silhouetteRenderer.enabled = false;
		darkMonster1.gameObject.SetActive(value: false);
		darkMonster2.gameObject.SetActive(value: false);
		yield return gameTime.WaitForSeconds(2.0);
		stopClock = true;
		yield return gameTime.WaitForSeconds(3.0);
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			// Only a voice portrait is set, because ShowDialogue is passed a null portrait prefab.
			PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = PseudoSingleton<Lists>.instance.irisPortrait;
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CraterCutscene", "4", base.gameObject, PortraitType.LeftPortrait, null, "", animationLoop: true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DuringBlacksmithAndHeadquartersCutscene");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FinishedFirstPart");
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = null;
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(new Vector3(1f, -3f, 0f), "Garden", "Blacksmith");
		yield return gameTime.WaitForSeconds(2.0);
		// The next steps wait until PlayCutscene's enumerator finishes.
		yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(corpseCutscenePrefab);
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameHours = 9;
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameDays = 1;
		PseudoSingleton<PlayersManager>.instance.RefillAllPlayerLife();
		PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
		yield return gameTime.WaitForSeconds(3.0);
		PseudoSingleton<MapManager>.instance.LoadRoom("Blacksmith");
	}

	/// <summary>
	/// Performs the end of the first-completion branch without dialogue or camera moves: it grants
	/// the Flameblade if missing, writes progress and checkpoint, resets the clock and loads
	/// "Blacksmith".
	/// </summary>
	private IEnumerator Skip()
	{
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Flameblade") == 0)
		{
			yield return GiveFlameblade();
		}
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DefeatedDarkMonsters");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DuringBlacksmithAndHeadquartersCutscene");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FinishedFirstPart");
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = null;
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(new Vector3(1f, -3f, 0f), "Garden", "Blacksmith");
		yield return gameTime.WaitForSeconds(0.1f);
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameHours = 9;
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameDays = 1;
		PseudoSingleton<PlayersManager>.instance.RefillAllPlayerLife();
		PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
		PseudoSingleton<MapManager>.instance.LoadRoom("Blacksmith");
	}

	/// <summary>
	/// Waits 0.3 s before listening, then checks for a skip press every frame. The first press
	/// shows the skip hint and the third calls EndCutscene.
	/// </summary>
	private IEnumerator SkipCutsceneInput()
	{
		yield return gameTime.WaitForSeconds(0.3f);
		while (true)
		{
			yield return null;
			if (!PressedButton())
			{
				continue;
			}
			numberOfPresses++;
			if (numberOfPresses >= 1)
			{
				PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(value: true);
			}
			if (numberOfPresses >= 3)
			{
				break;
			}
		}
		EndCutscene();
	}

	/// <summary>
	/// StopAllCoroutines halts Cutscene and the input loop on this component before Skip starts, so
	/// the interrupted dialogue cannot continue alongside it.
	/// </summary>
	public void EndCutscene()
	{
		StopAllCoroutines();
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(value: false);
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		StartCoroutine("Skip");
	}

	/// <summary>
	/// Escape always counts. Otherwise it checks the skip button of the input profile for
	/// TButtonNavigation.myPlayer.
	/// </summary>
	public bool PressedButton()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}
}
