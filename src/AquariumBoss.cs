/*
 * Runs a boss fight as a coroutine-driven enemy. OnEnable starts AttackCycle by name. AttackCycle
 * plays the intro once, then loops through drifting, thunder, kick combos, jump slams with falling
 * stalactites, ice cubes, central-platform energy and minion spawns. It picks each step from
 * remaining life, difficulty, combat assist, shark activity and which platform the boss and
 * nearest player stand on. Movement tweens myPhysics.delta, which Update integrates each frame
 * with gravity held at zero except after a stunned hit. Parries and clashes go through
 * ParriedCoroutine, where firstParry chooses between a counter kick and a five-second stun, and
 * both paths restart AttackCycle by name.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;

public class AquariumBoss : EnemyController
{
	/// <summary>
	/// Assigned in Start, so any boss that starts later replaces it.
	/// </summary>
	public static AquariumBoss instance;

	/// <summary>
	/// FMOD event references set in the inspector. The kick and combo-warning pairs are copied into
	/// attackSound and enemyPrepareAttackSound just before each of the two kicks in a combo.
	/// </summary>
	[EventRef]
	public string bossMusic;
	[EventRef]
	public string introVoice;
	[EventRef]
	public string kickSound1;
	[EventRef]
	public string kickSound2;
	[EventRef]
	public string jumpSound;
	[EventRef]
	public string landSound;
	[EventRef]
	public string bigWarningSound;
	[EventRef]
	public string iceCubeWarningSound;
	[EventRef]
	public string energyAttackSound;
	[EventRef]
	public string thunderAttackSound;
	[EventRef]
	public string warningVoice;
	[EventRef]
	public string comboWarnVoice1;
	[EventRef]
	public string comboWarnVoice2;
	[EventRef]
	public string iceCubeAttackVoice;
	[EventRef]
	public string iceCubeHoverSound;

	/// <summary>
	/// Selects the final-boss variant. AttackCycle then uses the appear/disappear loop and
	/// InCenterPlatform always answers true, so CheckForSpawn never changes platform. SpikesFall
	/// also drops every stalactite regardless of the camera, the thunder charge is shortened, and
	/// death hands over to a cutscene object.
	/// </summary>
	public bool finalBossVersion;
	/// <summary>
	/// Captured once in OnEnable while still zero; shockOriginalPos is added to the sprite axis
	/// when FireCoroutine first places the shock.
	/// </summary>
	Vector3 shockWarningOriginalPos;
	Vector3 shockOriginalPos;
	int numberOfHeals;
	public GameObject enemySpawn;
	/// <summary>
	/// Marks that the first normal-difficulty wave has been spawned, so CheckForSpawn starts it
	/// only once; nothing in this class resets it.
	/// </summary>
	bool spawnedEnemies;
	public ElevatedGround[] sidePlatforms;
	public ElevatedGround centerPlatform;
	/// <summary>
	/// Static, so the eight-second thunder cooldown in ThunderCoroutine is shared by every
	/// AquariumBoss; IntroCutscene sets it to -9999 so the first thunder is available at once.
	/// </summary>
	static float lastGroundEnergyAttackTime;
	/// <summary>
	/// Cleared in OnEnable, so AttackCycle pauses one second only on its first run after each
	/// enable, not after each parry restart.
	/// </summary>
	bool waited;
	/// <summary>
	/// Rises only when life is under 80% and no shark is active. Its parity gates thunder, jump
	/// slams and the spikes choice in AttackCycle.
	/// </summary>
	int phase;
	/// <summary>
	/// Latches after the first SuperJumpAndFall, so the low-life barrage happens once.
	/// </summary>
	bool superJumpAndFall;
	/// <summary>
	/// Set before IntroCutscene runs, so a restarted AttackCycle does not replay the intro.
	/// </summary>
	bool intro;
	public GameObject[] buttons;
	public GameObject aquariumBossIntro;

	public MiniFinalBossController miniFinalBossController;

	public ParticleSystem particles;
	/// <summary>
	/// True while Heal runs. A player melee hit in GotHit clears it, which lets Heal stop once it
	/// has done 30 ticks.
	/// </summary>
	bool healing;
	public GameObject shark, shark2, shark3, jelly1, jelly2, jelly3;
	public GameObject fallWarning;
	public Transform projectileCircle;
	/// <summary>
	/// True from the start of a jump until its recovery ends. Clashed and ClashedCoroutine ignore
	/// clashes while it is set, and ParriedCoroutine clears it.
	/// </summary>
	bool jumpAndFall;
	public Transform fallPointsParent;
	public Transform iceSpikesPos1, iceSpikesPos2;
	public GameObject stalactitePrefab;
	/// <summary>
	/// The spike layout used last time, so PickNewSpikesPosition can alternate.
	/// </summary>
	Transform lastOne;
	Transform iceSpikesPositionsParent;
	public GameObject centralPlatformEnergy, enemySpawn2, enemySpawn3, circleFire;
	public IceCubeSpawner iceCubeSpawner;
	public GameObject groundEnergy, shockObject;
	public BoxCollider2D myFakeHitBox;
	public SpriteRenderer overlay;
	public AquariumBossFrozen myRoomController;
	public SpriteRenderer explosionSprite;
	/// <summary>
	/// Selects the branch in ParriedCoroutine. It is true during a jump's short landing window and
	/// during the counter kick after a first parry; a parry then stuns the boss, while a parry at
	/// other times gets a counter kick.
	/// </summary>
	bool firstParry;

	public override void OnEnable()
	{
		// Keeps the boss off the deceased-enemy list, and clears waited so the next AttackCycle
		// waits one second before its first move.
		registerOnDeceasedEnemyList = false;
		waited = false;
		base.OnEnable();
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		// Started by name so ParriedCoroutine can stop and restart it with
		// StopCoroutine("AttackCycle").
		StartCoroutine("AttackCycle");
		groundEnergy.gameObject.SetActive(false);
		shockObject.gameObject.SetActive(false);
		dontPlayGotHitWhenStunned = true;

		// Zero doubles as "not yet captured", so the original local offsets are read and the
		// effect scales set only on the first enable. If groundEnergy sits exactly at local zero,
		// this block runs again on every enable.
		if (shockWarningOriginalPos == Vector3.zero)
		{
			shockWarningOriginalPos = groundEnergy.transform.localPosition;
			shockOriginalPos = shockObject.transform.localPosition;
			groundEnergy.transform.localScale = Vector3.one * 3.389f;
			shockObject.transform.localScale = Vector3.one * 1.412f;
		}
		// Clears any red or green tint left by FireCoroutine or Heal if the object was disabled
		// mid-flash.
		myAnimator.mySpriteRenderer.color = Color.white;
	}

	public override void Start()
	{
		instance = this;
		base.Start();
		// Jump animation names are blanked, jump distance is zero and gravity is zero; height is
		// managed instead by Update and by the tweens in JumpAndFall.
		deflectPlayerAttacks = false;
		basicIdleAnimation = "Idle";
		basicMovementAnimation = "Idle";
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";
		maxJumpDistance = 0;
		myPhysics.gravity = 0;
		myPhysics.largeCreature = true;
		myPhysics.CheckCurrentGround(true, true, false, false, false);
		myPhysics.SetSpritesAtHeight();
	}

	/// <summary>
	/// Repeats the ice cube attack forever with no other step.
	/// </summary>
	public IEnumerator TestAttackCycle()
	{
		while (true)
		{
			yield return IceCubeCoroutine();
		}
	}

	/// <summary>
	/// Only while stunned does the boss get gravity 60 and the base hit reaction; Update zeroes
	/// gravity again once it is back on the ground. Otherwise a hit only plays its sound, may end
	/// healing and runs CheckSpecialStatus.
	/// </summary>
	public override void GotHit(Atributes hitObject)
	{
		if (dead)
			return;
		GotHitSound(hitObject);

		StartCoroutine(DelayedLifeCheck());

		// A player melee hit interrupts Heal, but Heal still runs at least 30 ticks.
		if (healing && hitObject.myType == HitObjectType.PlayerMelee)
		{
			healing = false;
		}
		if (myHitBox.stunned)
		{
			myPhysics.gravity = 60f;
			base.GotHit(hitObject);
		}
		CheckSpecialStatus(hitObject);
	}

	IEnumerator DelayedLifeCheck()
	{
		yield return gameTime.WaitForSeconds(0.05f);
	}

	/// <summary>
	/// Knockback applies only while stunned, and any active trail is stopped after the bounce.
	/// </summary>
	public override void GotHitBounceBack(Atributes hitObject)
	{
		if (myHitBox.stunned)
		{
			base.GotHitBounceBack(hitObject);
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics, false);
			}
		}
	}

	void Update()
	{
		// Landing test: once gravity is on, the body is no longer rising and it is at or below
		// ground level. Gravity and vertical speed are then cleared, and height snaps to 1 over
		// deep water or 0 elsewhere.
		if (myPhysics.gravity != 0 && myPhysics.heightDelta <= 0 && myPhysics.globalHeight <= 0)
		{
			myPhysics.gravity = 0;
			myPhysics.heightDelta = 0;
			if (myPhysics.currentElevatedGround.deepWater)
			{
				myPhysics.height = 1;
			}
			else
			{
				myPhysics.height = 0;
			}
		}
		myPhysics.SetHeightDelta(false);

		myPosition = myTransform.position;
		// Collision flags differ by state: stunned, dead or normal each pass a different set.
		if (myHitBox.stunned)
		{
			DetectCollision(true, false, true, false);
		}
		else if (dead)
		{
			DetectCollision(true, true, false, false);
		}
		else
		{
			DetectCollision(true, false, false, false);
		}

		// Position moves by the tweened delta times gameTime.deltaTime, so a delta of 10 held for
		// 0.1 s moves the boss 1 unit.
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	/// <summary>
	/// Runs once from AttackCycle for the standalone boss. It stops music, freezes players and pans
	/// the camera, then may play the mini-boss cutscene and the boss intro. Finally it backs the
	/// boss away from the nearest player and hands control back.
	/// </summary>
	IEnumerator IntroCutscene()
	{
		myAnimator.PlayAnimationLoop("Intro1");
        // Makes the cooldown test in ThunderCoroutine pass immediately, since any Time.time
        // exceeds -9999 + 8.
        lastGroundEnergyAttackTime = -9999;
		if (FmodMusicController.instance != null)
			FmodMusicController.instance.StopMusic();
		intro = true;

		yield return gameTime.WaitForSeconds(0.1f);

		LevelController.instance.duringBoss = true;
		PlayersManager.instance.StopAllPlayers();
		PlayerInfo.cutscene = true;
		// The camera target is two units above the boss at z -15, clamped to the camera's bounds;
		// SetUpdate(true) makes the tween ignore time scale.
		Vector3 startingPoint = transform.position + Vector3.up * 2.0f;
		CameraSystem.instance.scriptedMovement = true;
		startingPoint.z = -15;
		startingPoint = CameraSystem.instance.ClampPosition(startingPoint);
		CameraSystem.instance.myTransform.DOMove(startingPoint, 1).SetEase(Ease.OutCirc).SetUpdate(true);
		yield return gameTime.WaitForSeconds(1.0f);

		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		// Time scale goes back to the default after entering cutscene mode.
		Time.timeScale = gameTime.instance.defaultTimeScale;

		// The mini-boss cutscene is shown only in the main story the first time. Skipping it still
		// starts the boss music.
		if (!miniFinalBossController.alreadySeen() && Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
		{
			CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position + Vector3.up * 3, 0.5f).SetEase(Ease.OutCirc);
			yield return gameTime.WaitForSeconds(0.5f);
			yield return miniFinalBossController.MiniBossCutscene();
			if (!miniFinalBossController.skippedCutscene)
			{
				CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position - Vector3.up * 3, 0.5f).SetEase(Ease.OutCirc);
				yield return gameTime.WaitForSeconds(0.5f);
				if (FmodMusicController.instance != null)
					FmodMusicController.instance.PlayMusic(bossMusic);
				yield return CutsceneController.instance.PlayCutscene(aquariumBossIntro, false, true, false, false);
			}
			else
				FmodMusicController.instance.PlayMusic(bossMusic);
		}
		else
		{
			CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position - Vector3.up * 3, 0.5f).SetEase(Ease.OutCirc);
			FmodMusicController.instance.PlayMusic(bossMusic);
		}
		FaceNearestPlayer();
		myAnimator.PlayAnimationOnce("Intro2");
		AudioController.Play(introVoice);

		yield return gameTime.WaitForSeconds(0.3f);
		GetNearestPlayer();
		// Retreats three units, directly away from the player, over one second.
		transform.DOMove(transform.position - GetPlayerDirection() * 3, 1);
		yield return gameTime.WaitForSeconds(1.0f);
		// The buttons are hidden before control returns, and again on death.
		foreach (GameObject button in buttons)
		{
			button.gameObject.SetActive(false);
		}
		CutsceneController.instance.ExitCutsceneMode();

		// Camera and player control come back only after the boss has backed off.
		CameraSystem.instance.scriptedMovement = false;
		PlayerInfo.cutscene = false;
		yield return gameTime.WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Main loop, started by name from OnEnable, ParriedCoroutine and ParryStun. It never returns
	/// on its own, so each restart begins again from the top, where waited and intro keep the
	/// opening steps from repeating.
	/// </summary>
	public override IEnumerator AttackCycle()
	{
		jumpAndFall = false;
		followPlayer = false;
		myAnimator.PlayAnimationLoop("Idle");
		// Final version: appear first. If a parry landed during the appearance while
		// FinalBossController is still in phase one, leave again before the loop starts.
		if (finalBossVersion)
		{
			yield return FinalBossAppear();

			yield return CheckIfNeedsToStop();

			if (finalBossGotParried && finalBossVersion && !FinalBossController.instance.phaseTwo)
			{
				yield return FinalBossDisappear();
			}
		}
		// The intro plays only once per component, and the final version skips it.
		if (!intro && !finalBossVersion)
		{
			intro = true;
			yield return IntroCutscene();
		}

		if (!waited)
		{
			yield return gameTime.WaitForSeconds(1);
			waited = true;
		}
		FaceNearestPlayer();

		// This loop has no exit, so the loop further down runs only for the standalone boss.
		if (finalBossVersion)
		{
			while (true)
			{
				yield return CheckIfNeedsToStop();
				// Keeps a working distance: within 6 units it backs off, otherwise it drifts.
				if (GetPlayerDistance() < 6)
				{
					yield return MoveAwayFromPlayer();
				}
				else
				{
					yield return MovementCoroutine();
				}

				yield return CheckIfNeedsToStop();
				// In phase two on any difficulty but Hard, attacks are separated by an extra drift
				// and a 1.5 s rest (2.75 s with combat assist).
				if (finalBossVersion && FinalBossController.instance.phaseTwo && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
				{
					yield return MovementCoroutine();
					yield return CheckIfNeedsToStop();
					yield return gameTime.WaitForSeconds(1.5f);
					if (Helpers.instance.GetPlayerData().combatAssist)
					{
						yield return gameTime.WaitForSeconds(1.25f);
					}
					yield return CheckIfNeedsToStop();
				}

				// Closes in first if the player is more than 7 units away. The second kick differs
				// from the first only in its sound pair and its ninth argument, 0.6 instead of
				// 0.5.
				if (GetPlayerDistance() > 7)
				{
					yield return MoveTowardsThePlayer();
				}
				attackSound = kickSound1;
				enemyPrepareAttackSound = comboWarnVoice1;
				yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.5f, 1, false, 0, false, true, true));
				yield return CheckIfNeedsToStop();
				attackSound = kickSound2;
				enemyPrepareAttackSound = comboWarnVoice2;
				yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.6f, 2, false, 0, false, true, true));

				yield return CheckIfNeedsToStop();

				if (finalBossVersion && FinalBossController.instance.phaseTwo && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
				{
					yield return MovementCoroutine();
					yield return CheckIfNeedsToStop();
					yield return gameTime.WaitForSeconds(1.5f);
					if (Helpers.instance.GetPlayerData().combatAssist)
					{
						yield return gameTime.WaitForSeconds(1.25f);
					}
					yield return CheckIfNeedsToStop();
				}

				// The jump is skipped when no fall warning is assigned, since JumpAndFall moves
				// that object.
				if (fallWarning != null)
				{
					yield return JumpAndFall();
				}

				yield return CheckIfNeedsToStop();

				if (finalBossVersion && FinalBossController.instance.phaseTwo && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
				{
					yield return MovementCoroutine();
					yield return CheckIfNeedsToStop();
					yield return gameTime.WaitForSeconds(1.5f);
					if (Helpers.instance.GetPlayerData().combatAssist)
					{
						yield return gameTime.WaitForSeconds(1.25f);
					}
					yield return CheckIfNeedsToStop();
				}
				yield return ThunderCoroutine();

				yield return CheckIfNeedsToStop();

				// Outside phase two, every cycle ends with FinalBossDisappear.
				if (finalBossVersion)
				{
					if (!FinalBossController.instance.phaseTwo)
						yield return FinalBossDisappear();
				}
			}
		}

		// Standalone loop. Each pass drifts, may thunder, picks a life-based special, spawns or
		// changes platform, fires spikes or ice cubes, and kicks when the player shares its
		// platform.
		while (true)
		{
			yield return MovementCoroutine();

			// phase starts at 0, so the first pass can thunder; ThunderCoroutine still applies its
			// range and cooldown checks.
			if (phase % 2 == 0)
			{
				yield return ThunderCoroutine();
			}

			// Below 40% life with no shark active, the super jump barrage runs once. It replaces
			// the kicks and the phase step for that pass.
			if (!finalBossVersion && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.4f && !AnySharkActive() && !superJumpAndFall)
			{
				if (fallWarning != null)
				{
					superJumpAndFall = true;
					yield return SuperJumpAndFall();
				}
			}
			else
			{
				// Kicks come in only below half life, or from the start on Hard.
				if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
				{
					yield return gameTime.WaitForSeconds(1.0f);
					if (GetPlayerDistance() > 7)
					{
						yield return MoveTowardsThePlayer();
					}

					attackSound = kickSound1;
					enemyPrepareAttackSound = comboWarnVoice1;
					yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.5f, 1, false, 0, false, true, true));
					attackSound = kickSound2;
					enemyPrepareAttackSound = comboWarnVoice2;
					yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.6f, 2, false, 0, false, true, true));
				}
				// Below 80% life, each pass with no shark active advances phase. Every second
				// advance (phase 2, 4, ...) adds a jump slam, while odd phases skip it.
				if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.8f)
				{
					if (finalBossVersion || !AnySharkActive())
					{
						phase++;
						if (phase % 2 == 0 || finalBossVersion)
						{
							if (fallWarning != null)
							{
								yield return JumpAndFall();
							}
						}
					}
				}
			}

			if (!finalBossVersion)
			{
				// Two spawn checks: the first may move to the center platform, the second never
				// moves.
				yield return CheckForSpawn();
				yield return CheckForSpawn(false);

				// && binds tighter than ||. Spikes are chosen when life is above 75% with no shark
				// active. They are also chosen when no shark is active, the phase is odd, the boss
				// is off center and the player is on another platform. Otherwise the boss uses ice
				// cubes.
				if (myHitBox.myAtributes.life > myHitBox.myAtributes.totalLife * 0.75f && !AnySharkActive() || !AnySharkActive() && phase % 2 == 1 && !InCenterPlatform() && !PlayerInSamePlatform())
				{
					yield return CentralPlatformSpikes();
				}
				else
				{
					yield return IceCubeCoroutine();
				}
			}
			// While sharks are active and the player is on another platform, an extra ice cube
			// attack is inserted with pauses around it.
			if (!finalBossVersion && AnySharkActive() && !PlayerInSamePlatform())
			{
				if (AnySharkActive())
					yield return gameTime.WaitForSeconds(2);
				yield return IceCubeCoroutine();
				if (AnySharkActive())
					yield return gameTime.WaitForSeconds(1.0f);
			}
			// Rest of 0.75 s except on Hard, plus 1 s with combat assist.
			if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.75f);
			}
			if (Helpers.instance.GetPlayerData().combatAssist)
			{
				yield return gameTime.WaitForSeconds(1f);
			}
			yield return CheckForSpawn(false);

			// If the player shares the platform, the boss kicks and then checks spawns. If no
			// shark is active, it slams and then kicks. Otherwise it changes platform.
			if (finalBossVersion || PlayerInSamePlatform())
			{
				yield return gameTime.WaitForSeconds(0.5f);
				if (GetPlayerDistance() > 7)
				{
					yield return MoveTowardsThePlayer();
				}

				attackSound = kickSound1;
				enemyPrepareAttackSound = comboWarnVoice1;
				yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.5f, 1, false, 0, false, true, true));
				attackSound = kickSound2;
				enemyPrepareAttackSound = comboWarnVoice2;
				yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.6f, 2, false, 0, false, true, true));
				yield return CheckForSpawn();
				yield return CheckForSpawn(false);
			}
			else if (!AnySharkActive())
			{
				if (!AnySharkActive())
				{
					if (fallWarning != null)
					{
						yield return JumpAndFall();
					}
				}
				if (GetPlayerDistance() > 7)
				{
					yield return MoveTowardsThePlayer();
				}

				attackSound = kickSound1;
				enemyPrepareAttackSound = comboWarnVoice1;
				yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.5f, 1, false, 0, false, true, true));
				attackSound = kickSound2;
				enemyPrepareAttackSound = comboWarnVoice2;
				yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.2f, 0.6f, 2, false, 0, false, true, true));
			}
			else
			{
				if (InCenterPlatform())
				{
					if (!finalBossVersion)
						MoveToSidePlatform();
				}
				else
				{
					MoveToCenterPlatform();
				}
			}
			yield return CheckForSpawn();
			yield return CheckForSpawn(false);

			// Each pass ends on the center platform, attacking with ice cubes if the player is
			// elsewhere. Above 75% life there is a further 1 s rest unless on Hard.
			if (AnySharkActive())
			{
				yield return gameTime.WaitForSeconds(1.0f);
			}
			if (!InCenterPlatform())
				yield return MoveToCenterPlatform();
			if (!PlayerInSamePlatform())
				yield return IceCubeCoroutine();
			yield return CheckForSpawn();
			yield return CheckForSpawn(false);

			if (myHitBox.myAtributes.life > myHitBox.myAtributes.totalLife * 0.75f)
			{
				if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
				{
					yield return gameTime.WaitForSeconds(1.0f);
				}
			}
		}
	}

	/// <summary>
	/// Null-tolerant check of the three shark objects; the jellies are not counted.
	/// </summary>
	public bool AnySharkActive()
	{
		if ((shark != null && shark.activeInHierarchy) || (shark2 != null && shark2.activeInHierarchy) || (shark3 != null && shark3.activeInHierarchy))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Acts only on the center platform and never with combat assist. With 1000 total life, normal
	/// difficulty spawns once below 800 and again below 500, and Hard spawns below 900, 600 and
	/// 300. Waves after the first also need LevelController's music-activating enemy list to hold
	/// exactly one entry. Off center, the boss moves to the center instead when moveToCenter is
	/// true.
	/// </summary>
	IEnumerator CheckForSpawn(bool moveToCenter = true)
	{
		if (Helpers.instance.GetPlayerData().combatAssist)
			yield break;
		if (InCenterPlatform())
		{
			if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard && !Helpers.instance.GetPlayerData().combatAssist)
			{
				// spawnedEnemies limits the normal first wave to once, even after enemySpawn has
				// gone inactive again.
				if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.8f && !enemySpawn.gameObject.activeInHierarchy && !spawnedEnemies)
				{
					// The standalone boss moves to the nearest side platform without a player
					// before casting.
					if (!finalBossVersion)
						yield return MoveToSidePlatform();
					spawnedEnemies = true;
					yield return SpawnEnemies();
				}
				if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f && !enemySpawn2.gameObject.activeInHierarchy && LevelController.instance.enemiesActivatingMusic.Count == 1)
				{
					if (!finalBossVersion)
						yield return MoveToSidePlatform();
					yield return SpawnEnemies();
				}
			}
			if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.9f && !enemySpawn.gameObject.activeInHierarchy)
				{
					if (!finalBossVersion)
						yield return MoveToSidePlatform();
					yield return SpawnEnemies();
				}
				if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.6f && !enemySpawn2.gameObject.activeInHierarchy && LevelController.instance.enemiesActivatingMusic.Count == 1)
				{
					if (!finalBossVersion)
						yield return MoveToSidePlatform();
					yield return SpawnEnemies();
				}
				if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.3f && !enemySpawn3.gameObject.activeInHierarchy && LevelController.instance.enemiesActivatingMusic.Count == 1)
				{
					if (!finalBossVersion)
						yield return MoveToSidePlatform();
					yield return SpawnEnemies();
				}
			}
		}
		else if (moveToCenter)
		{
			yield return MoveToCenterPlatform();
		}
	}

	/// <summary>
	/// Reports whether CheckForSpawn's life thresholds are currently met. Unlike CheckForSpawn, it
	/// ignores the platform and spawnedEnemies, and combat assist only suppresses the
	/// normal-difficulty checks.
	/// </summary>
	public bool WillSpawnEnemies()
	{
		if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard && !Helpers.instance.GetPlayerData().combatAssist)
		{
			if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.8f && !enemySpawn.gameObject.activeInHierarchy)
			{
				return true;
			}
			if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f && !enemySpawn2.gameObject.activeInHierarchy && LevelController.instance.enemiesActivatingMusic.Count == 1)
			{
				return true;
			}
		}
		if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.9f && !enemySpawn.gameObject.activeInHierarchy)
			{
				return true;
			}
			if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.6f && !enemySpawn2.gameObject.activeInHierarchy && LevelController.instance.enemiesActivatingMusic.Count == 1)
			{
				return true;
			}
			if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.3f && !enemySpawn3.gameObject.activeInHierarchy && LevelController.instance.enemiesActivatingMusic.Count == 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves away from the player, then runs up to 80 ticks of 0.1 s, each adding 0.3% of totalLife
	/// with a green flash. With 1000 total that is 3 life a tick, at most 240. It stops once life
	/// reaches half of totalLife, or after tick 30 if a melee hit cleared healing. The int cast
	/// makes the gain zero when totalLife is under 334.
	/// </summary>
	IEnumerator Heal()
	{
		healing = true;
		// If the player shares its platform, the boss switches to the other kind of platform;
		// otherwise it goes to a side platform.
		if (InCenterPlatform() && PlayerInSamePlatform())
		{
			yield return MoveToSidePlatform();
		}
		else if (!InCenterPlatform() && PlayerInSamePlatform())
		{
			yield return MoveToCenterPlatform();
		}
		else
		{
			yield return MoveToSidePlatform();
		}
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Heal");
		particles.Play();
		for (int i = 0; i < 80 && myHitBox.myAtributes.life < (myHitBox.myAtributes.totalLife * 0.5f) && (healing || i < 30); i++)
		{
			myHitBox.myAtributes.life += (int)(myHitBox.myAtributes.totalLife * 0.003f);
			myHitBox.myAtributes.life = Mathf.Clamp(myHitBox.myAtributes.life, 0, myHitBox.myAtributes.totalLife);
			EnemyLifeBarPool.instance.ApplyLifeBar(myHitBox.myAtributes, true, 5f);
			myAnimator.mySpriteRenderer.color = Color.green;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.WaitForSeconds(0.05f);
		}
		particles.Stop();
		healing = false;
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(0.5f);
	}

	/// <summary>
	/// The final version always counts as centered, which turns off the platform moves in
	/// CheckForSpawn.
	/// </summary>
	public bool InCenterPlatform()
	{
		if (finalBossVersion)
		{
			return true;
		}
		if (myPhysics.currentElevatedGround == centerPlatform)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Compares against the nearest player only.
	/// </summary>
	public bool PlayerInSamePlatform()
	{
		if (GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround == myPhysics.currentElevatedGround)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Glides to the center platform over two seconds with an out-circ ease, then waits 0.2 s.
	/// </summary>
	IEnumerator MoveToCenterPlatform()
	{
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		transform.DOMove(centerPlatform.transform.position, 2).SetEase(Ease.OutCirc);

		yield return gameTime.WaitForSeconds(2.0f);
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Glides over one second to the side platform from GetNearestPlatform; off Hard it waits
	/// another second.
	/// </summary>
	IEnumerator MoveToSidePlatform()
	{
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		transform.DOMove(GetNearestPlatform().position, 1).SetEase(Ease.OutCirc);

		yield return gameTime.WaitForSeconds(1.0f);
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
		{
			yield return gameTime.WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Picks the closest side platform with no active, living player on it, checking player slots 0
	/// and 1. Returns null when every side platform has such a player, or when sidePlatforms is
	/// empty.
	/// </summary>
	Transform GetNearestPlatform()
	{
		float minDistance = 999999;
		Transform newTransform = null;
		foreach (ElevatedGround elevGround in sidePlatforms)
		{
			if (Vector3.Distance(elevGround.transform.position, transform.position) < minDistance)
			{
				if (!PlayersManager.instance.playerObjects[0].gameObject.activeInHierarchy
				    || PlayersManager.instance.playerObjects[0].myCharacter.dead
				    || PlayersManager.instance.playerObjects[0].myCharacter.myPhysics.currentElevatedGround != elevGround)
				{
					if (!PlayersManager.instance.playerObjects[1].gameObject.activeInHierarchy
					    || PlayersManager.instance.playerObjects[1].myCharacter.dead
					    || PlayersManager.instance.playerObjects[1].myCharacter.myPhysics.currentElevatedGround != elevGround)
					{
						minDistance = Vector3.Distance(elevGround.transform.position, transform.position);
						newTransform = elevGround.transform;
					}
				}
			}
		}
		return newTransform;
	}

	/// <summary>
	/// Returns the child of fallPointsParent nearest to targetPos, or Vector3.zero if it has no
	/// children.
	/// </summary>
	Vector3 GetNearestFallPosition(Vector3 targetPos)
	{
		float minDistance = 999999;
		Vector3 returnVector = Vector3.zero;
		for (int i = 0; i < fallPointsParent.transform.childCount; i++)
		{
			if (Vector3.Distance(fallPointsParent.GetChild(i).transform.position, targetPos) < minDistance)
			{
				minDistance = Vector3.Distance(fallPointsParent.GetChild(i).transform.position, targetPos);
				returnVector = fallPointsParent.GetChild(i).transform.position;
			}
		}
		return returnVector;
	}

	/// <summary>
	/// If no delta tween is running, delta is reset and tweened to the target velocity over 0.5 s
	/// and back over 0.5 s (Yoyo, two loops); Update turns that into motion. The caller waits only
	/// the first half plus 0.25 s, so the slowdown overlaps the next step. If a tween is already
	/// playing, nothing new starts.
	/// </summary>
	IEnumerator MoveTowardsThePlayer()
	{
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		if (deltaTween == null || !deltaTween.IsPlaying())
		{
			myPhysics.delta = Vector3.zero;
			Vector3 newDelta = GetPlayerDirection() * speed;
			deltaTween = DOTween
				.To(() => myPhysics.delta, x => myPhysics.delta = x, newDelta, 0.5f)
				.SetEase(Ease.InSine)
				.SetLoops(2, LoopType.Yoyo);

			yield return gameTime.WaitForSeconds(0.5f);
		}
		yield return gameTime.WaitForSeconds(0.25f);
	}

	/// <summary>
	/// Same pattern as MoveTowardsThePlayer, but along the negated player direction.
	/// </summary>
	IEnumerator MoveAwayFromPlayer()
	{
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		if (deltaTween == null || !deltaTween.IsPlaying())
		{
			myPhysics.delta = Vector3.zero;
			Vector3 newDelta = -GetPlayerDirection() * speed;
			deltaTween = DOTween
				.To(() => myPhysics.delta, x => myPhysics.delta = x, newDelta, 0.5f)
				.SetEase(Ease.InSine)
				.SetLoops(2, LoopType.Yoyo);

			yield return gameTime.WaitForSeconds(0.5f);
		}
		yield return gameTime.WaitForSeconds(0.25f);
	}

	IEnumerator MovementCoroutine()
	{
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		if (deltaTween == null || !deltaTween.IsPlaying())
		{
			myPhysics.delta = Vector3.zero;
			Vector3 newDelta = GetPlayerDirection() * speed;
			// Random.Range with ints excludes the upper bound, so one time in three the boss
			// drifts in a random x-y direction instead of toward the player.
			if (Random.Range(0, 3) == 0)
			{
				newDelta = new Vector3(Random.value * 2 - 1, Random.value * 2 - 1).normalized * speed;
			}
			deltaTween = DOTween
				.To(() => myPhysics.delta, x => myPhysics.delta = x, newDelta, 0.5f)
				.SetEase(Ease.InSine)
				.SetLoops(2, LoopType.Yoyo);

			yield return gameTime.WaitForSeconds(0.5f);
		}
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(0.25f);
	}

	/// <summary>
	/// Fires only when a player is alive, within 7 units, and at least 8 s have passed since any
	/// boss's last thunder. The timestamp is taken before FireCoroutine starts.
	/// </summary>
	IEnumerator ThunderCoroutine()
	{
		if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 7 && Time.time > lastGroundEnergyAttackTime + 8)
		{
			lastGroundEnergyAttackTime = Time.time;

			yield return FireCoroutine();
		}
	}

	/// <summary>
	/// If the player is within 8 units the boss first drifts away. It then charges and fires three
	/// rings from projectileCircle at a random starting rotation.
	/// </summary>
	IEnumerator FireProjectile()
	{
		FaceNearestPlayer();
		if (GetPlayerDistance() < 8f)
		{
			Vector3 dir = -GetPlayerDirection();
			Vector3 newDelta = dir * speed;
			deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, newDelta, 0.5f).SetEase(Ease.InSine)
				.SetLoops(2, LoopType.Yoyo);
			yield return gameTime.WaitForSeconds(0.5f);
		}

		myAnimator.StopAllAnimations();
		yield return myAnimator.PlayAnimation("ChargeProjectile", 1, 0, 1, false, false);

		myAnimator.PlayAnimationOnce("FireProjectile");
		projectileCircle.eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
		yield return FireProjectiles();
		yield return FireProjectiles();
		yield return FireProjectiles();

		yield return gameTime.WaitForSeconds(2.0f);
	}

	/// <summary>
	/// Toggling the object off and on resets it and places it on the boss. The first child turns 20
	/// degrees per shot, giving 360/20 = 18 bullets 0.02 s apart. Without a Turret on that child,
	/// it still turns but nothing fires and there is no wait.
	/// </summary>
	public IEnumerator FireProjectiles()
	{
		projectileCircle.gameObject.SetActive(false);
		projectileCircle.gameObject.SetActive(true);
		projectileCircle.transform.position = transform.position;
		int angle = 20;
		for (int i = 0; i < 360 / angle; i++)
		{
			projectileCircle.transform.GetChild(0).eulerAngles += Vector3.forward * angle;
			if (projectileCircle.transform.GetChild(0).GetComponent<Turret>() != null)
			{
				// Bullets start 0.25 above the boss's current global height.
				projectileCircle.transform.GetChild(0).GetComponent<Turret>().bulletPatterns[0].addedBulletHeight = myPhysics.globalHeight + 0.25f;
				projectileCircle.transform.GetChild(0).GetComponent<Turret>().SpawnBullet(projectileCircle.transform.GetChild(0).GetComponent<Turret>().bulletPatterns[0]);
				yield return gameTime.WaitForSeconds(0.02f);
			}
		}
	}

	/// <summary>
	/// Jump slam: the boss rises with its hit box off, hangs over the nearest player and drops
	/// stalactites. It then retargets a landing spot, shows a warning and falls. A 0.075 s clash
	/// window opens before the ring fires and a second stalactite volley starts.
	/// </summary>
	IEnumerator JumpAndFall()
	{
		jumpAndFall = true;
		// Picks the other spike layout, so consecutive volleys alternate.
		PickNewSpikesPosition();
		myAnimator.PlayAnimationOnce("Rise");
		AudioController.Play(jumpSound);
		yield return gameTime.WaitForSeconds(0.15f);
		DynamicSmokeObject newSmoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
			.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
		newSmoke.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right));
		newSmoke.transform.position += Vector3.left;

		DynamicSmokeObject newSmoke2 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
			.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
		newSmoke2.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left));
		newSmoke2.transform.position += Vector3.right;
		// No hit box while airborne, so the boss cannot be struck mid-jump.
		myHitBox.gameObject.SetActive(false);
		// The shadow's scale is saved so the descent can restore it.
		Vector3 previousDelta = myPhysics.shadowSprite.transform.localScale;
		// Only the sprite's parent rises 30 units; the root transform stays at ground level and is
		// moved under the player.
		myAnimator.transform.parent.DOLocalMoveY(myAnimator.transform.parent.localPosition.y + 30, 1);
		myAnimator.myReflexTransform.DOScale(new Vector3(1, -1, 1), 0.3f);
		myPhysics.shadowSprite.DOScale(0, 1);
		yield return gameTime.WaitForSeconds(1.0f);
		transform.position = GetNearestPlayer().transform.position;
		yield return gameTime.WaitForSeconds(0.25f);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.aquariumBossHeadButt, 1.5f, 0.8f);
		PseudoSingleton<CameraSystem>.instance.StrongShake();
		// Started by name as a separate coroutine, so stalactites keep dropping during the
		// following waits.
		StartCoroutine("SpikesFall");
		yield return gameTime.WaitForSeconds(1.5f);

		FaceNearestPlayer();
		MoveToFallPosition();

		myAnimator.PlayAnimationOnce("Fall");

		// The warning is parented to the boss's own parent rather than the boss, so later moves of
		// the boss do not carry it.
		fallWarning.transform.position = transform.position;
		fallWarning.transform.parent = null;
		fallWarning.transform.GetComponent<SpriteRenderer>().sortingOrder = 2;
		fallWarning.transform.parent = transform.parent;
		fallWarning.gameObject.SetActive(true);
		AudioController.Play(warningVoice);
		yield return gameTime.WaitForSeconds(0.5f);
		myPhysics.shadowSprite.DOScale(previousDelta, 0.5f);
		// The descent mirrors the rise over 1 s with an in-circ ease, and the reflection flips
		// back after 0.7 s.
		myAnimator.transform.parent.DOLocalMoveY(myAnimator.transform.parent.localPosition.y - 30, 1).SetEase(Ease.InCirc);
		myAnimator.myReflexTransform.DOScale(Vector3.one, 0.3f).SetDelay(0.7f);
		yield return gameTime.WaitForSeconds(1.0f);

		myAnimator.PlayAnimationOnce("Landed");
		AudioController.Play(landSound);
		DynamicSmokeObject newSmoke3 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
			.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
		newSmoke3.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right));
		newSmoke3.transform.position += Vector3.left;

		DynamicSmokeObject newSmoke4 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
			.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
		newSmoke4.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left));
		newSmoke4.transform.position += Vector3.right;
		PseudoSingleton<CameraSystem>.instance.StrongShake();
		myHitBox.gameObject.SetActive(true);
		// For 0.075 s the landing counts as a clashable attack with firstParry true, so a parry in
		// this window takes the stun branch of ParriedCoroutine.
		firstParry = true;
		attacking = true;
		myHitBox.clashable = true;
		GetNearestPlayer();
		FaceNearestPlayer();
		facingDirection = GetPlayerDirection();
		// Uses Unity's WaitForSeconds rather than gameTime.
		yield return new WaitForSeconds(0.075f);
		attacking = false;
		myHitBox.clashable = false;
		// circleFire is toggled to restart it at the landing point, then FireLaser fires every
		// Turret under it.
		circleFire.transform.position = transform.position;
		circleFire.gameObject.SetActive(false);
		circleFire.gameObject.SetActive(true);
		FireLaser();
		firstParry = false;
		StartCoroutine("SpikesFall");
		yield return gameTime.WaitForSeconds(1.35f);
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(1.35f);
		jumpAndFall = false;
	}

	/// <summary>
	/// Up to four back-to-back jump slams. Each repeat has a shorter 1.25 s recovery and no idle
	/// pose; the idle and the 1.35 s pause happen once, after the loop.
	/// </summary>
	IEnumerator SuperJumpAndFall()
	{
		int numberOfSuperJumps = 0;
		// Life is checked before each jump: with 1000 total, the barrage stops once a jump ends at
		// 200 or less.
		while (numberOfSuperJumps < 4 && myHitBox.myAtributes.life > myHitBox.myAtributes.totalLife * 0.2f)
		{
			jumpAndFall = true;
			PickNewSpikesPosition();
			myAnimator.PlayAnimationOnce("Rise");
			AudioController.Play(jumpSound);
			yield return gameTime.WaitForSeconds(0.15f);
			DynamicSmokeObject newSmoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
				.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
			newSmoke.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right));
			newSmoke.transform.position += Vector3.left;

			DynamicSmokeObject newSmoke2 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
				.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
			newSmoke2.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left));
			newSmoke2.transform.position += Vector3.right;
			myHitBox.gameObject.SetActive(false);
			Vector3 previousDelta = myPhysics.shadowSprite.transform.localScale;
			myAnimator.transform.parent.DOLocalMoveY(myAnimator.transform.parent.localPosition.y + 30, 1);
			myAnimator.myReflexTransform.DOScale(new Vector3(1, -1, 1), 0.3f);
			myPhysics.shadowSprite.DOScale(0, 1);
			yield return gameTime.WaitForSeconds(1.0f);
			transform.position = GetNearestPlayer().transform.position;
			yield return gameTime.WaitForSeconds(0.25f);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.aquariumBossHeadButt, 1.5f, 0.8f);
			PseudoSingleton<CameraSystem>.instance.StrongShake();
			StartCoroutine("SpikesFall");
			yield return gameTime.WaitForSeconds(1.5f);

			FaceNearestPlayer();
			MoveToFallPosition();

			myAnimator.PlayAnimationOnce("Fall");

			fallWarning.transform.position = transform.position;
			fallWarning.transform.parent = null;
			fallWarning.transform.GetComponent<SpriteRenderer>().sortingOrder = 2;
			fallWarning.transform.parent = transform.parent;
			fallWarning.gameObject.SetActive(true);
			AudioController.Play(warningVoice);
			yield return gameTime.WaitForSeconds(0.5f);
			myPhysics.shadowSprite.DOScale(previousDelta, 0.5f);
			myAnimator.transform.parent.DOLocalMoveY(myAnimator.transform.parent.localPosition.y - 30, 1).SetEase(Ease.InCirc);
			myAnimator.myReflexTransform.DOScale(Vector3.one, 0.3f).SetDelay(0.7f);
			yield return gameTime.WaitForSeconds(1.0f);

			myAnimator.PlayAnimationOnce("Landed");
			AudioController.Play(landSound);

			DynamicSmokeObject newSmoke3 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
				.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
			newSmoke3.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right));
			newSmoke3.transform.position += Vector3.left;

			DynamicSmokeObject newSmoke4 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut
				.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
			newSmoke4.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left));
			newSmoke4.transform.position += Vector3.right;
			PseudoSingleton<CameraSystem>.instance.StrongShake();
			myHitBox.gameObject.SetActive(true);
			firstParry = true;
			attacking = true;
			myHitBox.clashable = true;
			GetNearestPlayer();
			FaceNearestPlayer();
			facingDirection = GetPlayerDirection();
			yield return new WaitForSeconds(0.075f);
			attacking = false;
			myHitBox.clashable = false;
			circleFire.transform.position = transform.position;
			circleFire.gameObject.SetActive(false);
			circleFire.gameObject.SetActive(true);
			FireLaser();
			firstParry = false;
			StartCoroutine("SpikesFall");
			yield return gameTime.WaitForSeconds(1.25f);
			jumpAndFall = false;
			numberOfSuperJumps++;
		}
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(1.35f);
		jumpAndFall = false;
	}

	/// <summary>
	/// If the nearest player is over no ground, deep water or an IcePlatform, the landing snaps to
	/// the closest fall point; otherwise it lands 0.1 above the player.
	/// </summary>
	public void MoveToFallPosition()
	{
		if (GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround == null || GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround.deepWater || GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround.GetComponent<IcePlatform>() != null)
		{
			transform.position = GetNearestFallPosition(GetNearestPlayer().myCharacter.transform.position);
		}
		else
		{
			transform.position = GetNearestPlayer().transform.position + Vector3.up * 0.1f;
		}
	}

	/// <summary>
	/// The loop rejects the last layout, so with two layouts every call after the first returns the
	/// other one. The first call, with lastOne still null, picks either at random.
	/// </summary>
	void PickNewSpikesPosition()
	{
		iceSpikesPositionsParent = null;
		do
		{
			iceSpikesPositionsParent = iceSpikesPos1;
			if (Random.Range(0, 2) == 0)
			{
				iceSpikesPositionsParent = iceSpikesPos2;
			}
		}
		while (iceSpikesPositionsParent == lastOne);

		lastOne = iceSpikesPositionsParent;
	}

	/// <summary>
	/// Final version: a stalactite at every child of the chosen layout, 0.05 s apart. Standalone:
	/// only children within 22 units of the camera and inside a 30 by 18 box around it, and only
	/// spawned ones wait. A child 14 right and 8 up is about 16.1 away and spawns; one 16 right
	/// does not. Vector2.Distance ignores the camera's z.
	/// </summary>
	IEnumerator SpikesFall()
	{
		int i = 0;

		if (finalBossVersion)
		{
			for (; i < iceSpikesPositionsParent.transform.childCount; i++)
			{
				GameObject newStalactite = Instantiate(stalactitePrefab);
				newStalactite.transform.position = iceSpikesPositionsParent.GetChild(i).transform.position;
				yield return gameTime.WaitForSeconds(0.05f);
			}
			yield break;
		}


		for (; i < iceSpikesPositionsParent.transform.childCount; i++)
		{
			if (Vector2.Distance(iceSpikesPositionsParent.GetChild(i).transform.position, CameraSystem.instance.myTransform.position) < 22 && iceSpikesPositionsParent.GetChild(i).transform.position.x > CameraSystem.instance.myTransform.position.x - 15 && iceSpikesPositionsParent.GetChild(i).transform.position.x < CameraSystem.instance.myTransform.position.x + 15 && iceSpikesPositionsParent.GetChild(i).transform.position.y < CameraSystem.instance.myTransform.position.y + 9 && iceSpikesPositionsParent.GetChild(i).transform.position.y > CameraSystem.instance.myTransform.position.y - 9)
			{
				GameObject newStalactite = Instantiate(stalactitePrefab);
				newStalactite.transform.position = iceSpikesPositionsParent.GetChild(i).transform.position;
				yield return gameTime.WaitForSeconds(0.05f);
			}
		}
	}

	/// <summary>
	/// Each Turret child of circleFire fires its first bullet pattern once, at the boss's current
	/// global height.
	/// </summary>
	public void FireLaser()
	{
		for (int i = 0; i < circleFire.transform.childCount; i++)
		{
			if (circleFire.transform.GetChild(i).GetComponent<Turret>() != null)
			{
				circleFire.transform.GetChild(i).GetComponent<Turret>().bulletPatterns[0].addedBulletHeight = myPhysics.globalHeight;
				circleFire.transform.GetChild(i).GetComponent<Turret>().SpawnBullet(circleFire.transform.GetChild(i).GetComponent<Turret>().bulletPatterns[0]);
			}
		}
	}

	public GameObject spikesWarning;

	public Transform spikesPositions3;

	/// <summary>
	/// Shows the spikes warning for two seconds, then switches on the central platform energy;
	/// neither object is switched off in this class.
	/// </summary>
	IEnumerator CentralPlatformSpikes()
	{
		yield return gameTime.WaitForSeconds(0.5f);
		myAnimator.PlayAnimationOnce("MagicCharge");
		AudioController.Play(bigWarningSound);
		spikesWarning.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(2.0f);
		myAnimator.PlayAnimationOnce("MagicFire");
		AudioController.Play(energyAttackSound);
		yield return gameTime.WaitForSeconds(0.15f);
		centralPlatformEnergy.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(2.0f);
		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
	}

	/// <summary>
	/// Casts for 1.5 s, then enables the first inactive spawner in the order enemySpawn,
	/// enemySpawn2, enemySpawn3. When all three are active, only the animation plays. Takes 3.75 s
	/// in total.
	/// </summary>
	IEnumerator SpawnEnemies()
	{
		myAnimator.PlayAnimationOnce("MagicCharge");
		yield return gameTime.WaitForSeconds(1.0f);
		myAnimator.PlayAnimationOnce("MagicFire");
		yield return gameTime.WaitForSeconds(0.5f);
		if (!enemySpawn.gameObject.activeInHierarchy)
		{
			enemySpawn.gameObject.SetActive(true);
		}
		else if (!enemySpawn2.gameObject.activeInHierarchy)
		{
			enemySpawn2.gameObject.SetActive(true);
		}
		else if (!enemySpawn3.gameObject.activeInHierarchy)
		{
			enemySpawn3.gameObject.SetActive(true);
		}
		yield return gameTime.WaitForSeconds(0.25f);
		myAnimator.PlayAnimationLoop("Idle");
		yield return gameTime.WaitForSeconds(2.0f);
	}

	/// <summary>
	/// SpawnCubes is started by name on the spawner, so it runs on that object; the boss only
	/// animates and waits 4 s in total.
	/// </summary>
	IEnumerator IceCubeCoroutine()
	{
		myAnimator.PlayAnimationOnce("MagicCharge");
		AudioController.Play(iceCubeWarningSound);
		yield return gameTime.WaitForSeconds(0.5f);
		iceCubeSpawner.StartCoroutine("SpawnCubes");
		AudioController.Play(iceCubeHoverSound);
		yield return gameTime.WaitForSeconds(1.5f);
		FaceNearestPlayer();
		myAnimator.PlayAnimationOnce("MagicFire");
		AudioController.Play(iceCubeAttackVoice);
		yield return gameTime.WaitForSeconds(2.0f);
		myAnimator.PlayAnimationLoop("Idle");
	}

	/// <summary>
	/// Thunder: the boss stops and the ground warning is shown, detached from the boss. It charges
	/// for 1.5 s (final version or Hard) or 2.3 s, then flashes red four times over 0.4 s. It then
	/// strikes for 2 s on the TopLayer sorting layer with attacking set.
	/// </summary>
	public IEnumerator FireCoroutine()
	{
		followPlayer = false;
		myPhysics.delta = Vector3.zero;
		// Killing the movement tween stops it from writing delta back during the charge.
		if (deltaTween != null)
			deltaTween.Kill();
		// Detached, so the warning stays where the charge began.
		groundEnergy.transform.parent = null;
		groundEnergy.GetComponent<SpriteRenderer>().sortingOrder = 5;
		groundEnergy.transform.position = spriteRotationAxis.transform.position;
		groundEnergy.gameObject.SetActive(true);

		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationLoop("Charge");

		AudioController.Play(bigWarningSound);
		if (finalBossVersion || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			yield return gameTime.WaitForSeconds(1.5f);
		}
		else
		{
			yield return gameTime.WaitForSeconds(2.3f);
		}
		for (int i = 0; i < 4; i++)
		{
			myAnimator.mySpriteRenderer.color = Color.red;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.WaitForSeconds(0.05f);
		}
		attacking = true;

		// The placement from the saved offset is replaced two lines down by a position 3.5 above
		// the animator, nudged 0.28 right and 0.1 forward.
		shockObject.transform.parent = null;
		shockObject.transform.position = spriteRotationAxis.transform.position + shockOriginalPos;


		shockObject.transform.position = myAnimator.transform.position + Vector3.up * 3.5f + Vector3.forward * 0.1f + Vector3.right * 0.28f;
		shockObject.transform.parent = null;
		// The boss is unparented too, and its SortingGroup moves to TopLayer for the strike. It
		// returns to Default afterwards but is not reparented.
		transform.parent = null;
		shockObject.gameObject.SetActive(true);
		transform.GetComponent<SortingGroup>().sortingLayerName = ("TopLayer");
		AudioController.Play(thunderAttackSound);
		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationLoop("Thunder");
		yield return gameTime.WaitForSeconds(2.0f);

		shockObject.gameObject.SetActive(false);
		transform.GetComponent<SortingGroup>().sortingLayerName = ("Default");
		attacking = false;

		FaceNearestPlayer();
		myAnimator.PlayAnimationLoop("Idle");
	}

	public override void OnDisable()
	{
		base.OnDisable();

	}

	/// <summary>
	/// Freezes the fight, then either hands over to a dead-boss cutscene (final version) or fades
	/// an overlay with explosions. Both paths end with myRoomController.BattleEnded.
	/// </summary>
	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		spriteRotationAxis.enabled = false;

		// Stops coroutines on all six minions; each must be assigned and carry an EnemyController.
		foreach (GameObject child in new GameObject[] { shark, shark2, shark3, jelly1, jelly2, jelly3 }) child.GetComponent<EnemyController>().StopAllCoroutines();

		// Life is forced to 0 and the hit box and its collider are disabled, so that no further hits
		// register during the death sequence.
		myHitBox.myAtributes.life = 0;
		attacking = false;
		myHitBox.stunned = false;
		dead = true;
		myPhysics.delta = Vector3.zero;
		myHitBox.clashable = false;
		myHitBox.GetComponent<Collider2D>().enabled = false;
		myHitBox.enabled = false;
		StopAllStatus();

		DropItem();

		groundEnergy.gameObject.SetActive(false);
		shockObject.gameObject.SetActive(false);

		// Disabling the component stops Update, while this coroutine keeps running.
		if (finalBossVersion)
		{
			StopAllStatus();
			enabled = false;
			myAnimator.StopAllAnimations();
		}
		EnemyLifeBarPool.instance.DeactivateAllBossBars();

		FmodMusicController.instance.StopMusic();
		followPlayer = false;
		yield return gameTime.WaitForSeconds(0.5f);
		myAnimator.PlayAnimationLoop("Death");
		EnemyLifeBarPool.instance.DeactivateAllLifeBars();
		foreach (GameObject go in buttons)
		{
			go.SetActive(false);
		}

		if (finalBossVersion)
		{
			// The intro object is reused as the death cutscene: it is unparented, placed at the
			// boss and given this object, and the boss is lifted three units.
			aquariumBossIntro.transform.parent = null;
			transform.parent = null;
			aquariumBossIntro.transform.position = transform.position;
			transform.position += Vector3.up * 3;
			aquariumBossIntro.GetComponentInChildren<DeadBossCutscene>().Setup(gameObject);
			aquariumBossIntro.gameObject.SetActive(true);
			myRoomController.BattleEnded();
		}
		else
		{
			DG.Tweening.Sequence seq = DOTween.Sequence();
			seq.AppendInterval(0.3f);
			seq.Append(overlay.DOFade(1, 0.4f));
			// Explosions runs alongside the fade and never stops by itself.
			StartCoroutine(Explosions());
			yield return overlay.DOFade(1, 1.0f).WaitForCompletion();

			yield return gameTime.WaitForSeconds(0.3f);
            FmodMusicController.instance.StopMusic();

            overlay.DOFade(1, 0.1f);
            myRoomController.BattleEnded();
        }
	}

	/// <summary>
	/// Blinks the sprite every 0.05 s and, every 0.1 s, drops a pooled explosion at a random point
	/// in the sprite's BoxCollider2D, forever.
	/// </summary>
	IEnumerator Explosions()
	{
		while (true)
		{
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.05f);
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one)
				.transform.position = Helpers.instance.RandomPointInsideCollider(myAnimator.mySpriteRenderer.GetComponent<BoxCollider2D>());
		}
	}

	BasicCharacterCollider lastParryPlayer;
	Vector3 previousDelta;

	/// <summary>
	/// Remembers the parrying collider before the base handling.
	/// </summary>
	public override void GotParried(BasicCharacterCollider hitObject)
	{
		lastParryPlayer = hitObject;
		base.GotParried(hitObject);
	}

	/// <summary>
	/// When firstParry is false, the boss halts, plays AttackFail and answers with a counter kick
	/// with firstParry held true. It then restarts AttackCycle. When firstParry is true, the boss
	/// is stunned and knocked back opposite its facing, easing to zero over 0.5 s. It then plays
	/// RollFail and enters ParryStun.
	/// </summary>
	public override IEnumerator ParriedCoroutine()
	{
		jumpAndFall = false;
		string attackDirection = "AttackFail";
		// BACK variants are used when facing up beyond backAnimationValue.
		if (facingDirection.y > backAnimationValue)
			attackDirection += "BACK";
		if (!firstParry)
		{
			myHitBox.stunned = false;
			firstParry = true;
			if (deltaTween != null)
				deltaTween.Kill();
			deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.25f).SetEase(Ease.OutSine);

			yield return gameTime.WaitForSeconds(0.06f);

			myAnimator.StopAllAnimations();

			yield return myAnimator.PlayAnimation(attackDirection, 1, 0, 1, false, false);
			attackSound = kickSound2;
			enemyPrepareAttackSound = comboWarnVoice2;
			yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 30, 0.6f, 0.3f, 1.45f, 2, false, 0, false, true, true));

			firstParry = false;
			StopCoroutine("AttackCycle");
			StartCoroutine("AttackCycle");
		}
		else
		{
			finalBossGotParried = true;
			myHitBox.stunned = true;
			firstParry = false;
			if (deltaTween != null)
				deltaTween.Kill();
			deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 2.25f).SetEase(Ease.OutSine);

			yield return gameTime.WaitForSeconds(0.06f);
			myAnimator.StopAllAnimations();
			StartCoroutine(myAnimator.PlayAnimation(attackDirection, 1, 0, 1, false, false));

			yield return gameTime.WaitForSeconds(0.225f);
			if (deltaTween != null)
				deltaTween.Kill();
			// Delta is set directly to 20 times the reversed, normalized facing direction.
			myPhysics.delta = -facingDirection.normalized;
			myPhysics.delta *= 20;
			if (deltaTween != null)
				deltaTween.Kill();
			deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.5f).SetEase(Ease.OutSine);
			attackDirection = "RollFail";
			if (facingDirection.y > backAnimationValue)
				attackDirection += "BACK";
			myAnimator.StopAllAnimations();
			yield return myAnimator.PlayAnimation(attackDirection, 1, 0, 1, false, false);
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics, false);
			}

			StartCoroutine("ParryStun");
		}
	}

	/// <summary>
	/// Holds the stun for 5 s of Time.time, then restarts AttackCycle by name.
	/// </summary>
	public override IEnumerator ParryStun()
	{
		stunTimeLimit = 5f;
		finalBossGotParried = true;
		myHitBox.stunned = true;
		myAnimator.PlayAnimationLoop("Stunned");
		float startingTime = Time.time;
		while (Time.time < startingTime + stunTimeLimit)
		{
			yield return null;
		}
		myHitBox.stunned = false;
		StartCoroutine("AttackCycle");
	}

	/// <summary>
	/// Clashes are ignored mid-jump. Otherwise firstParry is cleared, so the clash coroutine takes
	/// the counter-kick branch.
	/// </summary>
	public override void Clashed(Atributes hitObject)
	{
		if (jumpAndFall)
			return;
		lastParryPlayer = null;
		firstParry = false;
		base.Clashed(hitObject);
	}

	/// <summary>
	/// Routes a clash into the counter-kick branch of ParriedCoroutine, since firstParry is cleared
	/// first.
	/// </summary>
	public override IEnumerator ClashedCoroutine()
	{
		if (jumpAndFall)
			yield break;
		lastParryPlayer = null;
		firstParry = false;
        yield return ParriedCoroutine();
	}

	public override void ParriedHitAnimation()
	{
		myAnimator.PlayAnimationLoop("RollFail");
	}

	/// <summary>
	/// Also disables the sprite rotation axis before the base cleanup.
	/// </summary>
	public override void StopAllStatus()
	{
		spriteRotationAxis.enabled = false;
		base.StopAllStatus();
	}
}
