/*
 * An enemy that keeps its distance from the nearest player and shoots at them. OnEnable starts the
 * AttackCycle coroutine, which can check for walls and search for the player, then backs away
 * inside 8 units or circles the player beyond that. Between moves it fires a wind-up-and-burst
 * volley when the player is more than 4 units away. The coroutines steer only by setting
 * myPhysics.delta, which Update applies every frame scaled by gameTime.deltaTime. Cutscenes zero
 * that delta, and on death the body is launched upward and becomes a corpse once its height
 * settles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SlugEnemy : EnemyController
{
	public bool dontCheckForWalls;

	public bool dontAttackBehaviour;

	[FMODUnity.EventRef]
	public string basicSlugVoice;

	public bool dontSearchForPlayer;

	public Transform armPivot;

	public SpriteAnimator armAnimator;

	public Turret myTurretComponent;

	private Vector3 previousDelta;

	public bool staticEnemy;

	public Transform frontArmPosition;

	public Transform backArmPosition;

	public Transform turretBulletOrigin;

	[FMODUnity.EventRef]
	public string preFireSound;

	public override void OnEnable()
	{
		base.OnEnable();
		// Clears any tilt left from DeathAnimation, which is the only code here that turns this
		// rotation axis on.
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;

		armPivot.gameObject.SetActive(false);

		StartCoroutine("AttackCycle");
		// FireCoroutine tints both sprites red during its wind-up and only restores white when it
		// reaches its shots, so an interrupted volley could leave the tint behind.
		myAnimator.mySpriteRenderer.color = Color.white;
		armAnimator.mySpriteRenderer.color = Color.white;
	}

	public override void PlayIdleEnemyVoice()
	{
		base.PlayIdleEnemyVoice();
		AudioController.Play(basicSlugVoice, 1f, 1f);
	}

	public override void Start()
	{
		base.Start();

		deflectPlayerAttacks = false;

		basicIdleAnimation = "Idle";
		basicMovementAnimation = "Walk";
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";

		maxJumpDistance = 2f;

		// Slowly jumps if movement speed is very slow, or jumps quickly if speed is high
		if(speed < 2f)
		{
			// For example, speed 1.5 gives a jump speed of 6 and a search speed of 3, while speed
			// 3 leaves both at 3.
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

		// Chasing runs only while followPlayer is true, and AttackCycle and its helpers all set it
		// to false. When chasing, delta points along facingDirection at full speed.
		if(followPlayer && !gotHit && !myHitBox.stunned && !dead)
		{
			if(nearestPlayer == null || PlayerInfo.cutscene)
			{
				myPhysics.delta = Vector3.zero;
			}
			else
			{
				FaceNearestPlayer();
				myPhysics.delta = facingDirection * speed;
			}
		}

		// Collision is handled before the position advances by delta times the frame's game time.
		DetectCollision(true, dead, !gotHit, false);
		myPosition += myPhysics.delta * gameTime.deltaTime;

		myTransform.position = myPosition;
	}

	public override IEnumerator AttackCycle()
	{
		followPlayer = false;

		PlayIdleAnimation();

		if(dontSearchForPlayer == false)
		{
			yield return SearchingForPlayer();
		}

		// Random.value adds a delay of 0 to 1 s before the first move.
		yield return gameTime.WaitForSeconds(Random.value);

		FaceNearestPlayer();

		while(true)
		{
			// Horizontal movement (default behaviour)
			if(staticEnemy == false)
			{
				if(dontCheckForWalls == false)
				{
					yield return CheckForWalls(false);
					yield return SearchingForPlayer();
				}

				while(PlayerInfo.cutscene)
				{
					myPhysics.delta = Vector3.zero;
					yield return gameTime.WaitForSeconds(0.2f);
				}

				// Inside 8 units it backs away for one second; otherwise it sidesteps around the
				// player for one second and may search again.
				if(GetPlayerDistance() < 8f)
				{
					yield return EscapeFromPlayer();
				}
				else
				{
					yield return CirclePlayer();

					if(dontSearchForPlayer == false)
					{
						yield return SearchingForPlayer();
					}
				}
			}

			while(PlayerInfo.cutscene)
			{
				myPhysics.delta = Vector3.zero;
				yield return gameTime.WaitForSeconds(0.2f);
			}

			// A static enemy always pauses here before firing. A moving one pauses only when it is
			// still more than 8 units from the player.
			if(GetPlayerDistance() > 8f || staticEnemy == true)
			{
				FaceNearestPlayer();

				myPhysics.delta = Vector3.zero;
				myAnimator.PlayAnimationLoop("Idle");

				if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
				{
					yield return gameTime.WaitForSeconds(0.2f);
				}
				else
				{
					yield return gameTime.WaitForSeconds(1);
				}

			}

			while(PlayerInfo.cutscene)
			{
				myPhysics.delta = Vector3.zero;
				yield return gameTime.WaitForSeconds(0.2f);
			}

			// Beyond 4 units it fires, under 4 it backs away, and at exactly 4 it does neither.
			if(PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() > 4f)
			{
				yield return FireCoroutine();
			}
			else if(PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 4f)
			{
				yield return EscapeFromPlayer();
			}

			while(PlayerInfo.cutscene)
			{
				myPhysics.delta = Vector3.zero;
				yield return gameTime.WaitForSeconds(0.2f);
			}

			FaceNearestPlayer();

			myPhysics.delta = Vector3.zero;
			myAnimator.PlayAnimationLoop("Idle");

			if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.15f);
			}
			else
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
		}
	}

	public override void FacePoint(Vector3 target)
	{
		base.FacePoint(target);
		// Inverts whatever flip the base method chose, so this sprite's horizontal facing is the
		// reverse of the base convention.
		myAnimator.mySpriteRenderer.flipX = !myAnimator.mySpriteRenderer.flipX;
	}

	public override void FaceWalkingDirection()
	{
		base.FaceWalkingDirection();
		myAnimator.mySpriteRenderer.flipX = !myAnimator.mySpriteRenderer.flipX;
	}

	private IEnumerator CirclePlayer()
	{
		followPlayer = false;

		int circleDirection = 1;

		// Picks the clockwise or counterclockwise side with equal odds.
		if(Random.Range(0, 2) == 1) circleDirection = -1;

		TopdownPhysics currentPlayer	= GetNearestPlayer().myCharacter.myPhysics;

		FacePoint(currentPlayer.transform.position);

		myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
		myAnimator.PlayAnimationLoop("Walk");

		GetPlayerDirection();

		for(float circleTime = 1f; circleTime > 0; circleTime -= gameTime.deltaTime)
		{
			GetPlayerDirection();
			// The perpendicular to the line toward the player's ground position is rebuilt every
			// frame, so the path curves around the player at constant speed.
			myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
			myPhysics.delta = myPhysics.delta.normalized * speed;

			previousDelta = myPhysics.delta;

			yield return null;

			// If delta was changed by something else during the frame, the circling direction is
			// reversed.
			if(myPhysics.delta != previousDelta)
			{
				circleDirection = circleDirection * -1;
			}
		}

		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation();
	}

	private IEnumerator EscapeFromPlayer()
	{
		followPlayer = false;

		Random.Range(0, 2);

		TopdownPhysics currentPlayer	= GetNearestPlayer().myCharacter.myPhysics;

		FacePoint(currentPlayer.transform.position);

		myAnimator.PlayAnimationLoop("Walk");

		for(float walkTime = 1f; walkTime > 0; walkTime -= gameTime.deltaTime)
		{
			// Moves directly away from the player each frame for one second of game time.
			myPhysics.delta = -GetPlayerDirection();
			myPhysics.delta = myPhysics.delta.normalized * speed;

			yield return null;
		}

		myPhysics.delta = Vector3.zero;
		PlayIdleAnimation();
	}

	public IEnumerator FireCoroutine()
	{
		armPivot.gameObject.SetActive(true);

		// Twelve passes run from -3 through 8. Passes -3 to 6 are a 0.5 s wind-up of 0.05 s steps,
		// and passes 7 and 8 each fire one bullet 0.125 s apart. The target is re-aimed on every
		// pass.
		for(int i = -3; i < 9; i++)
		{
			TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
			
			Vector3 playerDirection = GetPlayerDirection();

			FacePoint(currentPlayer.transform.position);

			// Facing up by more than 0.25 uses the back firing animation and the back arm
			// position. Facing right mirrors the arm's x position.
			if(facingDirection.y >  0.25f)
			{
				myAnimator.PlayAnimationOnce("FireBACK");

				if(facingDirection.x < 0)
				{
					armAnimator.transform.localPosition = backArmPosition.localPosition;
				}
				else
				{
					armAnimator.transform.localPosition = new Vector3(-backArmPosition.localPosition.x, frontArmPosition.localPosition.y, 0f);
				}
			}
			else
			{
				myAnimator.PlayAnimationOnce("Fire");

				if(facingDirection.x < 0)
				{
					armAnimator.transform.localPosition = frontArmPosition.localPosition; 
				}
				else
				{
					armAnimator.transform.localPosition = new Vector3(-frontArmPosition.localPosition.x, frontArmPosition.localPosition.y, 0f);
				}
			}

			// The arm is rotated to the angle toward the player, so direction (0, 1) gives 90
			// degrees.
			armPivot.eulerAngles = Vector3.forward * (Mathf.Atan2(playerDirection.y, playerDirection.x) * Mathf.Rad2Deg);

			if(playerDirection.x > 0)
			{
				armAnimator.transform.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				armAnimator.transform.localScale = new Vector3(-1, 1, 1);
			}

			if(playerDirection.x < 0)
			{
				// Flipping vertically when the player is to the left keeps the arm sprite upright
				// once its rotation passes 90 degrees.
				armAnimator.SetFlipY(true);
			}
			else
			{
				armAnimator.SetFlipY(false);
			}

			armAnimator.PlayAnimationOnce("Fire");

			myTurretComponent.bulletPatterns[0].followPlayer = false;
			myTurretComponent.bulletPatterns[0].target = currentPlayer.transform;

			if(i > 6)
			{
				myAnimator.mySpriteRenderer.color = Color.white;
				armAnimator.mySpriteRenderer.color = Color.white;

				// Each bullet starts one unit below the arm's world position.
				turretBulletOrigin.position = armAnimator.transform.position - Vector3.up;
				myTurretComponent.SpawnBullet(myTurretComponent.bulletPatterns[0]);

				yield return gameTime.WaitForSeconds(0.125);
			}
			else
			{
				yield return gameTime.WaitForSeconds(0.05f);

				if(i == 1)
				{
					// The red tint marks the last part of the wind-up and lasts until the first
					// shot resets it.
					myAnimator.mySpriteRenderer.color = Color.red;
					armAnimator.mySpriteRenderer.color = Color.red;
				}

				if(i >= 1)
				{
					// The pre-fire sound plays on passes 1, 3 and 5.
					if(i % 2 == 1)
					{
						AudioController.Play(preFireSound, 1f, 1f);
					}
				}
			}
		}

		yield return gameTime.WaitForSeconds(0.2f);
		
		armPivot.gameObject.SetActive(false);
	}

	public override void GotHit(Atributes hitObject)
	{
		// Dog hits only play the hit sound and skip all base damage handling.
		if(hitObject.isDog)
		{
			GotHitSound(hitObject);
			return;
		}

		base.GotHit(hitObject);
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		if(hitObject.isDog)
		{
			return;
		}

		// Hides the arm in case the hit lands mid-volley, then stops any trail already running.
		armPivot.gameObject.SetActive(false);

		if(currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}

		base.GotHitBounceBack(hitObject);
	}

	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		deltaTween?.Kill();

		myAnimator.PlayAnimationLoop("GotHit");

		// Knockback is always 10 units long. It follows the destructible object's own motion, the
		// hitting character's direction, or the line away from the hit's owner, in that order.
		if(hitObject.myType == HitObjectType.DestructableObject)
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10; 
		}
		else if(hitObject.myOwner.GetComponent<BasicCharacterController>() != null) 
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10;
		}
		else
		{
			myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;
		}

		if(currentTrail!= null)
		{
			currentTrail.Stop(myPhysics);
		}

		currentTrail = TrailController.trailPool.activateObject()
			.GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1f, Color.gray, 0.33f, 0, myPhysics);

		// The body is launched upward and spins on the rotation axis. The loop waits until
		// heightDelta is exactly 0 again before leaving blood and a corpse.
		myPhysics.heightDelta = 15;
		spriteRotationAxis.enabled = true;

		while(myPhysics.heightDelta != 0)
		{
			yield return null;
		}

		PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);

		if(currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}

		SetCorpse();
		myHitBox.Morte(false);
	}
}
