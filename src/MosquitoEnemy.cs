/*
 * Drives a hovering ranged enemy that stays near the nearest player's ground height, moves in
 * short bursts chosen by distance, and fires a two-shot volley after a red flashing warning.
 * OnEnable starts AttackCycle, and AttackCycle starts LookAtPlayerCoroutine, which keeps re-facing
 * and re-aiming the cannons unless the shared firing flag is set by FireCoroutine. The movement
 * coroutines only write myPhysics.delta, and Update turns that delta into position each frame.
 * PlayIdleAnimation shows either the front or the back cannon set, and FacePoint and
 * AimCannonsAtPlayer keep both sets mirrored and aimed. DeathAnimation throws the body upward,
 * waits for it to land and then leaves a corpse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MosquitoEnemy : EnemyController {

	public GameObject frontCannons;
	public GameObject backCannons;
	private Vector3 previousDelta;
	public SpriteRenderer fireFlash;

	[FMODUnity.EventRef]
	public string preFireSound;

	/// <summary>
	/// Undoes what DeathAnimation and FireCoroutine leave behind on a reused object: the sprite
	/// rotation axis, the active muzzle flash and a red tint.
	/// </summary>
	public override void OnEnable ()
	{	
		base.OnEnable ();
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;
		fireFlash.transform.parent.gameObject.SetActive(false);
		StartCoroutine("AttackCycle");
		myAnimator.mySpriteRenderer.color = Color.white;
	}
	
	public override void PlayIdleEnemyVoice ()
	{
		base.PlayIdleEnemyVoice ();
	}

	public override void Start() {

		base.Start();

		deflectPlayerAttacks = false;

		// Every base animation name points at "Idle", so base movement and jump code loops one
		// clip; front and back variants come only from PlayIdleAnimation.
		basicIdleAnimation  = "Idle";
		basicMovementAnimation = "Idle";
		basicJumpingAnimation = "Idle";
		prepareJumpAnimation = "Idle";
		landingAnimation = "Idle";
		
		maxJumpDistance = 2f;

		canJumpOverPits = false;

		// Slow mosquitoes get boosted jump and search speeds. For example, speed 1.5 gives 6 and
		// 3, while speed 3 gives 3 for both.
		if(speed < 2f) {
			basicJumpSpeed = speed * 4f;
			playerSearchSpeed = speed * 2f;			
		} else {
			basicJumpSpeed = speed;
			playerSearchSpeed = speed;
		}

		myPhysics.CheckCurrentGround(true, false, false, true, false);
		myPhysics.SetSpritesAtHeight();
	}

	void Update() {

		myPhysics.SetHeightDelta(true);
		myPosition = myTransform.position;

		if(!dead) {
			if(nearestPlayer != null) {
				// Height is only steered when within 10 units of the player's global height. It
				// rises at 3 units/s while below player ground + 0.75 or below 0.75 own height,
				// and sinks above ground + 1.2. With player ground 2, global height 2.5 rises, 3.5
				// sinks, and 3.0 holds.
				if(Mathf.Abs(myPhysics.globalHeight - nearestPlayer.myCharacter.myPhysics.globalHeight) < 10) {
					if(myPhysics.globalHeight < (nearestPlayer.myCharacter.myPhysics.currentGroundHeight + .75f) || myPhysics.height < .75f) {
						myPhysics.height += Time.deltaTime * 3f;
					} else if(myPhysics.globalHeight > (nearestPlayer.myCharacter.myPhysics.currentGroundHeight + 1.2f)) {
						myPhysics.height -= Time.deltaTime * 3f;
					}
				}
			}
		}
  
        // Collision runs whether alive or dead; only the second flag changes when dead.
        if(dead) {
        	DetectCollision(true, true, false, false);
        } else {
        	DetectCollision(true, false, false, false);
        }

		// Movement uses game-time delta while the hover above uses Time.deltaTime. Coroutines move
		// the enemy only through delta.
		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;
	}

	public override IEnumerator AttackCycle() {

		StartCoroutine("LookAtPlayerCoroutine");
		followPlayer = false;

		// A random 0–1 s start delay keeps several mosquitoes from acting in lockstep.
		yield return gameTime.WaitForSeconds(Random.value);

		while(PlayerInfo.cutscene) {
			yield return gameTime.WaitForSeconds(1.5f);
		}

		while(true) {

			yield return CheckForWalls(false);

			// Distance bands: under 4 flees for 0.5 s, 4 to 8 circles for 1 s, and 8 or more
			// approaches for up to 0.75 s. For example, distance 6 circles.
			if(GetPlayerDistance() < 4f) {
				yield return EscapeFromPlayer();
			} else if(GetPlayerDistance() < 8f) {
				yield return CirclePlayer();
			} else {
				yield return GoToPlayer();
			}

			// If still beyond 7 after moving, it halts for a 1 s pause before attacking.
			if(GetPlayerDistance() > 7f) {
				myPhysics.delta = Vector3.zero;
				yield return gameTime.WaitForSeconds(1f);
			}

			// It fires only beyond 4 with a player alive, and flees again when closer. At exactly
			// 4 neither happens.
			if((PlayerInfo.AtLeastOnePlayerAlive() && (GetPlayerDistance() > 4f))) {
			
				yield return FireCoroutine();

			} else if(PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 4f)
				yield return EscapeFromPlayer();

			myPhysics.delta = Vector3.zero;
			yield return gameTime.WaitForSeconds(.25f);
		}
	}

	IEnumerator CirclePlayer() {
		
		followPlayer = false;
		TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

		int circleDirection = 1;
		if(Random.Range(0, 2) == 1)
			circleDirection = -1;

		myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);

		GetPlayerDirection();

		// Recomputing the perpendicular each frame turns the sideways step into an orbit,
		// normalized to speed.
		for(float circleTime = 1f; circleTime > 0; circleTime -= gameTime.deltaTime) {

			GetPlayerDirection();

			myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
			myPhysics.delta = myPhysics.delta.normalized * speed;

			// If delta differs from this value after the frame, something else changed it and the
			// orbit reverses direction.
			previousDelta = myPhysics.delta;

			yield return null;
			
			if(myPhysics.delta != previousDelta) {
				circleDirection = -circleDirection;
			}
		}

		myPhysics.delta = Vector3.zero;
	}

	IEnumerator GoToPlayer() {
		
		followPlayer = false;
		TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

		// The approach ends early once inside 4 units.
		for(float walkTime = .75f; walkTime > 0 && GetPlayerDistance() > 4f; walkTime -= gameTime.deltaTime) {

			Vector3 temporaryPosition = GetPlayerDirection();

			myPhysics.delta = temporaryPosition.normalized * speed;

			yield return null;
		}

		myPhysics.delta = Vector3.zero;
	}

	IEnumerator EscapeFromPlayer() {
		
		followPlayer = false;
		TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

		for(float walkTime = .5f; walkTime > 0; walkTime -= gameTime.deltaTime) {

			Vector3 temporaryPosition = -GetPlayerDirection();

			myPhysics.delta = temporaryPosition.normalized * speed;

			yield return null;
		}

		myPhysics.delta = Vector3.zero;
	}

	/// <summary>
	/// While true, LookAtPlayerCoroutine stops re-aiming so the cannons stay locked for the volley.
	/// </summary>
	private bool firing;

	public IEnumerator FireCoroutine() {

		// The target is captured before the warning. The three 0.11 s flash cycles (0.33 s)
		// therefore shoot at where the player was.
		Vector3 currentPlayerPos = (GetNearestPlayer().myCharacter.myPhysics.transform.position);
	
		FaceNearestPlayer();
		AimCannonsAtPlayer();
		firing = true;
		
		for(int i = 0; i < 3; i++) {
			myAnimator.mySpriteRenderer.color = Color.red;
			yield return gameTime.WaitForSeconds(.055f);
			myAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.WaitForSeconds(.055f);
			AudioController.Play(preFireSound);
		}

		// When facing upward the flash gets a lower sorting order than when facing down.
		if(facingDirection.y > .25f) {
			fireFlash.sortingOrder = -1;
		} else {
			fireFlash.sortingOrder = 1;
		}
		
		// Two shots 0.15 s apart are offset a third of the perpendicular vector to each side. Each
		// enables the first child of cannon child 0 or 2 in whichever set is active.
		FireProjectiles(currentPlayerPos, Helpers.instance.PerpendicularVector(transform.position, currentPlayerPos, 1) * 0.33f);
		if(frontCannons.gameObject.activeInHierarchy) {
			frontCannons.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
		} else {		
			backCannons.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
		}
		yield return gameTime.WaitForSeconds(.15f);

		FireProjectiles(currentPlayerPos, Helpers.instance.PerpendicularVector(transform.position, currentPlayerPos, -1) * 0.33f);
		if(frontCannons.gameObject.activeInHierarchy) {
			frontCannons.transform.GetChild(2).transform.GetChild(0).gameObject.SetActive(true);
		} else {		
			backCannons.transform.GetChild(2).transform.GetChild(0).gameObject.SetActive(true);
		}
		yield return gameTime.WaitForSeconds(.3f);

		firing = false;
	}

	/// <summary>
	/// Clearing both animation flags forces the next PlayIdleAnimation to play and swap cannons.
	/// The loop re-aims every 0.075 s until death, pausing while firing or hit.
	/// </summary>
	IEnumerator LookAtPlayerCoroutine() {
		lastAnimationWasBack = false;
		lastAnimationWasIdle = false;
		firing = false;
	
		do {
			if(!firing && !gotHit) {
				FaceNearestPlayer();
				AimCannonsAtPlayer();
			} 
			yield return gameTime.WaitForSeconds(.075f);
		} while(!dead);
	}

	/// <summary>
	/// A negative x scale on both cannon sets mirrors them with the flipped sprite.
	/// </summary>
	public override void FacePoint(Vector3 target)
	{
		base.FacePoint(target);
		if(myAnimator.mySpriteRenderer.flipX) {
				frontCannons.transform.localScale = Vector3.left + Vector3.up + Vector3.forward;
				backCannons.transform.localScale = Vector3.left + Vector3.up + Vector3.forward;
		} else {
				frontCannons.transform.localScale = Vector3.right + Vector3.up + Vector3.forward;
				backCannons.transform.localScale = Vector3.right + Vector3.up + Vector3.forward;
		}
	}

	public override void PlayIdleAnimation()
	{
		// The flags make the clip and cannon swap happen only when crossing backAnimationValue, so
		// exactly one cannon set is active.
		if(facingDirection.y > backAnimationValue) {
			if(!lastAnimationWasBack) {
				basicAnimationsAnimator.PlayAnimationLoop("IdleBACK");
				lastAnimationWasBack = true;
				lastAnimationWasIdle = false;
				backCannons.gameObject.SetActive(true);
				frontCannons.gameObject.SetActive(false);
			}
		} else {
			if(!lastAnimationWasIdle) {
				basicAnimationsAnimator.PlayAnimationLoop("Idle");
				lastAnimationWasIdle = true;
				lastAnimationWasBack = false;
				frontCannons.gameObject.SetActive(true);
				backCannons.gameObject.SetActive(false);
			}
		}
	}

	private bool lastAnimationWasBack = false;
	private bool lastAnimationWasIdle = false;

	public void AimCannonsAtPlayer() {
		PlayIdleAnimation();

		Vector3 newDirInput = GetPlayerDirection();
		// For example, direction (1,1) gives 45°. When flipped it becomes 225° to match the
		// mirrored scale. Both sets are aimed so a swap shows cannons already pointed.
		Vector3 angle = Vector3.forward * (Mathf.Atan2(newDirInput.y, newDirInput.x) * Mathf.Rad2Deg);

		if(myAnimator.mySpriteRenderer.flipX) {
			angle.z += 180f;
		}

		frontCannons.transform.GetChild(0).eulerAngles = angle;
		frontCannons.transform.GetChild(2).eulerAngles = angle;
		backCannons.transform.GetChild(0).eulerAngles = angle;
		backCannons.transform.GetChild(2).eulerAngles = angle;
	}

	public void FireProjectiles(Vector3 playerPos, Vector3 addedPos) {

		var laser = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyProjectile", false, myPhysics, false);
		laser.GetComponent<SortingObject>().SetSpritesAtHeight();

		laser.transform.position += Vector3.up * 0.5f;

		// The direction comes from the mosquito's own position before addedPos is applied, so the
		// two shots of a volley fly parallel.
		var laserDirection = Vector3.Normalize(playerPos - this.transform.position);
		laser.GetComponent<Move>().movement = laserDirection.normalized * 20f;
		PlayerMeleeAttackCollider.RemoveFromRicochetLists(laser);

		laser.GetComponent<Move>().enabled = true;

		laser.objectSprite.GetChild(0).eulerAngles = (Mathf.Atan2(laserDirection.y, laserDirection.x) * Mathf.Rad2Deg) * Vector3.forward;
		
		laser.gameObject.SetActive(true);

		laser.transform.position += addedPos;

		SpawnBulletSmokes(laserDirection, laser.transform.position, myPhysics.globalHeight);
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		// Any running trail is stopped before the base knockback.
		if(currentTrail != null) {
			currentTrail.Stop(myPhysics);
		}

		base.GotHitBounceBack(hitObject);
	}

	public override IEnumerator DeathAnimation(Atributes hitObject) {
		if(deltaTween != null)
			deltaTween.Kill();
		myAnimator.PlayAnimationLoop("GotHit");

		spriteRotationAxis.GetComponent<TweenPosition>().enabled = false;
		spriteRotationAxis.transform.localPosition = 0.75f * Vector3.up;

		myPhysics.gravity = 50f;

		// Knockback of 10 follows a destructible owner's movement, a character's facing direction,
		// or otherwise points away from the owner.
		if(hitObject.myType == HitObjectType.DestructableObject) {
			myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10f;
		} else if(hitObject.myOwner.GetComponent<BasicCharacterController>() != null) {
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10f;
		} else {
			myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
		}

		if(currentTrail != null) {
			currentTrail.Stop(myPhysics);
		}

		currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform,
						1f, Color.grey, .33f, 0f, myPhysics, -1);

		// An upward pop of 15 with gravity 50. The loop waits until heightDelta is exactly 0,
		// which marks landing, before blood, corpse and Morte.
		myPhysics.heightDelta = 15f;
		spriteRotationAxis.enabled = true;

		while(myPhysics.heightDelta != 0) {
			yield return null;
		}

		PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, Lists.instance.enemyBloodColor, false, false, false);

		if(currentTrail != null) {
			currentTrail.Stop(myPhysics);
		}     

		SetCorpse(false);
		myHitBox.Morte(false, true);
	}
}
