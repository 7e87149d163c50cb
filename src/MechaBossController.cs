/*
 * Runs a boss enemy on top of EnemyController. OnEnable starts an endless AttackCycle coroutine
 * that chains jumps, a two-hit melee combo, two fire-magic strikes and a sword throw, and adds a
 * minion-summon cutscene once life drops below a threshold. Update moves the boss each frame by
 * its physics delta and runs collision detection. Parry handling branches on firstParry: a parry
 * outside a counterattack triggers that counterattack and restarts AttackCycle, while a parry
 * during it leads to a knockback and ParryStun. Most waits are shortened under Difficulty.Hard. A
 * lethal hit either stuns the boss or plays pooled death effects, depending on dontDieForever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class MechaBossController : EnemyController
{

	/// <summary>
	/// Placed at the player's position and restarted before each fire-magic strike, which lands
	/// there 0.8 seconds later.
	/// </summary>
	public Transform fireWarning;

	/// <summary>
	/// Scanned in array order by SpawnMinions, HaveAnyMinionsLeft and AnyMinionActive. Entries with
	/// a FireMecha component are only spawned under Difficulty.Hard.
	/// </summary>
	public EnemyController[] minions;

	[FMODUnity.EventRef]
	public string swordThrowWindupSound;

	[FMODUnity.EventRef]
	public string swordThrowSound;

	[FMODUnity.EventRef]
	public string groundAttackWindupSound;

	[FMODUnity.EventRef]
	public string groundAttackSound;

	[FMODUnity.EventRef]
	public string swordCallSound;

	[FMODUnity.EventRef]
	public string swordCatchSound;

	[FMODUnity.EventRef]
	public string jumpSound;

	[FMODUnity.EventRef]
	public string landSound;




	/// <summary>
	/// Turns on the FinalBossAppear and FinalBossDisappear steps in AttackCycle, the extra
	/// phase-two jumps, and setting FinalBossController.instance.phaseTwo on death.
	/// </summary>
	public bool finalBossVersion;
	/// <summary>
	/// A lethal hit only stuns the boss while this is set.
	/// </summary>
	public bool dontDieForever;
	public string deathParticleName;
	/// <summary>
	/// Copied into the death particle system's simulationSpeed. 1 plays it at normal speed.
	/// </summary>
	public float deadParticleSpeed = 1f;
	Transform deathParticle;
	SpriteRenderer deathParticleRenderer;
	ParticleSystem deadParticles;
	ParticleSystem.MainModule deadParticleMainModule;

	/// <summary>
	/// False outside a counterattack. ParriedCoroutine sets it true while the counterattack runs,
	/// so a parry during that window takes the stun branch instead.
	/// </summary>
	private bool firstParry;

	/// <summary>
	/// Paces minion summons: off Difficulty.Hard, AttackCycle only summons when this is a multiple
	/// of 3. It is reset to 0 by the stun branch of ParriedCoroutine.
	/// </summary>
	private int attackCycleNum;

	/// <summary>
	/// Only the finalBossVersion branch of AttackCycle resets it. For other versions, the opening
	/// delay runs once per component lifetime.
	/// </summary>
	private bool initialWait;

	/// <summary>
	/// Resets hit state and restarts AttackCycle each time the object is enabled. It also sets the
	/// body hit box damage to 4.
	/// </summary>
	public override void OnEnable()
	{
		registerOnDeceasedEnemyList = false;
		base.OnEnable();

		ClearAllHitBoxes();
		gotHit = false;
		dontPlayGotHitWhenStunned = true;

		// Started by name because StopCoroutine("AttackCycle") in ParriedCoroutine only stops
		// coroutines that were started with the string overload.
		StartCoroutine("AttackCycle");

		myHitBox.GetComponent<Atributes>().damage = 4;
	}



	public override void  Start()
	{
		base.Start();



		deflectPlayerAttacks = true;



		destroyPillars = true;


		basicIdleAnimation = "Idle";
		basicMovementAnimation = "";
		prepareJumpAnimation = "BeginJump";
		basicJumpingAnimation = "Fly";
		landingAnimation = "EndJump";

		// For example, a speed of 5 gives a jump speed of 20.
		basicJumpSpeed = speed * 4f;
	}





	/// <summary>
	/// Integrates the physics delta by hand. For example, a delta of (20,0,0) over a 0.016 s frame
	/// moves the boss 0.32 units. The second DetectCollision flag is true only while dead.
	/// </summary>
	void Update()
	{
		myPosition = myTransform.position;
		myPhysics.SetHeightDelta(false);

		if(dead)
		{
			DetectCollision(true, true, true, false);
		}
		else
		{
			DetectCollision(true, false, true, false);
		}

		myPosition = myPosition + myPhysics.delta*gameTime.deltaTime;
		myTransform.position = myPosition;
	}





	/// <summary>
	/// Never returns. It stops only through StopCoroutine, through coroutines being halted when the
	/// object is disabled, or through whatever CheckIfNeedsToStop and FinalBossDisappear do when
	/// yielded.
	/// </summary>
	public override IEnumerator AttackCycle()
	{
		// Cleared on every start, because ParriedCoroutine restarts this coroutine after a
		// counterattack.
		firstParry = false;

		
		myHitBox.clashable = false;
		myHitBox.defending = false;
		myHitBox.stunned = false;
		

		

		if(finalBossVersion)
		{

			initialWait = false;

			yield return FinalBossAppear();
			yield return CheckIfNeedsToStop();

			if(finalBossGotParried && finalBossVersion && !FinalBossController.instance.phaseTwo)
			{
				yield return FinalBossDisappear();
			}
		}


		yield return null;
		while(true)
		{

			FaceNearestPlayer();
			PlayIdleAnimation();

			// SpawnMinions also sets PlayerInfo.cutscene, so the cycle idles here while that
			// cutscene runs, polling every 0.1 seconds.
			while(PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.1f);
			}

			if(!initialWait)
			{
				if(Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
				{
					yield return gameTime.WaitForSeconds(1.5f);
				}
				else
				{
					yield return gameTime.WaitForSeconds(0.5f);
				}

				initialWait = true;
			}

			// Summon threshold: life below 66% of totalLife, or below 85% under Difficulty.Hard.
			// With totalLife 100 and life 70, only Difficulty.Hard qualifies.
			if(myHitBox.myAtributes.life < (myHitBox.myAtributes.totalLife*0.66f) || (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard && myHitBox.myAtributes.life < (myHitBox.myAtributes.totalLife*0.85f)))
			{

				if(!AnyMinionActive() && HaveAnyMinionsLeft())
				{

					// Trace off Difficulty.Hard: at 0 it summons and becomes 1. While minions live
					// the counter stays put. Once they are gone, the increment below takes it to
					// 2, then 3, so the next summon comes on the third minion-free pass.
					if(attackCycleNum%3 == 0 || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
					{


						// Before summoning, the boss backs away 10 units from a player closer than
						// 5, but only if ValidJumpPoint accepts the landing spot.
						if(GetPlayerDistance() < 5f)
						{
							FaceNearestPlayer();

							targetJumpPoint = myTransform.position - GetPlayerDirection()*10f;

							if(ValidJumpPoint(targetJumpPoint))
							{
								yield return JumpTowards(-GetPlayerDirection(), 15f, 19.5f, true, false, true, false);
							}
						}
						
						

						yield return SpawnMinions();
						attackCycleNum++;
					}
					
				}


				// Counts only passes without active minions, so time spent fighting minions does
				// not advance the summon pacing.
				if(!AnyMinionActive())
				{
					attackCycleNum++;
				}
				
			}



			

			if(AnyMinionActive())
			{
				FaceNearestPlayer();
				PlayIdleAnimation();
				yield return gameTime.WaitForSeconds(1f);
			}



			// Closes the gap with a jump when the player is farther than 8 units. The boss pauses
			// longer afterwards if minions are still up.
			if(GetPlayerDistance() > 8f)
			{
				FaceNearestPlayer();
			
				targetJumpPoint = myTransform.position + GetPlayerDirection()*10f;
				yield return JumpTowards(GetPlayerDirection(), 15f, 19.5f, true, true, true, false);

				PlayIdleAnimation();
				if(AnyMinionActive())
				{
					FaceNearestPlayer();
					PlayIdleAnimation();
					yield return gameTime.WaitForSeconds(1.5f);
				}
			}



			FaceNearestPlayer();

			yield return CheckIfNeedsToStop();
			// Two AttackCoroutine calls in a row form the melee combo. Their arguments differ only
			// in the fourth value (0.4 then 0.2), the ninth (0.25 then 0.5) and the int (1 then
			// 2).
			yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.4f, true, 26f, 0.6f, 0.15f, 0.25f, 
				1, false, 0f, false, true, true));
			yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.2f, true, 26f, 0.6f, 0.15f, 0.5f, 
				2, false, 0f, false, true, true));



			// In phase two off Difficulty.Hard, the final boss version adds a jump toward the
			// player and a pause between attacks. This block appears three times in the cycle,
			// with pauses of 1.5, 1 and 1.5 seconds.
			if(finalBossVersion && (FinalBossController.instance.phaseTwo && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard))
			{
				yield return CheckIfNeedsToStop();
				yield return JumpTowards(GetPlayerDirection(), 15f, 19.5f, true, true, true, false);
				yield return CheckIfNeedsToStop();
				yield return gameTime.WaitForSeconds(1.5f);
				yield return CheckIfNeedsToStop();
			}








			// Retreats after the combo if the player is still within 5 units, after a 0.6 second
			// pause that gives the player an opening.
			if(GetPlayerDistance() < 5f)
			{
				FaceNearestPlayer();

				PlayIdleAnimation();
				yield return gameTime.WaitForSeconds(0.6f);

				FaceNearestPlayer();

				targetJumpPoint = myTransform.position - GetPlayerDirection()*10f;

				if(ValidJumpPoint(targetJumpPoint))
				{
					yield return JumpTowards(-GetPlayerDirection(), 15f, 19.5f, true, false, true, false);

					PlayIdleAnimation();
				}
			}



			
			if(AnyMinionActive())
			{
				FaceNearestPlayer();
				PlayIdleAnimation();
				if(Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
				{
					yield return gameTime.WaitForSeconds(1f);
				}
				else
				{
					yield return gameTime.WaitForSeconds(0.5f);
				}
			}

			yield return CheckIfNeedsToStop();
			if(finalBossVersion && (FinalBossController.instance.phaseTwo && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard))
			{
				yield return CheckIfNeedsToStop();
				yield return JumpTowards(GetPlayerDirection(), 15f, 19.5f, true, true, true, false);
				yield return CheckIfNeedsToStop();
				yield return gameTime.WaitForSeconds(1f);
				yield return CheckIfNeedsToStop();
			}
			// FireMagic runs two warn-then-strike rounds before the cycle continues.
			yield return FireMagic();



			PlayIdleAnimation();
			// This pause is skipped entirely under Difficulty.Hard.
			if(Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.6f);
			}
			if(AnyMinionActive())
			{
				FaceNearestPlayer();
				PlayIdleAnimation();
				if(Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
				{
					yield return gameTime.WaitForSeconds(1f);
				}
				else
				{
					yield return gameTime.WaitForSeconds(0.5f);
				}
			}

			if(GetPlayerDistance() < 5f)
			{
				FaceNearestPlayer();

				targetJumpPoint = myTransform.position - GetPlayerDirection()*10f;
				yield return JumpTowards(-GetPlayerDirection(), 15f, 19.5f, true, false, true, false);

				PlayIdleAnimation();
				yield return gameTime.WaitForSeconds(0.5f);
			}



			yield return CheckIfNeedsToStop();
			if(finalBossVersion && (FinalBossController.instance.phaseTwo && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard))
			{
				yield return JumpTowards(GetPlayerDirection(), 15f, 19.5f, true, true, true, false);
				yield return CheckIfNeedsToStop();
				yield return gameTime.WaitForSeconds(1.5f);
				yield return CheckIfNeedsToStop();
			}

			// The sword throw ends the offensive part of the cycle. It returns once the sword is
			// caught again.
			yield return SwordThrow();



			// Under Difficulty.Hard, a second summon check runs after the sword throw. It uses the
			// same 85% threshold but ignores attackCycleNum.
			if(Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard && myHitBox.myAtributes.life < (myHitBox.myAtributes.totalLife*0.85f) && !AnyMinionActive() && HaveAnyMinionsLeft())
			{
				if(GetPlayerDistance() < 5f)
				{
					FaceNearestPlayer();

					targetJumpPoint = myTransform.position - GetPlayerDirection()*10f;

					if(ValidJumpPoint(targetJumpPoint))
					{
						yield return JumpTowards(-GetPlayerDirection(), 15f, 19.5f, true, false, true, false);
					}
				}



				yield return SpawnMinions();
			}

			if(AnyMinionActive())
			{
				FaceNearestPlayer();
				PlayIdleAnimation();
				yield return gameTime.WaitForSeconds(1f);
			}

			yield return CheckIfNeedsToStop();





			// o chefe que desaparece e volta



			if(finalBossVersion)
			{
				// Before phase two, the final boss version disappears at the end of every full
				// cycle.
				if(!FinalBossController.instance.phaseTwo)
				{
					yield return FinalBossDisappear();
				}
			}
		}
	}



	public override void PlayJumpSound()
	{
		AudioController.Play(jumpSound, 1f, 1f);
	}




	public override void PlayLandingSound()
	{
		AudioController.Play(landSound, 1f, 1f);
	}





	/// <summary>
	/// Stages the summon as a cutscene with time frozen through timeScale 0. Every wait in the
	/// frozen part uses IndependentWaitSeconds, and the camera tweens use SetUpdate(true) so they
	/// run on unscaled time. Without that, both would stall until timeScale was restored.
	/// </summary>
	IEnumerator SpawnMinions()
	{
		PlayIdleAnimation();
		if(Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
		{
			yield return gameTime.WaitForSeconds(0.5f);
		}
		else
		{
			yield return gameTime.WaitForSeconds(0.25f);
		}

		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers(false);
		PlayerInfo.cutscene = true;
		Time.timeScale = 0f;
		CameraSystem.instance.scriptedMovement = true;

		// Saved so the camera can return to where the player left it after the pans to the boss
		// and the room center.
		Vector3 cameraCurrentPosition = CameraSystem.instance.myTransform.position;
		Vector3 targetCameraPosition = CameraSystem.instance.ClampPosition(transform.position + (Vector3.forward*-15f));
		CameraSystem.instance.myTransform.DOMove(targetCameraPosition, 0.4f).SetEase(Ease.InOutSine).SetUpdate(true);

		yield return gameTime.IndependentWaitSeconds(0.4f);

		AudioController.Play(groundAttackWindupSound, 1f, 1f);
		myAnimator.PlayAnimationOnce("PrepareMagic", true);
		yield return gameTime.IndependentWaitSeconds(1f);
		myAnimator.PlayAnimationOnce("FireMagic", true);
		AudioController.Play(groundAttackSound, 1f, 1f);

		yield return gameTime.IndependentWaitSeconds(0.5f);

		targetCameraPosition = roomCenterPosition.transform.position + (Vector3.forward*-15f);
		CameraSystem.instance.myTransform.DOMove(targetCameraPosition, 0.4f).SetEase(Ease.InOutSine).SetUpdate(true);


		// At most two minions are activated per summon. Off Difficulty.Hard, FireMecha entries are
		// skipped. Under Difficulty.Hard, activating a FireMecha stops the loop at once. Example
		// with inactive living [A, B(FireMecha), C]: Difficulty.Hard activates A and B; otherwise
		// it activates A and C.
		int minionsSpawn = 0;
		for(int i = 0; i < minions.Length; i++)
		{
			if(!minions[i].dead && !minions[i].gameObject.activeInHierarchy)
			{
				if(minions[i].GetComponent<FireMecha>() == null || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
				{
					minions[i].gameObject.SetActive(true);
					minionsSpawn++;

					if(minions[i].GetComponent<FireMecha>() != null)
					{
						break;
					}
				}
			}
			if(minionsSpawn == 2)
			{
				break;
			}
		}


		yield return gameTime.IndependentWaitSeconds(1f);

		CameraSystem.instance.myTransform.DOMove(cameraCurrentPosition, 0.4f).SetEase(Ease.OutSine).SetUpdate(true);

		yield return gameTime.IndependentWaitSeconds(0.5f);
		CutsceneController.instance.ExitCutsceneMode();

		PlayerInfo.cutscene = false;

		// The restore happens only at the end of the coroutine, so stopping this coroutine midway
		// would leave time frozen.
		Time.timeScale = gameTime.instance.defaultTimeScale;

		CameraSystem.instance.scriptedMovement = false;

		PlayIdleAnimation();
		if(Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
		{
			yield return gameTime.WaitForSeconds(1f);
		}
		else
		{
			yield return gameTime.WaitForSeconds(0.3f);
		}
	}






	/// <summary>
	/// Returns false while any FireMecha minion is alive and active, which blocks a new summon
	/// until it dies. Otherwise it returns true if SpawnMinions would find at least one inactive
	/// living minion under the same difficulty rule. An empty array yields false.
	/// </summary>
	bool HaveAnyMinionsLeft()
	{
		for(int i = 0; i < minions.Length; i++)
		{
			if(minions[i].GetComponent<FireMecha>() != null && !minions[i].GetComponent<FireMecha>().dead && minions[i].gameObject.activeInHierarchy)
			{
				return false;
			}
		}
		for(int i = 0; i < minions.Length; i++)
		{
			if(!minions[i].dead && !minions[i].gameObject.activeInHierarchy)
			{
				if(minions[i].GetComponent<FireMecha>() == null || Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
				{
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// True if any minion is both not dead and active in the hierarchy. An empty array yields
	/// false.
	/// </summary>
	public bool AnyMinionActive()
	{
		for(int i = 0; i < minions.Length; i++)
		{
			if(!minions[i].GetComponent<EnemyController>().dead && minions[i].gameObject.activeInHierarchy)
			{
				return true;
			}
		}
		return false;
	}






	/// <summary>
	/// Each of the two rounds takes 1.4 seconds: 0.3 s windup, 0.8 s warning and 0.3 s recovery.
	/// The target is fixed when the warning appears, so a player who moves during the warning
	/// escapes.
	/// </summary>
	IEnumerator FireMagic()
	{
		for(int i = 0; i < 2; i++)
		{
			myAnimator.PlayAnimationOnce("PrepareMagic");
			AudioController.Play(groundAttackWindupSound, 1f, 1f);
			yield return gameTime.WaitForSeconds(0.3f);

			Vector3 targetFirePos = GetNearestPlayer().transform.position;
			fireWarning.transform.position = targetFirePos;
			// Toggled off and on so its enable logic restarts even if the previous warning is
			// still showing.
			fireWarning.gameObject.SetActive(false);
			fireWarning.gameObject.SetActive(true);

			yield return gameTime.WaitForSeconds(0.8f);

			myAnimator.PlayAnimationOnce("FireMagic");
			AudioController.Play(groundAttackSound, 1f, 1f);
			// Not awaited, so the fires spawn while the recovery wait continues.
			StartCoroutine(SpawnFires(targetFirePos));

			yield return gameTime.WaitForSeconds(0.3f);
		}
	}



	public Transform roomCenterPosition;





	public GameObject firePrefab;
	
	public Transform[] firePositions;



	public GameObject fireMagicExplosion;

	/// <summary>
	/// Moves the parent of the first fire position onto the target, so that pattern of positions is
	/// centered on the strike point. It then instantiates one fire per position.
	/// </summary>
	public IEnumerator SpawnFires(Vector3 targetFirePos)
	{
		firePositions[0].transform.parent.position = targetFirePos;


		fireMagicExplosion.transform.position = targetFirePos;
		fireMagicExplosion.gameObject.SetActive(true);


		foreach(Transform p in firePositions)
		{
			GameObject fire  = Instantiate(firePrefab);
			// Sets damage 2 on the fourth child's Atributes, so the prefab must have at least four
			// children.
			fire.transform.GetChild(3).GetComponent<Atributes>().damage = 2;
			fire.transform.localScale = Vector3.zero;
			// Each fire grows from zero scale to full size over 0.3 seconds, overshooting slightly
			// because of OutBack.
			fire.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
			fire.transform.position = p.position;
			fire.GetComponent<FireObject>().SetDelay(2f);
			fire.transform.position = fire.transform.position + Vector3.forward;
		}



		yield return gameTime.WaitForSeconds(0.02f);
	}














	public RotatingSword myRotatingSword;

	public GameObject swordWarning;

	/// <summary>
	/// The sword flies out toward the player. The boss dashes to the room point farthest from the
	/// sword, waits for the sword to stop, then calls it back with a homing loop until it is within
	/// 1 unit, and catches it.
	/// </summary>
	private IEnumerator SwordThrow()
	{
		GetNearestPlayer();
		Vector3 attackDirection = GetPlayerDirection();
		
		string nextAnimation = "SwordThrow";
		
		// A direction with y above 0.3 picks the BACK variant of the animation. The same rule
		// applies to the recall animation.
		if(attackDirection.y > 0.3f)
		{
			nextAnimation += "BACK";
		}


		FacePoint(transform.position + attackDirection*3);
		myAnimator.PlayAnimationOnce(nextAnimation);
		AudioController.Play(swordThrowWindupSound, 1f, 1f);

		swordWarning.transform.position = transform.position;
		swordWarning.gameObject.SetActive(true);
		// Rotates the warning to the throw angle. For example, a direction of (0,1) gives Atan2 =
		// 90 degrees.
		swordWarning.transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(attackDirection.y, attackDirection.x) * Mathf.Rad2Deg);
		withoutSword = true;



		// The sword starts 2 units ahead of the boss. The camera anchor tweens there, then is
		// parented to the sword so the camera follows its flight.
		myRotatingSword.transform.position = transform.position + attackDirection*2;
		myCameraAnchor.transform.DOMove(myRotatingSword.transform.position, 1f);


		// Total windup before release is 1.18 seconds.
		yield return gameTime.WaitForSeconds(1f);
		yield return gameTime.WaitForSeconds(0.18f);

		AudioController.Play(swordThrowSound, 1f, 1f);
		myRotatingSword.movement = attackDirection;
		myRotatingSword.gameObject.SetActive(false);
		myRotatingSword.gameObject.SetActive(true);
		myRotatingSword.OnEnable();
		myCameraAnchor.transform.parent = myRotatingSword.transform;


		yield return gameTime.WaitForSeconds(1f);



		myAnimator.PlayAnimationLoop("IdleNoSword");
		yield return gameTime.WaitForSeconds(0.2f);
		// The dash target is the room point farthest from the sword that is also more than 2 units
		// from the boss.
		yield return DashTo(GetFarthestPointFrom(myRotatingSword.transform.position, transform.position));

		// Polls every 0.2 seconds until the sword's speed is exactly 0.
		while(myRotatingSword.speed != 0)
		{
			yield return gameTime.WaitForSeconds(0.2f);
		}

		Vector3 getSwordDirection = myRotatingSword.transform.position - transform.position;
		getSwordDirection = getSwordDirection.normalized;
		
		string getSwordAnimation = "SwordCall";
		
		if(getSwordDirection.y > 0.3f)
		{
			getSwordAnimation += "BACK";
		}


		FacePoint(transform.position + getSwordDirection*3);
		myAnimator.PlayAnimationLoop(getSwordAnimation);
		AudioController.Play(swordCallSound, 1f, 1f);



		swordWarning.transform.position = myRotatingSword.transform.position;
		swordWarning.gameObject.SetActive(true);
		// The warning sits at the sword and points back along the recall path, hence the negated
		// direction.
		swordWarning.transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(-getSwordDirection.y, -getSwordDirection.x) * Mathf.Rad2Deg);
		




		yield return gameTime.WaitForSeconds(0.6f);


		swordWarning.gameObject.SetActive(false);
		myRotatingSword.DisableAllWallSwords();
		myRotatingSword.movement = -getSwordDirection;
		myRotatingSword.OnEnable();

		// Re-aims the sword at the boss every frame at speed 30, so it homes in even if the boss
		// has moved.
		while(Vector3.Distance(myRotatingSword.transform.position, transform.position) > 1f)
		{
			getSwordDirection = myRotatingSword.transform.position - transform.position;
			getSwordDirection = getSwordDirection.normalized;

			myRotatingSword.movement = -getSwordDirection;
			myRotatingSword.speed = 30f;

			yield return null;
		}
		
		// Returns the camera anchor to spriteRotationAxis at zero offset, undoing the parenting to
		// the sword.
		withoutSword = false;
		myCameraAnchor.transform.parent = spriteRotationAxis.transform;
		myCameraAnchor.transform.localPosition = Vector3.zero;
		myRotatingSword.gameObject.SetActive(false);
		myAnimator.StopAllAnimations();
		AudioController.Play(swordThrowWindupSound, 1f, 1f);
		AudioController.Play(swordCatchSound, 1f, 1f);
		yield return myAnimator.PlayAnimation("GetSword");
		
		movementParticles.gameObject.SetActive(false);
	}

	public GameObject movementParticles;

	/// <summary>
	/// Dash time is distance divided by speed: 20 normally, 40 under Difficulty.Hard. A 10 unit
	/// dash takes 0.5 s or 0.25 s. The coroutine waits that long, then 0.3 s more.
	/// </summary>
	public IEnumerator DashTo(Vector3 target)
	{
		FacePoint(nearestPlayer.transform.position);
		// Mirrors the movement particles to match the sprite's facing.
		if(myAnimator.mySpriteRenderer.flipX)
		{
			movementParticles.transform.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			movementParticles.transform.localScale = new Vector3(1, 1, 1);
		}

		movementParticles.gameObject.SetActive(true);

		
		float dashSpeed = 20f;
		if(Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			dashSpeed = 40f;
		}
		
		float dashTime = Vector3.Distance(transform.position, target)/dashSpeed;
		transform.DOMove(target, dashTime).SetEase(Ease.Linear);
		
		yield return gameTime.WaitForSeconds(dashTime);
		
		FacePoint(nearestPlayer.transform.position);
		yield return gameTime.WaitForSeconds(0.3f);
	}




	/// <summary>
	/// Strict comparisons mean roomTopRight is returned when roomPoints is empty or every point
	/// lies within 2 units of exclude.
	/// </summary>
	public Vector3 GetFarthestPointFrom(Vector3 target, Vector3 exclude)
	{
		float farthestDist = 0;
		Transform farthestPoint = roomTopRight;
		foreach(Transform p in roomPoints)
		{
			if(Vector3.Distance(p.transform.position, target) > farthestDist && Vector3.Distance(p.transform.position, exclude) > 2f)
			{
				farthestDist = Vector3.Distance(p.transform.position, target);
				farthestPoint = p;
			}
		}
		return farthestPoint.position;
	}



	public Transform roomTopRight;
	public Transform roomTopLeft;
	public Transform roomBottomRight;
	public Transform roomBottomLeft;
	public Transform[] roomPoints;

	public GameObject myCameraAnchor;

	/// <summary>
	/// True from the throw until the sword is caught.
	/// </summary>
	public bool withoutSword;





	Vector3 targetJumpPoint;



	/// <summary>
	/// Set by GotParried and cleared by Clashed and ClashedCoroutine.
	/// </summary>
	BasicCharacterCollider lastParryPlayer;

	Vector3 previousDelta;



	public override void GotParried(BasicCharacterCollider hitObject)
	{
		lastParryPlayer = hitObject;
		base.GotParried(hitObject);
	}

	/// <summary>
	/// The first branch brakes to a stop over 0.125 s, plays the fail animation, counterattacks and
	/// then restarts AttackCycle. The second branch sets stunned and finalBossGotParried, knocks
	/// the boss back, resets attackCycleNum and starts ParryStun.
	/// </summary>
	public override IEnumerator ParriedCoroutine()
	{

		string nextAnimation = "AttackFail";
		if(facingDirection.y > backAnimationValue)
		{
			nextAnimation += "BACK";
		}

		if(!firstParry)
		{
			myHitBox.stunned = false;
			
			firstParry = true;

			// Kills the previous tween first, so two tweens never write myPhysics.delta at once.
			if(deltaTween != null)
			{
				deltaTween.Kill(false);
			}
			deltaTween = DOTween.To(() => (Vector3)myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.125f).SetEase(Ease.OutSine);

			
			yield return gameTime.WaitForSeconds(0.06f);


			myAnimator.StopAllAnimations();
			yield return myAnimator.PlayAnimation(nextAnimation);
			yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 30f, 0.6f, 0.3f, 0.8f, 2, true, 0f, false, true, true));
			



			firstParry = false;
			
			StopCoroutine("AttackCycle");
			StartCoroutine("AttackCycle");
		}
		else
		{
			finalBossGotParried = true;
			
			myHitBox.stunned = true;


			firstParry = false;

			
			if(deltaTween != null)
			{
				deltaTween.Kill(false);
			}
			// The slowdown is stretched to 2.25 s (0.125×18), but it is killed after 0.225 s
			// (0.075×3) for the knockback.
			deltaTween = DOTween.To(() => (Vector3)myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.125f*18).SetEase(Ease.OutSine);


			yield return gameTime.WaitForSeconds(0.06f);
			myAnimator.StopAllAnimations();
			StartCoroutine(myAnimator.PlayAnimation(nextAnimation));

			yield return gameTime.WaitForSeconds(0.075f*3);


			if(deltaTween != null)
			{
				deltaTween.Kill(false);
			}
			// Knockback is 20 units per second opposite the facing direction, decaying to zero
			// over 0.15 s.
			myPhysics.delta = -facingDirection.normalized;
			myPhysics.delta *= 20f;
			if(deltaTween != null)
			{
				deltaTween.Kill(false);
			}
			deltaTween = DOTween.To(() => (Vector3)myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.15f).SetEase(Ease.OutSine);




			nextAnimation = "RollFail";
			if(facingDirection.y > backAnimationValue)
			{
				nextAnimation += "BACK";
			}
			myAnimator.StopAllAnimations();
			yield return myAnimator.PlayAnimation(nextAnimation);

			if(currentTrail != null)
			{
				currentTrail.Stop(myPhysics, false);
			}

			// Reset to 0 so, off Difficulty.Hard, the next summon check passes the multiple-of-3
			// test.
			attackCycleNum = 0;


			// Started by name and not awaited, so this coroutine ends while the stun runs on.
			StartCoroutine("ParryStun");
		}
	}




	/// <summary>
	/// Clearing firstParry makes the following ParriedCoroutine take the counterattack branch.
	/// </summary>
	public override void Clashed(Atributes hitObject)
	{
		lastParryPlayer = null;
		firstParry = false;
		base.Clashed(hitObject);
	}


	public override IEnumerator ClashedCoroutine()
	{

		lastParryPlayer = null;
		firstParry = false;

		yield return ParriedCoroutine();
	}




	public override void ParriedHitAnimation()
	{
		myAnimator.PlayAnimationLoop("RollFail");
	}


	/// <summary>
	/// Hits are ignored once dead. The hit sound and CheckSpecialStatus run on every hit, but base
	/// handling runs only while stunned or frozen.
	/// </summary>
	public override void GotHit(Atributes hitObject)
	{
		if(dead)
		{
			return;
		}

		GotHitSound(hitObject);


		StartCoroutine(DelayedLifeCheck());
		if(myHitBox.stunned || frozen)
		{
			base.GotHit(hitObject);
		}

		CheckSpecialStatus(hitObject);
	}


	IEnumerator DelayedLifeCheck()
	{
		yield return gameTime.WaitForSeconds(0.05f);
	}

	/// <summary>
	/// Knockback applies only under the same stunned-or-frozen gate as GotHit.
	/// </summary>
	public override void GotHitBounceBack(Atributes hitObject)
	{
		if(myHitBox.stunned || frozen)
		{
			base.GotHitBounceBack(hitObject);

			if(currentTrail != null)
			{
				currentTrail.Stop(myPhysics, false);
			}
		}
	}

	/// <summary>
	/// With dontDieForever set, a lethal hit becomes a stun through ParryStun and exits before any
	/// death effects. Otherwise the boss spawns a pooled particle that copies its current sprite,
	/// scale and flip, starts the explosions, and sets phaseTwo in the final boss version.
	/// </summary>
	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		if(dontDieForever)
		{
			
			
			myHitBox.stunned = true;
			if(currentTrail != null)
			{
				currentTrail.Stop(myPhysics, false);
			}
			yield return ParryStun();
			
			yield break;
		}



		if(currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
			currentTrail = null;
		}
		
		
		deathParticle = ObjectPoolManager.instance.ActivatePoolObject(deathParticleName, transform.position, true).transform;
		deathParticleRenderer = deathParticle.GetChild(0).GetComponent<SpriteRenderer>();
		deathParticle.transform.GetChild(0).transform.localPosition = new Vector3(0, 0, 0);
		
		deadParticles = deathParticle.GetChild(0).GetComponent<ParticleSystem>();
		deadParticles.Play();
		deadParticleMainModule = deadParticles.main;
		
		deathParticleRenderer.sprite = myAnimator.mySpriteRenderer.sprite;
		deathParticleRenderer.transform.localScale = myAnimator.mySpriteRenderer.transform.localScale;
		deathParticleRenderer.flipX = myAnimator.mySpriteRenderer.flipX;
		
		// Applied through the cached main module, since ParticleSystem settings are changed
		// through module structs.
		deadParticleMainModule.simulationSpeed = deadParticleSpeed;


		StartCoroutine(Explosions());



		yield return gameTime.WaitForSeconds(0.3f);



		if(finalBossVersion)
		{
			FinalBossController.instance.phaseTwo = true;
		}





		yield return gameTime.WaitForSeconds(0.3f);
	}





	/// <summary>
	/// Each iteration blinks the sprite off and on for 0.05 s each and spawns one pooled explosion
	/// at a random point inside the sprite's BoxCollider2D. That is about ten explosions per second
	/// of game time, until coroutines on this object stop.
	/// </summary>
	IEnumerator Explosions()
	{
		while(true)
		{
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.05f);
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = Helpers.instance.RandomPointInsideCollider(myAnimator.mySpriteRenderer.GetComponent<BoxCollider2D>());
		}
	}










	public SpriteRenderer overlay;
}
