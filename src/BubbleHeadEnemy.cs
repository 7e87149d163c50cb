/*
 * Enemy with two behaviours, chosen when AttackCycle starts. If it is on fire or burned, it stays
 * on fire and chases the nearest player in 3-second bursts, with Update moving it along the
 * heading in currentAngle. Otherwise it walks toward a nearby player and, once close, may crouch
 * with "Fall", which ends its cycle. UpdateFireAnimations swaps the base animation names between
 * the fire and normal sets before each animation choice. DeathAnimation knocks the body back and
 * up before leaving a corpse.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleHeadEnemy : EnemyController
{
    public bool isOnFire;

    public GameObject fireParticles;

    public bool crouched;
    /// <summary>
    /// Heading in degrees, kept between 0 and 360 by UpdateCurrentAngle and turned into a vector by
    /// GetCurrentDirectionVector.
    /// </summary>
    private float currentAngle;
    private float targetAngle;
    private float rotationDirection = 1;
    /// <summary>
    /// Degrees per second that UpdateCurrentAngle may turn. Start shifts this by a random integer
    /// from -80 to 14, so the default of 120 becomes 40 to 134.
    /// </summary>
    public float rotationChangeSpeed = 120;
    private float lastPlayerDistance;
    private float lastTimeRotationChangeHappened;


    public override void OnEnable()
    {
        base.OnEnable();
        // The sprite's rotation axis is reset and disabled here, and is enabled again only by
        // DeathAnimation.
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        StartCoroutine("AttackCycle");

        // Reads isOnFire only, not burned, so an enemy burned before it is enabled gets no combat
        // music here.
        if (isOnFire)
        {
            combatMusicType = CombatMusic.Regular;

        }
        else
        {
            combatMusicType = CombatMusic.None;
        }
    }

    public void UpdateFireAnimations()
    {

 
            // Reads burned as well as isOnFire, so a burned enemy switches to the fire animations
            // and a fireDefense of 100 before AttackCycle sets isOnFire.
            if (burned || isOnFire)
            {
                basicIdleAnimation = "FireIdle";
                basicJumpingAnimation = "FireIdle";
                basicMovementAnimation = "FireWalk";
                specialStatus.fireDefense = 100;
            }
            else
            {
                basicIdleAnimation = "Idle";
                basicJumpingAnimation = "Idle";
                basicMovementAnimation = "Move";
            }

    }

    public override void Start()
    {
        base.Start();

        deflectPlayerAttacks = false;

        basicIdleAnimation = "Idle";
        basicMovementAnimation = "Move";

        UpdateFireAnimations();

        // These are cleared after UpdateFireAnimations runs, so the jumping animation is empty for
        // both sets until the next UpdateFireAnimations call.
        basicJumpingAnimation = "";
        prepareJumpAnimation = "";
        landingAnimation = "";
        canJumpOverPits = false;

        myPhysics.CheckCurrentGround(true, true, false, false,false);
        myPhysics.SetSpritesAtHeight();

        rotationChangeSpeed += Random.Range(-80,15);

        // Adds a random 0 to 3 to the base speed.
        speed += 3f * Random.value;

        playerSearchSpeed = 2f;
    }

    public override void GotHit(Atributes hitObject)
    {
        base.GotHit(hitObject);
    }

    void Update()
    {
        myPhysics.SetHeightDelta(false);

        myPosition = myTransform.position;

        // The chase runs only while AttackCycle sets followPlayer. The velocity is the current
        // heading at full speed.
        if (followPlayer && !gotHit && !dead && isOnFire)
        {
            attacking = true;
            myHitBox.immuneToParry = true;
            myPhysics.delta = GetCurrentDirectionVector().normalized * speed;

        }

        // Checked after the chase, so a cutscene always holds the enemy still.
        if (PlayerInfo.cutscene)
        {
            myPhysics.delta = Vector3.zero;
        }

        DetectCollision(true, dead, !dead && !gotHit);

        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    public override void PlayGotHitAnimation()
    {
        UpdateFireAnimations();
        if (burned || isOnFire)
        {
            myAnimator.PlayAnimationOnce("GotHitFire");
        }
        else
        {
            myAnimator.PlayAnimationOnce("GotHit");
        }
    }

    public override void PlayIdleAnimation()
    {
        UpdateFireAnimations();
        if (burned || isOnFire)
        {
            myAnimator.PlayAnimationOnce("FireIdle");
        }
        else
        {
            myAnimator.PlayAnimationOnce("Idle");
        }
    }

    public override void GotPulledByHookshotAnimation()
    {
        UpdateFireAnimations();
        PlayGotHitAnimation();
    }

    public override void AfterPulledByHookshot()
    {
       

        UpdateFireAnimations();
        if (burned || isOnFire)
        {
            myAnimator.PlayAnimationLoop("FireIdle");
        }
        else
        {
            myAnimator.PlayAnimationLoop("Idle");
        }
    }

    public override IEnumerator AttackCycle()
    {
        myPhysics.delta = Vector3.zero;

        // Setting isOnFire here keeps a burned enemy on fire and satisfies the chase condition in
        // Update.
        if (isOnFire || burned)
        {
            fireParticles.gameObject.SetActive(true);

            isOnFire = true;

            yield return SearchingForPlayer();

            yield return gameTime.WaitForSeconds(Random.value);
            UpdateCurrentAngle();
            SetCurrentAngleToTargetAngle();

            FaceNearestPlayer();

            while (true)
            {
                if(PlayerInfo.cutscene)
                {
                    myPhysics.delta = Vector3.zero;
                }
                else
                {
                    followPlayer = false;

                    yield return CheckForWalls(false);

                    yield return SearchingForPlayer();

                    myAnimator.PlayAnimationLoop("FireWalk");

                    UpdateCurrentAngle();
                    SetCurrentAngleToTargetAngle();
                    float startingWalkTime = Time.time;

                    // A burst lasts 3 seconds of scaled Time.time, or ends early when a cutscene
                    // starts.
                    while (Time.time - startingWalkTime < 3 && !PlayerInfo.cutscene)
                    {
                        followPlayer = true;

                        FaceNearestPlayer();

                        // The angle is recomputed and then snapped to the target each frame, so
                        // the heading points straight at the nearest player rather than turning at
                        // rotationChangeSpeed.
                        UpdateCurrentAngle();
                        SetCurrentAngleToTargetAngle();
                        yield return null;
                    }
                    myPhysics.delta = Vector3.zero;
                    followPlayer = false;

                    FaceNearestPlayer();

                    myAnimator.PlayAnimationLoop("FireIdle");


                    yield return gameTime.WaitForSeconds(0.5f);
                    UpdateCurrentAngle();
                    SetCurrentAngleToTargetAngle();
                
                }

                yield return null;
            }
        }
        else
        {
            // A crouched enemy idles for up to 1 s, plays "Fall" and ends its cycle without
            // moving.
            if (crouched)
            {
                FaceNearestPlayer();

                myAnimator.PlayAnimationLoop("Idle");

                yield return gameTime.WaitForSeconds(Random.value);

                myAnimator.PlayAnimationOnce("Fall");

                yield break;
            }

            FaceNearestPlayer();

            myAnimator.PlayAnimationLoop("Idle");

            yield return gameTime.WaitForSeconds(Random.value*2);

            while (true)
            {
                // Acts only within 9 units. It approaches when more than 3 units away; when closer
                // than 3, Random.Range(0, 2) gives 0 or 1, so there is a one-in-two chance of
                // crouching.
                if (GetPlayerDistance() < 9)
                {
                
                    yield return CheckForWalls(false);

                    yield return gameTime.WaitForSeconds(0.2f);

                    if (GetPlayerDistance() > 3)
                    {
                        yield return MoveToPlayer();

                        yield return gameTime.WaitForSeconds(0.2f);
                    }

                    if (GetPlayerDistance() < 3 && Random.Range(0,2) == 0)
                    {
                      

                        FaceNearestPlayer();

                        myAnimator.PlayAnimationOnce("Fall");

                        crouched = true;

                        yield break;
                    }

                }

                yield return null;
            }
        }



    }

    private IEnumerator MoveToPlayer()
    {
        myAnimator.PlayAnimationLoop("Move");

        float startingTime = Time.time;
        // Moves for up to 3 s and re-aims every 0.1 s. The player direction is scaled by a random
        // factor of 1 to 2.2 instead of the speed field.
        while (Time.time-startingTime < 3 && GetPlayerDistance() > 3)
        {
            FaceNearestPlayer();

            myPhysics.delta = GetPlayerDirection() * (1 + Random.value * 1.2f);
            yield return gameTime.WaitForSeconds(0.1f);
        }

        myPhysics.delta = Vector3.zero;

        myAnimator.PlayAnimationLoop("Idle");
    }

    public override IEnumerator CircleAroundWall(RaycastHit2D blockWall)
    {
        yield return base.CircleAroundWall(blockWall);

        yield return null;

        myAnimator.PlayAnimationLoop("Idle");

    }

    public void UpdateCurrentAngle()
    {
        targetAngle = Helpers.instance.GetAngle(GetNearestPlayer().transform.position, transform.position);
        // MoveTowardsAngle takes the shorter way round. From 1 toward 350 at 120 degrees per
        // second with a deltaTime of 0.02, it steps 2.4 degrees to -1.4, which the check below
        // wraps to 358.6.
        currentAngle = Mathf.MoveTowardsAngle(currentAngle, targetAngle, Time.deltaTime * rotationChangeSpeed);

        if(currentAngle < 0)
        {
            currentAngle = 360 + currentAngle;
        }

        if(currentAngle > 360)
        {
            currentAngle -= 360;
        }
    }

    public void SetCurrentAngleToTargetAngle()
    {
        currentAngle = targetAngle;
    }

    public Vector3 GetCurrentDirectionVector()
    {
        // Simplifies to (sin a, -cos a): 0 degrees gives (0, -1) and 90 degrees gives (1, 0), and
        // the result always has length 1.
        return -(Vector3.right * Mathf.Cos((currentAngle + 90) * Mathf.Deg2Rad) + Vector3.up * Mathf.Sin((currentAngle + 90) * Mathf.Deg2Rad));
    }

    public void SpawnWallDebris()
    {
        string wallDebrisName = "WallDebris";

        ObjectPoolManager.instance.ActivateSortingObjectPool(wallDebrisName, false, transform.GetComponent<SortingObject>()).gameObject.SetActive(true);
        ObjectPoolManager.instance.ActivateSortingObjectPool(wallDebrisName, false, transform.GetComponent<SortingObject>()).gameObject.SetActive(true);
        ObjectPoolManager.instance.ActivateSortingObjectPool(wallDebrisName, false, transform.GetComponent<SortingObject>()).gameObject.SetActive(true);
    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }

        PlayGotHitAnimation();

        Debug.Log("Morreu para um = " + hitObject.gameObject.name);

        // Sets a knockback of 10 units per second: along a destructible object's motion, away from
        // an explosion, along an attacking character's facing, or otherwise away from the hit's
        // owner.
        if (hitObject.myType == HitObjectType.DestructableObject)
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

        // Stops any existing trail before starting a new one, so only one trail follows the body.
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }

        currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>().Play(spriteRotationAxis.transform, 1, Color.gray, 0.33f, 0, myPhysics);

        // Launches the body upward. The loop below holds back the blood, corpse and Morte steps
        // until heightDelta is exactly 0.
        myPhysics.heightDelta = 15;

        spriteRotationAxis.enabled = true;

        while (myPhysics.heightDelta != 0)
        {
            yield return null;
        }

        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics as SortingObject, Lists.instance.enemyBloodColor);

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }

        SetCorpse(false);

        myHitBox.Morte(false, true);
    }
}
