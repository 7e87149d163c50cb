/*
 * Handles the player's hookshot aiming reticle, scripted jump arcs, syringe healing, stamina
 * recharging, a phone-ring cutscene, vine and ladder climbing, fire-direction limits while
 * climbing, and mecha riding. SetHookshotAim runs after CastHookshotRaycast and reads the wall,
 * elevated-ground and enemy hit fields. ReturnHookshotAimToPlayer and DeactivateHookshotAim share
 * the hookshotDisableTween and the string-started HookshotLine coroutine. For climbing,
 * VineDetection decides when to start, GetVineBounds fills vineList and the vine X and height
 * ranges, and CheckIfInsideVine, GetVineUnderneath and ClimbMovement then read those cached
 * values. Healing, stamina charge and mecha riding mostly toggle shared state flags that other
 * guards check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

[RequireComponent(typeof(PlayerInfo))]
[RequireComponent(typeof(TopdownPhysics))]
[RequireComponent(typeof(BasicCharacterAnimations))]
public partial class BasicCharacterController : MonoBehaviour
{

    /// <summary>
    /// Moves the reticle toward whatever the hookshot ray hit, and switches between a wall marker
    /// (child 0) and an enemy marker (child 1). When nothing was hit, it hides the reticle.
    /// </summary>
    public void SetHookshotAim()
    {
        CastHookshotRaycast();

        if (currentWallHit.collider != null)
        {

            // On the first frame of a hit, the reticle appears at the player, so the lerps below
            // make it slide out from the player toward the target.
            if (!hookshotAim.activeInHierarchy)
            {
                hookshotAim.gameObject.SetActive(true);
                hookshotAim.transform.position = transform.position;
                previousPosition = transform.position;
            }
            // Pauses a return tween started by ReturnHookshotAimToPlayer. Otherwise the tween
            // would keep dragging the reticle back while it is re-aimed.
            if (hookshotDisableTween != null && hookshotDisableTween.IsPlaying())
            {
                hookshotDisableTween.Pause();
            }
            // Stores this frame's starting position. The spin at the end of the wall branch is
            // driven by the difference between this and the new position.
            previousPosition = hookshotAim.transform.position;

            // The side face of movable ground (normal with an x component) snaps the reticle
            // straight to the hit point instead of lerping. It is then pushed 3 units toward
            // negative z.
            if (currentWallHitElevatedGround != null && currentWallHitElevatedGround.movableGround && currentWallHit.normal.x !=0)
            {
                hookshotAim.transform.position = currentWallHit.point;
                hookshotAim.transform.position -= Vector3.forward * 3f;

            }
            else if (currentWallHitElevatedGround != null)
            {
                // The lerp factor is 11 * deltaTime. At 60 fps that is about 0.18, so the reticle
                // covers roughly 18% of the remaining gap each frame. The target sits 0.03 units
                // out from the surface along its normal.
                hookshotAim.transform.position = Vector3.Lerp(hookshotAim.transform.position, currentWallHit.point + currentWallHit.normal * 0.03f, Time.deltaTime * 11f);
            }
            else if (currentEnemyHitBox != null)
            {
                // Enemies that have a controller are followed smoothly. Hit boxes without one are
                // snapped to directly.
                if(currentEnemyHitBox.myController != null) { 
                hookshotAim.transform.position = Vector3.Lerp(hookshotAim.transform.position, currentWallHit.transform.position - Vector3.forward, Time.deltaTime * 11f);
                }
                else
                {
                    hookshotAim.transform.position = currentWallHit.transform.position - Vector3.forward;

                }
            }

            // Enemy hits use the child 1 marker and the else branch handles elevated ground with
            // child 0. A hit with neither elevated ground nor an enemy hit box leaves both
            // children as they were.
            if(currentWallHitElevatedGround == null || currentEnemyHitBox != null) 
            {
                if (currentEnemyHitBox != null)
                {
                    hookshotAim.transform.GetChild(1).gameObject.SetActive(true);
                    hookshotAim.transform.GetChild(0).gameObject.SetActive(false);
                    if (currentEnemyHitBox.myController != null)
                    {
                        
                        // For controlled enemies the marker sits on the controller's sprite
                        // rotation axis. Otherwise it is raised above the reticle by the owner's
                        // global height plus 0.6.
                        hookshotAim.transform.GetChild(1).transform.position = currentEnemyHitBox.myController.spriteRotationAxis.transform.position;
                    }
                    else
                    {
                        hookshotAim.transform.GetChild(1).transform.localPosition = Vector3.up * (currentEnemyHitBox.myAtributes.myOwner.globalHeight + 0.6f); 

                    }
                    // Draws the line from the marker to a point half a unit past the hookshot tip
                    // along fireDirection.
                    hookshotAim.transform.GetChild(1).GetComponent<LineRenderer>().SetPosition(0, hookshotAim.transform.GetChild(1).position);
                    hookshotAim.transform.GetChild(1).GetComponent<LineRenderer>().SetPosition(1, myAnimations.hookshotTip.transform.position + fireDirection.normalized * .5f);
                    if (currentEnemyHitBox.myController != null)
                    {
                        // The marker size is the mean of the enemy's fireParticleSize components.
                        // For example, (2, 4) gives a 3 x 3 sprite.
                        hookshotAim.transform.GetChild(1).GetComponent<SpriteRenderer>().size = Vector3.one * ((currentEnemyHitBox.myController.specialStatus.fireParticleSize.x + currentEnemyHitBox.myController.specialStatus.fireParticleSize.y) / 2);
                    }
                    else
                    {
                        hookshotAim.transform.GetChild(1).GetComponent<SpriteRenderer>().size = Vector3.one;

                    }
                }
            }
            else
            {
                // Same line drawing as the enemy case, but for the wall marker.
                hookshotAim.transform.GetChild(0).GetComponent<LineRenderer>().SetPosition(0, hookshotAim.transform.GetChild(0).position);
                hookshotAim.transform.GetChild(0).GetComponent<LineRenderer>().SetPosition(1, myAnimations.hookshotTip.transform.position + fireDirection.normalized * .5f);
                hookshotAim.transform.GetChild(0).gameObject.SetActive(true);
                hookshotAim.transform.GetChild(1).gameObject.SetActive(false);

                // Accumulates spin from the reticle's movement, so moving left or up turns it one
                // way. For example, a 0.01 unit leftward move at deltaTime 0.016 adds 0.01 * 0.016
                // * 3500 = 0.56 degrees. The value is never reset here.
                hookshotAimZRotation += (previousPosition.x - hookshotAim.transform.position.x) * Time.deltaTime * 3500;
                hookshotAimZRotation += (hookshotAim.transform.position.y - previousPosition.y) * Time.deltaTime * 3500;

                // Raises the wall marker by the player's global height plus one unit.
                hookshotAim.transform.GetChild(0).transform.localPosition = Vector3.up * (myPhysics.globalHeight + 1);

                // Eases the yaw toward a per-face angle: 0 for up and down normals, 270 for right,
                // 90 for left. These are exact vector comparisons, so any other normal leaves the
                // yaw where it was.
                if (currentWallHit.normal == Vector2.up)
                {
                    hookshotAimYRotation = Mathf.LerpAngle(hookshotAimYRotation, 0, Time.deltaTime * 8);
                }
                if (currentWallHit.normal == Vector2.down)
                {
                    hookshotAimYRotation = Mathf.LerpAngle(hookshotAimYRotation, 0, Time.deltaTime * 8);
                }
                if (currentWallHit.normal == Vector2.right)
                {
                    hookshotAimYRotation = Mathf.LerpAngle(hookshotAimYRotation, 270, Time.deltaTime * 8);
                }
                if (currentWallHit.normal == Vector2.left)
                {
                    hookshotAimYRotation = Mathf.LerpAngle(hookshotAimYRotation, 90, Time.deltaTime * 8);
                }

                // Combines the face-aligned yaw with the accumulated movement spin.
                hookshotAim.transform.GetChild(0).localEulerAngles = Vector3.up * hookshotAimYRotation + Vector3.forward * hookshotAimZRotation;

            }

        }
        else
        {
            DeactivateHookshotAim();
        }
    }

    /// <summary>
    /// Also serves as the OnComplete callback of the return tween. Once the reticle reaches the
    /// player, the line updater stops and the reticle hides.
    /// </summary>
    public void DeactivateHookshotAim()
    {
        // The string form is used so that it matches the string StartCoroutine in
        // ReturnHookshotAimToPlayer. Unity only stops string-started coroutines through the string
        // overload.
        StopCoroutine("HookshotLine");

        if(hookshotAim != null) { 
        hookshotAim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Re-anchors the wall line to the moving reticle and the hookshot tip every frame while the
    /// return tween runs. It loops until stopped by name.
    /// </summary>
    IEnumerator HookshotLine()
    {
        while (true)
        {
            hookshotAim.transform.GetChild(0).GetComponent<LineRenderer>().SetPosition(0, hookshotAim.transform.GetChild(0).position);
            hookshotAim.transform.GetChild(0).GetComponent<LineRenderer>().SetPosition(1, myAnimations.hookshotTip.transform.position + fireDirection.normalized * .5f);

            yield return null;
        }
    }


    /// <summary>
    /// Starts the line updater and, if the reticle is visible, tweens it over 0.15 s to the
    /// player's position at call time. A tween is created only when none is playing, so repeated
    /// calls do not restart it.
    /// </summary>
    public void ReturnHookshotAimToPlayer()
    {

        StartCoroutine("HookshotLine");
        if (hookshotAim.activeInHierarchy)
        {
            if (hookshotDisableTween == null || !hookshotDisableTween.IsPlaying())
            {
                hookshotDisableTween = hookshotAim.transform.DOMove(transform.position, .15f).OnComplete(DeactivateHookshotAim);
            }
        }
    }


    /// <summary>
    /// Moves the player along a lerp between the start and the target, plus a vertical sine arc of
    /// jumpHeight. The target's y is raised by the current globalHeight.
    /// </summary>
    IEnumerator JumpTo(Vector3 point, float jumpHeight = 2f, float duration = 0.6f, bool startOnGround = true, bool landingAnimation = true)
    {
        Vector3 auxPoint = new Vector3(point.x, point.y + myPhysics.globalHeight, point.z);
        coyoteJumping = false;
        var currentPos = transform.position;

        var t = 0f;
        while (t < 1)
        {
            // t rises at 2 / duration per second, so this loop takes about duration / 2 seconds.
            // For example, with 0.6 that is about 0.3 s. At t = 1 the sine term is zero and the
            // lerp is at the target.
            t += gameTime.deltaTime / (duration / 2);

            var nextPos = Vector3.Lerp(currentPos, auxPoint, t) + Vector3.up * jumpHeight * Mathf.Sin(t * Mathf.PI);
            transform.position = nextPos;
            yield return null;
        }

        // Then t runs back down to 0.5 at a quarter of the first loop's rate, using the same
        // formula. From 1 to 0.5 at 1 / (2 * duration) per second takes about duration seconds.
        while (t > 0.5f)
        {
            t -= gameTime.deltaTime / (duration * 2);
            var nextPos = Vector3.Lerp(currentPos, auxPoint, t) + Vector3.up * jumpHeight * Mathf.Sin(t * Mathf.PI);
            transform.position = nextPos;
            yield return null;
        }

        // Final snap. A climbing player keeps the height-raised y and has physics height zeroed
        // before climbing begins. Otherwise y goes to the target's own y.
        if (climbing)
        {
            myPhysics.height = 0;
            transform.position = new Vector3(transform.position.x, point.y + myPhysics.globalHeight, point.z);

            if (!climbingTransition)
                StartClimbing();
        }
        else
        {
            transform.position = new Vector3(transform.position.x, point.y, point.z);
            myPhysics.height = 0;
        }
    }



    public void HealPressed()
    {

        // Being at death risk skips the CanFire check, so healing is still allowed in states where
        // firing is blocked.
        if (!deathRisk && !CanFire(false, false))
        {
            return;
        }
        // Any equipped VigorChip disables syringe healing completely.
        if(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("VigorChip", myInfo.playerNum) > 0)
        {
            return;
        }
        // Ignores presses during the heal wind-up, so a heal cannot be restarted before it
        // applies.
        if(healingBegin)
        {
            return;
        }

        if (myInfo.FullLife())
        {
            return;
        }
        if (!myInfo.CanUseSyringe())
        {
            return;
        }


        // Healing while on a spinner first jumps off it. justLeftSpinner is set after the statuses
        // are cleared so that the clear does not undo it.
        if (ridingSpinner){

            JumpWhileRidingSpinner(true);
            StopRidingSpinner();
            StopAllStatus(true, true, true, true);
            justLeftSpinner = true;

        }
        else
        {
            StopAllStatus(true, true, true, true);

        }

        // Only one heal routine may run. A leftover one is stopped before the new one starts.
        if (healingCoroutine != null)
            StopCoroutine(healingCoroutine);

        healingCoroutine = StartCoroutine(HealCoroutine());

    }
    /// <summary>
    /// Wind-up, then the heal, then recovery. The syringe is consumed only after the wind-up, so
    /// stopping this routine before then costs nothing.
    /// </summary>
    IEnumerator HealCoroutine()
    {
        myAnimations.hookshotEquipped = false;

        attacking = false;
        healing = true;
        healingBegin = true;
        // One animation frame lasts 0.08 s, or 0.04 s with a FasterHealChip. The wind-up is 6
        // frames, so 0.48 s or 0.24 s.
        float animationFrameTime = 0.08f;
        if(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("FasterHealChip", myInfo.playerNum) > 0)
        {
            animationFrameTime = 0.04f;
        }
        myAnimations.PlayUpperBodyAnimation("Healing",animationFrameTime);
        yield return gameTime.WaitForSeconds(animationFrameTime * 6);
        healingBegin = false;
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerMassiveHit);
        AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerHealSound);

        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myPhysics, Color.green, false, true, false);

        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum,0.08f);
        myInfo.UseSyringe();

        // Heals a very large amount in one call.
        myInfo.HealPlayer(99999);
        PseudoSingleton<LowHealthEffect>.instance.RefillHealth();

        // Death risk is cleared only if life is full after the heal.
        if (myInfo.totalLife == myInfo.currentLife)
        {
            deathRisk = false;
        }
        healingEnding = true;
        // Without the chip there is a 5-frame (0.4 s) recovery before the flags clear. With it,
        // animations reset at once and control returns immediately.
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("FasterHealChip", myInfo.playerNum) == 0)
        {
            yield return gameTime.WaitForSeconds(animationFrameTime * 5);

        }
        else
        {

            myAnimations.ResetAnimations();

        }

        healingEnding = false;
        healing = false;
        myAnimations.upperBodyAnimationPlaying = false;
    }

    /// <summary>
    /// Stamina can only be recharged on the ground and outside healing, shovel, fishing and
    /// hit-stun states. As with healing, death risk bypasses the CanFire check.
    /// </summary>
    public void StaminaChargePressed()
    {
        if (!deathRisk && !CanFire(false, false))
        {
            return;
        }
        if (!myPhysics.grounded)
        {
            return;
        }
        if (healing)
        {
            return;
        }
        if (usingShovel || fishing)
        {
            return;
        }
        if (gotHit)
        {
            return;
        }


        StopAllStatus(true, true, true, true);

        // Keeps a single charge routine running at a time.
        if (staminaChargeCoroutine != null)
            StopCoroutine(staminaChargeCoroutine);

        staminaChargeCoroutine = StartCoroutine(StaminaChargeCoroutine());


    }


    /// <summary>
    /// Sets usingShovel and healing as busy flags for the whole charge. Guards that check them,
    /// including StaminaChargePressed itself and VineDetection, reject input until the routine
    /// ends.
    /// </summary>
    IEnumerator StaminaChargeCoroutine()
    {
        myAnimations.hookshotEquipped = false;

        attacking = false;
        usingShovel = true;
        healing = true;
        staminaChargeEffect = true;

        // With 0.066 s frames, the timeline is 2 frames of wind-up, then the refill and effects, 2
        // frames of staminaChargeEffect, and 6 more frames. That is 10 frames, or about 0.66 s, in
        // total.
        float animationFrameTime = 0.066f;

        myAnimations.PlayAnimation("StaminaCharge",1,0,1,false, true);



        yield return gameTime.WaitForSeconds(animationFrameTime * 2);
        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);

        // Clears the drained state before refilling, so full stamina is usable again straight
        // away.
        staminaDrained = false;
        FillStamina(99999f);

        // Records when the charge landed so that other code can time effects from it.
        staminaChargeTime = Time.time;
        // Random.value adds variation, so for example this sound's pitch falls between 1 and 1.5.
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.staminaBoom, 0.75f, 1 + Random.value * 0.5f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.thunderElemental, 0.25f, 0.3f + Random.value * 0.5f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollected, 1.4f, 1.4f + Random.value * 0.5f);
        PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true,myPhysics,false,false).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(Vector3.right), 0);
        PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(Vector3.left), 0);
        PseudoSingleton<CameraSystem>.instance.startShake(5, 5);
        yield return gameTime.WaitForSeconds(animationFrameTime * 2);
        staminaChargeEffect = false;
        yield return gameTime.WaitForSeconds(animationFrameTime * 6);
        usingShovel = false;
        healing = false;
    }

    /// <summary>
    /// Started by name, so the routine cannot be stopped through a stored Coroutine handle.
    /// </summary>
    public void CellphoneAnimation()
    {
        StartCoroutine("CellphoneAnimationCoroutine");

    }

    /// <summary>
    /// Freezes the player in a cutscene, shows a ring effect on the sprite for 3 s, then plays the
    /// phone animation. It then waits, polling every 0.1 s, until some other code clears
    /// PlayerInfo.cutscene. This routine never clears it itself.
    /// </summary>
    IEnumerator CellphoneAnimationCoroutine()
    {

        PlayerInfo.cutscene = true;
        myPhysics.delta = Vector3.zero;

        currentRingEffect = Instantiate(cellphoneRingEffect, myAnimations.myAnimator.mySpriteRenderer.transform);

        currentRingEffect.transform.localPosition = Vector3.zero;

        yield return gameTime.WaitForSeconds(3);
        Destroy(currentRingEffect);

        // Stops the animation component's running coroutines so the looping phone animation is not
        // overridden.
        myAnimations.StopAllCoroutines();

        myAnimations.PlayAnimation("Cellphone",-1,0,1,true,true);

        yield return gameTime.WaitForSeconds(1);

        while (PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        myAnimations.ResetAnimations();

    }

    /// <summary>
    /// Called to decide whether the player grabs a vine, stays on one, or climbs down onto one from
    /// the ledge above.
    /// </summary>
    public void VineDetection()
    {
        if (ridingSpinner)
        {
            return;
        }
        if (holdingObject)
        {
            return;
        }
        if (healing)
        {
            return;
        }
        // Falling into a hole drops any climb and stops movement before any vine logic runs.
        if (fallingIntoHole)
        {
            climbing = false;
            myPhysics.delta = Vector3.zero;
            return;
        }

        // While finishing a climb over a ledge and rising against a downward-facing wall, the
        // player is pushed horizontally just past the wall's nearer side. The offset is 0.55 of
        // the player's collider width. If the x positions are exactly equal, neither branch runs.
        if (climbingTransition && myPhysics.currentWall != null && myPhysics.currentWallNormal == Vector3.down && myPhysics.heightDelta > 0)
        {
            if (myPhysics.currentWall.transform.position.x > transform.position.x)
            {
                myPosition.x = myPhysics.currentWall.myCollider.bounds.min.x - myPhysics.myCollider.size.x * .55f;
            }
            if (myPhysics.currentWall.transform.position.x < transform.position.x)
            {
                myPosition.x = myPhysics.currentWall.myCollider.bounds.max.x + myPhysics.myCollider.size.x * .55f;
            }

        }

        if (vinesNearby > 0)
        {
            // During a climbing dash the axis is re-read from input here. Keyboard or
            // locked-movement profiles combine the separate horizontal and vertical axes.
            if (climbingDash)
            {
                if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).lockedMovement ||
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
                {

                    axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
                    axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
                }
                else
                {
                    axis = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).GetAxis();
                }
            }

            // Grabbing needs a downward-facing wall, no vertical motion (unless dashing), and an
            // up input above 0.2. The height limits for airborne grabs are a heightDelta under 15
            // normally, under 10 after an upward dash, or below zero for a climbing dash.
            if (myPhysics.currentWallNormal == Vector3.down)
            {
                if (myPhysics.delta.y == 0 || climbingDash)
                {
                    if (axis.y > .2f)
                    {
                        if (myPhysics.currentWall != null || climbingDash)
                        {
                            if (myPhysics.grounded || ((myPhysics.heightDelta < 15 && !upwardDash) || (upwardDash && myPhysics.heightDelta < 10) || (climbingDash && myPhysics.heightDelta < 0)))
                            {
                                if (!jumpAttacking && !meeleAttacking && !gotHit && !climbing && !climbingTransition)
                                {
                                    GetVineBounds();
                                    if (CheckIfInsideVine())
                                    {

                                        // A grab out of a wall jump or wall kick lifts the player
                                        // half a unit, except during a climbing dash.
                                        if (wallJumping || wallKicked)
                                        {
                                            if (!climbingDash)
                                            {
                                                myPhysics.height += .5f;
                                            }
                                        }
                                        StopAllStatus(true, true, true, true);
                                        StartClimbing();
                                    }

                                }
                            }
                        }
                    }
                }
            }
            // While on a vine, the bounds are refreshed and re-checked every call.
            // CheckIfInsideVine cancels the climb once the player leaves them.
            if (climbing && !hookshotClimbing)
            {
                GetVineBounds();
                {
                    CheckIfInsideVine();

                }
            }
            // Standing on elevated ground and moving down (delta.y < 0) checks for a vine to climb
            // down from the top.
            if (myPhysics.currentElevatedGround != null && !climbing && myPhysics.delta.y < 0 && !climbingTransition && !hookshotClimbing)
            {
                GetVineBounds();
                {
                    GetVineUnderneath();
                }
            }
        }
        // After quitting a climb, any downward motion is clamped to zero.
        if (climbingQuit)
        {
            if (myPhysics.delta.y < 0)
            {
                myPhysics.delta.y = 0;
            }
        }
    }

    /// <summary>
    /// Finds the vines under the player on physics layer 24 and caches the first one's ranges. X
    /// comes from its collider bounds. The height range runs from the parent SortingObject's height
    /// to height + Zsize, for example height 2 and Zsize 5 give 2..7. With no overlap the previous
    /// ranges stay, but vineList becomes empty.
    /// </summary>
    public void GetVineBounds()
    {

        vineList = Physics2D.OverlapPointAll(myTransform.position, 1 << 24);
        if (vineList.Length != 0)
        {
            maxVineX = vineList[0].bounds.max.x;
            minVineX = vineList[0].bounds.min.x;
            minVineY = vineList[0].transform.parent.GetComponent<SortingObject>().height;
            maxVineY = minVineY + vineList[0].transform.parent.GetComponent<SortingObject>().Zsize;
            currentVineConnectedToTop = vineList[0].transform.parent.GetComponent<Vine>().connectedToTop;

            if (vineList[0].transform.parent.GetComponent<Vine>() != null)
            {
                currentVine = vineList[0].transform.parent.GetComponent<Vine>();
            }
        }
    }

    /// <summary>
    /// Tests a candidate position without touching the cached vine fields. The X test uses the
    /// given point, but the height test uses the player's current globalHeight. Both ranges include
    /// their edges.
    /// </summary>
    public bool PointInsideVine(Vector3 point)
    {

        Collider2D[] currentVineList = Physics2D.OverlapPointAll(point, 1 << 24);
        if (currentVineList.Length != 0)
        {

            float currentMaxVineX = currentVineList[0].bounds.max.x;
            float currentMinVineX = currentVineList[0].bounds.min.x;

            float currentMinVineY = currentVineList[0].transform.parent.GetComponent<SortingObject>().height;
            float currentMaxVineY = currentMinVineY + currentVineList[0].transform.parent.GetComponent<SortingObject>().Zsize;

            if (point.x > currentMaxVineX || point.x < currentMinVineX)
            {
                return false;
            }
            if (myPhysics.globalHeight < currentMinVineY)
            {
                return false;
            }
            if (myPhysics.globalHeight > currentMaxVineY)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts a climb down only when the player stands exactly at the vine's top height, on a vine
    /// connected to the top, with stamina not drained and not riding a spinner. This is an exact
    /// float comparison.
    /// </summary>
    public void GetVineUnderneath()
    {
        if (vineList.Length != 0)
        {
            if (myPhysics.globalHeight == maxVineY)
            {
                if (currentVineConnectedToTop)
                {
                    if (!staminaDrained && !ridingSpinner)
                    {

                        // climbingDownTime opens the 0.4 s window of ClimbingDownAnimation, during
                        // which ClimbMovement forces downward motion.
                        climbingDownTime = Time.time;
                        // Tweens the player over 0.1 s so that the collider's center sits half its
                        // height below the vine collider's top edge.
                        transform.DOMoveY(vineList[0].bounds.max.y- myPhysics.myCollider.size.y * .5f, .1f);
                        StartClimbing();
                        myAnimations.PlayGenericAnimation(myAnimations.climbingTransitionDown, 0.075f, 1, false, true);

                    }
                }
            }

        }
    }

    /// <summary>
    /// Returns whether the player is still within the cached vine and cancels the climb when not.
    /// Reaching the floor (height 0) while pushing down below one unit under the top also counts as
    /// leaving. It needs GetVineBounds to have run first.
    /// </summary>
    public bool CheckIfInsideVine()
    {
        if (vineList.Length != 0)
        {
            if (myPhysics.height == 0 && axis.y < 0 && myPhysics.globalHeight < maxVineY - 1f)
            {
                CancelClimbing();
                return false;
            }
            if (myPhysics.globalHeight < minVineY)
            {
                CancelClimbing();
                return false;
            }
            if (myPhysics.globalHeight > maxVineY)
            {
                CancelClimbing();
                return false;
            }

            // Ladders suppress the vine particles and switch ClimbMovement to the ladder sound
            // timing.
            if(currentVine != null && currentVine.ladder)
            {
                climbParticles.Stop();
                climbingLadder = true;
            }
            // Parents the player to the vine collider's transform, so that moving the vine carries
            // the player. CancelClimbing undoes this.
            if(transform.parent != vineList[0].transform)
            {
                transform.parent = vineList[0].transform;
            }
            return true;
        }
        CancelClimbing();
        return false;
    }

    /// <summary>
    /// Gravity is switched off for the whole climb and the jump, dash and transition flags are
    /// cleared. The landing sound plays only when going from not climbing to climbing.
    /// </summary>
    public void StartClimbing()
    {
        if(!climbing)
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerLandingSound);
        myPhysics.gravity = 0;
        climbingDash = false;
        climbing = true;
        justJumped = false;
        climbingTransition = false;
        coyoteJumping = false;
        myAnimations.ResetAnimations();

        if (axis != Vector3.zero && !climbingLadder && !hookshotClimbing)
        {
            climbParticles.Play();
        }
        Debug.Log("Start climbing");
    }

    /// <summary>
    /// Does nothing unless climbing or transitioning. Leaving a ledge transition gives an upward
    /// heightDelta of 7, while a normal climb exit just stops vertical motion. Gravity is then
    /// restored to 70 in both cases.
    /// </summary>
    public void CancelClimbing()
    {
        if (!climbingTransition && !climbing)
        {
            return;
        }

        if (climbingTransition)
        {
            myPhysics.heightDelta = 7;
        }
        else if (climbing)
        {
            myPhysics.heightDelta = 0;

        }
        myPhysics.gravity = 70;

        climbing = false;
        climbingLadder = false;
        hookshotClimbing = false;
        climbParticles.Stop();

        transform.parent = null;

        Debug.Log("Cancel climbing");
    }

    /// <summary>
    /// True for 0.4 s after a climb-down from the top starts.
    /// </summary>
    public bool ClimbingDownAnimation()
    {
        if (Time.time < climbingDownTime + 0.4f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Per-call climbing movement. Deltas are rebuilt from axis each time, with speed scaled by
    /// climbSpeed.
    /// </summary>
    public void ClimbMovement()
    {
        // On a hookshot climb the player hangs still. If the target wall's collider gets disabled,
        // all statuses are stopped.
        if (hookshotClimbing)
        {
            myPhysics.delta = Vector3.zero;
            myPhysics.heightDelta = 0;
            if (!hookshotTargetWall.enabled)
            {
                StopAllStatus(true, true, true, true);

            }
            return;
        }
        if (!climbingTransition && !ClimbingDownAnimation())
        {
            // For 0.3 s after the last gun shot, the climber is frozen and input is cleared.
            if (Time.time < lastGunFireTime + 0.3f)
            {
                myPhysics.delta = Vector3.zero;
                myPhysics.heightDelta = 0;
                axis = Vector3.zero;
                climbMovementRegistred = false;
                climbParticles.Stop();

            }
            if (attacking && climbMovementRegistred)
            {
                attacking = false;
            }
            // Reads the deltas before the reset below clears them. When they are zero after
            // movement was registered, the rest animation plays once.
            if (myPhysics.delta == Vector3.zero && myPhysics.heightDelta == 0 && climbMovementRegistred)
            {
                myAnimations.PlayGenericAnimation(myAnimations.climbingRest, 0.075f, 1, false, true);
                climbMovementRegistred = false;
                climbParticles.Stop();


            }
        }
        myPhysics.delta = Vector3.zero;
        myPhysics.heightDelta = 0;
        // For example, with speed 10, a diagonal up input gives 10 * 0.5 * 0.7 * 0.9 = 3.15. The
        // ledge transition forces straight up at full speed (10), and a climb-down forces down at
        // 7.
        float climbSpeed = 0.5f;

        if (axis.y != 0 && axis.x != 0)
        {
            climbSpeed *= 0.7f;
        }
        if (axis.y > 0)
        {
            climbSpeed *= 0.9f;
        }


        if (climbingTransition)
        {
            axis = Vector3.up;
            climbSpeed = 1;
        }
        if (ClimbingDownAnimation())
        {
            axis = Vector3.down;
            climbSpeed = 0.7f;
        }


        // A 0.3 dead zone on each axis, applied after the forced transition and climb-down
        // overrides.
        if (axis.y > 0.3f)
        {
            myPhysics.heightDelta = speed* climbSpeed;
        }
        if (axis.y < -0.3f)
        {
            myPhysics.heightDelta = -speed * climbSpeed;

        }
        if (axis.x > 0.3f)
        {
            myPhysics.delta.x = speed * climbSpeed;

        }
        if (axis.x < -0.3f)
        {
            myPhysics.delta.x = -speed * climbSpeed;

        }

        // Within 0.6 of the vine top while pushing up: a vine connected to the top starts the
        // ledge transition, with its animation played only on entry. Otherwise upward motion stops
        // at the top.
        if (axis.y > 0 && myPhysics.globalHeight > maxVineY -0.6f)
        {
                if (currentVineConnectedToTop)
                {
                    if (!climbingTransition)
                    {
                        myAnimations.PlayGenericAnimation(myAnimations.climbingTransition, .075f, 1, false, true);
                    }
                    climbingTransition = true;

                }
                else
                {
                    myPhysics.heightDelta = 0;

                }

        }
        // Looks 0.3 units ahead in the move direction and blocks horizontal motion that would
        // leave the vine.
        if (axis.x != 0)
        {
            if (!PointInsideVine(transform.position + Vector3.right * Mathf.Sign(axis.x) * 0.3f))
            {
                myPhysics.delta.x = 0;

            }

        }

        if (axis.y < 0)
        {
            // Descent stops within 0.5 of the vine bottom while more than 1 unit above ground.
            // Near the ground the player keeps descending until CheckIfInsideVine ends the climb.
            if (myPhysics.globalHeight < minVineY + .5f && myPhysics.height > 1f)
            {
                myPhysics.heightDelta = 0;

            }

        }

        // The first frame of real motion starts particles (except on ladders or hookshot climbs)
        // and resets animations once.
        if (!climbingTransition && !ClimbingDownAnimation())
        {
            if (myPhysics.heightDelta != 0 || myPhysics.delta != Vector3.zero)
            {
                if (!climbMovementRegistred)
                {
                    if (!climbingLadder && !hookshotClimbing)
                    {
                        climbParticles.Play();
                    }
                    myAnimations.ResetAnimations();
                    climbMovementRegistred = true;
                }
            }
        }

        // Footstep sounds repeat every 0.3 s on ladders and every 0.45 s on vines. Nothing plays
        // during a dash.
        if(climbMovementRegistred && !dashing)
        {
            if (climbingLadder && Time.time - lastTimeClimbSoundPlayed > .3f)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.climbingNonVine, 1.4f);
                lastTimeClimbSoundPlayed = Time.time;
            }
            else if(Time.time - lastTimeClimbSoundPlayed > .45f)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.climbingVine, 1.6f);
                lastTimeClimbSoundPlayed = Time.time;
            }

        }

        // Faces the direction of horizontal movement.
        if(myPhysics.delta != Vector3.zero)
        {
            myDirection.x = Mathf.Sign(myPhysics.delta.x);

        }




    }

    /// <summary>
    /// Limits aim while climbing. On vines, or hookshotted to a wall with a down normal, aiming
    /// upward is flattened to horizontal. Other hookshot walls block aiming into the wall.
    /// Mathf.Sign returns 1 for zero, so for example straight up (0, 1) becomes (1, 0).
    /// </summary>
    public void FilterFireDirectionWhenClimbing()
    {

        if (!hookshotClimbing || hookshottedWallNormal == Vector2.down)
        {
            if (fireDirection.y > 0f)
            {
                fireDirection.x = Mathf.Sign(fireDirection.x);
                fireDirection.y = 0;
            }
        }
        else
        {
            if ( hookshottedWallNormal == Vector2.right && fireDirection.x < 0)
            {
                fireDirection.y = Mathf.Sign(fireDirection.y);
                fireDirection.x = 0;
            }

            if ( hookshottedWallNormal == Vector2.left && fireDirection.x > 0)
            {
                fireDirection.y = Mathf.Sign(fireDirection.y);
                fireDirection.x = 0;
            }

            if ( hookshottedWallNormal == Vector2.up && fireDirection.y < 0)
            {
                fireDirection.x = Mathf.Sign(fireDirection.x);
                fireDirection.y = 0;
            }
        }
    }



    /// <summary>
    /// Keeps the hidden player pinned to the mecha's position each call while riding.
    /// </summary>
    public void RidingMechaUpdate()
    {
        transform.position = currentMecha.transform.position;
    }

    /// <summary>
    /// Hides the player and shadow, hands the player number to the mecha, restores the default time
    /// scale and tops up stamina when below full.
    /// </summary>
    public void StartRidingMecha(MechaController targetMecha)
    {
        myPhysics.delta = Vector3.zero;
        StopAllStatus(true, true, true, true);
        MakePlayerInvisible();
        myPhysics.shadowSprite.localScale = Vector3.zero;
        attacking = false;
        myAnimations.CheckArm();

        currentMecha = targetMecha;
        currentMecha.playerRiding = true;
        currentMecha.playerNum = myInfo.playerNum;
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        if (myInfo.currentStamina < myInfo.totalStamina)
        {
            FillStamina(999999);
        }

        ridingMecha = true;
    }

    /// <summary>
    /// Restores visibility and the shadow scale, clears statuses and animations, and ends any
    /// cutscene state. endedRidingMechaTime records when riding stopped.
    /// </summary>
    public void EndRidingMecha()
    {

        endedRidingMechaTime = Time.time;
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        ridingMecha = false;
        myPhysics.shadowSprite.localScale = myPhysics.shadowOriginalScale;
        StopAllStatus(true, true, true, true);
        MakePlayerVisible();


        myAnimations.ResetAnimations();
        PlayerInfo.cutscene = false;


    }

    /// <summary>
    /// Base movement speed, also scaled by climbSpeed in ClimbMovement.
    /// </summary>
    public float speed = 10;
    public float acceleration = 200;
    public List<HoldableObject> nearHoldingObjects = new List<HoldableObject>();


    Vector2 lastAxisTap = new Vector2(0,0);
    Vector2 currentInputDetection = new Vector2(0, 0);
    private bool releasedRightAnalog = true;
}
