/*
 * Drives an enemy that walks straight at the nearest player each frame while a looping coroutine
 * decides when to pause, check for walls, search and lunge with an attack. OnEnable starts
 * AttackCycle, and Update turns the shared followPlayer flag into velocity and moves the
 * transform. The clash and death coroutines take over the motion. The non-attacking clash path
 * restarts AttackCycle when it ends. Boolean fields select variants: dontAttackBehaviour gives a
 * clashable walker with fixed knockback, and miniDarkMonster adds waits tied to the final boss
 * area and the escape cutscene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpiderEnemy : EnemyController
{
	public bool miniDarkMonster;

	public GameObject myParticles;

	public FinalBoss2Controller myFinalBoss2Controller;

	public bool dontAttackBehaviour;

	[FMODUnity.EventRefAttribute]
	public string basicSpiderVoice;

	public bool dontCheckForWalls;

	public bool dontRegisterAttack;

	public override void OnEnable()
	{
		base.OnEnable();
		// DeathAnimation enables and tilts the rotation axis, so it is zeroed and disabled here to
		// start upright.
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		StartCoroutine("AttackCycle");
		if (myParticles != null)
		{
			// Detaching the particles keeps them in place instead of following this transform, and
			// DeathAnimation later hands them to their DisableAfter component.
			myParticles.transform.parent = null;
		}
	}

	public override void PlayIdleEnemyVoice()
	{
		base.PlayIdleEnemyVoice();
		AudioController.Play(basicSpiderVoice, 1f, 1f);
	}

	public override void Start()
	{
		base.Start();
		deflectPlayerAttacks = false;
		basicMovementAnimation = "Walk";
		basicIdleAnimation = "Idle";
		basicJumpingAnimation = "Idle";
		prepareJumpAnimation = "";
		landingAnimation = "";
		walkDurationWhenSearchingForPlayer = 2f;
		if (dontAttackBehaviour)
		{
			bounceBackStrenght = 20f;
		}
		// Slow spiders get faster jumps and searches: speed 1.5 gives basicJumpSpeed 6 and
		// playerSearchSpeed 3, while speed 3 keeps both at 3.
		if (speed < 2f)
		{
			basicJumpSpeed = speed * 4f;
			playerSearchSpeed = speed * 2f;
		}
		else
		{
			basicJumpSpeed = speed;
			playerSearchSpeed = speed;
		}
		myPhysics.CheckCurrentGround();
		myPhysics.SetSpritesAtHeight();
	}

	private void Update()
	{
		myPhysics.SetHeightDelta();
		myPosition = myTransform.position;
		// Velocity is steered only while following and not hit, stunned or dead; otherwise delta
		// keeps whatever knockback, clash or death code set.
		if (followPlayer && !gotHit && !myHitBox.stunned && !dead)
		{
			if (nearestPlayer == null || PlayerInfo.cutscene)
			{
				myPhysics.delta = Vector3.zero;
			}
			else
			{
				FaceNearestPlayer();
				myPhysics.delta = facingDirection * speed;
			}
			if (PlayerInfo.cutscene)
			{
				myPhysics.delta = Vector3.zero;
			}
		}
		// Collision detection runs before delta is applied, and movement uses gameTime's deltaTime
		// rather than Unity's.
		DetectCollision(true, dead, !gotHit);
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	public override IEnumerator AttackCycle()
	{
		if (!dontAttackBehaviour)
		{
			yield return SearchingForPlayer();
		}
		followPlayer = true;
		myAnimator.PlayAnimationLoop("Walk");
		// Random.value lies in 0 to 1, so each spider starts following after its own random delay
		// of up to one second.
		yield return gameTime.WaitForSeconds(Random.value);
		FaceNearestPlayer();
		if (dontAttackBehaviour)
		{
			canJumpOverPits = false;
			attacking = true;
			myHitBox.clashable = true;
		}
		while (true)
		{
			// During a cutscene the loop only polls every half second and skips walls, searching
			// and attacks.
			if (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.5);
				continue;
			}
			if (!dontCheckForWalls)
			{
				yield return CheckForWalls(false);
			}
			if (!dontAttackBehaviour && !miniDarkMonster)
			{
				yield return SearchingForPlayer();
				myAnimator.PlayAnimationLoop("Walk");
				followPlayer = true;
			}
			// Pause before an attack: 1.5 s with combat assist or for a mini dark monster in the
			// escape cutscene with the nearest player below 3 life, 0.2 s on Hard, otherwise 1 s.
			if (Helpers.instance.GetPlayerData().combatAssist || (miniDarkMonster && RaquelBody.escapeCutscene && GetNearestPlayer().currentLife < 3))
			{
				yield return gameTime.WaitForSeconds(1.5);
			}
			else if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.2f);
			}
			else
			{
				yield return gameTime.WaitForSeconds(1.0);
			}
			// At exactly 1 life this adds another 1.5 s, so that case waits 3 s here in total.
			if (miniDarkMonster && RaquelBody.escapeCutscene && GetNearestPlayer().currentLife == 1)
			{
				yield return gameTime.WaitForSeconds(1.5);
			}
			if (miniDarkMonster && myFinalBoss2Controller != null)
			{
				// While inside the boss area the spider waits in 1-second steps, and once it is
				// out it waits one more second before going on.
				while (myFinalBoss2Controller.PointInsideMe(transform.position))
				{
					yield return gameTime.WaitForSeconds(1.0);
					if (!myFinalBoss2Controller.PointInsideMe(transform.position))
					{
						yield return gameTime.WaitForSeconds(1.0);
						break;
					}
				}
			}
			// Attacks need the boss area check to pass (no boss, or outside it and no cutscene), a
			// living player within 13 units, and attack behaviour enabled.
			if ((myFinalBoss2Controller == null || (!myFinalBoss2Controller.PointInsideMe(base.transform.position) && !PlayerInfo.cutscene)) && PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 13f && !dontAttackBehaviour)
			{
				if (miniDarkMonster && RaquelBody.escapeCutscene && GetNearestPlayer().currentLife == 1)
				{
					yield return gameTime.WaitForSeconds(1.5);
				}
				if (miniDarkMonster)
				{
					// The two calls differ only in the third argument (0.2 here, 0.4 below) and in
					// passing true where other spiders pass dontRegisterAttack.
					yield return StartCoroutine(AttackCoroutine(GetNearestPlayer().myCharacter.myPhysics, 15f, 0.2f, 0.1f, false, 26f, 0.75f, 0.5f, 0.3f, 1, true, 0f, true, true, true));
				}
				else
				{
					yield return StartCoroutine(AttackCoroutine(GetNearestPlayer().myCharacter.myPhysics, 15f, 0.4f, 0.1f, false, 26f, 0.75f, 0.5f, 0.3f, 1, true, 0f, dontRegisterAttack, true, true));
				}
				myAnimator.PlayAnimationLoop("Walk");
				followPlayer = true;
			}
			// Outside Hard difficulty, a player farther than 5 units adds half a second before the
			// next pass.
			if (GetPlayerDistance() > 5f && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
		}
	}

	/// <summary>
	/// Overridden with an immediate end, so nothing runs after the wall check.
	/// </summary>
	public override IEnumerator AfterCheckingForWalls()
	{
		yield break;
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		// The non-attacking variant is knocked back by 20 from melee, or 25 from axes; other
		// spiders keep their current strength.
		if (dontAttackBehaviour && hitObject.myType == HitObjectType.PlayerMelee)
		{
			bounceBackStrenght = 20f;
			if (hitObject.meleeWeaponClass == MeleeWeaponClass.Axe)
			{
				bounceBackStrenght = 25f;
			}
		}
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		base.GotHitBounceBack(hitObject);
	}

	public override void Clashed(Atributes hitObject)
	{
		// Clearing followPlayer stops Update from steering during the clash.
		followPlayer = false;
		base.Clashed(hitObject);
	}

	public override IEnumerator ClashedCoroutine()
	{
		// The non-attacking variant hops back at 60% speed and waits a frame so its height can
		// rise before the landing check. It stops on landing and restarts AttackCycle after 0.2 s.
		if (dontAttackBehaviour)
		{
			myPhysics.delta *= 0.6f;
			myPhysics.heightDelta = 8f;
			yield return null;
			while (myPhysics.height != 0f)
			{
				yield return null;
			}
			myPhysics.delta = Vector3.zero;
			yield return gameTime.WaitForSeconds(0.2f);
			StartCoroutine("AttackCycle");
		}
		else
		{
			yield return base.ClashedCoroutine();
		}
	}

	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		deltaTween?.Kill();
		myAnimator.PlayAnimationLoop("GotHit");
		// The knockback direction depends on the hit type, always at speed 10. An explosion, for
		// example, pushes the spider straight away from its owner.
		if (hitObject.myType == HitObjectType.SmallBullet)
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10f;
		}
		else if (hitObject.myType == HitObjectType.DestructableObject)
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10f;
		}
		else if (hitObject.myType == HitObjectType.Explosion)
		{
			myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
		}
		else if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10f;
		}
		else
		{
			myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
		}
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		currentTrail = TrailController.trailPool.activateObject(enable: true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1f, Color.gray, 0.33f, 0f, myPhysics);
		myPhysics.heightDelta = 15f;
		spriteRotationAxis.enabled = true;
		// The blood, corpse and hitbox death come only after the launch, once heightDelta reads
		// zero.
		while (myPhysics.heightDelta != 0f)
		{
			yield return null;
		}
		PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor, big: false, tween: false, force: false);
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		if (myParticles != null)
		{
			myParticles.GetComponent<DisableAfter>().enabled = true;
		}
		SetCorpse();
		myHitBox.Morte();
	}
}
