/*
 * Runs a burrowing enemy that dives into the ground, steers toward the nearest player while
 * buried, bursts out, and then dashes at the player. OnEnable resets its visuals and colliders and
 * starts AttackCycle, which loops through EnterGround, FollowPlayerUndeground, JumpOutOfGround and
 * then up to two DrillAttack dashes. Update adds myPhysics.delta to the position every frame, so
 * each stage moves the enemy only by writing that delta or tweening it. The underground flag, the
 * static dig timer and the dig loop sound instance tie the stages together, and that sound is
 * stopped on surfacing, on disable and on death.
 */
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core.Surrogates;
using FMODUnity;
using UnityEngine;

public class DrillMechaEnemy : EnemyController
{
	public DirectionalSpriteAnimation[] prepareDrillAttack;

	public DirectionalSpriteAnimation[] drillAttack;

	[EventRef]
	public string drillPrepareAttack;

	[EventRef]
	public string drillAttacking;

	[EventRef]
	public string drillDigJump;

	[EventRef]
	public string drillDigStart;

	[EventRef]
	public string drillDigExplosionWarning;

	[EventRef]
	public string drillDigExplosion;

	[EventRef]
	public string drillLanding;

	[EventRef]
	public string drillDigLoop;

	/// <summary>
	/// Created at the end of EnterGround and stopped with a fade-out in JumpOutOfGround, OnDisable
	/// and DeathAnimation.
	/// </summary>
	private FMOD.Studio.EventInstance drillDigSoundInstance;

	/// <summary>
	/// Recorded in Start; the dig transitions scale mySpawner by 25 and then restore it to this
	/// value.
	/// </summary>
	public Vector3 spawnerOriginalScale;

	private Vector3 currentAttackDirection;

	public GameObject drillAttackWarning;

	public GameObject warning;

	public GameObject drillExplosion;

	/// <summary>
	/// Static, so it is shared by every instance: EnterGround waits until 1.5 s have passed since
	/// any of them last started digging. Start sets it to -999 so the first dig is not delayed.
	/// </summary>
	public static float lastTimeEnteredGround;

	/// <summary>
	/// While true, Update forces the shadow to zero scale and the sorting layer to Ground on every
	/// frame, which overrides any other change to them.
	/// </summary>
	public bool underground;

	public GameObject groundParticles;

	/// <summary>
	/// Either 1 or -1. It picks the side of the +/-90 degree detour that UpdateCurrentAngle takes
	/// around a blocked line to the player.
	/// </summary>
	private float rotationDirection = 1f;

	public float rotationChangeSpeed = 120f;

	private float currentAngle;

	private float targetAngle;

	private float lastPlayerDistance;

	private float lastTimeRotationChangeHappened;

	public override void OnEnable()
	{
		base.OnEnable();
		// Undoes state that a dash, dig or death may have left behind: the rotation axis, disabled
		// colliders, a running sprite tween and the sprite's -1.2 resting offset.
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		myAnimator.PlayAnimationLoop("Idle");
		myPhysics.height = 0f;
		myHitBox.enabled = true;
		myAnimator.GetComponent<BoxCollider2D>().enabled = true;
		myHitBox.GetComponent<BoxCollider2D>().enabled = true;
		myAnimator.transform.DOKill();
		myAnimator.transform.localPosition = Vector3.up * -1.2f;
		// A zero stored scale is treated as unset and replaced by a fixed 1 x 0.78, because
		// restoring zero would leave the shadow hidden.
		if (myPhysics.shadowOriginalScale != Vector3.zero)
		{
			myPhysics.shadowSprite.transform.localScale = myPhysics.shadowOriginalScale;
		}
		else
		{
			myPhysics.shadowSprite.transform.localScale = new Vector3(1f, 0.78f, 1f);
		}
		myPhysics.mySortingGroup.sortingLayerName = "Default";
		underground = false;
		StartCoroutine("AttackCycle");
		myPhysics.largeCreature = false;
	}

	public override void Start()
	{
		base.Start();
		deflectPlayerAttacks = false;
		basicIdleAnimation = "Idle";
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";
		lastTimeEnteredGround = -999f;
		spawnerOriginalScale = mySpawner.transform.localScale;
		myPhysics.CheckCurrentGround();
		myPhysics.SetSpritesAtHeight();
	}

	private void Update()
	{
		myPhysics.SetHeightDelta();
		myPosition = myTransform.position;
		// Collisions are checked before this frame's movement is applied. For example, a delta of
		// (35,0,0) at 60 fps moves the enemy about 0.58 units per frame.
		DetectCollision(true, dead, !gotHit);
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
		if (underground)
		{
			myPhysics.shadowSprite.transform.localScale = Vector3.zero;
			myPhysics.mySortingGroup.sortingLayerName = "Ground";
		}
	}

	public override IEnumerator AttackCycle()
	{
		myAnimator.PlayAnimationLoop("Idle");
		followPlayer = true;
		FaceNearestPlayer();
		// A random wait of 0 to 1 s keeps several of these enemies from starting in step.
		yield return gameTime.WaitForSeconds(Random.value);
		int index = 0;
		while (true)
		{
			FaceNearestPlayer();
			yield return gameTime.WaitForSeconds(0.5);
			// When more than one enemy is in enemiesActivatingMusic, each cycle waits an extra 0.5
			// s here and an extra 0.2 s after surfacing.
			if (LevelController.instance.enemiesActivatingMusic.Count > 1)
			{
				FaceNearestPlayer();
				yield return gameTime.WaitForSeconds(0.5);
			}
			FaceNearestPlayer();
			yield return EnterGround();
			// The enemy can't be hit while buried; JumpOutOfGround turns all three collider parts
			// back on.
			myAnimator.GetComponent<BoxCollider2D>().enabled = false;
			myHitBox.GetComponent<BoxCollider2D>().enabled = false;
			myHitBox.enabled = false;
			yield return FollowPlayerUndeground();
			yield return JumpOutOfGround();
			if (LevelController.instance.enemiesActivatingMusic.Count > 1)
			{
				yield return gameTime.WaitForSeconds(0.2f);
			}
			yield return gameTime.WaitForSeconds(0.2f);
			// Sets the number of dashes. Within 13 units there is one dash; a second comes when
			// index is even, or every cycle when at most one music enemy is active. Example: with
			// two such enemies and the player 10 units away, cycle 1 dashes once and cycle 2
			// dashes twice.
			if (GetPlayerDistance() < 13f)
			{
				yield return DrillAttack();
			}
			index++;
			if (index % 2 == 0)
			{
				yield return DrillAttack();
			}
			else if (LevelController.instance.enemiesActivatingMusic.Count <= 1)
			{
				yield return DrillAttack();
			}
		}
	}

	/// <summary>
	/// Waits until 0.75 s have passed since lastAttackTime, shows the warning arrow and two wind-up
	/// frames, then flashes red for 0.25 s. After that it launches at 35 units/s and eases the
	/// speed to zero over 0.8 s.
	/// </summary>
	public IEnumerator DrillAttack()
	{
		while (Time.time - lastAttackTime < 0.75f)
		{
			FaceNearestPlayer();
			yield return gameTime.WaitForSeconds(0.2f);
		}
		lastAttackTime = Time.time;
		FaceNearestPlayer();
		currentAttackDirection = GetPlayerDirection().normalized;
		// The x part is made absolute and left-facing is handled by flipX, so the sprite lookup
		// only ever sees right-side directions.
		Vector3 helperVector = currentAttackDirection;
		AudioController.Play(drillPrepareAttack);
		drillAttackWarning.transform.position = base.transform.position;
		// Unparenting keeps the warning at the dash's starting point while the enemy moves away.
		drillAttackWarning.transform.parent = null;
		// The angle in degrees, so the warning points along the dash.
		drillAttackWarning.transform.eulerAngles = Vector3.forward * Mathf.Atan2(currentAttackDirection.y, currentAttackDirection.x) * Mathf.Rad2Deg;
		drillAttackWarning.gameObject.SetActive(true);
		if (helperVector.x < 0f)
		{
			myAnimator.SetFlipX(status: true);
		}
		else
		{
			myAnimator.SetFlipX(status: false);
		}
		helperVector.x = Mathf.Abs(helperVector.x);
		myAnimator.StopAllAnimations();
		// Requires prepareDrillAttack to have at least two frames for this direction.
		myAnimator.mySpriteRenderer.sprite = Helpers.instance.GetDirectionalAnimation(prepareDrillAttack, Helpers.Get8AxisDirection(helperVector)).frames[0];
		yield return gameTime.WaitForSeconds(0.07f);
		myAnimator.mySpriteRenderer.sprite = Helpers.instance.GetDirectionalAnimation(prepareDrillAttack, Helpers.Get8AxisDirection(helperVector)).frames[1];
		yield return gameTime.WaitForSeconds(0.2f);
		myAnimator.mySpriteRenderer.color = Color.red;
		yield return gameTime.WaitForSeconds(0.25);
		myAnimator.mySpriteRenderer.color = Color.white;
		StartCoroutine("DrillAttackAnimation");
		AudioController.Play(drillAttacking);
		myPhysics.delta = currentAttackDirection * 35f;
		facingDirection = currentAttackDirection;
		PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(enable: true, myPhysics).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(facingDirection), 0);
		// The old tween is killed so two tweens don't write myPhysics.delta at the same time.
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		deltaTween = DOTween.To(() => myPhysics.delta, delegate(Vector3Wrapper x)
		{
			myPhysics.delta = x;
		}, Vector3.zero, 0.8f).SetEase(Ease.OutSine);
		myAnimator.transform.localPosition = Vector3.up * -1.2f;
		// Two yoyo loops of 0.2 s raise the sprite from -1.2 to 1 and bring it back in 0.4 s,
		// which matches the 0.4 s window in which it is attacking and clashable.
		myAnimator.transform.DOLocalMoveY(1f, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine);
		myPhysics.shadowSprite.transform.DOScale(myPhysics.shadowOriginalScale * 0.8f, 0.2f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine);
		attacking = true;
		myHitBox.clashable = true;
		yield return gameTime.WaitForSeconds(0.4f);
		attacking = false;
		myHitBox.clashable = false;
		StopCoroutine("DrillAttackAnimation");
		// The wind-up frames are played in reverse to ease back into Idle.
		myAnimator.mySpriteRenderer.sprite = Helpers.instance.GetDirectionalAnimation(prepareDrillAttack, Helpers.Get8AxisDirection(helperVector)).frames[1];
		yield return gameTime.WaitForSeconds(0.07f);
		myAnimator.mySpriteRenderer.sprite = Helpers.instance.GetDirectionalAnimation(prepareDrillAttack, Helpers.Get8AxisDirection(helperVector)).frames[0];
		yield return gameTime.WaitForSeconds(0.12f);
		myAnimator.PlayAnimationLoop("Idle");
		FaceNearestPlayer();
	}

	public override void GotParried(BasicCharacterCollider hitObject)
	{
		// The dash hop tween is killed and the offset is reset first, so the tween can't move the
		// sprite during the knock-up of 14 height delta.
		myAnimator.transform.DOKill();
		myAnimator.transform.localPosition = Vector3.up * -1.2f;
		base.GotParried(hitObject);
		myPhysics.heightDelta = 14f;
	}

	public override void Clashed(Atributes hitObject)
	{
		myAnimator.transform.DOKill();
		myAnimator.transform.localPosition = Vector3.up * -1.2f;
		base.Clashed(hitObject);
		myPhysics.heightDelta = 14f;
	}

	/// <summary>
	/// Swaps the drill frames every 0.03 s with no end of its own. DrillAttack stops it by its
	/// string name, and that only works because it is also started by name.
	/// </summary>
	private IEnumerator DrillAttackAnimation()
	{
		Vector3 currentDirectionVector = currentAttackDirection;
		if (currentDirectionVector.x < 0f)
		{
			myAnimator.SetFlipX(status: true);
		}
		else
		{
			myAnimator.SetFlipX(status: false);
		}
		currentDirectionVector.x = Mathf.Abs(currentDirectionVector.x);
		int frameIndex = 0;
		while (true)
		{
			myAnimator.mySpriteRenderer.sprite = Helpers.instance.GetDirectionalAnimation(drillAttack, Helpers.Get8AxisDirection(currentDirectionVector)).frames[frameIndex];
			frameIndex++;
			if (frameIndex >= Helpers.instance.GetDirectionalAnimation(drillAttack, Helpers.Get8AxisDirection(currentDirectionVector)).frames.Length - 1)
			{
				frameIndex = 0;
			}
			yield return gameTime.WaitForSeconds(0.03f);
		}
	}

	/// <summary>
	/// Gives a 0.6 s warning, then brings back the colliders, the auto-aim entry, the shadow and
	/// the Default layer, and launches upward at 25 height delta. It waits for landing and then
	/// restores the spawner.
	/// </summary>
	private IEnumerator JumpOutOfGround()
	{
		AudioController.Play(drillDigExplosionWarning);
		mySpawner.transform.localScale = spawnerOriginalScale * 25f;
		warning.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(0.6f);
		drillDigSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		drillExplosion.gameObject.SetActive(value: true);
		groundParticles.gameObject.SetActive(value: false);
		myHitBox.enabled = true;
		myAnimator.GetComponent<BoxCollider2D>().enabled = true;
		myHitBox.GetComponent<BoxCollider2D>().enabled = true;
		SpawnWallDebris();
		// The Contains check keeps the entry from being added twice.
		if (!LevelController.instance.autoAimTargets.Contains(myPhysics))
		{
			LevelController.instance.autoAimTargets.Add(myPhysics);
		}
		myPhysics.largeCreature = false;
		underground = false;
		myPhysics.shadowSprite.transform.localScale = myPhysics.shadowOriginalScale;
		myPhysics.mySortingGroup.sortingLayerName = "Default";
		AudioController.Play(drillDigExplosion);
		myAnimator.PlayAnimationLoop("AirAttack");
		myPhysics.heightDelta = 25f;
		yield return gameTime.WaitForSeconds(0.5f);
		myAnimator.PlayAnimationOnce("AirToIdle");
		// Checked once per frame until the height is exactly zero, and the landing sound waits on
		// this.
		while (myPhysics.height != 0f)
		{
			yield return null;
		}
		AudioController.Play(drillLanding);
		myAnimator.PlayAnimationLoop("PrepareJump");
		yield return gameTime.WaitForSeconds(0.15f);
		myAnimator.PlayAnimationLoop("Idle");
		mySpawner.transform.localScale = spawnerOriginalScale;
		mySpawner.ResetPositions();
	}

	private IEnumerator EnterGround()
	{
		// Because the timer is static, several of these enemies dig at least 1.5 s apart, and each
		// keeps facing the player while it waits.
		while (Time.time - lastTimeEnteredGround < 1.5f)
		{
			yield return gameTime.WaitForSeconds(0.3f);
			FaceNearestPlayer();
		}
		lastTimeEnteredGround = Time.time;
		mySpawner.transform.localScale = spawnerOriginalScale * 25f;
		myAnimator.PlayAnimationLoop("PrepareJump");
		yield return gameTime.WaitForSeconds(0.15f);
		AudioController.Play(drillDigJump);
		myAnimator.PlayAnimationLoop("IdleToAir");
		myPhysics.heightDelta = 20f;
		yield return gameTime.WaitForSeconds(0.6f);
		myAnimator.PlayAnimationOnce("AirAttackDown");
		while (myPhysics.height != 0f)
		{
			yield return null;
		}
		// The enemy is taken off auto-aim only after landing, so it can still be targeted during
		// the hop.
		if (LevelController.instance.autoAimTargets.Contains(myPhysics))
		{
			LevelController.instance.autoAimTargets.Remove(myPhysics);
		}
		AudioController.Play(drillDigStart);
		myAnimator.PlayAnimationOnce("EnteringGround");
		underground = true;
		// Passed into WorldRaycast in UpdateCurrentAngle while buried, and set back to false on
		// surfacing.
		myPhysics.largeCreature = true;
		SpawnWallDebris();
		yield return gameTime.WaitForSeconds(0.5f);
		drillDigSoundInstance = AudioController.Play(drillDigLoop);
		mySpawner.transform.localScale = spawnerOriginalScale;
		mySpawner.ResetPositions();
	}

	public void SpawnWallDebris()
	{
		// Each call takes a new object from the pool, so three debris pieces appear.
		string wallDebris = "WallDebris";
		ObjectPoolManager.instance.ActivateSortingObjectPool(wallDebris, activate: false, base.transform.GetComponent<SortingObject>()).gameObject.SetActive(value: true);
		ObjectPoolManager.instance.ActivateSortingObjectPool(wallDebris, activate: false, base.transform.GetComponent<SortingObject>()).gameObject.SetActive(value: true);
		ObjectPoolManager.instance.ActivateSortingObjectPool(wallDebris, activate: false, base.transform.GetComponent<SortingObject>()).gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Steers at speed for up to 6 s. After the first 3 s it stops early once within 3 units of the
	/// player. The check runs after the yield, so the enemy always moves for at least one frame.
	/// </summary>
	private IEnumerator FollowPlayerUndeground()
	{
		underground = true;
		StartCoroutine("ParticleFollow");
		float startingTime = Time.time;
		UpdateCurrentAngle();
		// Snapping to the target stops the path from starting with a turn away from its last
		// heading.
		SetCurrentAngleToTargetAngle();
		while (Time.time - startingTime < 6f)
		{
			UpdateCurrentAngle();
			myPhysics.delta = GetCurrentDirectionVector().normalized * speed;
			yield return null;
			if (Time.time - startingTime > 3f && GetPlayerDistance() < 3f)
			{
				break;
			}
		}
		StopCoroutine("ParticleFollow");
		myPhysics.delta = Vector3.zero;
	}

	private IEnumerator ParticleFollow()
	{
		groundParticles.gameObject.SetActive(value: true);
		// Once unparented, the particles are placed by hand every frame so they trail the buried
		// enemy.
		groundParticles.transform.parent = null;
		while (true)
		{
			groundParticles.transform.position = base.transform.position;
			yield return null;
		}
	}

	public void UpdateCurrentAngle()
	{
		// If the raycast to the player hits something, a 90 degree detour is added. The detour
		// side flips when the distance has grown since the last blocked frame, and at most once
		// every 2 s.
		targetAngle = Helpers.instance.GetAngle(GetNearestPlayer().transform.position, base.transform.position);
		if (followPlayer && Helpers.instance.WorldRaycast(base.transform.position, GetPlayerDirection(), 0.5f, GetPlayerDistance(), detectHole: true, null, myPhysics.largeCreature).collider != null)
		{
			if (GetPlayerDistance() > lastPlayerDistance && Time.time - lastTimeRotationChangeHappened > 2f)
			{
				Debug.Log("Changed rotation!");
				rotationDirection *= -1f;
				lastTimeRotationChangeHappened = Time.time;
			}
			lastPlayerDistance = GetPlayerDistance();
			targetAngle += 90f * rotationDirection;
		}
		// Turns at rotationChangeSpeed degrees per second, which is 2 degrees per frame at 120 and
		// 60 fps. The angle is then wrapped back into 0 to 360.
		currentAngle = Mathf.MoveTowardsAngle(currentAngle, targetAngle, Time.deltaTime * rotationChangeSpeed);
		if (currentAngle < 0f)
		{
			currentAngle = 360f + currentAngle;
		}
		if (currentAngle > 360f)
		{
			currentAngle -= 360f;
		}
	}

	public void SetCurrentAngleToTargetAngle()
	{
		currentAngle = targetAngle;
	}

	public Vector3 GetCurrentDirectionVector()
	{
		// This works out to (sin a, -cos a): an angle of 0 gives (0,-1) and 90 gives (1,0).
		return -(Vector3.right * Mathf.Cos((currentAngle + 90f) * Mathf.Deg2Rad) + Vector3.up * Mathf.Sin((currentAngle + 90f) * Mathf.Deg2Rad));
	}

	public override void GotHit(Atributes hitObject)
	{
		// While alive, the hit sound and special status always apply, but the base damage handling
		// runs only when stunned or frozen.
		if (!dead)
		{
			GotHitSound(hitObject);
			if (myHitBox.stunned || frozen)
			{
				base.GotHit(hitObject);
			}
			CheckSpecialStatus(hitObject);
		}
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		// Knockback applies only when stunned or frozen, and it also stops any current trail.
		if (myHitBox.stunned || frozen)
		{
			base.GotHitBounceBack(hitObject);
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics);
			}
		}
	}

	public override void OnDisable()
	{
		drillDigSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		base.OnDisable();
	}

	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
		// Brings back the shadow and the Default layer in case the enemy died while buried.
		myPhysics.shadowSprite.transform.localScale = myPhysics.shadowOriginalScale;
		myPhysics.mySortingGroup.sortingLayerName = "Default";
		drillDigSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		if (deltaTween != null)
		{
			deltaTween.Kill();
		}
		myAnimator.PlayAnimationOnce("AttackFail");
		// The knockback direction depends on the hit type, and its speed is always 10.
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
		myPhysics.heightDelta = 15f;
		// Waits for heightDelta to be exactly zero before the blood and blinking start.
		while (myPhysics.heightDelta != 0f)
		{
			yield return null;
		}
		PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);
		myAnimator.PlayAnimationLoop("Stunned");
		myPhysics.delta = Vector3.zero;
		// Nine blinks of 0.1 s each, about 0.9 s in all. Each one spawns an explosion at a random
		// point in the hitbox, raised by globalHeight.
		for (int i = 0; i < 9; i++)
		{
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.05f);
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one).transform.position = Helpers.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) + Vector3.up * myPhysics.globalHeight;
		}
		SetCorpse();
		myHitBox.Morte();
	}
}
