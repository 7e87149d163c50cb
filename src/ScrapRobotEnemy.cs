/*
 * An enemy that keeps its distance and throws grenades. OnEnable starts AttackCycle, a loop that
 * moves the robot unless staticEnemy is set: it searches for the player and checks walls unless
 * dontTryToJump is set, backs away from a player within 8 units, and circles otherwise. It then
 * throws a grenade past 4 units or retreats when closer. Update applies myPhysics.delta, set by
 * these coroutines, each frame. Small bullets and fire only play a hit sound unless the robot is
 * stunned, and death sends the body up with a trail before leaving a corpse.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using FMODUnity;

public class ScrapRobotEnemy : EnemyController
{
    public bool dontTryToJump = false;
    [EventRef]
    public string basicSlugVoice;

    /// <summary>
    /// Once true, AttackCycle skips its random start delay; the first cycle sets it, and so does a
    /// knockback in GotHitBounceBack.
    /// </summary>
    bool firstTime = false;
    /// <summary>
    /// CirclePlayer stores the delta it wrote before yielding, so it can tell after the frame
    /// whether something else changed it.
    /// </summary>
    Vector3 previousDelta;

    public bool staticEnemy;

    [EventRef]
    public string preFireSound;
    
    /// <summary>
    /// The sprite axis is reset and disabled here because DeathAnimation tilts and enables it; the
    /// colour is also reset to white.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        StartCoroutine("AttackCycle");
        myAnimator.mySpriteRenderer.color = Color.white;
    }

    public override void Start()
    {
        base.Start();

        deflectPlayerAttacks = false;
        // Walk also serves as the jump animation, and there are no prepare or landing animations.
        basicIdleAnimation = "Idle";
        basicMovementAnimation = "Walk";
        basicJumpingAnimation = "Walk";
        prepareJumpAnimation = "";
        landingAnimation = "";
        maxJumpDistance = 2;
        
        // With a speed of 4, jumping moves at 4 and player search at 6.
        basicJumpSpeed = speed;
        playerSearchSpeed = speed * 1.5f;

        myPhysics.CheckCurrentGround(true, true, false);
        myPhysics.SetSpritesAtHeight();
        hitTime = 0.3f;

        // In SuburbsRails, dontTryToJump makes AttackCycle skip its wall checks and player search.
        if (MapManager.instance.playerRoom.areaName == "SuburbsRails")
        {
            dontTryToJump = true;
        }
    }

    void Update()
    {
        myPhysics.SetHeightDelta(false);
        myPosition = myTransform.position;

        // AttackCycle and its moves clear followPlayer, so while they run this chase is skipped
        // and only the coroutines set delta.
        if (followPlayer == true && gotHit == false && myHitBox.stunned == false && dead == false)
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
        
        DetectCollision(true, dead, gotHit == false, false);

        // Delta is in units per second; a delta of 5 with a 0.02 s frame moves the robot 0.1
        // units.
        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    public override IEnumerator AttackCycle()
    {
        followPlayer = false;
        myAnimator.PlayAnimationLoop("Idle");
        yield return SearchingForPlayer();
        if(firstTime == false)
        {
            // The first cycle adds a random delay of 0 to 1 seconds.
            yield return gameTime.WaitForSeconds(Random.value);
            firstTime = true;
        }
        FaceNearestPlayer();

        while(true)
        {
            if (staticEnemy == false)
            {
                if (dontTryToJump == false)
                {
                    yield return CheckForWalls(false);
                    yield return SearchingForPlayer();
                }

                // Within 8 units the robot backs off for a second, and otherwise it circles for a
                // second.
                if (GetPlayerDistance() < 8)
                {
                    yield return EscapeFromPlayer();
                }
                else
                {
                    yield return CirclePlayer();
                }
            }
            
            if (GetPlayerDistance() > 8 || staticEnemy == true)
            {
                // Except on Hard, or always for a static robot, the robot stands facing the player
                // for 0 to 1 seconds before it throws.
                if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard || staticEnemy == true)
                {
                    FaceNearestPlayer();
                    myPhysics.delta = Vector3.zero;
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(Random.value);
                }
            }
      
            // At exactly 4 units, neither branch runs: the robot neither throws nor retreats this
            // round.
            if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() > 4)
            {
                yield return FireCoroutine();
            }
            else if (PlayerInfo.AtLeastOnePlayerAlive() && GetPlayerDistance() < 4 && staticEnemy == false)
            {
                yield return EscapeFromPlayer();
            }
            

            FaceNearestPlayer();
            myPhysics.delta = Vector3.zero;
            myAnimator.PlayAnimationLoop("Idle");
            // The pauses add up; for example, a non-Hard game with combat assist waits 1.5 seconds
            // between rounds.
            if (Helpers.instance.GetPlayerData().combatAssist == true)
            {
                yield return gameTime.WaitForSeconds(1);
            }
            if (Helpers.instance.GetPlayerData().difficulty != Difficulty.Hard)
            {
                yield return gameTime.WaitForSeconds(0.5);
            }
        }
    }

    public override void FacePoint(Vector3 target)
    {
        base.FacePoint(target);
    }

    public override void FaceWalkingDirection()
    {
        base.FaceWalkingDirection();
    }
    
    IEnumerator CirclePlayer()
    {
        followPlayer = false;

        int circleDirection = 1;
        // Random.Range excludes its upper bound for ints, so this is a fair choice between +1 and
        // -1.
        if (Random.Range(0, 2) == 1)
        {
            circleDirection = -1;
        }
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(currentPlayer.transform.position);
        // The robot moves perpendicular to the line to the player's ground position, which makes
        // it circle around the player.
        myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
        myAnimator.PlayAnimationLoop("Walk");
        GetPlayerDirection();
        // The loop runs for about one second of game time and recomputes the perpendicular at full
        // speed every frame.
        for (float circleTime = 1; circleTime > 0;  circleTime -= gameTime.deltaTime)
        {
            GetPlayerDirection();
            myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
            myPhysics.delta = myPhysics.delta.normalized * speed;
            previousDelta = myPhysics.delta;
            yield return null;
            // If delta changed during the frame, the circling direction reverses.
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
        
        int circleDirection = Random.Range(0, 2);

        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(currentPlayer.transform.position);
        myAnimator.PlayAnimationLoop("WalkBackwards");
        for (float walkTime = 1; walkTime > 0; walkTime -= gameTime.deltaTime)
        {
            // Walking straight away from the player, while the WalkBackwards animation and the
            // earlier FacePoint keep the robot visually facing them.
            Vector3 delta = -GetPlayerDirection();
            myPhysics.delta = delta.normalized * speed;
            yield return null;
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
    }

    public IEnumerator FireCoroutine()
    {
        FaceNearestPlayer();
        myAnimator.StopAllAnimations();

        yield return myAnimator.PlayAnimation("PreFire");
        // The robot faces the player again after PreFire, so the throw aims at where the player is
        // at that moment.
        FaceNearestPlayer();
        // Throw speed grows with distance; a player 10 units away gives 13, so the default of 10
        // is not used here.
        InstantiateGranade(GetPlayerDirection(), GetPlayerDistance() * 1.3f);

        myAnimator.StopAllAnimations();
        yield return myAnimator.PlayAnimation("Fire");
    }

    public void InstantiateGranade(Vector3 currentBulletDirection, float bulletSpeed = 10f)
    {
        // A pooled grenade is set to height 1.1 and moved out from the robot by the direction
        // vector before it is activated.
        SortingObject granade = ObjectPoolManager.instance.ActivateSortingObjectPool("FireGranade", false, myPhysics);
        granade.height = 1.1f;
        granade.SetSpritesAtHeight();
        granade.myTransform.position += currentBulletDirection;
        // The first ApplyMovement argument is 18 beyond 15 units and 14 otherwise; FireCoroutine
        // only throws past 4 units, so both branches can occur.
        if (GetPlayerDistance() > 15)
        {
            granade.GetComponent<GranadeController>().ApplyMovement(18, currentBulletDirection * bulletSpeed, Vector3.zero);
        }
        else
        {
            granade.GetComponent<GranadeController>().ApplyMovement(14, currentBulletDirection * bulletSpeed, Vector3.zero);
        }
        granade.GetComponent<GranadeController>().damage = 8;
        granade.GetComponent<GranadeController>().myPlayer = null;

        granade.gameObject.SetActive(true);
    }

    public override void GotHit(Atributes hitObject)
    {
        // && binds tighter than ||, so this reads (neither small bullet nor fire) or stunned;
        // small bullets and fire therefore only play a sound while the robot is not stunned.
        if (hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire || myHitBox.stunned)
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
        if (hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Fire || myHitBox.stunned)
        {
            // After a qualifying knockback, any restart of AttackCycle skips the random start
            // delay, and any active trail is stopped.
            firstTime = true;
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }
            base.GotHitBounceBack(hitObject);
        }
    }

	public override IEnumerator DeathAnimation(Atributes hitObject)
	{
        if (deltaTween != null)
        {
            deltaTween.Kill(false);
        }
        myAnimator.PlayAnimationLoop("GotHit");
        if (hitObject.myType == HitObjectType.DestructableObject)
        {
            // The knockback direction at speed 10 comes from the destructible object's motion,
            // else the attacking character's facing, else the line from the attacker to this
            // robot.
            myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10;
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
        currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1f, Color.gray, 0.33f, 0f, myPhysics);
        
        // A height delta of 15 sends the body up, and the loop waits until heightDelta returns to
        // exactly zero.
        myPhysics.heightDelta = 15;
        spriteRotationAxis.enabled = true;
        
        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }

        // After landing, the robot leaves blood, stops its trail, becomes a corpse and has its hit
        // box finished.
        BloodFXPool.instance.ApplyBlood(myPhysics, Lists.instance.enemyBloodColor);
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        SetCorpse(false);
        
        myHitBox.Morte(false);
    }
}
