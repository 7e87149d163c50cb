/*
 * Drives a hovering enemy that floats at targetHeight, drifts toward the nearest player and
 * repeatedly drops to the ground to fire bullets from the Turret children of circleFire.
 * AttackCycle and FallCoroutine hand control back and forth, while Update applies movement and
 * eases the height each frame. A parry knocks it up into a three-second stun, and it takes real
 * damage only while stunned. Death launches it in the same kind of arc before leaving a corpse.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Moonface : EnemyController
{
    public Transform spriteTransform;
    public bool grounded = false;
    [FMODUnity.EventRef] public string idleVoices;
    [FMODUnity.EventRef] public string chargeAttackSound;
    [FMODUnity.EventRef] public string finishAttackSound;

    public Transform circleFire;
    /// <summary>
    /// Hover height in world units: SetCharacterOnAir snaps to it and Update eases toward it.
    /// </summary>
    public float targetHeight = 3.5f;

    public override void PlayIdleEnemyVoice()
    {
        base.PlayIdleEnemyVoice();
        AudioController.Play(idleVoices);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Zero gravity keeps it hovering; the parry and death routines set gravity to 35 for their
        // knock-up arcs.
        myPhysics.gravity = 0;
        dontPlayGotHitWhenStunned = true;
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;

        StartCoroutine("AttackCycle");
    }

    public override void Start()
    {
        base.Start();

        circleFire.gameObject.SetActive(true);

        deflectPlayerAttacks = false;
        basicMovementAnimation = "Idle";
        basicJumpingAnimation = "";
        prepareJumpAnimation = "";
        landingAnimation = "";
        playerSearchSpeed = speed;
    }

    void Update()
    {
        myPhysics.SetHeightDelta(false);
        myPosition = myTransform.position;

        if (followPlayer && !gotHit && !myHitBox.stunned && !dead)
        {
            if (nearestPlayer == null)
            {
                myPhysics.delta = Vector3.zero;
            }
            else
            {
                // Velocity is written only while following, not hurt, not stunned and alive; in
                // other states the delta set by the parry or death routines is left untouched.
                myPhysics.delta = facingDirection * speed;
            }
        }

        if (!grounded)
        {
            // Eases the height toward targetHeight at one unit per second of game time, so a
            // height of 0.5 climbs back to 3.5 in three seconds; this is skipped while grounded so
            // the attack stays on the floor.
            myPhysics.height = Mathf.MoveTowards(myPhysics.height, targetHeight, gameTime.deltaTime);
        }

        //physics
        if (dead)
        {
            DetectCollision(true, true, false, false);
        }
        else
        {
            DetectCollision(true, false, false, false);
        }

        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    public override IEnumerator AttackCycle()
    {
        followPlayer = true;
        SetCharacterOnAir();
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationLoop("Idle");

        FaceNearestPlayer();
        // Waits a random 0 to 1 seconds of game time before the first check.
        yield return gameTime.WaitForSeconds(Random.value);

        //while in cutscene
        while (PlayerInfo.cutscene)
        {
            followPlayer = false;
            yield return gameTime.WaitForSeconds(.25f);
        }
        followPlayer = true;

        // Keeps repositioning in rounds of roughly 0.6 seconds until the player is under 15 units
        // away, more than one second has passed since the last attack, and it is not over elevated
        // ground flagged as a hole; the body always runs at least once.
        do
        {
            FaceNearestPlayer();

            while (PlayerInfo.cutscene)
            {
                followPlayer = false;
                yield return gameTime.WaitForSeconds(.25f);
            }
            followPlayer = true;
            yield return gameTime.WaitForSeconds(0.3f);

            FaceNearestPlayer();
            yield return CheckForWalls(false);
            yield return gameTime.WaitForSeconds(0.3f);

            FaceNearestPlayer();

            while (PlayerInfo.cutscene)
            {
                followPlayer = false;
                yield return gameTime.WaitForSeconds(.25f);
            }
            followPlayer = true;
        } while (!(GetPlayerDistance() < 15 && Time.time - lastAttackTime > 1 && (myPhysics.currentElevatedGround == null || !myPhysics.currentElevatedGround.hole)));

        PlayIdleEnemyVoice();
        // Time.time is recorded so the next cycle's one-second spacing check measures from this
        // attack.
        lastAttackTime = Time.time;
        StartCoroutine(FallCoroutine());
    }

    public override IEnumerator CircleAroundWallException(ElevatedGround targetGround)
    {
        yield break;
    }

    public IEnumerator FallCoroutine()
    {
        followPlayer = false;
        myPhysics.delta = Vector3.zero;
        myAnimator.StopAllAnimations();
        AudioController.Play(chargeAttackSound);

        yield return myAnimator.PlayAnimation("PrepareAttack");
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationOnce("PreAttack");
        // The red flash marks a 0.2-second window in which the hitbox collider is off, so it
        // cannot be hit while winding up; FireLaserCoroutine switches the collider back on.
        myAnimator.mySpriteRenderer.color = Color.red;
        myHitBox.GetComponent<BoxCollider2D>().enabled = false;
        yield return new WaitForSeconds(.2f);

        myAnimator.mySpriteRenderer.color = Color.white;
        SetCharacterOnGround();
        AudioController.Play(attackSound);
        // Runs alongside the Attack animation rather than being awaited, so the volley comes
        // within the first 0.075 seconds after landing.
        StartCoroutine("FireLaserCoroutine");

        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("Attack");
        yield return gameTime.WaitForSeconds(.5f);

        SetCharacterOnAir();
        AudioController.Play(finishAttackSound);
        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("AttackEnd");
        StartCoroutine("AttackCycle");
    }

    IEnumerator FireLaserCoroutine()
    {
        myHitBox.GetComponent<BoxCollider2D>().enabled = true;
        attacking = true;
        // For 0.075 seconds the hitbox is attacking and clashable; if it is stunned by the end of
        // that window, no bullets are fired.
        myHitBox.clashable = true;
        yield return new WaitForSeconds(.075f);
        attacking = false;
        myHitBox.clashable = false;

        if (!myHitBox.stunned)
        {
            FireLaser();
        }
    }

    public override IEnumerator ParriedCoroutine()
    {
        myAnimator.PlayAnimationOnce("GotHit");

        followPlayer = false;
        CenterSprites();
        if (deltaTween != null)
        {
            deltaTween.Kill(false);
        }
        // Knock-up arc with upward speed 15 against gravity 35 and horizontal speed fixed at 10 in
        // the current direction; a zero delta stays zero after normalisation.
        myPhysics.heightDelta = 15;
        myPhysics.delta = myPhysics.delta.normalized * 10;
        myPhysics.gravity = 35;

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, .25f, Color.red, .75f, 0, myPhysics);
        spriteRotationAxis.enabled = true;

        // Waits until the physics clears heightDelta, which ends the arc before the stun starts.
        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }
        myPhysics.delta = Vector3.zero;
        ClearSpriteRotation();

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        StartCoroutine("ParryStun");
    }

    public override IEnumerator ParryStun()
    {
        // The stun lasts three seconds of Time.time, and GotHit passes damage to the base class
        // only while stunned is true.
        stunTimeLimit = 3;
        myHitBox.stunned = true;
        myAnimator.PlayAnimationLoop("Stunned");

        float startingTime = Time.time;
        while (Time.time < startingTime + stunTimeLimit)
        {
            yield return null;
        }
        myHitBox.stunned = false;
        SetCharacterOnAir();
        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("AttackEnd");
        StartCoroutine("AttackCycle");
    }

    public override void Clashed(Atributes hitObject)
    {
        SetCharacterOnAir();
        base.Clashed(hitObject);
    }

    public void SetCharacterOnGround()
    {
        grounded = true;
        myPhysics.height = 0;
        spriteTransform.localPosition = Vector3.up * -.5f;
        // The collider offset cancels the sprite offset, so the collider stays centred on the
        // parent's position: a sprite at -0.5 gives an offset of 0.5.
        spriteTransform.GetComponent<BoxCollider2D>().offset = -spriteTransform.localPosition;
        myPhysics.SetSpritesAtHeight();
    }

    public void SetCharacterOnAir()
    {
        myPhysics.gravity = 0;
        grounded = false;
        myPhysics.height = targetHeight;
        // With targetHeight 3.5 the sprite sits at -3 and the collider offset at 3, again centring
        // the collider on the parent.
        spriteTransform.localPosition = Vector3.up * -(targetHeight - .5f);
        spriteTransform.GetComponent<BoxCollider2D>().offset = -spriteTransform.localPosition;
        myPhysics.SetSpritesAtHeight();
    }

    public override void GotHit(Atributes hitObject)
    {
        // Outside the stun, hits only play a sound and deal no damage.
        if (myHitBox.stunned)
        {
            base.GotHit(hitObject);
        }
        else
        {
            GotHitSound(hitObject);
        }
    }

    public override void GotHitBounceBack(Atributes hitObject)
    {
        if (myHitBox.stunned)
        {
            base.GotHitBounceBack(hitObject);
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }
        }
    }

    public void FireLaser()
    {
        //enable bullets

        for (int i = 0; i < circleFire.childCount; i++)
        {
            // Children without a Turret are skipped; each turret's first pattern gets the current
            // global height so its bullets spawn at the enemy's level.
            if (circleFire.GetChild(i).GetComponent<Turret>() != null)
            {

                circleFire.GetChild(i).GetComponent<Turret>().bulletPatterns[0].addedBulletHeight = myPhysics.globalHeight;
                circleFire.GetChild(i).GetComponent<Turret>().SpawnBullet(circleFire.GetChild(i).GetComponent<Turret>().bulletPatterns[0]);
            }
        }
    }

    public void CenterSprites()
    {
        spriteTransform.localPosition = Vector3.up * -.5f;
        spriteTransform.GetComponent<BoxCollider2D>().offset = -spriteTransform.localPosition;
    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        // Gravity is restored so the death arc falls back down like the parry arc.
        myPhysics.gravity = 35;

        if (deltaTween != null)
        {
            deltaTween.Kill(false);
        }
        myAnimator.PlayAnimationLoop("GotHit");

        CenterSprites();
        // The launch direction depends on the hit: small bullets push along their movement,
        // destructible objects along their delta, characters along their facing, and explosions or
        // anything else straight away from the owner; for example, an owner at (0,0) and this
        // enemy at (3,4) gives a delta of (6,8).
        if (hitObject.myType == HitObjectType.SmallBullet)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10;
        }
        else if (hitObject.myType == HitObjectType.DestructableObject)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10;
        }
        else if (hitObject.myType == HitObjectType.Explosion)
        {
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;
        }
        else if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10;
        }
        else
        {
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;
        }

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, .25f, Color.red, .75f, 0, myPhysics);

        myPhysics.heightDelta = 15;
        spriteRotationAxis.enabled = true;

        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);

        // The corpse and death are applied only after the arc lands and the blood is applied.
        SetCorpse(false);
        myHitBox.Morte();
    }
}
