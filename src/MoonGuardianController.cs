/*
 * An enemy that floats with zero gravity, keeps its distance from the nearest player and
 * periodically drops a ground-energy attack at that player's feet. OnEnable starts AttackCycle, an
 * endless coroutine that searches, flees or circles, pauses, and sometimes runs FireCoroutine.
 * Those coroutines only write myPhysics.delta; Update is the one place that turns delta into
 * movement each frame. Ground attacks share one static cooldown across every guardian. Each
 * guardian reuses a single ground-energy object. DeathAnimation replaces the cycle with knockback,
 * blinking and explosions before the guardian becomes a corpse.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class MoonGuardianController : EnemyController
{

    [FMODUnity.EventRef]
    public string groundEnergyCharge;
    [FMODUnity.EventRef]
    public string groundEnergyFire;
    [FMODUnity.EventRef]
    public string moonGuardianVoice;
    /// <summary>
    /// Static, so it is shared by every MoonGuardianController. The one-second check in AttackCycle
    /// therefore spaces out ground attacks across all guardians, not per guardian.
    /// </summary>
    static float lastGroundEnergyAttackTime = 0;
    /// <summary>
    /// Set after the first random start delay and never cleared, so later re-enables skip that
    /// delay.
    /// </summary>
    bool waited;
    /// <summary>
    /// Delta written by CirclePlayer before yielding, so it can tell whether anything else changed
    /// delta during the frame.
    /// </summary>
    Vector3 previousDelta;
    /// <summary>
    /// When true, AttackCycle skips every movement phase and only faces the player, waits and
    /// fires.
    /// </summary>
    public bool staticEnemy;
    public GameObject groundEnergyPrefab;
    /// <summary>
    /// Created on the first FireCoroutine and reused by later ones; GotHitBounceBack halts its
    /// timer.
    /// </summary>
    GameObject currentGroundEnergy;
    /// <summary>
    /// Area in which DeathAnimation spawns its explosions.
    /// </summary>
    public BoxCollider2D myFakeHitBox;

    public override void OnEnable()
    {
        base.OnEnable();
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        StartCoroutine("AttackCycle");
        // Coroutines stop when the object is disabled, so a FireCoroutine cut off mid-flash could
        // leave the sprite red; this resets it.
        myAnimator.mySpriteRenderer.color = Color.white;
    }

    public override void PlayIdleEnemyVoice()
    {
        base.PlayIdleEnemyVoice();
        AudioController.Play(moonGuardianVoice);
    }

    public override void Start()
    {
        base.Start();
        deflectPlayerAttacks = false;

        // Every movement state plays Idle and the jump animations are blanked, because the
        // guardian only hovers.
        basicIdleAnimation = "Idle";
        basicMovementAnimation = "Idle";

        basicJumpingAnimation = "";
        prepareJumpAnimation = "";
        landingAnimation = "";

        maxJumpDistance = 0;

        // Zero gravity keeps it floating; AttackCycle raises this only for the duration of its
        // escape jump.
        myPhysics.gravity = 0;

        // Slow guardians get faster jumps and searches. For example, speed 1.5 gives
        // basicJumpSpeed 6 and playerSearchSpeed 3, while speed 3 gives 3 for both.
        if (speed < 2)
        {
            basicJumpSpeed = speed * 4;
            playerSearchSpeed = speed * 2;
        }
        else
        {
            basicJumpSpeed = speed;
            playerSearchSpeed = speed;
        }
        // Resolves the ground under the guardian and places its sprites at that height before the
        // first Update.
        myPhysics.CheckCurrentGround(true, true, false, false, false);
        myPhysics.SetSpritesAtHeight();
    }


    public override void GotHit(Atributes hitObject)
    {
        // Small bullets only play the hit sound and return before base.GotHit runs.
        if (hitObject.myType == HitObjectType.SmallBullet)
        {
            GotHitSound(hitObject);
            return;
        }
        base.GotHit(hitObject);
    }

    public override void GotHitBounceBack(Atributes hitObject)
    {
        if (hitObject.myType == HitObjectType.SmallBullet)
        {
            return;
        }
        // A hit disables the pending ground energy's EnableChildsTimer and stops its coroutines;
        // FireCoroutine re-enables the timer on the next attack.
        if (currentGroundEnergy != null)
        {
            currentGroundEnergy.GetComponent<SortingObject>().objectSprite.GetComponent<EnableChildsTimer>().enabled = false;
            currentGroundEnergy.GetComponent<SortingObject>().objectSprite.GetComponent<EnableChildsTimer>().StopAllCoroutines();
        }
        base.GotHitBounceBack(hitObject);
    }

    void Update()
    {
        // Moves the guardian by delta scaled by game time. For example, delta (3,0,0) with
        // deltaTime 0.02 moves it 0.06 units this frame. Dead guardians use a different set of
        // collision flags.
        myPhysics.SetHeightDelta(false);
        myPosition = myTransform.position;
        if (dead)
        {
            DetectCollision(true, true, false, false);
        }
        else
        {
            DetectCollision(true, false, true, false);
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
            // A one-time random wait of 0 to 1 seconds, so guardians enabled together don't act in
            // lockstep.
            yield return gameTime.WaitForSeconds(UnityEngine.Random.value);
            waited = true;
        }

        FaceNearestPlayer();

        while (true)
        {
            if (!staticEnemy)
            {
                PlayIdleAnimation();
                yield return SearchingForPlayer();
                if (GetPlayerDistance() < 6)
                {
                    // Within 6 units, if a 4-unit raycast opposite to GetPlayerDirection() hits a
                    // collider, it jumps toward the player instead. Gravity is 60 only for this
                    // jump and goes back to 0 afterwards.
                    if (PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, -GetPlayerDirection(), myPhysics.globalHeight, 4f, false, null, false, false, false, false).collider != null)
                    {
                        myPhysics.delta = Vector3.zero;
                        myPhysics.gravity = 60;
                        yield return JumpTowards(GetPlayerDirection(), 11f, 17.25f, false, true, false);
                        myPhysics.gravity = 0;
                        PlayIdleAnimation();
                    }
                }

                // Closer than 8 it flees; at 8 or farther it circles.
                if (GetPlayerDistance() < 8)
                {
                    yield return EscapeFromPlayer();
                }
                else
                {
                    yield return CirclePlayer();
                }
            }

            // Far or static guardians face the player and hold still for one second before
            // deciding whether to attack.
            if (GetPlayerDistance() > 8 || staticEnemy)
            {
                FaceNearestPlayer();
                myPhysics.delta = Vector3.zero;
                myAnimator.PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(1);
            }

            // Fires only when a player is alive, the distance is above 4, and over a second has
            // passed since any guardian fired. If the last shot was at 10.0, a check at 10.8 fails
            // and one at 11.2 passes. At exactly distance 4, neither branch runs.
            if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() > 4 && Time.time > lastGroundEnergyAttackTime + 1)
            {
                lastGroundEnergyAttackTime = Time.time;
                yield return FireCoroutine();
            }
            else if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 4)
            {
                yield return EscapeFromPlayer();
            }

            if (!staticEnemy)
            {
                PlayIdleAnimation();
                yield return SearchingForPlayer();
            }

            FaceNearestPlayer();
            myPhysics.delta = Vector3.zero;
            myAnimator.PlayAnimationLoop("Idle");
            yield return gameTime.WaitForSeconds(.5f);

        }
    }

    public override void FaceWalkingDirection()
    {
        base.FaceWalkingDirection();
        // Inverts whatever flip the base method chose.
        myAnimator.mySpriteRenderer.flipX = !myAnimator.mySpriteRenderer.flipX;
    }

    IEnumerator CirclePlayer()
    {
        followPlayer = false;

        int circleDirection = 1;

        // Picks the circling direction with a 50% chance of each side.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            circleDirection = -1;
        }

        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

        FacePoint(currentPlayer.transform.position);

        myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);

        myAnimator.PlayAnimationLoop("Idle");

        GetPlayerDirection();

        // For about one second of game time, it moves at speed along a line perpendicular to the
        // player's ground position. The line is recomputed each frame.
        for (float circleTime = 1.0f; circleTime > 0; circleTime -= gameTime.deltaTime)
        {
            GetPlayerDirection();
            myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
            myPhysics.delta = myPhysics.delta.normalized * speed;
            previousDelta = myPhysics.delta;
            yield return null;
            // If delta changed during the frame, something outside this coroutine altered the
            // movement, so the circling direction reverses.
            if (myPhysics.delta != previousDelta)
            {
                circleDirection *= -1;
            }
        }

        myPhysics.delta = Vector3.zero;

        PlayIdleAnimation();
    }

    IEnumerator EscapeFromPlayer()
    {
        followPlayer = false;

        int circleDirection = UnityEngine.Random.Range(0, 2);

        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

        FacePoint(currentPlayer.transform.position);

        myAnimator.PlayAnimationLoop("Idle");

        // For one second it moves at speed opposite to GetPlayerDirection(), recomputed each
        // frame.
        for (float walkTime = 1.0f; walkTime > 0; walkTime -= gameTime.deltaTime)
        {
            Vector3 inverseDelta = -GetPlayerDirection();
            myPhysics.delta = inverseDelta.normalized * speed;
            yield return null;
        }

        myPhysics.delta = Vector3.zero;

        PlayIdleAnimation();
    }

    public IEnumerator FireCoroutine()
    {
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        Vector3 inverseDelta = GetPlayerDirection();
        FacePoint(currentPlayer.transform.position);

        // A player above ground height 0 cancels the attack. The caller has already stamped the
        // cooldown, so the attempt still uses it up.
        if (currentPlayer.currentGroundHeight > 0)
        {
            yield break;
        }

        followPlayer = false;

        myPhysics.delta = Vector3.zero;

        if (currentGroundEnergy == null)
        {
            currentGroundEnergy = Instantiate(groundEnergyPrefab);
        }
        currentGroundEnergy.GetComponent<SortingObject>().objectSprite.GetComponent<EnableChildsTimer>().enabled = true;
        currentGroundEnergy.gameObject.SetActive(true);
        // The energy is placed at the nearest player's current position, at their elevated
        // ground's height or at height 0.
        currentGroundEnergy.transform.position = GetNearestPlayer().myCharacter.myPhysics.myTransform.position;
        currentGroundEnergy.GetComponent<SortingObject>().currentElevatedGround = null;
        if (GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround != null)
        {
            currentGroundEnergy.GetComponent<SortingObject>().height = GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround.GetGlobalGroundPosition();
        }
        else
        {
            currentGroundEnergy.GetComponent<SortingObject>().height = 0;
        }
        currentGroundEnergy.GetComponent<SortingObject>().stickToGround = true;
        currentGroundEnergy.GetComponent<SortingObject>().CheckCurrentGround(false, false, true, false, false);
        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("PreFire");
        AudioController.Play(groundEnergyCharge);

        // Four red/white flashes of 0.1 seconds each, 0.4 seconds in total, between the charge
        // sound and the Fire animation.
        for (int i = 0; i < 4; i++)
        {
            myAnimator.mySpriteRenderer.color = Color.red;
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimator.mySpriteRenderer.color = Color.white;
            yield return gameTime.WaitForSeconds(0.05f);
        }

        AudioController.Play(groundEnergyFire);
        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("Fire");
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationLoop("Idle");

    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        // Kills any earlier delta tween so it can't fight the knockback tween below.
        if (deltaTween != null) deltaTween.Kill(false);

        myAnimator.PlayAnimationLoop("GotHit");

        // Knockback direction depends on the hit: a small bullet uses the bullet's movement, an
        // explosion pushes away from its source, a character hit uses the attacker's direction,
        // and anything else pushes away from the owner.
        if (hitObject.myType == HitObjectType.SmallBullet)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement;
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

        // Renormalized to length 15, so the branches above only set the direction. A zero vector
        // stays zero, giving no knockback.
        myPhysics.delta = myPhysics.delta.normalized * 15;

        // Eases delta from its knockback value to zero over 0.3 s; the wait below matches the
        // tween, and delta is then forced to zero.
        deltaTween = DOTween.To(
            () => myPhysics.delta,
            x => myPhysics.delta = x,
            Vector3.zero,
            0.3f
        ).SetEase(Ease.OutSine);


        yield return gameTime.WaitForSeconds(0.3f);

        myPhysics.delta = Vector3.zero;

        // Fifteen blinks of 0.1 s each, 1.5 s in total. Each blink spawns a pooled explosion at a
        // random point inside myFakeHitBox.
        for (int i = 0; i < 15; i++)
        {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.05f);

            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myFakeHitBox);
        }

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }

        SetCorpse(false);
        myHitBox.Morte(false, true);
    }
}
