/*
 * An enemy that attacks by hopping repeatedly at the nearest player. AttackCycle, started in
 * OnEnable, waits a delay that depends on difficulty and then loops: flash red, jump toward the
 * player, count as attacking only while falling below height 1, stop on landing and rest. Update
 * moves the body by the physics delta and pins the sprite 0.9 units down every frame. Small
 * bullets only play a hit sound unless the spider is stunned. On death the body is launched,
 * flickers while explosions go off, and is turned into a corpse.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;

public class HopSpiderEnemy : EnemyController
{
	/// <summary>
	/// Stays true until the first wait in AttackCycle ends, which gives the opening jump a longer
	/// delay outside Hard difficulty.
	/// </summary>
	private bool firstJump;

	[EventRef]
	public string basicSpiderVoice;
	[EventRef]
	public string jumpSound;
	[EventRef]
	public string landingSound;

	public override void OnEnable ()
	{
		base.OnEnable ();

		// Resets the rotation left over from DeathAnimation, which enables the rotation axis.
		spriteRotationAxis.transform.eulerAngles = Vector3.zero;
		spriteRotationAxis.enabled = false;

		firstJump = true;
		StartCoroutine ("AttackCycle");
		myAnimator.mySpriteRenderer.color = Color.white;
	}

	public override void PlayIdleEnemyVoice ()
	{
		base.PlayIdleEnemyVoice ();
		AudioController.Play (basicSpiderVoice);
	}

	public override void Start ()
	{
		base.Start ();

		deflectPlayerAttacks = false;

		// Clears the base jump animation names, because AttackCycle plays "Jump" and "Landing"
		// itself.
		basicJumpingAnimation = "";
		prepareJumpAnimation = "";
		landingAnimation = "";

		jumpHeight = 20;

		myPhysics.CheckCurrentGround (true, true, false, false, false);
		myPhysics.SetSpritesAtHeight ();

		StartCoroutine ("FixSpritePos");
	}

	/// <summary>
	/// Applies the sprite offset again after one frame and once more after 0.1 seconds of game
	/// time.
	/// </summary>
	IEnumerator FixSpritePos ()
	{
		yield return null;

		myAnimator.transform.localPosition = Vector3.up * -0.9f;

		yield return gameTime.WaitForSeconds(0.1f);

		myAnimator.transform.localPosition = Vector3.up * -0.9f;
	}

	new void Update ()
	{
		myPhysics.SetHeightDelta (false);
		// The position moves by delta * deltaTime, so a delta of (5, 0, 0) at a deltaTime of 0.02
		// moves the body 0.1 units.
		myPosition = myTransform.position;

		DetectCollision (true, true, false, false);

		myPosition += myPhysics.delta * gameTime.deltaTime;
		myTransform.position = myPosition;

		myAnimator.transform.localPosition = Vector3.up * -0.9f;

	}

	public override IEnumerator AttackCycle ()
	{
		attacking = false;
		myHitBox.clashable = false;
		followPlayer = true;

		myAnimator.PlayAnimationOnce ("Idle");

		myAnimator.transform.localPosition = Vector3.up * -0.9f;

		// Outside Hard, the first jump waits 0.75 to 1.75 seconds and later cycles wait 0 to 0.5
		// seconds. On Hard every cycle waits 0 to 0.3 seconds.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData ().difficulty != Difficulty.Hard) {
			if (firstJump) {
				yield return  gameTime.WaitForSeconds (Random.value + 0.75f);
			} else {
				yield return  gameTime.WaitForSeconds (Random.value * 0.5f);
			}
		} else {
			yield return  gameTime.WaitForSeconds (Random.value * 0.3f);
		}
		firstJump = false;

		while (true) {
			

			myAnimator.mySpriteRenderer.color = Color.red;

			// This red flash uses Unity's WaitForSeconds instead of gameTime.WaitForSeconds,
			// unlike the other waits.
			yield return  new WaitForSeconds (0.2f);

			myAnimator.mySpriteRenderer.color = Color.white;

			GetNearestPlayer ();
			// The direction is normalized and scaled by speed, so the jump speed doesn't depend on
			// how far away the player is.
			myPhysics.delta = GetPlayerDirection ().normalized * speed;
			myPhysics.heightDelta = jumpHeight;

			FaceNearestPlayer();

			AudioController.Play(jumpSound);

			myAnimator.PlayAnimationOnce("Jump");

			// Waits until the vertical motion has stopped and the body is grounded. The hit box is
			// dangerous only on the way down, when heightDelta is below 0 and the height is under
			// 1.
			while (myPhysics.heightDelta != 0 || !myPhysics.grounded) {
				yield return null;
				if (myPhysics.heightDelta < 0 && myPhysics.height < 1) {
					attacking = true;
					myHitBox.clashable = true;
				}
			}	

			attacking = false;
			myHitBox.clashable = false;

			myPhysics.delta = Vector3.zero;
			myAnimator.PlayAnimationOnce ("Landing");

			AudioController.Play(landingSound);

            // Rest after landing: combat assist gives 1.5 seconds and takes precedence over
            // difficulty, Hard gives 0.75 seconds, and otherwise 1 second.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
            {
                yield return gameTime.WaitForSeconds(1.5f);
            }
            else if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
            {
                yield return gameTime.WaitForSeconds(0.75f);
            }
            else
            {
                yield return gameTime.WaitForSeconds(1.0f);
            }
		}
		
	}

	public override void GotHit (Atributes hitObject)
	{
		// Small bullets only make a hit sound unless the hit box is stunned, and every other hit
		// uses the base handling.
		if (hitObject.myType != HitObjectType.SmallBullet || myHitBox.stunned) {
			base.GotHit (hitObject);
		} else {
			GotHitSound(hitObject);
		}
	}

	public override void GotHitBounceBack(Atributes hitObject)
	{
		// The same filter applies here, so ignored small bullets cause no bounce back.
		if (hitObject.myType != HitObjectType.SmallBullet || myHitBox.stunned) {
			base.GotHitBounceBack(hitObject);

			if (currentTrail != null) {
				currentTrail.Stop(myPhysics, false);
			}
		}
	}

	public override void Clashed (Atributes hitObject)
	{
		followPlayer = false;
		base.Clashed (hitObject);
	}

	public override IEnumerator ParriedCoroutine ()
	{
		// A parry launches the spider with a heightDelta of 15 and 1.5 times its horizontal delta
		// before the base behaviour runs.
		myPhysics.heightDelta = 15;
		myPhysics.delta *= 1.5f;

		yield return base.ParriedCoroutine ();
	}

	public override IEnumerator DeathAnimation (Atributes hitObject)
	{
		
		if (deltaTween != null) {
			deltaTween.Kill ();
		}
		
		myAnimator.PlayAnimationLoop ("GotHit");

		// The launch direction has length 10. It comes from a destructable object's physics delta,
		// or else from the attacking character's facing, or else points away from the attacker's
		// owner.
		if (hitObject.myType == HitObjectType.DestructableObject) {
			myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics> ().delta.normalized * 10;
		} else if (hitObject.myOwner.GetComponent<BasicCharacterController> () != null) {
			myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController> ().myDirection.normalized * 10;
		} else {
			myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;
		}

		if (currentTrail != null) {
			currentTrail.Stop(myPhysics, false);
		}
		currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1, Color.gray, 0.33f, 0, myPhysics, -1);

		myPhysics.heightDelta = 15;

		spriteRotationAxis.enabled = true;

		// Waits until the vertical motion ends.
		while (myPhysics.heightDelta != 0) {
			yield return null;
		}

		PseudoSingleton<BloodFXPool>.instance.ApplyBlood (myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);

		myPhysics.delta = Vector3.zero;

		// Fifteen flicker rounds of 0.1 seconds of game time each, 1.5 seconds in all. Each round
		// spawns an explosion at a random point in the box collider, raised by globalHeight.
		for(int i = 0; i < 15; i++)
		{
			myAnimator.mySpriteRenderer.enabled = false;
			yield return gameTime.WaitForSeconds(0.05f);
			myAnimator.mySpriteRenderer.enabled = true;			
			yield return gameTime.WaitForSeconds(0.05f);
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) + Vector3.up * myPhysics.globalHeight;
		}

		if (currentTrail != null) {
			currentTrail.Stop(myPhysics, false);
		}

		SetCorpse(false);
		myHitBox.Morte (false, true);

	}

}
