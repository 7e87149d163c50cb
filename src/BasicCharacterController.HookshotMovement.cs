/*
 * Drives one hookshot shot as a coroutine, from firing and aiming through pulling to the final
 * cleanup, and it must be started with StartCoroutine. After CastHookshotRaycast, the branch is
 * chosen from currentWallHit and currentEnemyHitBox. A layer 8 hit pulls the player to the
 * surface. A layer 12 or 14 hit with an enemy hitbox pulls the enemy, pulls the player, or presses
 * a button. Anything else counts as a miss. Movement runs on DOTween tweens, and the pauses use
 * gameTime.WaitForSeconds. The flags hookshotFiring, hookshotMovement and
 * pullingEnemyWithHookshot, together with myPhysics gravity and delta, are set during the shot and
 * reset on every exit path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// Each branch ends with its own yield break, so only the miss path reaches the final clearing
    /// of hookshotFiring at the end of the method. The surface branch has two early exits of its
    /// own, and each one repeats the full state reset before breaking.
    /// </summary>
    public IEnumerator HookshotMovement()
    {
        Debug.Log("HookshotFiringStarted");

        hookshotFiring = true;
        myAnimations.armSpriteIndex = 9999;
        // The tip sprite keeps a height of 4, and its width acts as the visible rope length. Here
        // it starts at 9.5 for the blast animation, and later frames set it from the live distance
        // to the target.
        myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * 9.5f;
        myAnimations.hookshotTipAnimator.PlayAnimationOnce("HookshotBlast");

        lastGunFireTime = Time.time;

        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);

        // Everything after this call reads currentWallHit and currentEnemyHitBox as they stand
        // once the call returns, so the branch choice depends on what the cast leaves in those
        // fields.
        CastHookshotRaycast();

        if (currentWallHit.collider != null && currentWallHit.transform.gameObject.layer == 8)
        {
            //They hit something canHookshot something
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotShot);
            // The hit distance is passed to the "hooktime" parameter so the zip-out sound can vary
            // with shot length. The zip-in sound repeats this with the same distance.
            FMOD.Studio.EventInstance zipSound = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotZipOut);
            zipSound.setParameterValue("hooktime", currentWallHit.distance);

            //Check for a moving platform or moving elevated ground, and freeze it from moving while this ability goes on
            currentWallHit.transform.DOPause();
            // The surface and its parent are paused here and resumed with DOPlay later, either on
            // the abort path or just before the launch. This keeps a tween-driven platform still
            // while the hook travels.
            if (currentWallHit.transform.parent != null)
            {
                currentWallHit.transform.parent.DOPause();
            }

            // This false call is paired with a later ManageWallHitRotation(currentWallHit, true)
            // on both the abort path and the launch path.
            ManageWallHitRotation(currentWallHit, false);


            dashIndex = 9999;

            // During a cutscene hookshotMovement stays false, but the shot still plays out until
            // one of the cutscene checks further down ends it.
            if (!PlayerInfo.cutscene)
            {
                hookshotMovement = true;
            }

            myPhysics.delta = Vector3.zero;

            //Rotate the arms towards the hit position
            Vector3 wallHitDelta = new Vector2(currentWallHit.point.x, currentWallHit.point.y) - (Vector2)transform.position;
            Vector3 direction = wallHitDelta.normalized;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            fireDirection = direction;
            myAnimations.armPivot.eulerAngles = Vector3.forward * angle;

            // The wind-up wait grows in steps with distance. A distance of 6 waits 0.08 s, 10
            // waits 0.16 s, and 15 waits 0.08 + 0.08 + 0.05 = 0.21 s.
            yield return gameTime.WaitForSeconds(.08f);

            if (currentWallHit.distance > 8)
            {
                yield return gameTime.WaitForSeconds(.08f);
            }

            if (currentWallHit.distance > 12)
            {
                yield return gameTime.WaitForSeconds(.05f);
            }

            if (climbing)
            {
                CancelClimbing();
            }
            // Gravity stays at 0 for the whole pull. It goes back to 70 on the abort paths and on
            // the non-climbing finish, but not when the shot ends in a climb.
            myPhysics.gravity = 0;

            myAnimations.hookshotTipAnimator.PlayAnimationOnce("HookshotGotcha");

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotImpact);

            GameObject impactSmoke = ObjectPoolManager.instance.ActivatePoolObject("HookshotSmokePool", Vector3.one);
            impactSmoke.transform.position = currentWallHit.point;
            impactSmoke.transform.GetChild(0).gameObject.SetActive(true);
            impactSmoke.transform.GetChild(0).localPosition = Vector2.up * (myPhysics.globalHeight + 1.2f);
            // The impact smoke is turned to face away from the surface, using 0, 90, 180 or 270
            // degrees for a right, up, left or down normal. Any other normal matches none of these
            // checks and leaves the rotation as it was.
            if (currentWallHit.normal == Vector2.right)
            {
                impactSmoke.transform.GetChild(0).localEulerAngles = Vector3.zero;
            }
            if (currentWallHit.normal == Vector2.up)
            {
                impactSmoke.transform.GetChild(0).localEulerAngles = Vector3.forward * 90f;
            }
            if (currentWallHit.normal == Vector2.left)
            {
                impactSmoke.transform.GetChild(0).localEulerAngles = Vector3.forward * 180f;
            }
            if (currentWallHit.normal == Vector2.down)
            {
                impactSmoke.transform.GetChild(0).localEulerAngles = Vector3.forward * 270f;
            }

            //Rotate the arms towards the hit position
            wallHitDelta = new Vector2(currentWallHit.point.x, currentWallHit.point.y) - (Vector2)transform.position;
            // The arm angle and fireDirection are recomputed after the wait, so the launch uses
            // the player's position at this moment rather than at firing.
            direction = wallHitDelta.normalized;
            fireDirection = direction;
            angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            myAnimations.armPivot.eulerAngles = Vector3.forward * angle;

            float hookSpeed = 35;
            // The pull time is distance divided by a fixed 35 units per second, giving a constant
            // speed. For example, a hit 14 units away takes 14 / 35 = 0.4 s.
            float hookshotSpeed = currentWallHit.distance / hookSpeed; //Make it a constant speed

            FMOD.Studio.EventInstance zipSound2 = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotZipIn);
            zipSound2.setParameterValue("hooktime", currentWallHit.distance);

            // The rope width is the live distance minus 0.5. With the player 6 units from the hit
            // point, the sprite becomes 5.5 wide.
            myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * (Vector2.Distance(transform.position, currentWallHit.point) - .5f);

            //Slow motion effect on launch
            PseudoSingleton<gameTime>.instance.TimeStop(.05f);

            // This runs after the brief TimeStop, so the launch starts once the slow-motion beat
            // has passed.
            yield return gameTime.WaitForSeconds(.05f);

            // The abort undoes everything the wind-up set: it resumes tweens, restores rotation,
            // unparents the player, clears the three flags, and puts gravity back to 70 before
            // refreshing the ground.
            if (!currentWallHit.transform.GetComponent<BoxCollider2D>().enabled || PlayerInfo.cutscene)
            {
                //Edge case, if the character is no longer grounded or is in cutscene, dont launch the player towards the wall hit (ie. if it was moving and the player moved away with it. The collider will be disabled then)
                currentWallHit.transform.DOPlay();
                if (currentWallHit.transform.parent != null)
                {
                    currentWallHit.transform.parent.DOPlay();
                }
                ManageWallHitRotation(currentWallHit, true);
                myPhysics.delta = Vector3.zero;
                transform.parent = null;
                pullingEnemyWithHookshot = false;
                hookshotMovement = false;
                hookshotFiring = false;
                myAnimations.ResetAnimations();

                StopAllStatus();
                myPhysics.gravity = 70;
                attacking = false;

                myPhysics.CheckCurrentGround();
                Debug.Log("Ended hookshot here");
                yield break;
            }

            //Launch thuis bitch
            Vector3 dir = (fireDirection).normalized;
            // The x component is made positive so Get4AxisDirection only ever sees a right-facing
            // direction, and the flip below mirrors the sprite instead. For example, fireDirection
            // (-0.6, 0.8) gives dir (0.6, 0.8) with flipX set to true.
            dir.x = Mathf.Abs(dir.x);

            if (fireDirection.x < 0f)
            {
                myAnimations.myAnimator.SetFlipX(true);
            }
            else
            {
                myAnimations.myAnimator.SetFlipX(false);
            }

            myAnimations.PlayAnimation("Rolling" + PseudoSingleton<Helpers>.instance.Get4AxisDirection(dir), 1, 1, 1.2f);

            myAnimations.armRenderer.mySpriteRenderer.enabled = true;
            myAnimations.hookshotTipAnimator.gameObject.SetActive(true);

            //Make character Jump
            var animationTransform = myAnimations.myAnimator.transform;
            // The animator child rises by 0.5 over half the travel time, which gives a small hop
            // on top of the actual movement.
            animationTransform.DOLocalMoveY(animationTransform.localPosition.y + .5f, hookshotSpeed * .5f);


            //Make character look as if he launched himself with something
            if (currentWallHit.distance > 5f)
            {
                // The trail only spawns for pulls longer than 5 units. It is placed 1 unit ahead
                // along the shot, raised by globalHeight + 0.5, and turned to the arm's angle.
                GameObject trail = ObjectPoolManager.instance.ActivatePoolObject("HookshotTrailPool", Vector3.one);
                trail.transform.position = (transform.position + (fireDirection) * 1f + Vector3.up * (myPhysics.globalHeight + .5f));
                trail.transform.eulerAngles = myAnimations.armPivot.eulerAngles;
            }
            // The player's delta, axis and myDirection are all set to the shot direction for the
            // length of the pull.
            myPhysics.delta = fireDirection;

            axis = fireDirection;
            myDirection = fireDirection;

            DashSmoke();

            //Make the gun look towards the hooking object (By moving itself not rotation)
            myAnimations.armPivot.transform.localPosition = myAnimations.armPivot.transform.localPosition + fireDirection * .35f;

            //Move to the position of the wall hit
            currentWallHit.transform.DOPlay();
            // The surface is resumed before parenting, so a moving platform carries the player
            // along with it while the local tween runs.
            if (currentWallHit.transform.parent != null)
            {
                currentWallHit.transform.parent.DOPlay();
            }

            // This restores what the earlier ManageWallHitRotation(currentWallHit, false) call
            // changed.
            ManageWallHitRotation(currentWallHit, true);

            // The player is parented to the hit object unless it is an ElevatedGround flagged
            // hookshotWontBeParented. In that case the movement is done in world space instead.
            if (currentWallHit.transform.GetComponent<ElevatedGround>() == null || currentWallHit.transform.GetComponent<ElevatedGround>().hookshotWontBeParented == false)
            {
                transform.parent = (currentWallHit.transform);
            }


            // The target is the hit point's offset from the parent's origin, with x multiplied by
            // lossyScale.x. Under a parent mirrored to x scale -1, a world offset of 2 becomes a
            // local x of -2.
            Vector3 parentRelativePos;
            parentRelativePos.x = currentWallHit.point.x - currentWallHit.transform.position.x;
            parentRelativePos.y = currentWallHit.point.y - currentWallHit.transform.position.y;
            parentRelativePos.x *= currentWallHit.transform.lossyScale.x;
            // The tween stops 0.33 units short of the hit point along the shot direction, moving
            // linearly over hookshotSpeed seconds.
            Tween hookMovementTween =
            transform.DOLocalMove(new Vector3(parentRelativePos.x, parentRelativePos.y, transform.position.z) - fireDirection * .33f, hookshotSpeed)
            .SetEase(Ease.Linear);

            // For non-parented ground, the local tween just created is killed and replaced by a
            // world-space DOMove to the raw hit point, with the same 0.33 stop-short distance.
            if (currentWallHit.transform.GetComponent<ElevatedGround>() != null && currentWallHit.transform.GetComponent<ElevatedGround>().hookshotWontBeParented)
            {
                parentRelativePos.x = currentWallHit.point.x;
                parentRelativePos.y = currentWallHit.point.y;
                hookMovementTween.Kill();
                hookMovementTween = transform.DOMove(new Vector3(parentRelativePos.x, parentRelativePos.y, transform.position.z) - fireDirection * .33f, hookshotSpeed)
                .SetEase(Ease.Linear);
            }

            PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);

            StartCoroutine(HookshotClickSound(hookshotSpeed));
            // Each frame, this loop checks again whether the target collider is still enabled and
            // whether a cutscene has started, then refreshes the parent and the rope width. It
            // yields one frame at the end of each pass.
            while (hookMovementTween.IsPlaying())
            {
                if (!currentWallHit.transform.GetComponent<BoxCollider2D>().enabled || PlayerInfo.cutscene)
                {
                    //The wall went away or a cutscene started, stop the movement
                    if (hookMovementTween != null)
                    {
                        // This exit also kills the hop tween on the animator transform, which the
                        // earlier abort never needed because the hop had not started yet.
                        hookMovementTween.Kill();
                    }
                    myPhysics.delta = Vector3.zero;
                    transform.parent = null;
                    pullingEnemyWithHookshot = false;
                    hookshotMovement = false;
                    hookshotFiring = false;
                    myAnimations.myAnimator.transform.DOKill();
                    myAnimations.ResetAnimations();
                    myPhysics.gravity = 70;
                    attacking = false;

                    StopAllStatus();

                    myPhysics.CheckCurrentGround();
                    Debug.Log("Ended hookshot");
                    yield break;
                }

                if (currentWallHit.transform.GetComponent<ElevatedGround>() == null || currentWallHit.transform.GetComponent<ElevatedGround>().hookshotWontBeParented == false)
                {
                    transform.parent = (currentWallHit.transform);
                    // The rope length is measured to the parent's current position plus the stored
                    // offset, so the rope follows a moving parent rather than the hit point
                    // recorded at firing.
                    myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * (Vector2.Distance(transform.position, currentWallHit.transform.position + new Vector3(parentRelativePos.x * currentWallHit.transform.lossyScale.x, parentRelativePos.y)) - .85f);
                }
                else
                {
                    myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * (Vector2.Distance(transform.position, currentWallHit.point) - .85f);
                }
                yield return null;
            }

            Debug.Log("Finished hookshot movement");
            //Revert all the stats changes (from moving wall)
            pullingEnemyWithHookshot = false;
            hookshotMovement = false;
            hookshotFiring = false;
            Debug.Log("HookshotFiringStopped");
            myAnimations.ResetAnimations();
            myAnimations.hookshotTipAnimator.PlayAnimationOnce("HookshotIdle");
            myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * 8f;
            // The player is set just off the surface, 0.6 along the hit normal, with the normal's
            // x scaled by lossyScale.x to match the parent's mirroring. For a right normal under a
            // parent with x scale -1, the local x offset is -0.6.
            transform.localPosition = new Vector2(parentRelativePos.x, parentRelativePos.y) + new Vector2(currentWallHit.normal.x * currentWallHit.transform.lossyScale.x, currentWallHit.normal.y) * .6f;

            CheckIfPlayerInsideWall();

            var elevatedGround = currentWallHit.transform.GetComponent<ElevatedGround>();
            if (elevatedGround != null && elevatedGround.hookshotWontBeParented)
            {
                // Non-parented ground has no parent space to work in, so the 0.6 offset from the
                // normal is applied in world space to the raw hit point.
                transform.position = new Vector2(parentRelativePos.x, parentRelativePos.y) + ((Vector2)currentWallHit.normal) * .6f;
            }

            myPhysics.CheckCurrentGround();
            // The player sticks to the wall and climbs if they end more than 1.5 high, or if the
            // ground below is deep water, a hole or spikes. Otherwise the player drops from the
            // wall and falls under gravity 70.
            if (myPhysics.height > 1.5f || (myPhysics.currentElevatedGround != null && (myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.spikes)))
            {
                transform.parent = (currentWallHit.transform);
                myPhysics.heightDelta = 0f;

                myPhysics.gravity = 0;

                myDirection = currentWallHit.normal;
                hookshottedWallNormal = currentWallHit.normal;

                myPhysics.SetSpritesAtHeight();

                //Attach character to wall and let the controls notice a climb
                hookshotTargetWall = currentWallHit.transform.GetComponent<BoxCollider2D>();
                // hookshotClimbing and hookshotTargetWall are set before StartClimbing, so the
                // climb begins already attached to the hooked wall.
                hookshotClimbing = true;
                justJumped = false;

                StartClimbing();

                // attacking is left as it is only while the held weapon is "Hookshot2".
                if (myInfo.GetHoldWeapon() != "Hookshot2")
                {
                    attacking = false;
                }
            }
            else
            {
                transform.parent = null;

                myPhysics.CheckCurrentGround();

                myPhysics.gravity = 70;

                axis = Vector3.zero;
            }


            Debug.Log("Ended hookshot here");
            hookshotFiring = false;
            hookshotMovement = false;
            yield break;
        }
        else if (currentWallHit.collider != null && (currentWallHit.transform.gameObject.layer == 12 || currentWallHit.transform.gameObject.layer == 14) && currentEnemyHitBox != null)
        {
            //They hit a enemy, pull him or move towards him

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotShot);
            // The enemy and button hits share the same firing audio as surface hits, including the
            // distance-driven "hooktime" parameter.
            FMOD.Studio.EventInstance zipSound = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotZipOut);
            zipSound.setParameterValue("hooktime", currentWallHit.distance);

            bool enemyPullsPlayer = false;
            // The enemy pulls the player only if its hitbox has pullPlayer set and it is not
            // stunned. A button hit then overrides this to false.
            if (currentEnemyHitBox.pullPlayer && !currentEnemyHitBox.stunned)
            {
                enemyPullsPlayer = true;
            }

            bool hittingButton = false;
            if (currentWallHit.transform.gameObject.layer == 14)
            {
                Debug.Log("Hitting a button");
                hittingButton = true;
                enemyPullsPlayer = false;
            }

            if (!PlayerInfo.cutscene)
            {
                hookshotMovement = true;
            }

            // pullingEnemyWithHookshot is set for button hits as well, since only the
            // enemy-pulls-player case skips it.
            if (!enemyPullsPlayer)
            {
                pullingEnemyWithHookshot = true;
            }

            myPhysics.delta = Vector3.zero;
            if (!enemyPullsPlayer && !hittingButton)
            {
                //If the enemy shouldnth pull the player, stop all other enemy preoccupations
                currentEnemyHitBox.myController.myPhysics.delta = Vector3.zero;
                // When the enemy is the one being pulled, its own motion and tweens are stopped so
                // they don't fight the pull tween. A frozen enemy keeps its coroutines.
                if (currentEnemyHitBox.myController.deltaTween != null)
                {
                    currentEnemyHitBox.myController.deltaTween.Kill();
                }
                if (!currentEnemyHitBox.myController.frozen)
                {
                    // A stunned enemy keeps its coroutines running, but its stunTimeLimit is
                    // pushed back by one second.
                    if (!currentEnemyHitBox.stunned)
                    {
                        currentEnemyHitBox.myController.StopAllStatus();
                        currentEnemyHitBox.myController.StopAllCoroutines();
                    }
                    else
                    {
                        //Prevent the stunned recovery from happening if you hit it with a hookshot while he is stunned by other means
                        currentEnemyHitBox.myController.stunTimeLimit = currentEnemyHitBox.myController.stunTimeLimit + 1f;
                    }
                    currentEnemyHitBox.ApplyOriginalColors();
                }
            }


            Vector3 wallHitDelta = new Vector3(currentWallHit.point.x, currentWallHit.point.y, transform.position.z) - transform.position;
            Vector3 direction = wallHitDelta.normalized;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            fireDirection = direction;
            myAnimations.armPivot.eulerAngles = Vector3.forward * angle;

            if (!enemyPullsPlayer)
            {
                //Aim the gun a bit more towards the wall
                Vector3 wallDelta = new Vector3(currentWallHit.transform.position.x, currentWallHit.transform.position.y, transform.position.z) - transform.position;
                // When the enemy is the one being pulled, the arm aims at the enemy's transform
                // origin instead of the raycast hit point.
                Vector3 direction2 = wallDelta.normalized;
                angle = Mathf.Atan2(direction2.y, direction2.x) * Mathf.Rad2Deg;
                fireDirection = direction2;
                myAnimations.armPivot.eulerAngles = Vector3.forward * angle;
            }

            // Unlike the surface branch, a short hit of 2 units or less gets no wind-up wait at
            // all. A distance of 5 waits 0.08 s, and 13 waits 0.21 s.
            if (currentWallHit.distance > 2)
            {
                yield return gameTime.WaitForSeconds(.08f);
            }

            if (currentWallHit.distance > 8)
            {
                yield return gameTime.WaitForSeconds(.08f);
            }


            if (currentWallHit.distance > 12)
            {
                yield return gameTime.WaitForSeconds(.05f);
            }

            // This is the same condition used at the end of the branch for AfterPulledByHookshot,
            // so the pulled animation and the after-pull call go together.
            if (currentEnemyHitBox != null && !currentEnemyHitBox.stunned && !enemyPullsPlayer && !hittingButton && !currentEnemyHitBox.myController.frozen)
            {
                currentEnemyHitBox.myController.GotPulledByHookshotAnimation();
            }


            myAnimations.hookshotTipAnimator.PlayAnimationOnce("HookshotGotcha");

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotImpact);

            GameObject impactSmoke = ObjectPoolManager.instance.ActivatePoolObject("HookshotSmokePool", Vector3.one);
            impactSmoke.transform.position = currentWallHit.transform.position;
            impactSmoke.transform.GetChild(0).gameObject.SetActive(true);
            impactSmoke.transform.GetChild(0).transform.localPosition = Vector3.up * (myPhysics.globalHeight + 1.2f);
            // The smoke sits at the enemy's origin and is turned 180 degrees from the arm angle,
            // so it points back toward the player.
            impactSmoke.transform.GetChild(0).eulerAngles = Vector3.forward * (angle + 180f);
            {
                //Rotate the arms towards the hit position
                Vector3 wallHitDelta2 = new Vector3(currentWallHit.point.x, currentWallHit.point.y, transform.position.z) - transform.position;
                // The aim is worked out again after the waits in case the player or enemy has
                // moved, following the same preference for the enemy origin when the player isn't
                // being pulled.
                Vector3 direction2 = wallHitDelta2.normalized;
                fireDirection = direction2;

                float angle3 = Mathf.Atan2(direction2.y, direction2.x) * Mathf.Rad2Deg;
                myAnimations.armPivot.eulerAngles = Vector3.forward * angle3;

                if (!enemyPullsPlayer)
                {
                    //Aim the gun a bit more towards the wall
                    Vector3 wallDelta = new Vector3(currentWallHit.transform.position.x, currentWallHit.transform.position.y, transform.position.z) - transform.position;
                    Vector3 direction4 = wallDelta.normalized;
                    float angle4 = Mathf.Atan2(direction4.y, direction4.x) * Mathf.Rad2Deg;
                    fireDirection = direction4;
                    myAnimations.armPivot.eulerAngles = Vector3.forward * angle4;
                }
            }

            float hookSpeed = 35;
            if (hittingButton)
                hookSpeed = 70;
            // A button doubles the speed to 70. For example, a button 7 units away takes 7 / 70 =
            // 0.1 s, compared with 0.2 s at the normal speed.
            float hookshotSpeed = currentWallHit.distance / hookSpeed; //Make it a constant speed

            //Set here so it takes into account the dramatic pausing
            FMOD.Studio.EventInstance zipSound2 = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotZipIn);
            zipSound2.setParameterValue("hooktime", currentWallHit.distance);

            myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * (Vector2.Distance(transform.position, currentWallHit.point) - .5f);

            //Slow motion effect on launch
            PseudoSingleton<gameTime>.instance.TimeStop(.05f);

            yield return gameTime.WaitForSeconds(.05f);

            PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);

            Vector3 dir = (fireDirection).normalized;
            dir.x = Mathf.Abs(dir.x);

            if (fireDirection.x < 0f)
            {
                myAnimations.myAnimator.SetFlipX(true);
            }
            else
            {
                myAnimations.myAnimator.SetFlipX(false);
            }

            // The roll animation, the hop and the dash smoke all play only when the player is the
            // one moving toward the enemy.
            if (enemyPullsPlayer && !hittingButton)
            {
                myAnimations.PlayAnimation("Rolling" + PseudoSingleton<Helpers>.instance.Get4AxisDirection(dir), 1, 1, 1.2f);
            }

            myAnimations.armRenderer.mySpriteRenderer.enabled = true;
            myAnimations.hookshotTipAnimator.gameObject.SetActive(true);

            if (enemyPullsPlayer)
            {
                //Make character Jump
                var animationTransform = myAnimations.myAnimator.transform;
                animationTransform.DOLocalMoveY(animationTransform.localPosition.y + .5f, hookshotSpeed * .5f);
            }

            if (!hittingButton)
            {
                if (enemyPullsPlayer)
                {
                    //Make character look as if he launched himself with something
                    if (currentWallHit.distance > 5)
                    {
                        GameObject trail = ObjectPoolManager.instance.ActivatePoolObject("HookshotTrailPool", Vector3.one);
                        trail.transform.position = (transform.position + (fireDirection) * 1f + Vector3.up * (myPhysics.globalHeight + .5f));
                        trail.transform.eulerAngles = myAnimations.armPivot.eulerAngles;
                    }
                }
                else if (currentWallHit.distance > 5)
                {
                    // When the enemy is pulled, the trail starts 1 unit behind the enemy, raised
                    // by the enemy owner's height if a hitbox exists, and faces back toward the
                    // player.
                    GameObject trail = ObjectPoolManager.instance.ActivatePoolObject("HookshotTrailPool", Vector3.one);
                    if (currentEnemyHitBox != null)
                    {
                        trail.transform.position = (currentWallHit.transform.position - (fireDirection) * 1f + Vector3.up * (currentEnemyHitBox.myAtributes.myOwner.globalHeight + .5f));
                    }
                    else
                    {
                        trail.transform.position = (currentWallHit.transform.position - (fireDirection) * 1f + Vector3.up * (myPhysics.globalHeight + .5f));
                    }
                    trail.transform.eulerAngles = myAnimations.armPivot.eulerAngles + Vector3.forward * 180f;
                }

                if (enemyPullsPlayer)
                {
                    myPhysics.delta = fireDirection;

                    axis = fireDirection;
                    myDirection = fireDirection;

                    DashSmoke();
                }
                else if (currentEnemyHitBox != null)
                {
                    //Make an smoke effect to replace the tackle effect
                    DynamicSmokeObject smoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, currentEnemyHitBox.myAtributes.myOwner).GetComponent<DynamicSmokeObject>();
                    smoke.transform.position += fireDirection;
                    smoke.PlaySmoke(Helpers.Get8AxisDirection(-fireDirection.normalized), 0);
                }
            }

            if (currentEnemyHitBox != null)
            {
                // For a button, bounceThePlayerBack is switched off only for this Damage call,
                // using the melee collider's Atributes, and is set to true again afterwards.
                if (hittingButton)
                {
                    currentEnemyHitBox.GetComponent<Atributes>().bounceThePlayerBack = false;
                    currentEnemyHitBox.Damage(meeleAttackCollider.GetComponent<Atributes>());
                    currentEnemyHitBox.GetComponent<Atributes>().bounceThePlayerBack = true;
                }
                else if (currentEnemyHitBox != null && currentEnemyHitBox.myController != null)
                {
                    //Play blod effect
                    ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", (Vector3.one * .6f)).transform.position = currentEnemyHitBox.myController.spriteRotationAxis.transform.position;
                }
                else
                {
                    //Play a simple hit
                    ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", (Vector3.one * .6f)).transform.position = (Vector2)currentWallHit.point + Vector2.up * myPhysics.globalHeight;
                }
            }

            StartCoroutine(HookshotClickSound(hookshotSpeed));

            if (hittingButton)
            {
                // A button doesn't move anything. A local distance is tweened to 0 over
                // hookshotSpeed, and only the rope width is driven from it.
                float distance = Vector2.Distance(transform.position, (Vector2)currentWallHit.transform.position);
                var floatTween = DOTween.To(() => distance, x => distance = x, 0, hookshotSpeed).SetEase(Ease.Linear);
                while (floatTween.IsPlaying())
                {
                    myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * (distance - .85f); ;
                    yield return null;
                }
            }
            else if (enemyPullsPlayer)
            {
                //Move to the position of the wall hit
                Tween hookMovementTween =
                transform.DOMove(new Vector3(currentWallHit.point.x, currentWallHit.point.y, transform.position.z) - fireDirection * .33f, hookshotSpeed)
                .SetEase(Ease.Linear);

                // The player moves in world space to the hit point, stopping 0.33 short, while the
                // rope width follows the remaining distance each frame.
                while (hookMovementTween.IsPlaying())
                {
                    myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * (Vector2.Distance(transform.position, currentWallHit.point) - .85f);
                    yield return null;
                }
            }
            else if (currentEnemyHitBox != null)
            {
                //Pull the enemy towards the player
                Tween hookMovementTween =
                currentEnemyHitBox.myAtributes.myOwner.transform.DOMove(transform.position + fireDirection, hookshotSpeed)
                .SetEase(Ease.Linear);

                // The enemy's owner is moved to one unit in front of the player. DOMove fixes this
                // end point when the tween is created, so it doesn't follow the player afterwards.
                // The loop also stops if currentEnemyHitBox becomes null.
                while (currentEnemyHitBox != null && hookMovementTween.IsPlaying())
                {
                    myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * (Vector2.Distance(transform.position, currentWallHit.transform.position) - .85f);
                    yield return null;
                }
            }

            //Revert all the stats changes (from moving wall)
            pullingEnemyWithHookshot = false;
            hookshotMovement = false;
            hookshotFiring = false;

            Debug.Log("HookshotFiringStopped");

            myAnimations.ResetAnimations();
            myAnimations.hookshotTipAnimator.PlayAnimationOnce("HookshotIdle");
            myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4 + Vector2.right * 8f;

            // enemyToBeReactivated is set just before ReactivateEnemy is started by name, which is
            // the only way the enemy is passed to that coroutine here.
            if (currentEnemyHitBox != null && !currentEnemyHitBox.stunned && !enemyPullsPlayer && !hittingButton && !currentEnemyHitBox.myController.frozen && currentEnemyHitBox.myController != null)
            {
                currentEnemyHitBox.myController.AfterPulledByHookshot();
                enemyToBeReactivated = currentEnemyHitBox.myController;
                StartCoroutine("ReactivateEnemy");
            }
            yield break;
        }
        else
        {
            //They didnt hit anything, throw the hookshot away and replenish it
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.hookshotNothing);
            // A miss only plays the miss sound and waits 0.45 s. It then falls through to the
            // single shared clearing of hookshotFiring below.
            yield return gameTime.WaitForSeconds(.45f);
        }
        hookshotFiring = false;
        Debug.Log("End of hookshot function");
    }
}
