/*
 * Ghoul enemy built on EnemyController. OnEnable starts AttackCycle, a looping coroutine that
 * waits out cutscenes, dashes with a -20 argument when hurt and near the player, dashes at 25
 * while more than 8 units away, circles the player while firing its Turret when far but at a
 * similar height, and otherwise runs the base AttackCoroutine. Update moves the object each frame
 * by myPhysics.delta times game delta time after collision detection, so the coroutines steer only
 * by setting delta. Small bullets and fire only play a sound and apply status unless the ghoul is
 * stunned or frozen. On death it is knocked back and launched up, and it becomes a corpse when
 * heightDelta returns to zero.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class GhoulEnemyController : EnemyController
{
	[EventRef]
	public string ghoulVoices;

	public bool dontCheckForWalls;

	public Transform armPivot;

	public SpriteAnimator armAnimator;

	/// <summary>
	/// Fetched on each enable; fires during circling and is stopped in StopAllStatus.
	/// </summary>
	private Turret myTurretComponent;

	/// <summary>
	/// Delta as set before a frame's yield; it is compared after the frame to find changes made
	/// elsewhere.
	/// </summary>
	private Vector3 previousDelta;

	public override void OnEnable()
	{
		myTurretComponent = GetComponent<Turret>();
		base.OnEnable();
		// Each enable begins with the arm hidden, hit boxes cleared and the hit flag reset, then
		// starts a new AttackCycle.
		armPivot.gameObject.SetActive(false);
		ClearAllHitBoxes();
		gotHit = false;
		StartCoroutine("AttackCycle");
	}

	public override void PlayIdleEnemyVoice()
	{
		base.PlayIdleEnemyVoice();
		AudioController.Play(ghoulVoices);
	}

	public override void AttackSound()
	{
		AudioController.Play(attackSound);
	}

	public override void Start()
	{
		base.Start();
		deflectPlayerAttacks = true;
		destroyPillars = true;
		basicMovementAnimation = "StepForward";
		// Jump speed is four times speed; for example, speed 5 gives 20.
		basicJumpSpeed = speed * 4f;
		walkDurationWhenSearchingForPlayer = 0f;
	}

	private void Update()
	{
		// Order matters: height is updated and collisions detected at the current position before
		// that position advances by delta times deltaTime. For example, delta (10,0,0) at
		// deltaTime 0.02 moves 0.2 units.
		myPhysics.SetHeightDelta(forcePointGroundCollision: false);
		myPosition = myTransform.position;
		DetectCollision(fast: true, dead, !gotHit);
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	public override IEnumerator AttackCycle()
	{
		// Hit box flags are cleared at the start of every cycle.
		myHitBox.clashable = false;
		myHitBox.defending = false;
		myHitBox.stunned = false;
		PlayIdleAnimation();
		yield return SearchingForPlayer();
		yield return null;
		while (true)
		{
			if (!dontCheckForWalls)
			{
				yield return CheckForWalls();
			}
			// Cutscene waits poll every 0.2 seconds and come again before each action, so no
			// action begins during a cutscene.
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.2f);
			}
			// Below half life and within 8 units: if a raycast reaching 4 units away from the
			// player hits something, the ghoul jumps toward the player and then dashes with -20.
			// Otherwise, below a quarter life and within 4 units, it only dashes. For example,
			// with totalLife 100, life 20 at distance 3 and no hit, it only dashes.
			if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f && GetPlayerDistance() < 8f)
			{
				if (PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, -GetPlayerDirection(), myPhysics.globalHeight, 4f).collider != null)
				{
					ApplyDirectionalAnimation("GhoulMove", GetPlayerDirection());
					yield return JumpTowards(GetPlayerDirection(), 15f, 20f, preAnimation: true);
					yield return StartCoroutine(DashCoroutine(smoke: true, -20f));
				}
				else if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.25f && GetPlayerDistance() < 4f)
				{
					yield return StartCoroutine(DashCoroutine(smoke: true, -20f));
				}
				while (PlayerInfo.cutscene)
				{
					yield return gameTime.WaitForSeconds(0.2f);
				}
			}
			// Pause before approaching: 1 second with combat assist, 0.2 seconds on Hard,
			// otherwise 0.5 seconds.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
			{
				yield return gameTime.WaitForSeconds(1.0);
			}
			else if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.2f);
			}
			else
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
			// Dashes repeatedly until within 8 units; the wall and search checks are skipped when
			// dontCheckForWalls is set.
			while (GetPlayerDistance() > 8f)
			{
				if (!dontCheckForWalls)
				{
					yield return CheckForWalls();
					yield return SearchingForPlayer();
				}
				yield return StartCoroutine(DashCoroutine(smoke: true, 25f));
			}
			PlayIdleEnemyVoice();
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.2f);
			}
			// Below half life, a -20 dash happens when within 8 units or below a quarter life.
			if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f)
			{
				if (GetPlayerDistance() < 8f)
				{
					Random.Range(0, 2);
				}
				if (GetPlayerDistance() < 8f || myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.25f)
				{
					yield return StartCoroutine(DashCoroutine(smoke: true, -20f));
				}
			}
			// More than 8 units away but within 2 height units: the ghoul circles and the loop
			// restarts without attacking.
			if (GetPlayerDistance() > 8f && PseudoSingleton<Helpers>.instance.HeightDistance(myPhysics, nearestPlayer.myCharacter.myPhysics) < 2f)
			{
				while (PlayerInfo.cutscene)
				{
					yield return gameTime.WaitForSeconds(0.2f);
				}
				yield return StartCoroutine(CirclePlayer());
				continue;
			}
			if (!dontCheckForWalls)
			{
				while (PlayerInfo.cutscene)
				{
					yield return gameTime.WaitForSeconds(0.2f);
				}
				yield return CheckForWalls();
				yield return SearchingForPlayer();
			}
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.2f);
			}
			yield return StartCoroutine(AttackCoroutine());
		}
	}

	public override void GotHit(Atributes hitObject)
	{
		// Unless stunned or frozen, small bullets and fire only play a hit sound and check status;
		// base.GotHit is skipped.
		if ((hitObject.myType == HitObjectType.SmallBullet || hitObject.myType == HitObjectType.Fire) && !myHitBox.stunned && !frozen)
		{
			GotHitSound(hitObject);
			CheckSpecialStatus(hitObject);
		}
		else
		{
			base.GotHit(hitObject);
		}
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		// The same hits cause no bounce-back under the same conditions.
		if ((hitObject.myType == HitObjectType.SmallBullet || hitObject.myType == HitObjectType.Fire) && !myHitBox.stunned && !frozen)
		{
			return;
		}
		base.GotHitBounceBack(hitObject);
		// The trail is stopped after a bounce-back.
		if (currentTrail)
		{
			currentTrail.Stop(myPhysics);
		}
	}

	public override void StopAllStatus()
	{
		// Turret coroutines, the arm and sprite rotation are all stopped before the base status
		// reset.
		myTurretComponent.StopAllCoroutines();
		armPivot.gameObject.SetActive(false);
		spriteRotationAxis.enabled = false;
		base.StopAllStatus();
	}

	public override IEnumerator CircleAroundWallException(ElevatedGround targetGround)
	{
		// The wall case circles without firing.
		yield return CirclePlayer(fire: false);
	}

	private IEnumerator CirclePlayer(bool fire = true)
	{
		followPlayer = false;
		int circleDirection = 1;
		// The circling direction is picked 50/50.
		if (Random.Range(0, 2) == 1)
		{
			circleDirection = -1;
		}
		TopdownPhysics nearestPlayerObject = GetNearestPlayer().myCharacter.myPhysics;
		// Circling lasts 1 second of game time.
		float circleTime = 1f;
		if (fire)
		{
			myTurretComponent.overallTarget = nearestPlayerObject.myTransform;
			myTurretComponent.PlayBulletArray();
		}
		// Delta is perpendicular to the line toward the player's ground position; circleDirection
		// picks the side.
		myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, nearestPlayerObject.GetCharacterGroundPosition(), circleDirection);
		ApplyDirectionalAnimation("GhoulMove", myPhysics.delta.normalized);
		PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(enable: true, myPhysics).GetComponent<DynamicSmokeObject>()
			.PlaySmoke(Helpers.Get8AxisDirection(myPhysics.delta.normalized));
		Vector3 playerDirection = GetPlayerDirection();
		// The arm is flipped when the player is to the left and drawn behind the body when the
		// player is above.
		if (playerDirection.x < 0f)
		{
			armAnimator.SetFlipY(status: true);
		}
		else
		{
			armAnimator.SetFlipY(status: false);
		}
		if (playerDirection.y > 0f)
		{
			armAnimator.mySpriteRenderer.sortingOrder = -1;
		}
		else
		{
			armAnimator.mySpriteRenderer.sortingOrder = 1;
		}
		if (currentTrail)
		{
			currentTrail.Stop(myPhysics);
		}
		// A red trail follows the rotation axis while circling.
		currentTrail = TrailController.trailPool.activateObject(enable: true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, 0.5f, Color.red, 0.75f, 0f, myPhysics);
		if (fire)
		{
			armPivot.gameObject.SetActive(true);
		}
		while (circleTime > 0f)
		{
			playerDirection = GetPlayerDirection();
			// The arm angle comes from atan2; a player direction of (0,1) gives 90 degrees.
			armPivot.eulerAngles = Vector3.forward * Mathf.Atan2(playerDirection.y, playerDirection.x) * Mathf.Rad2Deg;
			myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, nearestPlayerObject.GetCharacterGroundPosition(), circleDirection);
			// Circling speed is held at 10 units per second.
			myPhysics.delta = myPhysics.delta.normalized * 10f;
			previousDelta = myPhysics.delta;
			circleTime -= gameTime.deltaTime;
			ApplyDirectionalAnimation("GhoulMove", myPhysics.delta.normalized, forceApply: false);
			yield return null;
			// If delta differs after the frame, something else changed it, so the circling
			// direction is reversed.
			if (myPhysics.delta != previousDelta)
			{
				circleDirection *= -1;
			}
		}
		armPivot.gameObject.SetActive(false);
		if (currentTrail)
		{
			currentTrail.Stop(myPhysics);
		}
		// Stops, plays idle for 0.2 seconds, then follows the player again.
		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation();
		yield return gameTime.WaitForSeconds(0.2f);
		followPlayer = true;
	}

	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		// A running delta tween is killed so it does not overwrite the knockback.
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		myAnimator.PlayAnimationLoop("GotHit");
		// Knockback at speed 10, with direction by hit type: a bullet's movement, a destructible
		// object's delta, away from an explosion, the attacking character's facing, otherwise away
		// from the hit's owner.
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
		else if (hitObject.myOwner.GetComponent<BasicCharacterController>())
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10f;
		}
		else
		{
			myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
		}
		if (currentTrail)
		{
			currentTrail.Stop(myPhysics);
		}
		currentTrail = TrailController.trailPool.activateObject(enable: true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, 0.25f, Color.red, 0.75f, 0f, myPhysics);
		// Launched upward; the loop waits until the physics brings heightDelta back to exactly
		// zero.
		myPhysics.heightDelta = 15f;
		spriteRotationAxis.enabled = true;
		while (myPhysics.heightDelta != 0f)
		{
			yield return null;
		}
		if (currentTrail)
		{
			currentTrail.Stop(myPhysics);
		}
		// After landing: blood, corpse state, then the hit box's Morte.
		PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);
		SetCorpse();
		myHitBox.Morte();
	}
}
