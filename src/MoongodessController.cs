/*
 * Runs a boss enemy through an endless attack cycle. OnEnable starts the AttackCycle coroutine,
 * which chains jumps, laser balls, small and large ground energy blasts and melee combos, choosing
 * pauses and extra attacks from remaining life, difficulty, combat assist, final-boss mode and
 * phase two. Minion waves play as cutscenes with time frozen. A parry makes the boss counterattack
 * and restart the cycle. A parry that lands during that counterattack stuns it instead. Hits only
 * reach the base reaction while stunned, and a delayed life check below 40% swaps in near-death
 * idle sprites, which adds pauses to the cycle.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections;
using UnityEngine;
public class MoongodessController : EnemyController {
	[EventRef]
	public string bossMusic;
	public Sprite[] nearDeathSprites;
	/// <summary>
	/// When true, the cycle appears and disappears each pass until phase two. It melees before the
	/// small blasts, waits less while idle and never spawns minions. It also skips the normal death
	/// sequence.
	/// </summary>
	public bool finalBossVersion;
	[EventRef]
	public string bossJumping;
	[EventRef]
	public string bossLanding;
	[EventRef]
	public string groundEnergyCharge;
	[EventRef]
	public string groundEnergyFire;
	[EventRef]
	public string thunderSound;
	[EventRef]
	public string bossVoice;
	/// <summary>
	/// True from the start of a counterattack after a parry until that counterattack ends. A parry
	/// that arrives while it is true takes the stun branch of ParriedCoroutine.
	/// </summary>
	bool firstParry;
	public GameObject[] hardMinions1;
	public GameObject[] hardMinions2;
	public GameObject[] hardMinions3;
	/// <summary>
	/// Counts the hardMinions waves spawned so far. It only moves 0 to 1 to 2 to 3 as life
	/// thresholds are crossed, and at most one wave spawns per pass.
	/// </summary>
	public int hardMinionsCount;
	public GameObject minionPrefab;
	public Transform minionSpawnEffect;
	/// <summary>
	/// Guards the single spawn of minionPrefab, so it appears at most once per enable.
	/// </summary>
	public bool alreadySpawnedMinion;
	public Transform laserBallParents;
	public SortingObject[] laserBalls;
	public GameObject groundEnergyWarning;
	public GameObject smallGroundEnergy;
	public GameObject smallGroundEnergy2;
	public GameObject groundEnergy;
	public GameObject groundEnergyX;
	public GameObject groundEnergyX2;
	/// <summary>
	/// Holds the collider from the most recent parry. Clashes reset it to null.
	/// </summary>
	BasicCharacterCollider lastParryPlayer;
	/// <summary>
	/// Set once by DelayedLifeCheck and never cleared here. While true, several steps of the cycle
	/// add a one-second idle pause.
	/// </summary>
	bool nearDeathStatus;
	Vector3 previousDelta;
	public SpriteRenderer overlay;
	/// <summary>
	/// The two flags are set before base.OnEnable runs. The cycle is started by its string name
	/// because ParriedCoroutine stops and restarts it by that same name, and Unity only stops
	/// string-started coroutines by string.
	/// </summary>
	public override void OnEnable(){
		registerOnDeceasedEnemyList = false;
		dontPlayGotHitWhenStunned = true;
		base.OnEnable();
		ClearAllHitBoxes();
		gotHit = false;
		StartCoroutine("AttackCycle");
	}
	public override void PlayJumpSound(){
		AudioController.Play(bossJumping);
	}
	public override void PlayLandingSound(){
		AudioController.Play(bossLanding);
	}
	public override void PlayIdleEnemyVoice(){
		base.PlayIdleEnemyVoice();
		AudioController.Play(bossVoice);
	}
	/// <summary>
	/// Plays the boss voice together with the thunder. The voice call also runs the base idle
	/// voice.
	/// </summary>
	public override void AttackSound(){
		PlayIdleEnemyVoice();
		AudioController.Play(this.thunderSound);
	}
	public override void PrepareAttackSound(){
		AudioController.Play(this.enemyPrepareAttackSound);
	}
	public void PrepareMagicSound(){
		AudioController.Play(this.groundEnergyCharge);
	}
	/// <summary>
	/// Jump speed is four times walking speed, so a speed of 5 gives 20.
	/// </summary>
	public override void Start(){
		base.Start();
		deflectPlayerAttacks = true;
		destroyPillars = true;
		basicIdleAnimation = "Idle";
		basicMovementAnimation = "StepForward";
		prepareJumpAnimation = "BeginJump";
		basicJumpingAnimation = "Jump";
		landingAnimation = "EndJump";
		basicJumpSpeed = speed * 4;
	}
	/// <summary>
	/// Detects collisions first, then moves by the physics delta scaled by game time. When dead,
	/// the extra flag is passed to collision detection.
	/// </summary>
	void Update(){
		myPhysics.SetHeightDelta();
		myPosition = myTransform.position;
		if(dead){
			DetectCollision(true,true);
		} else {
			DetectCollision(true);
		}
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}
	/// <summary>
	/// Parry and hit-box flags are reset here because ParriedCoroutine restarts this coroutine
	/// after a counterattack. Each attack step is followed by CheckIfNeedsToStop.
	/// </summary>
	public override IEnumerator AttackCycle(){
		firstParry = false;
		myHitBox.clashable = false;
		myHitBox.defending = false;
		myHitBox.stunned = false;
		FaceNearestPlayer();
		// In final-boss mode the boss appears first and then idles through any cutscene. If it was
		// parried before phase two, it vanishes again before the loop begins.
		if(finalBossVersion){
			yield return FinalBossAppear();
			if(PlayerInfo.cutscene){
				PlayIdleAnimation();
				while(PlayerInfo.cutscene){
					yield return null;
				}
			}
			yield return CheckIfNeedsToStop();
			if(finalBossGotParried && finalBossVersion && !FinalBossController.instance.phaseTwo){
				yield return FinalBossDisappear();
			}
		}
		yield return null;
		while(true){
			PlayIdleAnimation();
			if(finalBossVersion){
				yield return gameTime.WaitForSeconds(0.75f);
			} else {
				yield return gameTime.WaitForSeconds(1.0f);
			}
			if(nearDeathStatus){
				yield return gameTime.WaitForSeconds(0.75f);
			}
			if(!finalBossVersion){
				// With combat assist, one minionPrefab spawns once life drops below half.
				if(Helpers.instance.GetPlayerData().combatAssist && !alreadySpawnedMinion && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f){
					alreadySpawnedMinion = true;
					yield return StartCoroutine(SpawnMinion());
				}
				// On Hard, three waves spawn at 90%, 60% and 35% life. The else-if chain gives at
				// most one wave per pass. With a total life of 100, a drop straight to 30 spawns
				// wave 1 on this pass, wave 2 on the next pass and wave 3 on the pass after.
				if(Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
					if(hardMinionsCount == 0 && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.9f){
						yield return StartCoroutine(SpawnMinion(hardMinions1));
						hardMinionsCount++;
					} else if(hardMinionsCount == 1 && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.6f){
						yield return StartCoroutine(SpawnMinion(hardMinions2));
						hardMinionsCount++;
					} else if(hardMinionsCount == 2 && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.35f){
						yield return StartCoroutine(SpawnMinion(hardMinions3));
						hardMinionsCount++;
					}
				}
				// Without Hard and without assist, the single minion comes first at 85%. After
				// that, hardMinions1 spawns at 60% and hardMinions3 at 35%, and hardMinions2 is
				// never used on this path.
				if(Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard && !Helpers.instance.GetPlayerData().combatAssist){
					if(!alreadySpawnedMinion && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.85f){
						alreadySpawnedMinion = true;
						yield return StartCoroutine(SpawnMinion());
					} else if(hardMinionsCount == 0 && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.6f){
						yield return StartCoroutine(SpawnMinion(hardMinions1));
						hardMinionsCount++;
					} else if(hardMinionsCount == 1 && myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.35f){
						yield return StartCoroutine(SpawnMinion(hardMinions3));
						hardMinionsCount++;
					}
				}
				if(nearDeathStatus){
					PlayIdleAnimation();
					yield return gameTime.WaitForSeconds(1.0f);
				}
			}
			yield return CheckIfNeedsToStop();
			// In phase two, except on Hard, the boss leaps toward the player and pauses 1.5 s
			// before the rest of the pass.
			if(finalBossVersion && FinalBossController.instance.phaseTwo && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard){
				yield return JumpTowards(GetPlayerDirection(),15,20,true,false,true);
				yield return CheckIfNeedsToStop();
				yield return gameTime.WaitForSeconds(1.5f);
				yield return CheckIfNeedsToStop();
			}
			// When the player is closer than 8, the boss casts 8 units from its position, away
			// from the player. If something is hit there, it first jumps toward the player and
			// then backs off. Otherwise it backs off at once.
			if(GetPlayerDistance() < 8){
				FaceNearestPlayer();
				yield return gameTime.WaitForSeconds(0.1f);
				RaycastHit2D hit = Helpers.instance.WorldRaycast(myTransform.position,-GetPlayerDirection(), this.myPhysics.globalHeight, 8f);
				if(hit.collider != null){
					yield return JumpTowards(GetPlayerDirection(),15,20,true,false,true);
					FaceNearestPlayer();
					Vector3 castDir = -GetPlayerDirection();
					// Damps the vertical part so the retreat is mostly sideways. Away direction
					// (0.6, 0.8) becomes (0.6, 0.16), which normalizes to about (0.966, 0.258).
					castDir.y *= 0.2f;
					castDir = castDir.normalized;
					yield return JumpTowards(castDir, 15,15,true,false,true);
				} else {
					Vector3 castDir = -GetPlayerDirection();
					castDir.y *= 0.2f;
					castDir = castDir.normalized;
					yield return JumpTowards(castDir,15,15,true,false,true);
				}
				if(nearDeathStatus){
					PlayIdleAnimation();
					yield return gameTime.WaitForSeconds(1.0f);
				}
			}
			yield return CheckIfNeedsToStop();
			// Closes the distance when the player is farther than 20.
			if(GetPlayerDistance() > 20){
				yield return JumpTowards(GetPlayerDirection(),15,15,true,false,true);
			}
			yield return StartCoroutine(LaserBallFire());
			if(nearDeathStatus){
				PlayIdleAnimation();
				yield return gameTime.WaitForSeconds(1.0f);
			}
			yield return CheckIfNeedsToStop();
			if(finalBossVersion){
				FaceNearestPlayer();
				if(GetPlayerDistance() > 10){
					FaceNearestPlayer();
					yield return JumpTowards(GetPlayerDirection(),15,15,true,false,true);
				}
				// Inside this branch finalBossVersion is true, so the second, faster follow-up
				// attack always runs.
				yield return StartCoroutine(AttackCoroutine(null,0,0,1.25f,true,30,0.6f,0.3f,0.85f,1,true,0,false,true,true));
				if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f || finalBossVersion  || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
					yield return StartCoroutine(AttackCoroutine(null,0,0,0.15f,true,30,0.6f,0.3f,1.45f,2,true,0,false,true,true));
				}
			}
			yield return CheckIfNeedsToStop();
			FaceNearestPlayer();
			yield return StartCoroutine(SmallEnergyAttack(smallGroundEnergy));
			PlayIdleAnimation();
			yield return gameTime.WaitForSeconds(0.25f);
			// Phase two adds a one-second pause after the first small blast.
			if(FinalBossController.instance != null && FinalBossController.instance.phaseTwo){
				yield return gameTime.WaitForSeconds(1.0f);
				yield return CheckIfNeedsToStop();
			}
			// A second small blast follows in final-boss mode, below 66% life, or on Hard.
			if(finalBossVersion || myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.66f || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
				FaceNearestPlayer();
				yield return StartCoroutine(SmallEnergyAttack(smallGroundEnergy2));
				PlayIdleAnimation();
				yield return gameTime.WaitForSeconds(0.25f);
			}
			yield return CheckIfNeedsToStop();
			if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.66f){
				FaceNearestPlayer();
				if(GetPlayerDistance() > 10){
					FaceNearestPlayer();
					yield return JumpTowards(GetPlayerDirection(),15,15,true,false,true);
				}
			}
			// Outside final-boss mode the melee combo comes here instead of before the small
			// blasts. The follow-up attack needs life below half or Hard difficulty.
			if(!finalBossVersion){
				yield return StartCoroutine(AttackCoroutine(null,0,0,1.25f,true,30,0.6f,0.3f,0.85f,1,true,0,false,true,true));
				if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f || finalBossVersion  || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
					yield return StartCoroutine(AttackCoroutine(null,0,0,0.15f,true,30,0.6f,0.3f,1.45f,2,true,0,false,true,true));
				}
			}
			yield return CheckIfNeedsToStop();
			// The large ground blast is skipped in phase two. Recovery lasts 0.3 s in final-boss
			// mode or on Hard, and 1 s otherwise.
			if(FinalBossController.instance == null || !FinalBossController.instance.phaseTwo){
				FaceNearestPlayer();
				yield return StartCoroutine(EnergyAttack());
				PlayIdleAnimation();
				if(finalBossVersion || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
					yield return gameTime.WaitForSeconds(0.3f);
				} else {
					yield return gameTime.WaitForSeconds(1.0f);
				}
				yield return CheckIfNeedsToStop();
			}
			FaceNearestPlayer();
			if(GetPlayerDistance() > 10){
				FaceNearestPlayer();
				yield return JumpTowards(GetPlayerDirection(),15,15,true,false,true);
				if(nearDeathStatus){
					PlayIdleAnimation();
					yield return gameTime.WaitForSeconds(1.0f);
				}
			}
			yield return CheckIfNeedsToStop();
			if(FinalBossController.instance != null && FinalBossController.instance.phaseTwo){
				yield return gameTime.WaitForSeconds(1.0f);
				yield return CheckIfNeedsToStop();
			}
			// Every pass ends with this melee combo, whatever the mode.
			yield return StartCoroutine(AttackCoroutine(null,0,0,1.25f,true,30,0.6f,0.3f,0.85f,1,true,0,false,true,true));
			if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f || finalBossVersion  || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
				yield return StartCoroutine(AttackCoroutine(null,0,0,0.15f,true,30,0.6f,0.3f,1.45f,2,true,0,false,true,true));
			}
			yield return CheckIfNeedsToStop();
			// Before phase two, the final-boss version vanishes at the end of every pass.
			if(finalBossVersion && !FinalBossController.instance.phaseTwo){
				yield return FinalBossDisappear();
			}
			if(FinalBossController.instance != null){
				if(FinalBossController.instance.phaseTwo){
					yield return gameTime.WaitForSeconds(1.0f);
				 yield return CheckIfNeedsToStop();
				}
			}
		}
	}
	/// <summary>
	/// Time.timeScale is set to 0, so every wait uses IndependentWaitSeconds and every camera tween
	/// uses SetUpdate(true). The camera pans to the boss (clamped), then to the spawn effect, and
	/// back to its saved position. After that, minionPrefab is placed on the effect and activated.
	/// Time scale is restored to the gameTime default, not to 1.
	/// </summary>
	public IEnumerator SpawnMinion(){
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		PlayerInfo.cutscene = true;
		Time.timeScale = 0;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 savedCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Offsets the camera target 15 units back along z from the boss, clamped by the camera
		// system. The later pan to the spawn effect is not clamped.
		Vector3 movementVector = PseudoSingleton<CameraSystem>.instance.ClampPosition(transform.position + (Vector3.forward * -15));
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(movementVector,0.4f).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(0.4f);
		myAnimator.StopAllAnimations();
		yield return StartCoroutine(myAnimator.PlayAnimation("PrepareEnergyAttack",1,0,1,true));
		AudioController.Play(thunderSound);
		StartCoroutine(myAnimator.PlayAnimation("EnergyAttack",1,0,1,true));
		yield return gameTime.IndependentWaitSeconds(0.5);
		movementVector = minionSpawnEffect.transform.position + (Vector3.forward * -15);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(movementVector,0.4f).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(0.4f);
		AudioController.Play(GlobalGameManager.instance.gameSounds.enemyAppearSound);
		minionSpawnEffect.gameObject.SetActive(true);
		yield return gameTime.IndependentWaitSeconds(2);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(savedCameraPos,0.4f).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(0.4f);
		minionSpawnEffect.gameObject.SetActive(false);
		minionPrefab.transform.position = minionSpawnEffect.transform.position;
		minionPrefab.gameObject.SetActive(true);
		PlayerInfo.cutscene = false;
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
	}
	/// <summary>
	/// Follows the same cutscene as the parameterless overload, but enables every listed object
	/// with playSpawnAnimation set before activation. It holds for 1.5 s and uses no spawn effect.
	/// The array must not be null for the foreach; an empty array still plays the whole cutscene.
	/// </summary>
	public IEnumerator SpawnMinion(GameObject[] minionList){
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		PlayerInfo.cutscene = true;
		Time.timeScale = 0;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 savedCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		Vector3 movementVector = PseudoSingleton<CameraSystem>.instance.ClampPosition(transform.position + (Vector3.forward * -15));
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(movementVector,0.4f).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(0.4f);
		myAnimator.StopAllAnimations();
		yield return StartCoroutine(myAnimator.PlayAnimation("PrepareEnergyAttack",1,0,1,true));
		AudioController.Play(thunderSound);
		StartCoroutine(myAnimator.PlayAnimation("EnergyAttack",1,0,1,true));
		yield return gameTime.IndependentWaitSeconds(0.5);
		movementVector = minionSpawnEffect.transform.position + (Vector3.forward * -15);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(movementVector,0.4f).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(0.4f);
		AudioController.Play(GlobalGameManager.instance.gameSounds.enemyAppearSound);
		foreach(GameObject i in minionList){
			i.GetComponent<EnemyController>().playSpawnAnimation = true;
			i.gameObject.SetActive(true);
		}
		yield return gameTime.IndependentWaitSeconds(1.5f);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(savedCameraPos,0.4f).SetEase(Ease.OutSine).SetUpdate(true);
		yield return gameTime.IndependentWaitSeconds(0.4f);
		PlayerInfo.cutscene = false;
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
	}
	/// <summary>
	/// The target is captured once at the start, so every projectile chases that player even if
	/// another becomes nearer.
	/// </summary>
	public IEnumerator LaserBallFire(){
		SortingObject nearestPlayer = FaceNearestPlayer();
		// Mirrors the ball group horizontally to match the side the boss faces.
		if(facingDirection.x < 0){
			this.laserBallParents.transform.localScale = new Vector3(-1,1,1);
		} else {
			this.laserBallParents.transform.localScale = new Vector3(1,1,1);
		}
		PrepareMagicSound();
		myAnimator.PlayAnimationOnce("StaffMagic2");
		laserBallParents.transform.position = this.transform.position;
		// Detaching the group at the boss position keeps the balls in place while the boss moves
		// during the charge.
		laserBallParents.transform.parent = null;
		foreach(SortingObject i in laserBalls){
			i.gameObject.SetActive(true);
			yield return gameTime.WaitForSeconds(0.1f);
		}
		yield return gameTime.WaitForSeconds(1.0f);
		myAnimator.PlayAnimationOnce("StaffMagic2Return");
		// Each visible ball is swapped for a pooled "EnemyLaser" that starts at the ball's height
		// with speed 35. Launch spacing is 0.25 s with combat assist and 0.125 s otherwise.
		foreach(SortingObject i in laserBalls){
			Component laserProjectile = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyLaser", false, i);
			laserProjectile.transform.parent = null;
			laserProjectile.GetComponent<LaserBallProjectile>().startingHeight = i.height;
			laserProjectile.GetComponent<LaserBallProjectile>().target = nearestPlayer;
			laserProjectile.GetComponent<LaserBallProjectile>().speed = 35;
			laserProjectile.gameObject.SetActive(true);
			i.gameObject.SetActive(false);
			if(Helpers.instance.GetPlayerData().combatAssist){
				yield return gameTime.WaitForSeconds(0.25f);
			} else {
				yield return gameTime.WaitForSeconds(0.125f);
			}
		}
		FaceNearestPlayer();
		PlayIdleAnimation();
		// Recovery after the volley is 1 s with assist, 0.4 s on Hard and 0.75 s otherwise.
		if(Helpers.instance.GetPlayerData().combatAssist){
			yield return gameTime.WaitForSeconds(1.0f);
		} else if(Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
			yield return gameTime.WaitForSeconds(0.4f);
		} else {
			yield return gameTime.WaitForSeconds(0.75f);
		}
	}
	/// <summary>
	/// The blast object is turned off and on so that re-enabling restarts it at the nearest
	/// player's current position. The player then has the 0.6 s charge to step away.
	/// </summary>
	IEnumerator SmallEnergyAttack(GameObject prefab){
		prefab.gameObject.SetActive(false);
		prefab.transform.position = GetNearestPlayer().myCharacter.myTransform.position;
		prefab.gameObject.SetActive(true);
		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationOnce("PrepareEnergyAttack");
		AudioController.Play(this.groundEnergyCharge);
		yield return gameTime.WaitForSeconds(0.6f);
		myAnimator.PlayAnimationOnce("EnergyAttack");
		AudioController.Play(this.thunderSound);
		AudioController.Play(this.groundEnergyFire);
		// Recovery after firing is 0.7 s with assist, 0.2 s on Hard and 0.5 s otherwise.
		if(Helpers.instance.GetPlayerData().combatAssist){
			yield return gameTime.WaitForSeconds(0.7f);
		} else if(Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard){
			yield return gameTime.WaitForSeconds(0.2f);
		} else {
			yield return gameTime.WaitForSeconds(0.5f);
		}
	}
	/// <summary>
	/// A warning appears at the boss position. After a one-second charge, the main wave is placed
	/// there too, the cross-shaped paths are started by name, and the method waits for the attack
	/// animation to finish.
	/// </summary>
	IEnumerator EnergyAttack(){
		this.groundEnergyWarning.transform.parent = null;
		this.groundEnergyWarning.transform.position = this.transform.position;
		this.groundEnergyWarning.gameObject.SetActive(true);
		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationOnce("PrepareEnergyAttack");
		AudioController.Play(this.groundEnergyCharge);
		yield return gameTime.WaitForSeconds(1);
		this.groundEnergy.transform.parent = null;
		this.groundEnergy.transform.position = this.transform.position;
		this.groundEnergy.gameObject.SetActive(true);
		myAnimator.StopAllAnimations();
		StartCoroutine("EnergyAttackPathsEnabler");
		AudioController.Play(this.thunderSound);
		AudioController.Play(this.groundEnergyFire);
		yield return StartCoroutine(myAnimator.PlayAnimation("EnergyAttack"));
	}
	/// <summary>
	/// Both path objects are disabled first so that each one restarts when enabled. After 0.5 s,
	/// Random.Range(0,2) returns 0 or 1, giving an even chance for which object goes first and
	/// whether it is mirrored.
	/// </summary>
	IEnumerator EnergyAttackPathsEnabler(){
		this.groundEnergyX.gameObject.SetActive(false);
		this.groundEnergyX2.gameObject.SetActive(false);
		yield return gameTime.WaitForSeconds(0.5f);
		GameObject targetObject = groundEnergyX;
				Vector3 scale = Vector3.one;
		if(Random.Range(0,2) == 0){
			targetObject = groundEnergyX2;
		}
		if(Random.Range(0,2) == 0){
			scale = new Vector3(-1,1,1);
		}
		targetObject.transform.position = this.transform.position;
		
				targetObject.transform.localScale = scale;
		targetObject.gameObject.SetActive(true);
		// The second path, placed 0.5 s later with the same mirror, is skipped only when a
		// FinalBossController is in phase two, life is at least 60%, and it isn't a non-final boss
		// on Hard. With a total life of 100 and life 70 in phase two on Normal, only one path
		// appears.
		if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.6f || (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard && !finalBossVersion) || FinalBossController.instance == null || !FinalBossController.instance.phaseTwo){
			yield return gameTime.WaitForSeconds(0.5f);
			if(targetObject == groundEnergyX){
				targetObject = groundEnergyX2;
			} else {
				targetObject = groundEnergyX;
			}
			targetObject.transform.position = this.transform.position;
			
				targetObject.transform.localScale = scale;
			targetObject.gameObject.SetActive(true);
		}
	}
	public override void GotParried(BasicCharacterCollider hitObject){
		lastParryPlayer = hitObject;
		base.GotParried(hitObject);
	}
	/// <summary>
	/// Uses the AttackFail animation, or its BACK variant when the boss faces upward past
	/// backAnimationValue. The first branch slows the boss to a stop over 0.25 s, counterattacks,
	/// then restarts AttackCycle by name.
	/// </summary>
	public override IEnumerator ParriedCoroutine(){
		string nextAnimation = "AttackFail";
		if(facingDirection.y > backAnimationValue){
			nextAnimation += "BACK";
		}
		if(!firstParry){	
			myHitBox.stunned = false;
			firstParry = true;
			if(deltaTween != null){
				deltaTween.Kill();
			}
			deltaTween = DOTween.To(()=> myPhysics.delta, x=> myPhysics.delta = x, Vector3.zero, 0.25f).SetEase(Ease.OutSine);
			yield return gameTime.WaitForSeconds(0.06f);
			myAnimator.StopAllAnimations();
			yield return myAnimator.PlayAnimation(nextAnimation);
			yield return StartCoroutine(AttackCoroutine(null,0,0,0.15f,true,30,0.6f,0.3f,1.45f,2,true,0,false,true,true));
			firstParry = false;
			StopCoroutine("AttackCycle");
			StartCoroutine("AttackCycle");
		} else {
			// Sets finalBossGotParried, which AttackCycle reads to make the final boss vanish. Any
			// running delta tween is killed before a new one starts, so that only one tween drives
			// the delta.
			finalBossGotParried = true;
			myHitBox.stunned = true;
			firstParry = false;
			if(deltaTween != null){
				deltaTween.Kill();
			}
			deltaTween = DOTween.To(()=> myPhysics.delta, x=> myPhysics.delta = x, Vector3.zero, 2.25f).SetEase(Ease.OutSine);
			yield return gameTime.WaitForSeconds(0.06f);
			myAnimator.StopAllAnimations();
			StartCoroutine(myAnimator.PlayAnimation(nextAnimation));
			yield return gameTime.WaitForSeconds(0.225f);
			if(deltaTween != null){
				deltaTween.Kill();
			}
			// Knockback runs opposite the facing direction at 20 units per second. Facing (1, 0)
			// gives (-20, 0), which then eases to zero over 0.5 s before ParryStun starts.
			myPhysics.delta = -facingDirection.normalized;
			myPhysics.delta *= 20;
			if(deltaTween != null){
				deltaTween.Kill();
			}
			deltaTween = DOTween.To(()=> myPhysics.delta, x=> myPhysics.delta = x, Vector3.zero, 0.5f).SetEase(Ease.OutSine);
			nextAnimation = "RollFail";
			if(facingDirection.y > backAnimationValue){
				nextAnimation += "BACK";
			}
			myAnimator.StopAllAnimations();
			yield return myAnimator.PlayAnimation(nextAnimation);
			if(currentTrail != null){
				currentTrail.Stop(myPhysics);
			}
			StartCoroutine("ParryStun");
		}
	}
	/// <summary>
	/// Clearing firstParry makes the next parry coroutine take the counterattack branch and not the
	/// stun branch.
	/// </summary>
	public override void Clashed(Atributes hitObject){
		lastParryPlayer = null;
		firstParry = false;
		base.Clashed(hitObject);
	}
	public override IEnumerator ClashedCoroutine(){
		lastParryPlayer = null;
		firstParry = false;
		yield return ParriedCoroutine();
	}
	public override void ParriedHitAnimation(){
		myAnimator.PlayAnimationLoop("RollFail");
	}
	/// <summary>
	/// Hit sounds always play, but the base hit reaction runs only while the boss is stunned. Life
	/// is read 0.05 s later, not during this call.
	/// </summary>
	public override void GotHit(Atributes hitObject){
		if(!dead){
			GotHitSound(hitObject);
			if(myHitBox.stunned){
				base.GotHit(hitObject);
			}
			StartCoroutine(DelayedLifeCheck());
		}
	}
	IEnumerator DelayedLifeCheck(){
		yield return gameTime.WaitForSeconds(0.05f);
		// With a total life of 200, the near-death idle sprites take over once life falls below
		// 80. This happens only if such sprites are assigned.
		if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.4f){
			if(nearDeathSprites != null && nearDeathSprites.Length > 0){
				myAnimator.GetAnimation("Idle").sprites = nearDeathSprites;
				nearDeathStatus = true;
			}
		}
	}
	/// <summary>
	/// Bounce-back and trail stopping happen only while the boss is stunned.
	/// </summary>
	public override void GotHitBounceBack(Atributes hitObject){
		if(myHitBox.stunned){
			base.GotHitBounceBack(hitObject);
			if(currentTrail != null){
				currentTrail.Stop(myPhysics);
			}
		}
	}
	public override void StopAllStatus(){
		spriteRotationAxis.enabled = false;
		base.StopAllStatus();
	}
	/// <summary>
	/// The final-boss version yields one frame and does nothing more. Otherwise the boss drops an
	/// item on both poison and non-poison paths, hides its sprite, then after 1 s clears boss bars,
	/// spawns an explosion and deactivates itself.
	/// </summary>
	public override IEnumerator DeathAnimation(Atributes hitObject){
		if(finalBossVersion){
			yield return null;
		} else {
			if(myHitBox.myAtributes.myType != HitObjectType.Poison){
				DropItem();
			} else {
				DropItem();
			}
			yield return gameTime.WaitForSeconds(0.25f);
			StopAllStatus();
			AudioController.Play(enemyDeathVoice);
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(1.0f);
			EnemyLifeBarPool.instance.DeactivateAllBossBars();
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one).transform.position = transform.position;
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyDeathHit);
			gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Loops until stopped. Each 0.1 s cycle flickers the sprite and spawns an explosion at a
	/// random point inside the sprite object's BoxCollider2D.
	/// </summary>
	IEnumerator Explosions(){
		while(true){
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.05f);
			ObjectPoolManager.instance.ActivatePoolObject("Explosion",Vector3.one,true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myAnimator.mySpriteRenderer.GetComponent<BoxCollider2D>());
		}
	}
}
