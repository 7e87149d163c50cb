/*
 * Enemy controller that integrates its own physics delta every frame and runs an endless
 * AttackCycle chosen by distance to the nearest player and by difficulty. The movement coroutines
 * (escape, circle, approach) set myPhysics.delta for a limited time, which Update applies; each
 * then zeroes it and returns to idle. Dog hits, and small bullets landing while attacking, only
 * play a hit sound and cause no knockback. On death the body is launched along a direction taken
 * from the hit, and once it lands it leaves blood and becomes a corpse.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using System;

public class CyberWarriorEnemy : EnemyController {

    /// <summary>
    /// When set, the enemy is kept permanently attacking and clashable and never runs
    /// AttackCoroutine, and its bounce-back is raised to 20 in Start.
    /// </summary>
    public bool dontAttackBehaviour;

    /// <summary>
    /// Last delta written by CirclePlayer, compared after each frame to see whether other code
    /// changed it.
    /// </summary>
    Vector3 previousDelta;

    [EventRef]
    public string basicSpiderVoice;

    /// <summary>
    /// Makes the random start delay happen once per instance; it is never reset, so re-enabling
    /// skips it.
    /// </summary>
    bool alreadyWaited;
    public bool dontCheckForWalls;

    public override void OnEnable()
    {
        base.OnEnable();
        // The sprite rotation axis is reset and disabled; DeathAnimation re-enables it for the
        // tumbling corpse.
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;

        // AttackCycle restarts on every enable.
        StartCoroutine("AttackCycle");
    }

    public override void PlayIdleEnemyVoice()
    {
        base.PlayIdleEnemyVoice();
        AudioController.Play(basicSpiderVoice);
    }

    public override void Start()
    {
        base.Start();

        basicMovementAnimation = "Run";
        deflectPlayerAttacks = true;

        basicIdleAnimation = "Idle";
        basicJumpingAnimation = "Jumping";

        prepareJumpAnimation = "";
        landingAnimation = "";

        destroyPillars = true;
        
        walkDurationWhenSearchingForPlayer = 0.4f;

        if (dontAttackBehaviour)
            bounceBackStrenght = 20;

        // Jump speed always equals speed; search speed drops to 80% only when speed is 2 or more,
        // e.g. speed 3 gives 2.4 while 1.5 stays 1.5.
        if (speed < 2.0f)
        {
            basicJumpSpeed = speed;
            playerSearchSpeed = speed;
        }
        else
        {
            basicJumpSpeed = speed;
            playerSearchSpeed = speed * 0.8f;
        }


        // Ground and sprite height are set once so the enemy starts drawn at the right height.
        myPhysics.CheckCurrentGround();
        myPhysics.SetSpritesAtHeight();

    }

    void Update()
    {
        // Height is updated first, then collisions are checked at the current position, then the
        // position advances by delta times game delta time, e.g. delta (5,0,0) at 0.02 s moves 0.1
        // units.
        myPhysics.SetHeightDelta();

        myPosition = myTransform.position;
        DetectCollision(true, dead, !gotHit);
        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    /// <summary>
    /// Moves perpendicular to the line toward the nearest player for 1 s of game time, with the
    /// direction chosen at random.
    /// </summary>
    IEnumerator CirclePlayer()
    {
        followPlayer = false;

        if (deltaTween != null)
            deltaTween.Kill();

        int circleDirection = 1;
        if (UnityEngine.Random.Range(0, 2) == 1) circleDirection = -1;

        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

        FacePoint(currentPlayer.transform.position);

        myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);

        myAnimator.PlayAnimationLoop("Run");

        GetPlayerDirection();
        for (float circleTime = 1.0f; circleTime > 0; circleTime -= gameTime.deltaTime)
        {
            GetPlayerDirection();
            myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
            myPhysics.delta = myPhysics.delta.normalized * speed;
            // The delta is recomputed from the player's ground position every frame, normalised to
            // speed, and remembered for the check after the yield.
            previousDelta = myPhysics.delta;
            
            FacePoint(myTransform.position + myPhysics.delta);

            yield return null;

            //Evita backtrack
            if (myPhysics.delta != previousDelta)
                circleDirection *= -1;
        }

        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
    }

    /// <summary>
    /// Runs forever; each loop may jump off a wall, waits out cutscenes, moves by distance band,
    /// optionally checks walls, searches, then approaches, jumps or attacks.
    /// </summary>
    public override IEnumerator AttackCycle()
    {
        followPlayer = true;

        PlayIdleAnimation();
        yield return SearchingForPlayer();

        if(!alreadyWaited)
        {
            // A one-time random delay of 0 to 1 s.
            yield return gameTime.WaitForSeconds(UnityEngine.Random.value);
            alreadyWaited = true;
        }

        FaceNearestPlayer();


        if (dontAttackBehaviour)
        {
            //Force it to attack
            attacking = true;
            myHitBox.clashable = true;
        }
        
        while (true)
        {
            // Within 6 units, a 4-unit raycast away from the player detects an obstacle behind the
            // enemy, and it jumps toward the player instead.
            if(GetPlayerDistance() < 6f)
            {
                //If there is any obstacle behind the bug, jump in direction of the player
                if (PseudoSingleton<Helpers>.instance.WorldRaycast(myTransform.position, -GetPlayerDirection(), myPhysics.globalHeight, 4f).collider != null)
                {
                    yield return JumpTowards(GetPlayerDirection(), basicJumpSpeed, jumpHeight);
                    PlayIdleAnimation();
                }
            }

            while(PlayerInfo.cutscene)
            {
                yield return gameTime.WaitForSeconds(0.1f);
            }

            // Off Hard, distances under 4 flee, 4 to 7 circle, 7 to 10 do nothing, and over 10
            // approach; Hard never circles.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard)
            {
                if (GetPlayerDistance() < 4f)
                {
                    //Escapes from player
                    yield return EscapeFromPlayer();
                }
                else if (GetPlayerDistance() < 7f)
                {
                    //Circles player
                    yield return CirclePlayer();
                }
                else if (GetPlayerDistance() > 10f)
                {
                    yield return GoToPlayer();
                }
            }
            else
            {
                if (GetPlayerDistance() > 10f)
                {
                    yield return GoToPlayer();
                }
                else if (GetPlayerDistance() < 4f)
                {
                    yield return EscapeFromPlayer();
                }
            }

            // Wall checking can be turned off per instance with dontCheckForWalls.
            if (!dontCheckForWalls)
            {
                yield return CheckForWalls(false);
            }

            yield return SearchingForPlayer();

            TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
            FacePoint(myTransform.position + GetPlayerDirection());

            if (PlayerInfo.AtLeastOnePlayerAlive())
            {
                if (GetPlayerDistance() > 5f)
                {
                    yield return GoToPlayer();
                }

                // Below 75% life there is a 50% chance to jump at the player, e.g. with totalLife
                // 20, once life is under 15.
                if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.75f && UnityEngine.Random.Range(0, 2) == 0)
                {
                    yield return JumpTowards(GetPlayerDirection(), basicJumpSpeed, jumpHeight);
                    PlayIdleAnimation();
                }

                while (PlayerInfo.cutscene)
                {
                    yield return gameTime.WaitForSeconds(0.1f);
                }

                // Two attacks in a row within 13 units; the calls differ only in one argument (0.2
                // versus 1).
                if (GetPlayerDistance() < 13f && !dontAttackBehaviour)
                {
                    yield return StartCoroutine(AttackCoroutine(GetNearestPlayer().myCharacter.myPhysics, 0f, 0, 0.25f, false, 28, 0.6f, 0.5f, 0.2f, 1));
                    yield return StartCoroutine(AttackCoroutine(GetNearestPlayer().myCharacter.myPhysics, 0f, 0, 0.25f, false, 28, 0.6f, 0.5f, 1f, 1));
                }
            }

            currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
            FacePoint(myTransform.position + GetPlayerDirection());

            PlayIdleAnimation();

            // The 0.75 s breather between loops is skipped on Hard.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard)
                yield return gameTime.WaitForSeconds(0.75f);
        }
    }



    /// <summary>
    /// Runs toward the player for at most 0.75 s, stopping early once within 4 units.
    /// </summary>
    IEnumerator GoToPlayer()
    {
        followPlayer = false;

        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

        FacePoint(myTransform.position + GetPlayerDirection());

        myAnimator.PlayAnimationLoop("Run");

        for (float walkTime = 0.75f; walkTime > 0 && GetPlayerDistance() > 4.0f; walkTime -= gameTime.deltaTime)
        {
            Vector3 chargeStep = GetPlayerDirection();

            myPhysics.delta = chargeStep.normalized * speed;
            yield return null;
        }

        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
    }

    /// <summary>
    /// Runs directly away for at most 0.5 s, stopping early once 15 units or more away.
    /// </summary>
    IEnumerator EscapeFromPlayer()
    {
        followPlayer = false;
        TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;

        FacePoint(myTransform.position - GetPlayerDirection());

        myAnimator.PlayAnimationLoop("Run");

        for (float walkTime = 0.5f; walkTime > 0 && GetPlayerDistance() < 15.0f; walkTime -= gameTime.deltaTime)
        {
            Vector3 chargeStep = - GetPlayerDirection();
            
            myPhysics.delta = chargeStep.normalized * speed;
            yield return null;
        }

        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
    }

    /// <summary>
    /// Dog hits, and small bullets while attacking, only play the hit sound; everything else goes
    /// through the base hit handling.
    /// </summary>
    public override void GotHit(Atributes hitObject)
    {
        if (hitObject.isDog)
        {
            GotHitSound(hitObject);
        }
        else if(hitObject.myType == HitObjectType.SmallBullet && attacking)
        {
            GotHitSound(hitObject);
        }
        else
        {
            base.GotHit(hitObject);
        }
    }
    /// <summary>
    /// The same two cases skip knockback entirely, and any active trail is stopped before the base
    /// bounce-back.
    /// </summary>
    public override void GotHitBounceBack(Atributes hitObject)
    {
        //Não leva bounce back se estiver atacando e foi por tiro 
        if (hitObject.isDog)
        {
            return;
        }
        else if (hitObject.myType == HitObjectType.SmallBullet && attacking)
        {
            return;
        }

        if (currentTrail != null) currentTrail.Stop(myPhysics);

        base.GotHitBounceBack(hitObject);
    }

    public override void Clashed(Atributes hitObject)
    {
        followPlayer = false;
        base.Clashed(hitObject);
    }

    /// <summary>
    /// Picks a launch direction of length 10 from the hit: the destructible object's own delta,
    /// away from an explosion, the attacking character's facing, or otherwise away from the hit's
    /// owner.
    /// </summary>
    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        if (deltaTween != null) deltaTween.Kill();

        myAnimator.PlayAnimationLoop("GotHit");

        //Do some cause to heigh delta
        if (hitObject.myType == HitObjectType.DestructableObject)
            myPhysics.delta = (hitObject.myOwner).GetComponent<TopdownPhysics>().delta.normalized * 10;
        else if (hitObject.myType == HitObjectType.Explosion)
            myPhysics.delta = ((myPhysics).transform.position - (hitObject.myOwner).transform.position).normalized * 10;
        else if ((hitObject.myOwner).GetComponent<BasicCharacterController>() != null)
        {
            myPhysics.delta = ((hitObject.myOwner).GetComponent<BasicCharacterController>().myDirection.normalized) * 10;
        }
        else
            myPhysics.delta = ((myPhysics).transform.position - (hitObject.myOwner).transform.position).normalized * 10;

        if (currentTrail != null) currentTrail.Stop(myPhysics);
        currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1, Color.gray, 0.33f, 0, myPhysics);
        // A height delta of 15 throws the body upward, and the loop waits until heightDelta is
        // exactly 0 again before the blood and corpse steps.
        myPhysics.heightDelta = 15f;
        spriteRotationAxis.enabled = true;

        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }

        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, PseudoSingleton<Lists>.instance.enemyBloodColor);
        if (currentTrail != null) currentTrail.Stop(myPhysics);

        SetCorpse();
        myHitBox.Morte();

    }
}
