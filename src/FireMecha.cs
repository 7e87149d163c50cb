/*
 * Runs a boss enemy built on EnemyController: OnEnable starts AttackCycle, which loops through
 * idle waits, jumps toward or away from the nearest player, two melee attacks and, on odd cycles,
 * a JumpAndFall slam. The firstParry flag decides what a parry does. While it is false, the boss
 * counterattacks and restarts the cycle; while it is true, the boss is stunned. The flag is set
 * and cleared across ParriedCoroutine, the clash handlers and JumpAndFall. Update reads
 * jumpAndFall to keep height physics off outside the slam. Incoming hits only reach the base
 * damage logic while the boss is stunned or frozen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class FireMecha : EnemyController
{
    [EventRef]
    public string jumpSound;
    [EventRef]
    public string jumpAttackSound;
    [EventRef]
    public string landingSound;
    [EventRef]
    public string warningSound;
    [EventRef]
    public string explosionSound;

    /// <summary>
    /// Start records these, and JumpAndFall puts them back after its wider landing hitbox.
    /// </summary>
    Vector3 enemyHitBoxOriginalSize, enemyHitBoxOriginalOffset;

    /// <summary>
    /// A zero value means the spawner scale has not been captured yet; Start records it only in
    /// that case.
    /// </summary>
    public Vector3 spawnerOriginalScale;

    // Use this for initialization
    public override void OnEnable()
    {
        base.OnEnable();

        // Hitboxes are cleared and gotHit is reset so that a re-enabled boss begins without
        // leftover hit state.
        ClearAllHitBoxes();

        gotHit = false;

        // AttackCycle is started by name so that StopCoroutine("AttackCycle") in ParriedCoroutine
        // can stop it.
        StartCoroutine("AttackCycle");
    }

    public override void PlayJumpSound()
    {
        AudioController.Play(jumpSound, 1, 1);
    }

    public override void PlayLandingSound()
    {
        // A landing also shakes the camera.
        PseudoSingleton<CameraSystem>.instance.startShake(8, 5, false);
        AudioController.Play(landingSound, 1, 1);
    }

    public override void Start()
    {
        base.Start();

        deflectPlayerAttacks = true;
        destroyPillars = true;

        basicIdleAnimation = "Idle";
        basicMovementAnimation = "Jump";
        prepareJumpAnimation = "BeginJump";
        basicJumpingAnimation = "Jump";
        landingAnimation = "EndJump";

        // Jumps move at four times the walking speed.
        basicJumpSpeed = speed * 4;

        // The original sizes are captured only once, so a later Start cannot record the 99x
        // spawner scale that JumpAndFall and FollowPlayer apply.
        if(spawnerOriginalScale == Vector3.zero)
        {
            spawnerOriginalScale = mySpawner.transform.localScale;
            enemyHitBoxOriginalSize = myHitBox.GetComponent<BoxCollider2D>().size;
            enemyHitBoxOriginalOffset = myHitBox.GetComponent<BoxCollider2D>().offset;
        }
    }

    /// <summary>
    /// Position is moved by hand each frame from myPhysics.delta.
    /// </summary>
    private void Update()
    {
        myPosition = myTransform.position;
        // Height change is turned off unless a JumpAndFall is running and the boss is alive.
        if (!jumpAndFall || dead)
        {
            myPhysics.SetHeightDelta(false);
        }

        if (dead)
        {
            DetectCollision(true, true, true, false);
        }
        else
        {
            DetectCollision(true, false, true, false);
        }

        // A delta of (20,0,0) at a gameTime.deltaTime of 0.016 moves the boss 0.32 units this
        // frame.
        myPosition = myPosition + myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    /// <summary>
    /// The flags are reset and one frame is yielded before the endless loop begins.
    /// </summary>
    public override IEnumerator AttackCycle()
    {
        firstParry = false;
        myHitBox.clashable = false;
        myHitBox.defending = false;
        myHitBox.stunned = false;
        yield return null;

        while (true)
        {
            FaceNearestPlayer();
            PlayIdleAnimation();

            // The boss waits 1.5 s instead of 1 s when more than one enemy is activating the
            // music.
            if(PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 1)
            {
                yield return gameTime.WaitForSeconds(1.5f);
            }
            else
            {
                yield return gameTime.WaitForSeconds(1f);
            }

            // When the player is more than 8 units away, the boss jumps only if the point 10 units
            // toward the player is a valid jump point.
            if (GetPlayerDistance() > 8)
            {
                FaceNearestPlayer();

                targetJumpPoint = myTransform.position + GetPlayerDirection() * 10;

                if (ValidJumpPoint(targetJumpPoint))
                {
                    //Jump twards the player
                    yield return JumpTowards(GetPlayerDirection(), 15, 19.5f, true, false, true);

                    //Go back to idle state again.
                    PlayIdleAnimation();
                }
            }

            FaceNearestPlayer();

            //The boss will wait if attacked recently. This is so there are no free attacks.
            while (Time.time - lastAttackTime < 1f)
            {
                // This polls every 0.4 s until at least 1 s has passed since lastAttackTime.
                yield return gameTime.WaitForSeconds(0.4f);
            }

            // The two attacks run back to back, and each finishes before the next starts.
            yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.4f, true, 26, 0.6f, 0.2f, 0.2f, 1, false, 0, false, true));
            yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.2f, true, 26, 0.6f, 0.2f, 0.45f, 2, false, 0, false, true));

            // When the player is closer than 5 units, the boss pauses 0.6 s and then jumps 10
            // units directly away, if that point is valid.
            if(GetPlayerDistance() < 5)
            {
                FaceNearestPlayer();
                PlayIdleAnimation();

                yield return gameTime.WaitForSeconds(0.6f);
                FaceNearestPlayer();

                targetJumpPoint = myTransform.position - GetPlayerDirection() * 10;

                if (ValidJumpPoint(targetJumpPoint))
                {
                    //Jump away from the player
                    yield return JumpTowards(-GetPlayerDirection(), 15, 19.5f, true, false, true);

                    //Go back to idle state again.
                    PlayIdleAnimation();
                }
            }

            // The counter is raised before the test, so the slam happens on cycles 1, 3, 5 and so
            // on. When more than one enemy is activating the music, it happens on every cycle.
            attackCycleNum++;

            if(attackCycleNum % 2 == 1 || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 1)
            {
                yield return JumpAndFall();
            }
        }
    }

    int attackCycleNum = 0;

    Vector3 targetJumpPoint;

    BasicCharacterCollider lastParryPlayer;

    /// <summary>
    /// The parrying collider is stored before the base handling runs; Clashed and ClashedCoroutine
    /// clear it.
    /// </summary>
    public override void GotParried(BasicCharacterCollider hitObject)
    {
        lastParryPlayer = hitObject;
        base.GotParried(hitObject);
    }

    /// <summary>
    /// While this is false, the next parry takes the counterattack branch. JumpAndFall sets it to
    /// true during its landing window, so a parry then stuns the boss.
    /// </summary>
    bool firstParry = false;
    public override IEnumerator ParriedCoroutine()
    {
        string nextAnimation = "AttackFail";
        // A "BACK" suffix selects the rear-facing animation when facingDirection.y is above
        // backAnimationValue.
        if (facingDirection.y > backAnimationValue)
        {
            nextAnimation += "BACK";
        }

        // In the counterattack branch, the boss is not stunned. Its velocity eases to zero over
        // 0.125 s, it plays the fail animation and strikes back. Then it restarts AttackCycle from
        // the top, which cancels the cycle's current step.
        if (!firstParry)
        {
            myHitBox.stunned = false;

            firstParry = true;
            
            // Any running velocity tween is killed first so that two tweens never write
            // myPhysics.delta at the same time.
            if (deltaTween != null)
            {
                deltaTween.Kill();
            }

            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.125f).SetEase(Ease.OutSine);
            yield return gameTime.WaitForSeconds(0.06f);
            myAnimator.StopAllAnimations();
            yield return myAnimator.PlayAnimation(nextAnimation, 1);
            
            yield return StartCoroutine(AttackCoroutine(null, 0, 0, 0.25f, true, 30, 0.6f, 0.3f, 0.8f, 2, true, 0, false, true));
            firstParry = false;
            StopCoroutine("AttackCycle");
            StartCoroutine("AttackCycle");
        }
        else
        {
            // In the stun branch, velocity begins a slow 2.25 s ease-out. After 0.225 s it is
            // replaced by a knockback opposite the facing direction, which eases out over 0.15 s.
            // Then the boss rolls and ParryStun starts.
            myHitBox.stunned = true;

            firstParry = false;

            if (deltaTween != null)
            {
                deltaTween.Kill();
            }

            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 2.25f).SetEase(Ease.OutSine);

            yield return gameTime.WaitForSeconds(0.06f);

            myAnimator.StopAllAnimations();
            // The animation is started without waiting for it, so the knockback begins while it is
            // still playing.
            StartCoroutine(myAnimator.PlayAnimation(nextAnimation, 1));

            yield return gameTime.WaitForSeconds(0.225f);

            if (deltaTween != null)
            {
                deltaTween.Kill();
            }

            myPhysics.delta = -facingDirection.normalized;

            // For example, facing (0,1) gives a knockback delta of (0,-20).
            myPhysics.delta = myPhysics.delta * 20;

            if (deltaTween != null)
            {
                deltaTween.Kill();
            }

            deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.15f).SetEase(Ease.OutSine);

            nextAnimation = "RollFail";
            if (facingDirection.y > backAnimationValue)
            {
                nextAnimation += "BACK";
            }

            myAnimator.StopAllAnimations();
            yield return myAnimator.PlayAnimation(nextAnimation, 1);

            if(currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }

            StartCoroutine("ParryStun");
        }
    }

    public override void Clashed(Atributes hitObject)
    {
        lastParryPlayer = null;
        firstParry = false;
        base.Clashed(hitObject);
    }

    /// <summary>
    /// firstParry is cleared before ParriedCoroutine runs, so a clash always takes the
    /// counterattack branch.
    /// </summary>
    public override IEnumerator ClashedCoroutine()
    {
        lastParryPlayer = null;
        firstParry = false;
        yield return ParriedCoroutine();
    }

    public override void ParriedHitAnimation()
    {
        myAnimator.PlayAnimationLoop("RollFail");
    }

    /// <summary>
    /// The hit sound and CheckSpecialStatus run on every hit while alive. Base damage applies only
    /// when the boss is stunned or frozen.
    /// </summary>
    public override void GotHit(Atributes hitObject)
    {
        if (dead) return;

        GotHitSound(hitObject);
        
        //can't get posture attacked so easily when not stunned
        if(myHitBox.stunned || frozen)
        {
            base.GotHit(hitObject);
        }

        CheckSpecialStatus(hitObject);
    }

    /// <summary>
    /// Knockback from hits applies only when stunned or frozen; any active trail is stopped then.
    /// </summary>
    public override void GotHitBounceBack(Atributes hitObject)
    {
        if(myHitBox.stunned || frozen)
        {
            base.GotHitBounceBack(hitObject);

            if(currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }
        }
    }

    public override void StopAllStatus()
    {
        // Clearing jumpAndFall lets Update turn height change off again.
        spriteRotationAxis.enabled = false;
        jumpAndFall = false;
        base.StopAllStatus();
    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }

        myAnimator.PlayAnimationOnce("RollFail");

        // The knockback direction depends on the hit type. Bullets use their own movement,
        // destructible objects use their physics delta, and explosions push away from their
        // source. Owners that are characters use their facing, and anything else pushes away from
        // the owner. Every case has a magnitude of 10.
        if (hitObject.myType == HitObjectType.SmallBullet)
            myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10;
        else if (hitObject.myType == HitObjectType.DestructableObject)
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10;
        else if (hitObject.myType == HitObjectType.Explosion)
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;
        //sometimes owner is uh attack object? but still oportuned from player idk
        else if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
            myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10;
        else
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10;

        myPhysics.heightDelta = 20;

        // The corpse launches upward, and the effects below wait until physics brings heightDelta
        // back to zero.
        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }

        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);

        myPhysics.delta = Vector3.zero;
        int i = 0;
        // The sprite blinks 9 times at 0.1 s each, about 0.9 s in all. Each blink spawns an
        // explosion at a random point in the hitbox, raised by the current height.
        while (i < 9)
        {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.05f);
            i++;
            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) + Vector3.up * myPhysics.globalHeight;
        }

        SetCorpse();

        myHitBox.Morte(false);
    }

    Vector3 previousDelta;
    bool jumpAndFall;
    public GameObject fallWarning;
    /// <summary>
    /// The boss hides in the sky, tracks the player, then slams down. Timeline: 0.3 s wind-up, 0.5
    /// s rise, 0.3 s tracking, 0.5 s warning, then a 1 s fall. The landing lands about 2.6 s after
    /// the start. For 0.075 s after that, a widened clashable hitbox is active.
    /// </summary>
    IEnumerator JumpAndFall()
    {
        jumpAndFall = true;

        myAnimator.PlayAnimationOnce("BeginJump");
        //also needs to play a special charge up sound cause the fall is rough
        AudioController.Play(jumpAttackSound, 1, 1);
        yield return gameTime.WaitForSeconds(0.3f);

        myAnimator.PlayAnimationOnce("Jump");
        AudioController.Play(jumpSound, 1, 1);

        // Each smoke pair is placed a unit to one side and plays toward the other side.
        DynamicSmokeObject dynamicSmoke2 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false).GetComponent<DynamicSmokeObject>();
        dynamicSmoke2.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right), 0, 1);
        dynamicSmoke2.transform.position += Vector3.left;

        DynamicSmokeObject dynamicSmoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false).GetComponent<DynamicSmokeObject>();
        dynamicSmoke.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left), 0, 1);
        dynamicSmoke.transform.position += Vector3.right;

        // The hitbox is off while airborne, so the boss cannot be hit or collided with.
        myHitBox.gameObject.SetActive(false);

        mySpawner.transform.parent = null;
        mySpawner.transform.localScale = spawnerOriginalScale * 99;

        Vector3 originalShadowScale = myPhysics.shadowSprite.transform.localScale;

        // The sprite rises 30 units over 1 s. This ends at 1.3 s, before the matching 30-unit
        // descent starts at 1.6 s, so the sprite returns to its starting height.
        myAnimator.transform.parent.DOLocalMoveY(myAnimator.transform.parent.localPosition.y + 30, 1f);

        myPhysics.Zsize = 9999;

        myAnimator.myReflexTransform.DOScale(0, 0.3f);
        myPhysics.shadowSprite.DOScale(0, 0.5f);

        yield return gameTime.WaitForSeconds(0.5f);

        StartCoroutine("FollowPlayer");

        // A player more than 6 units away causes the boss to snap to that player's safePosition.
        if (GetPlayerDistance() > 6)
        {
            transform.position = nearestPlayer.myCharacter.safePosition;
        }

        yield return gameTime.WaitForSeconds(0.3f);

        FaceNearestPlayer();

        myAnimator.PlayAnimationOnce("Falling");
        AudioController.Play(warningSound, 1, 1);

        if(fallWarning != null)
            fallWarning.gameObject.SetActive(true);

        // Tracking stops and velocity is zeroed before the warning ends, so the landing spot is
        // fixed during the final fall.
        StopCoroutine("FollowPlayer");

        myPhysics.delta = Vector3.zero;

        yield return gameTime.WaitForSeconds(0.5f);

        FaceNearestPlayer();

        myPhysics.shadowSprite.DOScale(originalShadowScale, 0.5f);

        myAnimator.transform.parent.DOLocalMoveY(myAnimator.transform.parent.localPosition.y - 30, 1f).SetEase(Ease.InSine);
        myAnimator.myReflexTransform.DOScale(new Vector3(1, -1, 1), 0.3f).SetDelay(0.7f);

        yield return gameTime.WaitForSeconds(1);

        myAnimator.PlayAnimationOnce("EndJumpStrong");

        myPhysics.Zsize = 3;

        DynamicSmokeObject dynamicSmoke3 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false).GetComponent<DynamicSmokeObject>();
        dynamicSmoke3.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right), 0, 1);
        dynamicSmoke3.transform.position += Vector3.left;

        DynamicSmokeObject dynamicSmoke4 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false).GetComponent<DynamicSmokeObject>();
        dynamicSmoke4.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left), 0, 1);
        dynamicSmoke4.transform.position += Vector3.right;

        PseudoSingleton<CameraSystem>.instance.StrongShake();
        AudioController.Play(explosionSound, 1, 1);

        mySpawner.transform.localScale = spawnerOriginalScale;
        mySpawner.ResetPositions();

        // For the landing window, the hitbox becomes 6 by 4 with a 0.5 offset. firstParry is true
        // during this window, so a parry stuns the boss instead of triggering a counterattack.
        myHitBox.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.5f);
        myHitBox.GetComponent<BoxCollider2D>().size = new Vector2(6, 4);

        myHitBox.gameObject.SetActive(true);

        firstParry = true;
        attacking = true;
        myHitBox.clashable = true;
        GetNearestPlayer();
        FaceNearestPlayer();
        facingDirection = GetPlayerDirection();

        // Unlike the other waits here, this uses Unity's own WaitForSeconds.
        yield return new WaitForSeconds(0.075f);

        attacking = false;
        myHitBox.clashable = false;
        firstParry = false;

        myHitBox.GetComponent<BoxCollider2D>().offset = enemyHitBoxOriginalOffset;
        myHitBox.GetComponent<BoxCollider2D>().size = enemyHitBoxOriginalSize;

        yield return gameTime.WaitForSeconds(1);

        jumpAndFall = false;
    }

    /// <summary>
    /// Each frame, the boss moves toward the player at four times its walking speed. The spawner is
    /// kept centered on the boss and enlarged. This runs until JumpAndFall stops it.
    /// </summary>
    public IEnumerator FollowPlayer()
    {
        while(true)
        {
            myPhysics.delta = GetPlayerDirection() * speed * 4;

            //this thing needs to be real big to prevent players from getting ground out
            mySpawner.transform.position = transform.position;
            mySpawner.transform.localScale = spawnerOriginalScale * 99;

            yield return null;
        }
    }
}
