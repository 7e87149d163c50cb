/*
 * Drives a hovering enemy that drifts toward or around the nearest player and from time to time
 * fires a ground shock. OnEnable resets visuals and starts AttackCycle, which loops short movement
 * tweens on myPhysics.delta and calls FireCoroutine when a player is close. Update matches height
 * to the player and applies delta to the position each frame. The attacking flag set during the
 * shock blocks both height following and knockback. When frozen, the enemy gets gravity and normal
 * hit handling, and Landing restores zero gravity.
 */
using System;
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;

public class JellyfishEnemy : EnemyController
{
	[EventRef]
	public string groundEnergyCharge;

	[EventRef]
	public string groundEnergyFire;

	public GameObject groundEnergy;

	public GameObject shockObject;

	/// <summary>
	/// Static, so it is shared by every instance: across all jellyfish, a shock can start at most
	/// once per 1.5 seconds of Time.time.
	/// </summary>
	private static float lastGroundEnergyAttackTime;

	/// <summary>
	/// Kept across re-enables, so the random start delay in AttackCycle happens only on the first
	/// cycle of this instance.
	/// </summary>
	private bool waited;

	public BoxCollider2D myFakeHitBox;

	public override void OnEnable()
	{
		base.OnEnable();
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		StartCoroutine("AttackCycle");
		groundEnergy.gameObject.SetActive(value: false);
		shockObject.gameObject.SetActive(value: false);
		myAnimator.mySpriteRenderer.color = Color.white;
	}

	public override void Start()
	{
		base.Start();
		deflectPlayerAttacks = false;
		basicIdleAnimation = "Idle";
		basicMovementAnimation = "Idle";
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";
		maxJumpDistance = 0f;
		myPhysics.gravity = 0f;
		myPhysics.CheckCurrentGround(forceOnBiggestGround: true, deepSearch: true);
		myPhysics.SetSpritesAtHeight();
	}

	public override void Freeze()
	{
		base.Freeze();
		groundEnergy.gameObject.SetActive(value: false);
		shockObject.gameObject.SetActive(value: false);
	}

	public override void GotHit(Atributes hitObject)
	{
		// Only a frozen enemy goes through the base hit handling; otherwise a hit just plays its
		// sound and checks special status.
		if (frozen)
		{
			base.GotHit(hitObject);
		}
		else
		{
			GotHitSound(hitObject);
			CheckSpecialStatus(hitObject);
		}
	}

	public override void Landing(float value)
	{
		myPhysics.gravity = 0f;
		base.Landing(value);
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		if (frozen)
		{
			// Gravity is turned on so the frozen body can fall; Landing sets it back to zero.
			myPhysics.gravity = 50f;
			base.GotHitBounceBack(hitObject);
		}
		else if (hitObject.myType != HitObjectType.SmallBullet && !attacking)
		{
			if (deltaTween != null && deltaTween.IsPlaying())
			{
				deltaTween.Kill();
			}
			if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
			{
				myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection;
			}
			else
			{
				myPhysics.delta = myPhysics.transform.position - hitObject.myOwner.transform.position;
			}
			// Knockback speed is twice bounceBackStrenght; z is cleared after scaling, so a
			// direction with a z part ends up somewhat slower.
			myPhysics.delta = myPhysics.delta.normalized * bounceBackStrenght * 2f;
			myPhysics.delta.z = 0f;
			// The decay tween only starts when heightDelta is zero; otherwise delta keeps its full
			// value until something else overwrites it, such as the next movement step in
			// AttackCycle.
			if (myPhysics.heightDelta == 0f)
			{
				deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
				{
					myPhysics.delta = x;
				}, Vector3.zero, 0.2f).SetEase(Ease.OutSine);
			}
		}
	}

	private void Update()
	{
		if (nearestPlayer != null && nearestPlayer.myCharacter.myPhysics.grounded && !attacking)
		{
			// Snaps to the player's level only when global heights are already within 0.1.
			// Example: player ground with height 1 and Zsize 0.5 and player height 0.2 gives 1.7;
			// if this enemy sits on ground with height 0.5 and Zsize 0.25, that becomes 0.95
			// relative to its own ground.
			if (Mathf.Abs(myPhysics.globalHeight - nearestPlayer.myCharacter.myPhysics.globalHeight) < 0.1f)
			{
				if (nearestPlayer.myCharacter.myPhysics.currentElevatedGround != null)
				{
					myPhysics.height = nearestPlayer.myCharacter.myPhysics.currentElevatedGround.height + nearestPlayer.myCharacter.myPhysics.currentElevatedGround.Zsize;
					myPhysics.height += nearestPlayer.myCharacter.myPhysics.height;
					if (myPhysics.currentElevatedGround != null)
					{
						myPhysics.height -= myPhysics.currentElevatedGround.Zsize + myPhysics.currentElevatedGround.height;
					}
				}
				else if (myPhysics.currentElevatedGround == null)
				{
					myPhysics.height = nearestPlayer.myCharacter.myPhysics.height;
				}
			}
			// Otherwise the height creeps toward the player's at one unit per second.
			if (myPhysics.globalHeight < nearestPlayer.myCharacter.myPhysics.globalHeight)
			{
				myPhysics.height += Time.deltaTime;
			}
			if (myPhysics.globalHeight > nearestPlayer.myCharacter.myPhysics.globalHeight)
			{
				myPhysics.height -= Time.deltaTime;
			}
		}
		// After this clamp the height is at least 0.1, so the enemy keeps hovering.
		if (myPhysics.height <= 0.1f)
		{
			myPhysics.height = 0.1f;
		}
		myPhysics.SetHeightDelta(forcePointGroundCollision: false);
		myPosition = myTransform.position;
		if (dead)
		{
			// Only a dead body ricochets off walls.
			DetectCollision(fast: true, ricochetWalls: true, collideWithHole: false);
		}
		else
		{
			DetectCollision(fast: true, ricochetWalls: false, collideWithHole: false);
		}
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	public override IEnumerator AttackCycle()
	{
		followPlayer = false;
		myAnimator.PlayAnimationLoop("Idle");
		if (!waited)
		{
			yield return gameTime.WaitForSeconds(UnityEngine.Random.value);
			waited = true;
		}
		FaceNearestPlayer();
		while (true)
		{
			if (deltaTween == null || !deltaTween.IsPlaying())
			{
				myPhysics.delta = Vector3.zero;
				Vector3 targetPos = GetPlayerDirection() * speed;
				// Random.Range(0, 3) returns 0, 1 or 2, so one step in three picks a random
				// horizontal direction instead of heading at the player.
				if (UnityEngine.Random.Range(0, 3) == 0)
				{
					targetPos = new Vector3(UnityEngine.Random.value * 2f - 1f, UnityEngine.Random.value * 2f - 1f, 0f).normalized * speed;
				}
				deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
				{
					myPhysics.delta = x;
				}, targetPos, 0.5f).SetEase(Ease.InSine).SetLoops(2, LoopType.Yoyo);
				yield return gameTime.WaitForSeconds(0.5);
			}
			yield return gameTime.WaitForSeconds(0.5);
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.25);
			}
			// A shock needs a living player, a distance under 4 and the shared cooldown; the
			// timestamp is set before the attack, so other jellyfish see it at once.
			if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 4f && Time.time > lastGroundEnergyAttackTime + 1.5f)
			{
				lastGroundEnergyAttackTime = Time.time;
				yield return FireCoroutine();
			}
			FaceNearestPlayer();
			myAnimator.PlayAnimationLoop("Idle");
			yield return gameTime.WaitForSeconds(0.25);
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.25);
			}
		}
	}

	public IEnumerator FireCoroutine()
	{
		followPlayer = false;
		myPhysics.delta = Vector3.zero;
		groundEnergy.gameObject.SetActive(value: true);
		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationOnce("Charge");
		AudioController.Play(groundEnergyCharge);
		yield return gameTime.WaitForSeconds(1.5);
		// Four red flashes of 0.1 s each warn the player before the shock.
		for (int i = 0; i < 4; i++)
		{
			myAnimator.mySpriteRenderer.color = Color.red;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.WaitForSeconds(0.05f);
		}
		attacking = true;
		shockObject.gameObject.SetActive(value: true);
		// Detaching the shock keeps it at this spot in world space instead of moving with the
		// enemy.
		shockObject.transform.parent = null;
		shockObject.transform.position = myAnimator.transform.position + Vector3.up * 0.25f + Vector3.forward * 0.1f;
		// Sorting order is raised for the attack and reset to 0 when it ends.
		GetComponent<SortingGroup>().sortingOrder = 6;
		AudioController.Play(groundEnergyFire);
		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationLoop("Thunder");
		yield return gameTime.WaitForSeconds(2.5);
		shockObject.gameObject.SetActive(value: false);
		attacking = false;
		GetComponent<SortingGroup>().sortingOrder = 0;
	}

	public override void OnDisable()
	{
		groundEnergy.gameObject.SetActive(value: false);
		shockObject.gameObject.SetActive(value: false);
		base.OnDisable();
	}

	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		groundEnergy.gameObject.SetActive(value: false);
		shockObject.gameObject.SetActive(value: false);
		myAnimator.PlayAnimationLoop("GotHit");
		if (hitObject.myType == HitObjectType.SmallBullet)
		{
			myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement;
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
		// Each branch only sets the direction, since the result is renormalized to a speed of 15
		// that eases to zero over 0.3 s.
		myPhysics.delta = myPhysics.delta.normalized * 15f;
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3 x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, 0.3f).SetEase(Ease.OutSine);
		yield return gameTime.WaitForSeconds(0.3f);
		myPhysics.delta = Vector3.zero;
		// Fifteen blink cycles of 0.1 s each spawn a pooled explosion at a random point inside
		// myFakeHitBox before the corpse is set.
		for (int i = 0; i < 15; i++)
		{
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.05f);
			GameObject explosion = ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one);
			explosion.transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myFakeHitBox);
		}
		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
		SetCorpse();
		myHitBox.Morte(collectCoinAutomatically: false, dropCoins: true);
	}
}
