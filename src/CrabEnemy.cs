/*
 * Drives a ranged crab enemy that keeps its distance from the nearest player and shoots.
 * AttackCycle, started on enable, loops forever: it circles the player or backs away, pauses when
 * far or static, and calls FireCoroutine at medium range. Aim runs alongside it and turns the arm
 * toward the player; the shared firing flag freezes the arm during a volley. The coroutines only
 * set myPhysics.delta, and Update applies it to the position each frame after collision checks.
 * Dog hits play a sound but skip the base hit handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CrabEnemy : EnemyController
{
    public bool dontAttackBehaviour;
    [FMODUnity.EventRef]
    public string basicSlugVoice;
    /// <summary>
    /// When set, FireCoroutine casts a ray toward the player first and skips the volley if the ray
    /// hits anything.
    /// </summary>
    public bool onlyFireIfWallNotInTheWay;
    public Transform armPivot;
    public SpriteAnimator armAnimator;
    public Turret myTurretComponent;
    private Vector3 previousDelta = Vector3.zero;
    public bool staticEnemy;
    public Transform frontArmPosition, backArmPosition;
    public Transform turretBulletOrigin;
    public Transform turretBulletOrigin2;
    public GameObject aimLine;
    [FMODUnity.EventRef]
    public string preFireSound;
    /// <summary>
    /// True from the first warning flash until 0.2 s after the bullets spawn. While it is true, Aim
    /// neither changes target nor turns the arm.
    /// </summary>
    bool firing = false;
    TopdownPhysics currentPlayer;
    /// <summary>
    /// CirclePlayer reverses direction once per call when the crab moves upward above this y. With
    /// the default 99999 this happens only above that height.
    /// </summary>
    public float maxYPos = 99999;

    public override void OnEnable()
    {
        base.OnEnable();
        //EXTRAS RESETS
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        //EXTRAS RESETS
        StartCoroutine("AttackCycle");
        // Colours are reset because a volley cut off during its red flash would leave the sprites
        // red.
        myAnimator.mySpriteRenderer.color = Color.white;
        armAnimator.mySpriteRenderer.color = Color.white;
        aimLine.gameObject.SetActive(false);
        armAnimator.PlayAnimationOnce("Idle");
    }

    public override void PlayIdleEnemyVoice()
    {
        base.PlayIdleEnemyVoice();
        AudioController.Play(basicSlugVoice, 1f, 1f);
    }

    public override void Freeze()
    {
        base.Freeze();
        armPivot.gameObject.SetActive(false);
    }

    public override void Unfreeze()
    {
        base.Unfreeze();
        armPivot.gameObject.SetActive(true);
    }

    public override void Start()
    {
        base.Start();
        deflectPlayerAttacks = false;
        basicIdleAnimation = "Walk";
        basicMovementAnimation = "Walk";
        basicJumpingAnimation = "";
        prepareJumpAnimation = "";
        landingAnimation = "";
        maxJumpDistance = 2f;
        // Slow crabs get higher jump and search speeds: speed 1.5 gives 6 and 3, while speed 3
        // gives 3 for both.
        if (speed < 2f)
        {
            basicJumpSpeed = speed * 4;
            playerSearchSpeed = speed * 2;
        }
        else
        {
            basicJumpSpeed = speed;
            playerSearchSpeed = speed;
        }
        myPhysics.CheckCurrentGround(true, true, false, false, false);
        myPhysics.SetSpritesAtHeight();
    }

    void Update()
    {
        myPhysics.SetHeightDelta(false);
        myPosition = myTransform.position;
        // AttackCycle sets followPlayer to false, so during the cycle this branch is skipped and
        // only the delta set by the coroutines moves the crab.
        if (followPlayer && !gotHit && !myHitBox.stunned && !dead)
        {
            if (nearestPlayer == null)
            {
                myPhysics.delta = Vector3.zero;
            }
            else
            {
                FaceNearestPlayer();
                myPhysics.delta = facingDirection * speed;
            }
        }

        // Collision runs before the delta is scaled by gameTime.deltaTime: a delta of (2,0,0) over
        // a 0.02 s frame moves the crab 0.04 units.
        DetectCollision(true, dead, !gotHit, false);
        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    public override IEnumerator AttackCycle()
    {
        firing = false;
        followPlayer = false;
        myAnimator.PlayAnimationLoop("Walk");
        // A random start delay of 0 to 1 s keeps several crabs out of step. The loop then waits in
        // 1 s steps until heightDelta is zero.
        yield return gameTime.WaitForSeconds(Random.value);
        while (myPhysics.heightDelta != 0f)
        {
            yield return gameTime.WaitForSeconds(1f);
        }
        StartCoroutine("Aim");
        FaceNearestPlayer();
        while (true)
        {
            // Mobile crabs move first: within 2 units they back away, otherwise they circle.
            if (!staticEnemy)
            {
                yield return CheckForWalls(false);

                if (GetPlayerDistance() < 2f)
                {
                    yield return EscapeFromPlayer();
                }
                else
                {
                    yield return CirclePlayer();
                }
            }

            // Beyond 8 units, or always for a static crab, the crab stops and faces the player for
            // 1 s before the range check.
            if (GetPlayerDistance() > 8f || staticEnemy)
            {
                FaceNearestPlayer();
                myPhysics.delta = Vector3.zero;
                myAnimator.StopAllAnimations();
                yield return gameTime.WaitForSeconds(1f);
            }

            // Fires beyond 4 units and backs away under 4. At exactly 4, or with no player alive,
            // neither happens and the loop goes straight to the 0.5 s pause.
            if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() > 4f)
            {
                yield return FireCoroutine();
            }
            else if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 4f)
            {
                yield return EscapeFromPlayer();
            }

            FaceNearestPlayer();
            myPhysics.delta = Vector3.zero;
            myAnimator.StopAllAnimations();
            yield return gameTime.WaitForSeconds(0.5f);
        }
    }

    public override void FacePoint(Vector3 target)
    {
        base.FacePoint(target);
        // Inverts the flipX chosen by the base class; FaceWalkingDirection does the same.
        myAnimator.mySpriteRenderer.flipX = !myAnimator.mySpriteRenderer.flipX;
    }

    public override void FaceWalkingDirection()
    {
        base.FaceWalkingDirection();
        myAnimator.mySpriteRenderer.flipX = !myAnimator.mySpriteRenderer.flipX;
    }

    IEnumerator CirclePlayer()
    {
        followPlayer = false;
        int circleDirection = 1;
        // Random.Range with int bounds excludes the upper bound, so direction 1 or -1 is picked
        // with equal odds.
        if (Random.Range(0, 2) == 1)
        {
            circleDirection = -1;
        }
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(currentPlayer.transform.position);
        myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position,  currentPlayer.GetCharacterGroundPosition(), 
            circleDirection);
        myAnimator.PlayAnimationLoop("Walk");
        GetPlayerDirection();

        bool passedMaxPos = false;

        // Runs for one second of game time. Each frame it recomputes a velocity perpendicular to
        // the line to the player's ground position, scaled to speed.
        for (float circleTime = 1f; circleTime > 0f; circleTime = circleTime - gameTime.deltaTime)
        {
            GetPlayerDirection();
            myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, 
                currentPlayer.GetCharacterGroundPosition(), 
                circleDirection);

            myPhysics.delta = myPhysics.delta.normalized * speed;

            // Moving up past maxYPos flips the direction once per call; passedMaxPos stops it from
            // flipping back and forth every frame.
            if (!passedMaxPos && myPhysics.delta.y > 0 && myTransform.position.y > maxYPos)
            {
                circleDirection *= -1;
                passedMaxPos = true;
            }
            previousDelta = myPhysics.delta;
            yield return null;
            // If anything changed delta during the frame, the direction is reversed for the next
            // frame.
            if (myPhysics.delta != previousDelta)
            {
                circleDirection = circleDirection * -1;
            }
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
        yield break;
    }

    IEnumerator EscapeFromPlayer()
    {
        followPlayer = false;
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(currentPlayer.transform.position);
        myAnimator.PlayAnimationLoop("Walk");
        // Backs straight away for 0.6 s at 80% speed, so speed 2 gives 1.6.
        for (float walkTime = 0.6f; walkTime > 0f; walkTime = walkTime - gameTime.deltaTime)
        {
            Vector3 escapeDelta = -GetPlayerDirection();
            myPhysics.delta = escapeDelta.normalized * speed * 0.8f;
            yield return null;
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
        yield break;
    }

    public IEnumerator FireCoroutine()
    {
        if (onlyFireIfWallNotInTheWay)
        {
            // The ray starts at the crab, points toward the player at globalHeight + 0.25 and is
            // as long as the player distance, so only obstacles between the two count.
            if (PseudoSingleton<Helpers>.instance.WorldRaycast(transform.position, GetPlayerDirection(),
            myPhysics.globalHeight + 0.25f, GetPlayerDistance(), false, myPhysics.currentElevatedGround, false).collider != null)
            {
                yield break;
            }
        }
        // Both patterns get a fixed direction taken now, so the bullets fly toward where the
        // player stood when the warning began.
        myTurretComponent.bulletPatterns[0].followPlayer = false;
        myTurretComponent.bulletPatterns[0].bulletMovement = GetPlayerDirection() * myTurretComponent.bulletPatterns[0].speed;

        myTurretComponent.bulletPatterns[1].followPlayer = false;
        myTurretComponent.bulletPatterns[1].bulletMovement = GetPlayerDirection() * myTurretComponent.bulletPatterns[1].speed;

        firing = true;

        // Three red flashes with the aim line, each 0.05 s on and 0.05 s off, give 0.3 s of
        // warning before the shot.
        for (int i = 0; i < 3; i++)
        {
            AudioController.Play(preFireSound, 1f, 1f);
            myAnimator.mySpriteRenderer.color = Color.red;
            armAnimator.mySpriteRenderer.color = Color.red;
            aimLine.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimator.mySpriteRenderer.color = Color.white;
            armAnimator.mySpriteRenderer.color = Color.white;
            aimLine.gameObject.SetActive(false);
            yield return gameTime.WaitForSeconds(0.05f);
        }

        armAnimator.PlayAnimationOnce("Fire");

        myTurretComponent.SpawnBullet(myTurretComponent.bulletPatterns[0]);
        myTurretComponent.SpawnBullet(myTurretComponent.bulletPatterns[1]);

        yield return gameTime.WaitForSeconds(0.2f);
        firing = false;
    }

    public IEnumerator Aim()
    {
        armPivot.gameObject.SetActive(true);
        Vector3 playerDirection = Vector3.zero;
        while (true)
        {
            if (!firing)
            {
                // The target is chosen only between volleys, and again after each 70-frame block.
                currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
            }
            for (int i = 0; i < 70; i++)
            {
                playerDirection = GetPlayerDirection();
                yield return null;
                if (!firing)
                {
                    // Atan2 returns radians; multiplying by 360 / 2π gives degrees, then 90 is
                    // added. A player straight to the right gives 0 + 90 = 90 degrees. The angle
                    // uses the direction sampled before this frame's yield.
                    armPivot.eulerAngles = Vector3.forward * (Mathf.Atan2(playerDirection.y, playerDirection.x) * 360 / (Mathf.PI * 2) + 90f);
                }
            }
        }
    }

    public override void GotHit(Atributes hitObject)
    {
        // Dog hits only play the hit sound and never reach the base handling.
        if (hitObject.isDog)
        {
            GotHitSound(hitObject);
        }
        else
        {
            base.GotHit(hitObject);
        }
    }

    public override void GotHitBounceBack(Atributes hitObject)
    {
        if (hitObject.isDog)
        {
            return;
        }
        // A non-dog knockback cancels aiming: it hides the aim line, clears firing, stops Aim and
        // stops any trail.
        aimLine.gameObject.SetActive(false);
        firing = false;
        StopCoroutine("Aim");
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics, false);
        }
        base.GotHitBounceBack(hitObject);
    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }
        myAnimator.PlayAnimationLoop("GotHit");
        armAnimator.mySpriteRenderer.color = Color.white;
        // The knockback has magnitude 10. Its direction comes from a destructible object's own
        // motion, else from the hitting character's facing, else from the line between hitter and
        // crab.
        if (hitObject.myType == HitObjectType.DestructableObject)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10f;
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
            currentTrail.Stop(myPhysics, false);
        }
        currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1f, Color.gray, 0.33f,
            0f, myPhysics, -1);
        // Launching with heightDelta 15 and waiting until it returns to zero plays the arc. Blood,
        // corpse and removal follow the landing.
        myPhysics.heightDelta = 15;
        spriteRotationAxis.enabled = true;
        while (myPhysics.heightDelta != 0f)
        {
            yield return null;
        }
        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor, false, false, false);
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics, false);
        }
        base.SetCorpse(false);
        myHitBox.Morte(collectCoinAutomatically: true);
    }
}
