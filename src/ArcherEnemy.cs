/*
 * Drives a ranged enemy through an endless coroutine loop that starts on enable. Each pass it
 * searches for the nearest player, may jump or dash when the player is close, may dash or circle
 * at mid range, and then fires a three-arrow spread if the height gap allows. Update applies the
 * shared physics delta every frame, so the coroutines move the enemy only by writing
 * myPhysics.delta. The arm pivot is shown while aiming and hidden after firing, on knockback and
 * when circling ends. Dog-flagged hits only play a sound. Death launches the body upward before
 * leaving a corpse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ArcherEnemy : EnemyController
{
    public bool dontAttackBehaviour;
	/// <summary>
	/// FMOD event reference for the voice played after the base idle voice.
	/// </summary>
	[FMODUnity.EventRefAttribute()]
	public string basicSlugVoice;
	/// <summary>
	/// Set after the first cycle's extra random pause and on knockback, so a later restart of the
	/// cycle skips that pause.
	/// </summary>
	private bool firstWait;
    public Transform armPivot;
    public SpriteAnimator armAnimator;
    /// <summary>
    /// Delta written in the latest CirclePlayer frame; it is compared after the yield to detect
    /// outside changes to movement.
    /// </summary>
    Vector3 previousDelta;
    /// <summary>
    /// When true, the enemy never jumps or circles. It dashes only if it shares the nearest
    /// player's elevated ground, or its own ground or ground generator is null. It may fire at any
    /// distance.
    /// </summary>
    public bool staticEnemy;
    [FMODUnity.EventRefAttribute]
    public string preFireSound;
    public Transform arrowSpawnPoint;

    /// <summary>
    /// Resets the rotation axis, hides the arm and clears both sprite tints before restarting
    /// AttackCycle by name, so a re-enabled enemy starts untinted and unrotated.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        armPivot.gameObject.SetActive(false);
        StartCoroutine("AttackCycle");
        myAnimator.mySpriteRenderer.color = Color.white;
        armAnimator.mySpriteRenderer.color = Color.white;
    }

    public override void PlayIdleEnemyVoice()
    {
        base.PlayIdleEnemyVoice();
        AudioController.Play(basicSlugVoice);
    }

    public override void Start()
    {
        base.Start();
        deflectPlayerAttacks = false;
        basicIdleAnimation = "Idle";
        basicMovementAnimation = "MoveRIGHT";
        basicJumpingAnimation = "MoveRIGHT";
        prepareJumpAnimation = "";
        landingAnimation = "";
        maxJumpDistance = 2;
        hitTime = 0.3f;
        walkDurationWhenSearchingForPlayer = 0;
        // Slow enemies get boosted jump and search speeds: speed 1.5 gives jump speed 6 and search
        // speed 3, while speed 3 keeps 3 for both.
        if(speed < 2)
        {
            basicJumpSpeed = speed * 4;
            playerSearchSpeed = speed * 2;
        }
        else
        {
            basicJumpSpeed = speed;
            playerSearchSpeed = speed;
        }
        // Settles the enemy on its current ground and matches sprite height before the first
        // Update moves it.
        myPhysics.CheckCurrentGround(true);
        myPhysics.SetSpritesAtHeight();
    }

    /// <summary>
    /// Order matters: height change first, then collision checks against the current position, then
    /// the position advances by delta scaled by game time.
    /// </summary>
    void Update()
    {
        myPhysics.SetHeightDelta();
        myPosition = myTransform.position;
        DetectCollision(true, dead, !gotHit);
        myPosition += (myPhysics.delta * gameTime.deltaTime);
        myTransform.position = myPosition;
    }

    public override IEnumerator AttackCycle()
    {
        myAnimator.transform.localScale = new Vector3(1, 1, 1);
        followPlayer = false;
        FaceNearestPlayer();
        // Only the first cycle adds a pause of 0.75 to 1.75 seconds after the search, since
        // Random.value lies between 0 and 1.
        if (!firstWait)
        {
            PlayIdleAnimation();
            yield return SearchingForPlayer();
            yield return gameTime.WaitForSeconds(Random.value + 0.75f);
            firstWait = true; 
        }
        else
        {
            PlayIdleAnimation();
            yield return SearchingForPlayer();
        }
        while (true)
        {
            // Within 5 units, if a raycast away from the player hits a collider, or the ground 1.5
            // units behind is below height 0, the enemy jumps toward the player instead of dashing
            // with value -27.
            if (GetPlayerDistance() < 5 && !staticEnemy)
            {
                if (PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, -GetPlayerDirection(), myPhysics.globalHeight, 7).collider != null || (PseudoSingleton<Helpers>.instance.HighestGroundHeight(myTransform.position - GetPlayerDirection() * 1.5f, false) < 0))
                {
                    // Tries a landing point 11.5 units toward the player, then 8.2 units. If
                    // neither is valid, nothing happens here this pass.
                    Vector3 poweredJump = myTransform.position + GetPlayerDirection() * 11.5f;
                    if (ValidJumpPoint(poweredJump))
                    {
                        ApplyDirectionalAnimation("Move", GetPlayerDirection(), true);
                        // The second JumpTowards value matches the landing tier: 20 for 11.5
                        // units, 13 for 8.2. A dash with value -27 follows the landing.
                        yield return JumpTowards(GetPlayerDirection(), 15, 20, true, true);
                        yield return StartCoroutine(DashCoroutine(true, -27));
                    }
                    else
                    {
                        poweredJump = myTransform.position + GetPlayerDirection() * 8.2f;
                        if (ValidJumpPoint(poweredJump))
                        {
                            ApplyDirectionalAnimation("Move", GetPlayerDirection(), true);
                            yield return JumpTowards(GetPlayerDirection(), 15, 13, true, true);
                            yield return StartCoroutine(DashCoroutine(true, -27));
                        }
                    }
                }
                else if (GetPlayerDistance() < 9f)
                {
                    yield return StartCoroutine(DashCoroutine(true, -27));
                }
            }
            // A wall check and a fresh player search run on every pass, whatever happened above.
            yield return CheckForWalls(false);
            yield return SearchingForPlayer();
            // Half the time a repositioning move is picked by distance: beyond 12 a dash with
            // value 25, under 7 a dash with value -27, and from 7 to 12 a circle if the height gap
            // is under 2.
            if (Random.Range(0, 2) == 0)
            {
                if (GetPlayerDistance() > 12)
                {
                    if (!staticEnemy || GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround == myPhysics.currentElevatedGround || myPhysics.currentElevatedGround == null || myPhysics.currentElevatedGround.myGroundGenerator == null)
                    {
                        yield return StartCoroutine(DashCoroutine(true, 25));
                    }
                }
                else if (GetPlayerDistance() < 7f)
                {
                    if (!staticEnemy || GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround == myPhysics.currentElevatedGround || myPhysics.currentElevatedGround == null || myPhysics.currentElevatedGround.myGroundGenerator == null)
                    {
                        yield return StartCoroutine(DashCoroutine(true, -27));
                    }
                }
                else if (PseudoSingleton<Helpers>.instance.HeightDistance(myPhysics, nearestPlayer.myCharacter.myPhysics) < 2)
                {
                    if (!staticEnemy || GetNearestPlayer().myCharacter.myPhysics.currentElevatedGround == myPhysics.currentElevatedGround || myPhysics.currentElevatedGround == null || myPhysics.currentElevatedGround.myGroundGenerator == null)
                    {
                        yield return StartCoroutine(CirclePlayer());
                    }
                }
            }
            // Combat assist adds an idle pause of up to one second before firing, and another half
            // second near the end of the pass.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
            {
                myAnimator.PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(Random.value);
            }
            // Fires only while a player is alive, when that player is over 4 units away (any
            // distance if static) and the height gap is under 2. The scale reset undoes any
            // mirroring left by FireCoroutine.
            if (PlayerInfo.AtLeastOnePlayerAlive())
            {
                if (GetPlayerDistance() > 4 || staticEnemy)
                {
                    if (PseudoSingleton<Helpers>.instance.HeightDistance(myPhysics, nearestPlayer.myCharacter.myPhysics) < 2)
                    {
                        yield return FireCoroutine();
                        myAnimator.transform.localScale = new Vector3(1, 1, 1);
                    }
                }
            }
            FaceNearestPlayer();
            // Movement stops before the closing pause. Non-Hard difficulties add 0.35 seconds, so
            // Hard loops fastest.
            myPhysics.delta = Vector3.zero;
            myAnimator.PlayAnimationLoop(("Idle"));
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist)
            {
                yield return gameTime.WaitForSeconds(0.5f);
            }
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard)
            {
                yield return gameTime.WaitForSeconds(0.35f);
            }
        }
    }

    /// <summary>
    /// Wall handling here is replaced by a circling move, which a static enemy skips.
    /// </summary>
    public override IEnumerator CircleAroundWallException(ElevatedGround targetGround)
    {
        yield return CirclePlayer();
    }

    /// <summary>
    /// Strafes around the nearest player for 1 to 2 seconds at speed 10, along PerpendicularVector
    /// in a random direction, with smoke and a red trail, aiming the arm at the player each frame.
    /// </summary>
    IEnumerator CirclePlayer()
    {
        if (staticEnemy)
        {
            yield break;
        }
        followPlayer = false;
        int circleDirection = 1;
        if (Random.Range(0, 2) == 1)
        {
            circleDirection = -1;
        }
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        float circleTime = 1 + Random.value;
        // The first perpendicular delta is set before the loop so the smoke puff can take its
        // 8-axis direction.
        myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
        myAnimator.PlayAnimationOnce("StepForward");
        PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(myPhysics.delta.normalized));
        Vector3 armDirection = GetPlayerDirection();
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        // Any earlier trail is stopped first, so only this one follows the sprite.
        currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, 0.5f, Color.red, 0.75f, 0, myPhysics);
        while (circleTime > 0)
        {
            armDirection = GetPlayerDirection();
            armPivot.eulerAngles = Vector3.forward * Mathf.Atan2(armDirection.y, armDirection.x) * Mathf.Rad2Deg;
            myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
            myPhysics.delta = myPhysics.delta.normalized * 10;
            previousDelta = myPhysics.delta;

            circleTime -= gameTime.deltaTime;
            ApplyDirectionalAnimation("Move", myPhysics.delta.normalized, true);
            yield return null;
            // If delta differs after the frame, something outside this loop changed it, so the
            // circling direction reverses for the next frame.
            if(myPhysics.delta != previousDelta)
            {
                circleDirection = -1 * circleDirection;
            }
        }
        armPivot.gameObject.SetActive(false);
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        myPhysics.delta = Vector3.zero;
    }

    /// <summary>
    /// Aims, charges and fires. Counts 1 to 13 each wait 0.075 s (0.975 s), and the charge
    /// animation starts at count 9. Counts 14 to 20 each wait 0.05 s (0.35 s) and flash red with
    /// the pre-fire sound on 15, 17 and 19. The loop ends white at 20, after about 1.3 s of
    /// tracking.
    /// </summary>
    public IEnumerator FireCoroutine()
    {
        myAnimator.mySpriteRenderer.color = Color.white;
        armAnimator.mySpriteRenderer.color = Color.white;
        deltaTween?.Kill();
        myPhysics.delta = Vector3.zero;
        armPivot.gameObject.SetActive(true);
        myAnimator.SetFlipX(false);
        myAnimator.PlayAnimationLoop("Fire");
        armAnimator.PlayAnimationLoop("Idle");
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        Vector3 armDirection = GetPlayerDirection();
        int delayCounter = 0;
        while (true)
        {
            armDirection = GetPlayerDirection();
            // Left-facing aim mirrors the body and adds 180 degrees to the arm: aiming straight
            // left gives 180 + 180 = 360 degrees.
            if (armDirection.x < 0)
            {
                myAnimator.transform.localScale = new Vector3(-1, 1, 1);
                armPivot.eulerAngles = Vector3.forward * Mathf.Atan2(armDirection.y, armDirection.x) * Mathf.Rad2Deg;
                armPivot.eulerAngles += Vector3.forward * 180;
            }
            else
            {
                myAnimator.transform.localScale = new Vector3(1, 1, 1);
                armPivot.eulerAngles = Vector3.forward * Mathf.Atan2(armDirection.y, armDirection.x) * Mathf.Rad2Deg;
            }
            delayCounter += 1;
            if(delayCounter == 9)
            {
                armAnimator.PlayAnimationOnce("Charge");
            }
            if (delayCounter > 13)
            {
                if(delayCounter % 2 == 1)
                {
                    myAnimator.mySpriteRenderer.color = Color.red;
                    armAnimator.mySpriteRenderer.color = Color.red;
                    AudioController.Play(preFireSound);
                }
                else
                {
                    myAnimator.mySpriteRenderer.color = Color.white;
                    armAnimator.mySpriteRenderer.color = Color.white;
                }
                yield return gameTime.WaitForSeconds(0.05f);
                if (delayCounter >= 20)
                {
                    break;
                }
            }
            else
            {
                yield return gameTime.WaitForSeconds(0.075f);
            }
        }
        // The direction from the last aiming frame is kept. Two more arrows come from rotating it
        // 30 degrees each way, so aiming at 90 degrees yields 60 and 120.
        Vector3 defaultDirection = armDirection;
        float baseAngle = Mathf.Atan2(defaultDirection.y, defaultDirection.x) * Mathf.Rad2Deg - 30;
        Vector3 secondaryDirection = new Vector3(Mathf.Cos(baseAngle * Mathf.Deg2Rad), Mathf.Sin(baseAngle * Mathf.Deg2Rad), 0); 
        baseAngle = Mathf.Atan2(defaultDirection.y, defaultDirection.x) * Mathf.Rad2Deg + 30;
        Vector3 thirdDirection = new Vector3(Mathf.Cos(baseAngle * Mathf.Deg2Rad), Mathf.Sin(baseAngle * Mathf.Deg2Rad), 0);
        Vector3[] allDirections = new Vector3[] { defaultDirection, secondaryDirection, thirdDirection };
        foreach(Vector3 myDirection in allDirections)
        {
            // Each pooled arrow starts at the enemy's position at height 1, rotated to its
            // direction, moving at 40 along the direction flattened to z 0. It leaves the ricochet
            // lists before being enabled.
            SortingObject newArrowObject = ObjectPoolManager.instance.ActivateSortingObjectPool("ArrowPool", false, myPhysics);
            newArrowObject.transform.position = transform.position;
            newArrowObject.GetComponent<SortingObject>().objectSprite.eulerAngles = Vector3.forward * (Mathf.Atan2(myDirection.y, myDirection.x)) * Mathf.Rad2Deg;
            Vector3 arrowDirection = myDirection;
            arrowDirection.z = 0;
            newArrowObject.GetComponent<Move>().movement = arrowDirection.normalized * 40;
            PlayerMeleeAttackCollider.RemoveFromRicochetLists(newArrowObject);
            newArrowObject.GetComponent<Move>().enabled = true;
            newArrowObject.gameObject.SetActive(true);
            newArrowObject.GetComponent<SortingObject>().height = 1;
            newArrowObject.GetComponent<SortingObject>().SetSpritesAtHeight();
        }
        // The arm stays visible for 0.4 s of its fire animation, then hides.
        armAnimator.PlayAnimationOnce("Fire");
        yield return gameTime.WaitForSeconds(0.4f);
        armPivot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dog-flagged hits only play the hit sound and skip the base hit handling.
    /// </summary>
    public override void GotHit(Atributes hitObject)
    {
        if (hitObject.isDog)
        {
            GotHitSound(hitObject);
        }
        else
        {
            base.GotHit(hitObject);
        }
    }
    
    /// <summary>
    /// Dog-flagged hits cause no knockback. Other hits mark the first pause as done, hide the arm
    /// and stop the trail before the base knockback.
    /// </summary>
    public override void GotHitBounceBack(Atributes hitObject)
    {
        if (hitObject.isDog)
        {
            return;
        }
        firstWait = true;
        armPivot.gameObject.SetActive(false);
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        base.GotHitBounceBack(hitObject);
    }

    /// <summary>
    /// Pushes the body at speed 10: along a destructible object's physics delta, else along the
    /// hitting character's facing, else straight away from the hitter. It then launches the body
    /// with heightDelta 15 and waits until heightDelta is zero before blood, SetCorpse(false) and
    /// myHitBox.Morte().
    /// </summary>
    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        deltaTween?.Kill();
        myAnimator.PlayAnimationLoop("GotHit");
        if(hitObject.myType == HitObjectType.DestructableObject)
        {
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10;
        }
        else if(hitObject.myOwner.GetComponent<BasicCharacterController>()!= null)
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
        currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1, Color.gray, 0.33f, 0, myPhysics);
        myPhysics.heightDelta = 15;
        // The rotation axis is enabled only for the death fall; OnEnable disables it and zeroes
        // its angles again.
        spriteRotationAxis.enabled = true;
        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }
        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        SetCorpse(false);
        myHitBox.Morte();
    }
}
