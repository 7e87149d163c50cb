/*
 * Drives a jumping shark enemy. AttackCycle loops forever: it hops toward or away from the nearest
 * player depending on distance, difficulty and coin flips, then makes two attacks unless an
 * AquariumBoss shock object is active. Falling into a hole while healthy sends it underwater,
 * where it swims toward the player and leaps back out instead of dying. The firstParry flag splits
 * parries into two stages: the first triggers a counterattack and the second stuns it. Hits only
 * deal base damage while it is stunned or frozen, and Update moves it by the physics delta each
 * frame.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SharkEnemyController : EnemyController
{
	/// <summary>
	/// The cycle is started by name so that ParriedCoroutine can stop it with
	/// StopCoroutine("AttackCycle") and restart it.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		ClearAllHitBoxes();
		this.gotHit = false;
		base.StartCoroutine("AttackCycle");
	}

	public override void DeathByHole()
	{
		// It dies normally only when life is used up, it is stunned or frozen, or the ground it
		// stands on is itself a hole. In every other case it escapes underwater.
		if (this.myHitBox.myAtributes.life <= 0 || this.myHitBox.stunned || this.frozen || myPhysics.currentElevatedGround.hole)
		{
			base.DeathByHole();
		}
		else
		{
			this.underwater = true;
			// Stops AttackCycle and any jump in progress, so Underwater alone drives movement and
			// animation.
			base.StopAllCoroutines();
			base.StartCoroutine("Underwater");
		}
	}

	/// <summary>
	/// Lasts about two seconds before the leap: one second holding still while facing the player,
	/// then one second swimming toward them at 3 units per second. The shadow stays hidden the
	/// whole time.
	/// </summary>
	private IEnumerator Underwater()
	{
		StopAllStatus();
		this.myPhysics.shadowSprite.gameObject.SetActive(false);
		this.myAnimator.StopAllAnimations();
		this.myAnimator.PlayAnimationLoop("Swim");
		FaceNearestPlayer();
		this.myPhysics.delta = Vector3.zero;
		yield return gameTime.WaitForSeconds(1.0);
		FaceNearestPlayer();
		this.myPhysics.delta = GetPlayerDirection() * 3f;
		yield return gameTime.WaitForSeconds(1.0);
		// Cleared before the leap so that hits land again in mid-air. Landing clears it as well.
		this.underwater = false;
		this.myPhysics.shadowSprite.gameObject.SetActive(true);
		// The jump out passes 20 as its second distance argument, where the cycle's jumps pass 18.
		// AttackCycle resumes only after this jump finishes.
		yield return JumpTowards(GetPlayerDirection(), 15f, 20f, true, false, true, false);
		base.StartCoroutine("AttackCycle");
	}

	public override void Landing(float value)
	{
		// Any landing ends the underwater immunity, including one that ends a normal jump.
		this.underwater = false;
		base.Landing(value);
	}

	public override void PlayJumpSound()
	{
		AudioController.Play(this.bossJumping, 1f, 1f);
	}

	public override void PlayLandingSound()
	{
		AudioController.Play(this.bossLanding, 1f, 1f);
	}

	public override void PlayIdleEnemyVoice()
	{
		// The boss voice is layered over the base idle voice. AttackSound reuses this, so every
		// attack plays both voices.
		base.PlayIdleEnemyVoice();
		AudioController.Play(this.bossVoice, 1f, 1f);
	}

	public override void AttackSound()
	{
		PlayIdleEnemyVoice();
		AudioController.Play(this.attackSound, 1f, 1f);
	}

	public override void PrepareAttackSound()
	{
		AudioController.Play(this.enemyPrepareAttackSound, 1f, 1f);
	}

	public override void FacePoint(Vector3 target)
	{
		base.FacePoint(target);
		// Inverts whatever flipX the base FacePoint chose, so this sprite is always mirrored
		// relative to the base result.
		this.myAnimator.mySpriteRenderer.flipX = !this.myAnimator.mySpriteRenderer.flipX;
	}

	public override void Start()
	{
		base.Start();
		this.deflectPlayerAttacks = true;
		this.destroyPillars = true;
		basicIdleAnimation = "Idle";
		basicMovementAnimation = "Jump";
		prepareJumpAnimation = "BeginJump";
		basicJumpingAnimation = "Jump";
		landingAnimation = "EndJump";
		// The jump speed comes from the base speed, so a speed of 2 gives 8.
		basicJumpSpeed = this.speed * 4f;
	}

	private void Update()
	{
		// Order per frame: update the height, detect collisions from the current position, then
		// move by delta. A delta of (3,0,0) with a deltaTime of 0.02 moves it 0.06 units.
		this.myPhysics.SetHeightDelta(false);
		this.myPosition = this.myTransform.position;
		if (this.dead)
		{
			DetectCollision(true, true, false, false);
		}
		else
		{
			// While alive, the third collision flag is on only when it is not stunned.
			DetectCollision(true, false, !this.myHitBox.stunned, false);
		}
		this.myPosition += this.myPhysics.delta * gameTime.deltaTime;
		this.myTransform.position = this.myPosition;
	}

	public override IEnumerator AttackCycle()
	{
		// Resets the parry and defense flags on every (re)start. The yield below pushes the first
		// decision to the next frame.
		this.firstParry = false;
		this.myHitBox.clashable = false;
		this.myHitBox.defending = false;
		this.myHitBox.stunned = false;
		yield return null;
		for (;;)
		{
			FaceNearestPlayer();
			PlayIdleAnimation();
			// On Hard the opening pause is 0.2 s instead of 1 s.
			if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.2);
			}
			else
			{
				yield return gameTime.WaitForSeconds(1.0);
			}
			// Nothing happens during a cutscene. The loop polls every half second.
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
			if (GetPlayerDistance() < 8f)
			{
				FaceNearestPlayer();
				yield return gameTime.WaitForSeconds(0.1);
				// The ray is cast 8 units away from the player. If it hits something, there is an
				// obstacle behind, so the shark jumps past the player and then jumps back.
				RaycastHit2D raycastHit2D = Helpers.instance.WorldRaycast(this.myTransform.position, -GetPlayerDirection(), this.myPhysics.globalHeight, 8f, false, null, false, false, false, false);
				if (raycastHit2D.collider != null)
				{
					this.targetJumpPoint = this.myTransform.position + GetPlayerDirection() * 9.75f;
					// Every jump is skipped when its target point fails ValidJumpPoint.
					if (ValidJumpPoint(this.targetJumpPoint))
					{
						yield return JumpTowards(GetPlayerDirection(), 15f, 18f, true, false, true, false);
					}
					FaceNearestPlayer();
					Vector3 retreatDirection = -GetPlayerDirection();
					// Shrinks the vertical part of the retreat before normalizing. For example,
					// (0.6, 0.8) becomes (0.6, 0.16), which is about (0.966, 0.258), so the
					// retreat runs mostly sideways.
					retreatDirection.y *= 0.2f;
					retreatDirection = retreatDirection.normalized;
					this.targetJumpPoint = this.myTransform.position + retreatDirection * 9.75f;
					if (ValidJumpPoint(this.targetJumpPoint))
					{
						yield return JumpTowards(retreatDirection, 15f, 18f, true, false, true, false);
					}
				}
			}
			// A player more than 10 units away draws an 11-unit jump toward them.
			if (GetPlayerDistance() > 10f)
			{
				FaceNearestPlayer();
				this.targetJumpPoint = this.myTransform.position + GetPlayerDirection() * 11f;
				if (ValidJumpPoint(this.targetJumpPoint))
				{
					yield return JumpTowards(GetPlayerDirection(), 15f, 18f, true, false, true, false);
				}
			}
			// A 50% extra hop that happens only off Hard. The next 50% hop can happen on any
			// difficulty.
			if (UnityEngine.Random.Range(0, 2) == 0 && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
			{
				FaceNearestPlayer();
				this.targetJumpPoint = this.myTransform.position + GetPlayerDirection() * 9.75f;
				if (ValidJumpPoint(this.targetJumpPoint))
				{
					yield return JumpTowards(GetPlayerDirection(), 15f, 18f, true, false, true, false);
				}
				PlayIdleAnimation();
			}
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				FaceNearestPlayer();
				this.targetJumpPoint = this.myTransform.position + GetPlayerDirection() * 11f;
				if (ValidJumpPoint(this.targetJumpPoint))
				{
					yield return JumpTowards(GetPlayerDirection(), 15f, 18f, true, false, true, false);
				}
				PlayIdleAnimation();
			}
			PlayIdleAnimation();
			if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
			else
			{
				yield return gameTime.WaitForSeconds(0.1);
			}
			if (UnityEngine.Random.Range(0, 2) == 0 && Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
			{
				FaceNearestPlayer();
				yield return gameTime.WaitForSeconds(0.5);
			}
			// A missing AquariumBoss instance also allows the attack. The check is repeated before
			// the second attack because the shock object can appear while the first attack is
			// running.
			if (!AquariumBoss.instance || !AquariumBoss.instance.shockObject.gameObject.activeInHierarchy)
			{
				yield return base.StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 26f, 0.6f, 0.2f, 0.3f, 1, true, 0f, false, true, true));
			}
			if (!AquariumBoss.instance || !AquariumBoss.instance.shockObject.gameObject.activeInHierarchy)
			{
				yield return base.StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 26f, 0.6f, 0.2f, 0.6f, 2, true, 0f, false, true, true));
			}
		}
	}

	public override void GotParried(BasicCharacterCollider hitObject)
	{
		// Records which collider parried. Clashed clears it.
		this.lastParryPlayer = hitObject;
		base.GotParried(hitObject);
	}

	/// <summary>
	/// The animation name gets "BACK" appended when the facing y is above backAnimationValue.
	/// </summary>
	public override IEnumerator ParriedCoroutine()
	{
		string nextAnimation = "AttackFail";
		if (this.facingDirection.y > this.backAnimationValue)
		{
			nextAnimation += "BACK";
		}
		if (!this.firstParry)
		{
			// First parry: the shark is not stunned. Its motion brakes to zero over 0.125 s, it
			// plays the fail animation and counterattacks, then it restarts AttackCycle.
			this.myHitBox.stunned = false;
			this.firstParry = true;
			// Each new delta tween kills the previous one so that two tweens never write
			// myPhysics.delta at the same time.
			if (this.deltaTween != null)
			{
				this.deltaTween.Kill(false);
			}
			this.deltaTween = DOTween.To(() => this.myPhysics.delta, x => this.myPhysics.delta = x, Vector3.zero, 0.125f).SetEase(Ease.OutSine);
			yield return gameTime.WaitForSeconds(0.06);
			this.myAnimator.StopAllAnimations();
			yield return myAnimator.PlayAnimation(nextAnimation, 1, 0, 1f, false, false);
			yield return base.StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 30f, 0.6f, 0.3f, 0.8f, 2, true, 0f, false, true, true));
			this.firstParry = false;
			// Stopping before starting keeps only one AttackCycle running.
			base.StopCoroutine("AttackCycle");
			base.StartCoroutine("AttackCycle");
		}
		else
		{
			// Second parry in a row: the shark is stunned and firstParry resets, so the next parry
			// starts again at the first stage.
			this.myHitBox.stunned = true;
			this.firstParry = false;
			if (GymMinigame.instance != null)
			{
				GymMinigame.instance.SharkCriticalHit();
			}
			if (this.deltaTween != null)
			{
				this.deltaTween.Kill(false);
			}
			this.deltaTween = DOTween.To(() => this.myPhysics.delta, x => this.myPhysics.delta = x, Vector3.zero, 2.25f).SetEase(Ease.OutSine);
			yield return gameTime.WaitForSeconds(0.06);
			this.myAnimator.StopAllAnimations();
			// The animation runs as its own coroutine, so the pushback below starts at 0.225 s
			// without waiting for it to finish.
			base.StartCoroutine(myAnimator.PlayAnimation(nextAnimation, 1, 0, 1f, false, false));
			yield return gameTime.WaitForSeconds(0.225);
			if (this.deltaTween != null)
			{
				this.deltaTween.Kill(false);
			}
			// Pushes the shark backward against its facing at 20 units per second, decaying to
			// zero over 0.15 s.
			this.myPhysics.delta = -this.facingDirection.normalized;
			this.myPhysics.delta *= 20f;
			if (this.deltaTween != null)
			{
				this.deltaTween.Kill(false);
			}
			this.deltaTween = DOTween.To(() => this.myPhysics.delta, x => this.myPhysics.delta = x, Vector3.zero, 0.15f).SetEase(Ease.OutSine);
			nextAnimation = "RollFail";
			if (this.facingDirection.y > this.backAnimationValue)
			{
				nextAnimation += "BACK";
			}
			this.myAnimator.StopAllAnimations();
			yield return myAnimator.PlayAnimation(nextAnimation, 1, 0, 1f, false, false);
			if (this.currentTrail != null)
			{
				this.currentTrail.Stop(this.myPhysics, false);
			}
			// ParryStun takes over after the roll animation ends.
			base.StartCoroutine("ParryStun");
		}
		yield break;
	}

	public override void Clashed(Atributes hitObject)
	{
		this.lastParryPlayer = null;
		this.firstParry = false;
		base.Clashed(hitObject);
	}

	public override IEnumerator ClashedCoroutine()
	{
		this.lastParryPlayer = null;
		this.firstParry = false;
		// Because firstParry was just cleared, a clash always takes the first-parry branch: it
		// brakes, counterattacks and restarts the cycle.
		yield return ParriedCoroutine();
		yield break;
	}

	public override void ParriedHitAnimation()
	{
		this.myAnimator.PlayAnimationLoop("RollFail");
	}

	public override void GotHit(Atributes hitObject)
	{
		// A dead shark ignores hits completely. Otherwise the hit sound always plays, even
		// underwater.
		if (this.dead)
		{
			return;
		}
		GotHitSound(hitObject);
		if (this.underwater)
		{
			return;
		}
		// Base damage only while stunned or frozen. CheckSpecialStatus runs for every hit that
		// reaches this point.
		if (this.myHitBox.stunned || this.frozen)
		{
			base.GotHit(hitObject);
		}
		CheckSpecialStatus(hitObject);
	}

	/// <summary>
	/// Knockback uses the same gating as GotHit, and it also stops any active trail.
	/// </summary>
	public override void GotHitBounceBack(Atributes hitObject)
	{
		if (this.underwater)
		{
			return;
		}
		if (this.myHitBox.stunned || this.frozen)
		{
			base.GotHitBounceBack(hitObject);
			if (this.currentTrail != null)
			{
				this.currentTrail.Stop(this.myPhysics, false);
			}
		}
	}

	public override void StopAllStatus()
	{
		this.spriteRotationAxis.enabled = false;
		base.StopAllStatus();
	}

	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		// The knockback speed is 10. Its direction follows the bullet's movement, the object's
		// delta, away from an explosion, the attacking character's facing, or otherwise away from
		// the owner.
		if (this.deltaTween != null)
		{
			this.deltaTween.Kill(false);
		}
		this.myAnimator.PlayAnimationOnce("RollFail");
		if (hitObject.myType == HitObjectType.SmallBullet)
		{
			this.myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10f;
		}
		else if (hitObject.myType == HitObjectType.DestructableObject)
		{
			this.myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10f;
		}
		else if (hitObject.myType == HitObjectType.Explosion)
		{
			this.myPhysics.delta = (this.myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
		}
		else if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
		{
			this.myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10f;
		}
		else
		{
			this.myPhysics.delta = (this.myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
		}
		myPhysics.heightDelta = 15f;
		// Launches it with a height delta of 15, then waits each frame until the height delta
		// returns to zero.
		while (this.myPhysics.heightDelta != 0f)
		{
			yield return null;
		}
		PseudoSingleton<BloodFXPool>.instance.ApplyBlood(this.myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor, false, false, false);
		this.myPhysics.delta = Vector3.zero;
		// Nine blink cycles of 0.1 s each, about 0.9 s in all. Each cycle spawns an explosion at a
		// random point inside the hit box, raised by the current height.
		int i = 0;
		while (i < 9)
		{
			this.myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.05f);
			this.myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.05f);
			i++;
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = Helpers.instance.RandomPointInsideCollider(this.myHitBox.GetComponent<BoxCollider2D>()) + Vector3.up * myPhysics.globalHeight;
		}
		// Runs only after blinking ends: the shark becomes a corpse and its hit box is finalized.
		base.SetCorpse(false);
		this.myHitBox.Morte(false, true);
		yield break;
	}

	[FMODUnity.EventRef]
	public string bossJumping;

	[FMODUnity.EventRef]
	public string bossLanding;

	/// <summary>
	/// Set by DeathByHole and cleared by Underwater and Landing. While it is set, GotHit and
	/// GotHitBounceBack do nothing beyond the hit sound.
	/// </summary>
	public bool underwater;

	[FMODUnity.EventRef]
	public string bossVoice;

	/// <summary>
	/// True from the first parry until its counterattack finishes or a second parry lands.
	/// </summary>
	private bool firstParry;

	/// <summary>
	/// A scratch target that is checked with ValidJumpPoint before each jump.
	/// </summary>
	private Vector3 targetJumpPoint;

	private BasicCharacterCollider lastParryPlayer;

	private Vector3 previousDelta;
}
