/*
 * Drives a beetle enemy that hops at the player, circles obstacles, and only takes damage while
 * stunned. OnEnable starts AttackCycle, an endless loop that chooses between jump attacks, spin
 * attacks, back jumps and sidestep jumps. Update moves the beetle each frame by myPhysics.delta,
 * which those coroutines set. The attacking flag and myHitBox.clashable mark the damaging window,
 * and most moves switch them on only while falling below height 1. Parry and clash reactions
 * replace the loop with their own coroutines, and these start AttackCycle again by name when they
 * finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BeetleEnemy : EnemyController
{
    /// <summary>
    /// Gives the first wait of AttackCycle a longer random delay; AttackCycle clears it after that
    /// wait.
    /// </summary>
    bool firstJump;

	public GameObject attackWarning;
	public GameObject extraColliders;
	/// <summary>
	/// Set when a collider lies within 5 units toward the player, which sends the beetle to
	/// CirclePlayer instead of jumping.
	/// </summary>
	bool foundHole;

	public bool lastAttackWasJump;
    /// <summary>
    /// Tracks whether the stun loop is showing, so DeathAnimation can pick "StunDeath" over
    /// "Death".
    /// </summary>
    bool stunAnimation = false;

	[FMODUnity.EventRef]
	public string jumpSound;

	[FMODUnity.EventRef]
	public string landingSound;

	public override void OnEnable()
	{
		base.OnEnable();
		// Resets the rotation that DeathAnimation enables, so a reused beetle starts upright.
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		this.spriteRotationAxis.enabled = false;

		firstJump = true;

		StartCoroutine("AttackCycle");

		// Restores the colour in case a red attack flash was cut off when the object was disabled.
		myAnimator.mySpriteRenderer.color = Color.white;
	}

	public override void PlayIdleEnemyVoice()
	{
		base.PlayIdleEnemyVoice();

	}

	public override void Start()
	{
		base.Start();
		deflectPlayerAttacks = false;
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";

		// Base jump height; back jumps and sidestep jumps use 70 %, i.e. 14.
		jumpHeight = 20;
        trailWidth = 2;
        stunDuration = 1.5f;
		
		myPhysics.CheckCurrentGround (true, true, false, false, false);
		myPhysics.SetSpritesAtHeight();


	}

	void Update()
	{
		// Height is advanced and collisions are checked before moving, then the position is
		// integrated by delta × deltaTime. For example, delta (5,0,0) at 0.02 s moves the beetle
		// 0.1 units.
		myPhysics.SetHeightDelta (false);

		myPosition = myTransform.position;
		DetectCollision(false, dead, !gotHit, false);

		myPosition += myPhysics.delta * gameTime.deltaTime;

		myTransform.position = myPosition;
	}

	public override IEnumerator AttackCycle()
	{
        followPlayer = true;

        stunAnimation = false;

        PlayIdleAnimation();
		// The first wait is 0.75–1.75 s and later waits are 0–0.5 s, because Random.value lies in
		// 0..1.
		if (firstJump)
			yield return gameTime.WaitForSeconds (Random.value + 0.75f); 
		else
			yield return gameTime.WaitForSeconds (Random.value * 0.5f);

		firstJump = false;

		while (true)
		{
			foundHole = false;
			
			// The loop is frozen in 0.5 s polls while any cutscene runs.
			while (PlayerInfo.cutscene)
				yield return gameTime.WaitForSeconds(0.5f);

			if (PseudoSingleton<Helpers>.instance.WorldRaycast (myTransform.position, GetPlayerDirection (), myPhysics.globalHeight, 5, true).collider != null)
            {
                yield return CirclePlayer();
				foundHole = true;
			}

			if (foundHole == false)
			{
			
				yield return gameTime.WaitForSeconds (0.3f);
				yield return JumpAttack ();
				yield return gameTime.WaitForSeconds (0.6f);

				foundHole = false;

				// The path is checked again after landing, since the jump may have carried the
				// beetle next to an obstacle.
				if (PseudoSingleton<Helpers>.instance.WorldRaycast (myTransform.position, GetPlayerDirection (), myPhysics.globalHeight, 5, true).collider != null)
				{
					yield return CirclePlayer ();
					foundHole = true;
				}

				// Within 10 units, a spin that started under 1 s ago leads to a back jump instead
				// of a second spin. For example, a spin at t = 10 followed by a check at t = 10.8
				// gives a back jump.
				if (GetPlayerDistance () < 10)
				{
					if(Time.time - lastAttackTime < 1)
						yield return JumpBackwards ();
					else
						yield return SpinAttack();
				}


				// Below half life this branch always runs; otherwise it has a 50 % chance, since
				// Random.Range(0,2) returns 0 or 1. With a totalLife of 100 and a life of 49, it
				// always runs.
				if (myHitBox.myAtributes.life < (myHitBox.myAtributes.totalLife * 0.5f) || Random.Range (0, 2) == 0)
				{
					if (GetPlayerDistance () < 3)
						yield return JumpBackwards ();



					yield return gameTime.WaitForSeconds (0.3f);
				}
			}
		}
	}

	/// <summary>
	/// Telegraphs for 0.6 s, then deals damage for a 0.1 s window with the extra colliders active.
	/// These waits use Unity's WaitForSeconds, which is scaled by Time.timeScale.
	/// </summary>
	IEnumerator SpinAttack()
	{
		lastAttackTime = Time.time;


		lastAttackWasJump = false;
		attackWarning.gameObject.SetActive (true);
		AudioController.Play(enemyPrepareAttackSound, 0.8f);

		yield return new WaitForSeconds (0.4f);

		myAnimator.PlayAnimationOnce ("PrepareAttack");
		AudioController.Play(attackSound);
		yield return new WaitForSeconds (0.1f);

		myAnimator.mySpriteRenderer.color = Color.red;
		yield return new WaitForSeconds (0.1f);

		myAnimator.mySpriteRenderer.color = Color.white;

		myAnimator.PlayAnimationOnce ("Attack");

		// The sprite grows to 1.15 and back over 0.4 s in total.
		myAnimator.mySpriteRenderer.transform.DOScale(1.15f,0.2f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

		yield return new WaitForSeconds (0.1f);
		
		attacking = true;
		myHitBox.clashable = true;

		extraColliders.gameObject.SetActive(true);

		yield return new WaitForSeconds (0.1f);
		attacking = false;
		myHitBox.clashable = false;

		// Stops any drift so the spin ends in place.
		myPhysics.delta = Vector3.zero;
		
		extraColliders.gameObject.SetActive(false);
		yield return new WaitForSeconds (0.6f);
		PlayIdleAnimation();
	}

	/// <summary>
	/// Sidesteps perpendicular to the nearest player, on a random side. A 6-unit raycast checks the
	/// chosen side; if it is blocked, the other side is tried. If both are blocked, the beetle
	/// stands still for 1 s. Otherwise it performs an UpJump, which keeps the sideways delta.
	/// </summary>
	IEnumerator CirclePlayer()
    {
		Debug.Log("Circling player");
        followPlayer = false;
		int dir = 1;
		
		if(Random.Range(0,2) == 1)
			dir = -1;


		TopdownPhysics targetPhysics = GetNearestPlayer().myCharacter.myPhysics;
		Vector3 targetVector = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, 
			targetPhysics.GetCharacterGroundPosition(), dir);

		myPhysics.delta = targetVector * speed;

		if (PseudoSingleton<Helpers>.instance.WorldRaycast(transform.position, targetVector, myPhysics.globalHeight, 6, true).transform)
		{
			targetVector *= -1;

			if (PseudoSingleton<Helpers>.instance.WorldRaycast(transform.position, targetVector, myPhysics.globalHeight, 6, true).transform)
			{
				myPhysics.delta = Vector3.zero;
			}
			else
				myPhysics.delta = targetVector * speed;
		}

		if (myPhysics.delta == Vector3.zero)
			yield return gameTime.WaitForSeconds(1);
		else
			yield return UpJump ();
		
		myPhysics.delta = Vector3.zero;
	}

	public void ShadowAnimation()
	{
		// Kills earlier shadow tweens so rapid jumps don't stack scales. The shadow squashes to
		// 1.5×1, then shrinks to 0.6 and returns over 0.5 s.
		myPhysics.shadowSprite.transform.DOKill();
		myPhysics.shadowSprite.transform.localScale = new Vector3(1.5f,1f,1);
		myPhysics.shadowSprite.transform.DOScale(0.6f, 0.25f).SetLoops(2, LoopType.Yoyo);
	}

	/// <summary>
	/// Flashes red for 0.1 s, then launches toward the player at speed with full jumpHeight.
	/// </summary>
	IEnumerator JumpAttack()
	{
		myAnimator.mySpriteRenderer.color = Color.red;
		yield return new WaitForSeconds (0.1f);
		
		myAnimator.mySpriteRenderer.color = Color.white;

		GetNearestPlayer ();
		myPhysics.delta = GetPlayerDirection().normalized * this.speed;

		AudioController.Play(jumpSound);
		myPhysics.heightDelta = jumpHeight;

		FaceNearestPlayer ();

		yield return JumpAnimation ();
	}

	/// <summary>
	/// Polls each frame until heightDelta reaches 0. Damage is live only while falling below height
	/// 1, and landing zeroes horizontal velocity.
	/// </summary>
	IEnumerator JumpAnimation()
	{
		lastAttackWasJump = true;
		attacking = false;
		myHitBox.clashable = false;
		deflectPlayerAttacks = false;

		myAnimator.PlayAnimationOnce("PrepareJump");



		ShadowAnimation();

		while (myPhysics.heightDelta != 0)
		{
			yield return null;

			if (myPhysics.height < 1 && myPhysics.heightDelta < 0)
			{
				attacking = true;
				myHitBox.clashable = true;
			}
		}

		attacking = false;
		myHitBox.clashable = false;

		myPhysics.delta = Vector3.zero;

		LandingEffect ();
	}

	/// <summary>
	/// Spawns two smoke puffs, shifted one unit left and one unit right, and shakes the camera.
	/// </summary>
	public void LandingEffect()
	{

		myAnimator.PlayAnimationOnce ("Landing");


		AudioController.Play(landingSound);

		DynamicSmokeObject smokeObject = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
		smokeObject.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right),0,1);
		smokeObject.transform.position += Vector3.left;

		DynamicSmokeObject smokeObject1 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
		smokeObject1.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left),0,1);
		PseudoSingleton<CameraSystem>.instance.startShake (8, 5);
		smokeObject1.transform.position += Vector3.right;

	}

	IEnumerator JumpBackwards()
	{
		AudioController.Play(jumpSound);
		GetNearestPlayer ();
		// The negated player direction makes the beetle jump away from the player.
		myPhysics.delta = -GetPlayerDirection().normalized * this.speed;
		myPhysics.heightDelta = jumpHeight * 0.7f;

		FaceNearestPlayer ();

		yield return JumpAnimation ();

	

	}

	/// <summary>
	/// Leaves delta untouched, so the sideways velocity set by CirclePlayer carries the jump.
	/// </summary>
	IEnumerator UpJump()
	{
        AudioController.Play(jumpSound);
        myPhysics.heightDelta = jumpHeight * 0.7f;

		FaceNearestPlayer ();

		yield return JumpAnimation ();

	}


	/// <summary>
	/// Special status effects are always applied. Damage passes to the base only while stunned and
	/// only from hits other than SmallBullet and Fire; other hits just play a sound.
	/// </summary>
	public override void GotHit(Atributes hitObject)
	{
		CheckSpecialStatus(hitObject);

		if (myHitBox.stunned == true && hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire)
			base.GotHit(hitObject);
		else
		{
			GotHitSound(hitObject);
			return;
		}

			
	}

    /// <summary>
    /// Ends the attack window at once, so a clashed attack can't also deal damage.
    /// </summary>
    public override void Clashed(Atributes hitObject)
	{
		extraColliders.gameObject.SetActive(false);
		attacking = false;
		myHitBox.clashable = false;
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.swordsClashedSound);
    }

	#region OnParried
	public override void GotParried(BasicCharacterCollider hitObject)
	{

		extraColliders.gameObject.SetActive (false);
		FaceNearestPlayer ();
		base.GotParried(hitObject);
        // Set after the base call so the beetle is bounced up 15 regardless of what the base did.
        myPhysics.heightDelta = 15;
    }

    public override IEnumerator ParriedCoroutine()
	{
        // Velocity is boosted 10 % and then eased to zero over 0.75 s. The landing waits for both
        // height and heightDelta to reach zero.
        myPhysics.delta *= 1.1f;
		deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.75f).SetEase(Ease.OutSine);

        basicAnimationsAnimator.StopAllAnimations();
        yield return basicAnimationsAnimator.PlayAnimation("AttackFail");

        while (myPhysics.height != 0 || myPhysics.heightDelta != 0)
            yield return null;

        LandingEffect();

		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}

		// Chains into the stun; AttackCycle restarts only when ParryStun ends.
		StartCoroutine("ParryStun");
	}

	public override IEnumerator ParryStun()
    {
		// For 3 s of Time.time the stunned flag lets GotHit and GotHitBounceBack deal real damage.
		stunTimeLimit = 3;
		myHitBox.stunned = true;


		stunAnimation = true;
        basicAnimationsAnimator.PlayAnimationLoop ("Stunned");
        float startingTime = Time.time;
		

        while (Time.time < startingTime + stunTimeLimit)
		{
			yield return null;
		}

		myHitBox.stunned = false;
		stunAnimation = false;

		basicAnimationsAnimator.PlayAnimationOnce("StunToIdle");
        AudioController.Play(jumpSound);
        // Recovers with a jump of 20 that is damaging on the way down, then resumes AttackCycle.
        myPhysics.heightDelta = 20;

        while (myPhysics.height != 0 || myPhysics.heightDelta != 0)
		{
			yield return null;

			if (myPhysics.height < 1 && myPhysics.heightDelta < 0)
			{
				lastAttackWasJump = false;
				attacking = true;
				myHitBox.clashable = true;
			}
		}

		attacking = false;
		myHitBox.clashable = false;

		LandingEffect();
		StartCoroutine("AttackCycle");
	}
	#endregion
	#region OnClash
	public override IEnumerator ClashedCoroutine()
	{
    	// The beetle slows to 80 % and eases to zero over 1 s, rolling through a jump that damages
    	// on descent before resuming AttackCycle.
    	myPhysics.delta *= 0.8f;
		deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 1f).SetEase(Ease.OutSine);
        basicAnimationsAnimator.StopAllAnimations();
        yield return basicAnimationsAnimator.PlayAnimation("RollJump");

        while (myPhysics.height != 0 || myPhysics.heightDelta != 0)
        {
            yield return null;

            if (myPhysics.height < 1 && myPhysics.heightDelta < 0)
            {
                lastAttackWasJump = false;
                attacking = true;
                myHitBox.clashable = true;
            }
        }

        attacking = false;
        myHitBox.clashable = false;

        LandingEffect();

		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}

		StartCoroutine("AttackCycle");
	}

	public override IEnumerator LandedAfterHitWhenStunned()
	{

		myPhysics.delta = Vector3.zero;

		spriteRotationAxis.enabled = false;
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;

		LandingEffect();

		yield return gameTime.WaitForSeconds(0.2f);

		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}
	}
	#endregion

	public override void GotHitBounceBack(Atributes hitObject)
	{
        // Uses the same filter as GotHit; unstunned hits, SmallBullet and Fire cause no bounce at
        // all.
        if (myHitBox.stunned == true && hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire)
        {
			
            base.GotHitBounceBack(hitObject);
            if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics);
			}
			myAnimator.PlayAnimationOnce("StunToIdle");
        }
        else
        {
            return;
        }
	}

	public override void StopAllStatus()
	{
		// The spin colliders are hidden before the base reset so they can't stay active.
		extraColliders.gameObject.SetActive(false);
		base.StopAllStatus();
	}

	#region DeathAnimation
	public override IEnumerator DeathAnimation(Atributes hitObject)
	{

		Debug.Log("Was stunned = " + stunAnimation);

		// Killing the tween keeps it from overwriting the knockback delta set below.
		if (deltaTween != null)
			deltaTween.Kill();
		
        if (stunAnimation == true)
            myAnimator.PlayAnimationOnce("StunDeath");
        else
            myAnimator.PlayAnimationOnce("Death");

        // Knockback of magnitude 10 follows the destructible object's velocity or the attacking
        // character's facing. Otherwise it points away from the attacker.
        if (hitObject.myType == HitObjectType.DestructableObject)
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10;
        else if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10;
        }
        else
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;




        myPhysics.heightDelta = 19;



        spriteRotationAxis.enabled = true;
        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }


        LandingEffect();

        myAnimator.PlayAnimationLoop("Stunned");

        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor, false, false, false);
        myPhysics.delta = Vector3.zero;

        int i = 0;

        // 15 blink cycles of 0.1 s each, about 1.5 s in total, each spawning an explosion at a
        // random point in the box collider raised by globalHeight.
        while(i < 15)
        {
			myAnimator.mySpriteRenderer.enabled = false;
		    
			yield return gameTime.WaitForSeconds(0.05f);

			myAnimator.mySpriteRenderer.enabled = true;
			yield return gameTime.WaitForSeconds(0.05f);

			i++;
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) + Vector3.up * myPhysics.globalHeight;
		}

		if (currentTrail != null)
		{
			currentTrail.Stop(myPhysics);
		}

        SetCorpse(false);
        myHitBox.Morte(false);
    }

	#endregion

}
