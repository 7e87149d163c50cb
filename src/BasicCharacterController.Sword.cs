/*
 * Runs one melee swing for the player: it clears states that conflict with attacking, then picks
 * either a ground combo step or a leap strike. It moves the player with a tween and steps through
 * attack frames on game time. At the collider frame it arms the hit collider with damage and
 * element chances, and it can stop the swing against a wall through SwordHitWall. The fields
 * comboIndex, lastAttackTime, jumpAttacking and jumpAttackingFinish carry state between calls, so
 * a leap strike spans two calls: one launches while airborne, and a later call made while grounded
 * lands the finishing blow. ElementalWeaponSound adds element sounds, optionally delayed,
 * alongside the swing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using FMOD.Studio;
using DG.Tweening;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// Coroutine for one swing. The melee animation indexes used are 0 and 1 for the ground combo,
    /// 3 for the leap and 4 for the landing finish. It ends by starting MeleeAttackCharge or
    /// calling CheckIfFireIsHeldDown, unless it stops early at a wall, a drained-stamina check or a
    /// leap.
    /// </summary>
    IEnumerator SwordCoroutine()
    {

        // Fix the first jump because a long sword strike don't let the player jump way to far.
        if (jumpAttackingFinish == true)
        {
            // jumpAttackingFinish is normally cleared after the frame loop, so it is still set
            // here only if the previous swing left early, for example through the wall stop. The
            // flags are reset so this call starts from a clean ground state.
            wallKicked = false;
            jumpAttackingFinish = false;
            jumpAttacking = false;
        }

        // A call made while the leap is still in the air does nothing. The finishing strike only
        // runs when the call comes after landing.
        if ((jumpAttacking == true && myPhysics.grounded == false))
        {
            yield break;
        }

        myAnimations.hookshotEquipped = false;

        attacking = false;
        healing = false;
        duringReload = false;
        myAnimations.upperBodyAnimationPlaying = false;

        hitSomething = false;

        // Fetched once here and used for most class and element checks below. A few later lines
        // look the weapon up again through GetHoldWeapon.
        WeaponObject currentWeaponObject = PseudoSingleton<Helpers>.instance.GetWeaponObject(myInfo.GetHoldWeapon());
        EndGuard(false);
        // Only grounded normal swings are refused on drained stamina. A leap launched from the
        // air, or a finishing strike after a leap, still goes ahead.
        if (staminaDrained == true && myPhysics.grounded == true && jumpAttacking == false)
        {
            myAnimations.ResetAnimations();
            yield break;
        }

        bool get = false;
        // Attacking while riding the spinner dismounts with a jump and marks the player as
        // airborne. That sends the swing into the leap branch, where get raises the launch to
        // delta 10 and height 10.
        if (ridingSpinner == true)
        {
            StopRidingSpinner();
            JumpWhileRidingSpinner(false);
            UpdateFireDirection();
            myPhysics.grounded = false;
            get = true;
        }


        myAnimations.hookshotEquipped = false;
        attacking = false;
        meeleAttacking = true;

        if (jumpAttacking == false)
        {
            UpdateFireDirection();
        }

        // Caches the DisableAfter component, which SetMeleeAttackColliderDamage also relies on.
        // The PlayerMeleeAttackCollider is switched off and its ricochet list is emptied, so hits
        // from the previous swing do not carry over.
        if (meeleAttackColliderDuration == null)
        {
            meeleAttackColliderDuration = meeleAttackCollider.GetComponent<DisableAfter>();
        }
        meeleAttackColliderDuration.enabled = true;
        meeleAttackCollider.GetComponent<PlayerMeleeAttackCollider>().enabled = false;
        meeleAttackCollider.GetComponent<PlayerMeleeAttackCollider>().ClearRicochetList();

        PseudoSingleton<MouseController>.instance.playerAimInterface[myInfo.playerNum].AnimateCursor();

        bool bounce = false;
        // The axe never advances the combo. Its index is forced to 0 here, and the increment below
        // only applies to swords.
        if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
        {
            comboIndex = 0;
            attackingWithAxe = true;
        }
        // A sword swing within 1.5 s of the last one moves to the next step and wraps at 2, so
        // steps alternate 0, 1, 0. For example, comboIndex 1 with the last attack 0.9 s ago
        // becomes 2, then 0. Leftover values also fold back: 3 becomes 4 and then 0, and -1 from a
        // finished leap becomes 0.
        if (Time.time - lastAttackTime < 1.5f)
        {
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Sword)
            {
                comboIndex++;
            }

            if (comboIndex >= 2)
            {
                comboIndex = 0;
            }
        }
        else
        {
            comboIndex = 0;
        }

        // This goes here because you need to update some values first.
        float cost = PseudoSingleton<Helpers>.instance.GetWeaponObject(myInfo.GetHoldWeapon()).cost;

        // Stamina is drained only when this call is not a landing finish, so a leap pays once, at
        // launch. Axe swings also set the stamina recharge delay to 1.1.
        lastAttackTime = Time.time;
        if (jumpAttacking == false)
        {
            DrainStamina(cost, false);
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(myInfo.GetHoldWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                staminaRechargeDelay = 1.1f;
            }
        }

        // Landing half of a leap strike. It switches to animation 4, stops the roll and dash trail
        // and sets Zsize. It aims along the launch direction stored in jumpAttackingDirection, so
        // stick input after the jump does not change the finishing strike.
        if (jumpAttacking == true)
        {
            wallKicked = false;
            jumpAttackingFinishTime = Time.time;
            jumpAttackingFinish = true;
            jumpAttacking = false;
            comboIndex = 4;
            StopCoroutine("RollANim");
            dashing = false;
            running = false;
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics, false);
            }
            myPhysics.Zsize = 1.5f;
            fireDirection = jumpAttackingDirection.normalized;
            myDirection = fireDirection.normalized;
        }
        else if ((myPhysics.grounded == false || (forceJumpAttack == true && myInfo.canJump == false) || ridingSpinner) || (bounce == true))
        {
            // Launch half of a leap strike with animation 3. The launch height is 7 when the leap
            // is forced from the ground because jumping is not allowed, and 5 otherwise.
            jumpAttacking = true;
            comboIndex = 3;
            if (forceJumpAttack == true && myPhysics.grounded == true)
            {
                myPhysics.heightDelta = 7;
            }
            else
            {
                myPhysics.heightDelta = 5;
            }


            // With the sword set to follow the walk direction, the leap direction comes from the
            // stick or the side axis instead of the aim.
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).swordDirection == SwordDirection.Walk)
            {
                currentInputDetection.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
                currentInputDetection.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();

                // When the stick is idle, the current facing is kept and written back as the
                // input. A side axis above 0.5 then overrides the leap direction. Keyboard
                // profiles recompute it through UpdateFireDirection, so the mouse aim wins.
                if (currentInputDetection != Vector2.zero)
                {
                    myDirection = currentInputDetection;
                }
                else
                {
                    currentInputDetection = myDirection;
                }
                if (Mathf.Abs(PseudoSingleton<MouseController>.instance.playerAimInterface[myInfo.playerNum].currentSideAxis.magnitude) > 0.5f)
                {
                    fireDirection = PseudoSingleton<MouseController>.instance.playerAimInterface[myInfo.playerNum].registredSideAxis;
                }
                else if (myDirection != Vector3.zero)
                {
                    fireDirection = myDirection;
                }
                if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
                {
                    UpdateFireDirection();
                }
            }


            if (climbing == true)
            {
                CancelClimbing();
            }

            // The horizontal launch speed equals the walk speed along fireDirection. Its
            // normalized direction is saved so that the later landing call can aim its finishing
            // strike the same way.
            myPhysics.delta = fireDirection * speed;
            jumpAttackingDirection = myPhysics.delta.normalized;

            if (get == true || usingJetpack == true)
            {
                myPhysics.delta = fireDirection * 10;
                myPhysics.heightDelta = 10;
            }

            if (bounce == true)
            {
                myPhysics.heightDelta = 6;
                myPhysics.delta = fireDirection * speed * 2.5f;
                DynamicSmokeObject smoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
                smoke.PlaySmoke(Helpers.Get8AxisDirection(fireDirection.normalized), 0);
            }

            // Leaping cancels any jetpack use: the coroutine is stopped by name and its smoke and
            // trail effects are halted.
            StopCoroutine("JetpackCoroutine");
            usingJetpack = false;
            justLeftJetpack = true;
            jetpackSmoke1.Stop();
            jetpackSmoke2.Stop();
            jetpackTrail.Stop();
        }

        AxisDirections animationDirection = AxisDirections.RIGHT;

        animationDirection = Helpers.Get8AxisDirection(fireDirection);

        if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Sword)
        {
            animationDirection = Helpers.Get8AxisDirection(fireDirection);
        }

        // Only right-facing and vertical animations are looked up. Left directions map to their
        // right mirror, and the sprite is flipped by the sign of fireDirection.x. For example,
        // DOWN_LEFT plays the DOWN_RIGHT frames flipped.
        if (animationDirection == AxisDirections.LEFT) { animationDirection = AxisDirections.RIGHT; }
        if (animationDirection == AxisDirections.UP_LEFT) { animationDirection = AxisDirections.UP_RIGHT; }
        if (animationDirection == AxisDirections.DOWN_LEFT) { animationDirection = AxisDirections.DOWN_RIGHT; }

        if (fireDirection.x < 0)
        {
            myAnimations.myAnimator.SetFlipX(true);
        }
        else
        {
            myAnimations.myAnimator.SetFlipX(false);
        }

        // This controls each frame the movement of the player while attacking.
        float tweenDuration = 0.15f;
        float multiplyDeltaBy = 0;
        Vector3 targetDelta = new Vector3(0, 0, 0);

        // A ground swing first stops the player. The lunge set in targetDelta only starts at
        // frameWhenMovementStarts.
        if (jumpAttacking == false)
        {
            myPhysics.delta = targetDelta;
        }

        // Lunge strength and length depend on class and movement. When standing, the axe uses 5
        // times speed and the sword 1.25 times, both over 0.15 s. When moving, the axe uses 6 over
        // 0.22 s and the sword 2.5 over 0.22 s. When running, the axe uses 5 over 0.6 s and the
        // sword 5 over 0.4 s.
        if (axis == Vector3.zero)
        {
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                multiplyDeltaBy = 5f;
            }
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Sword)
            {
                multiplyDeltaBy = 1.25f;
            }

            tweenDuration = 0.15f;
        }
        else
        {
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                multiplyDeltaBy = 6f;
                tweenDuration = 0.22f;
                if (running)
                {
                    multiplyDeltaBy = 5f;
                    tweenDuration = 0.6f;
                }
            }
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Sword)
            {
                multiplyDeltaBy = 2.5f;
                tweenDuration = 0.22f;
                if (running)
                {
                    multiplyDeltaBy = 5f;
                    tweenDuration = 0.4f;
                }
            }
        }

        // This will not change
        if (jumpAttackingFinish == true)
        {
            // The landing finish has no lunge, so the tween would run with a zero target and zero
            // duration.
            multiplyDeltaBy = 0;
            tweenDuration = 0;
        }

        // Example: with speed 4, a running sword and fireDirection (1,0), the lunge starts at
        // (20,0) and eases to zero over 0.4 s.
        targetDelta = fireDirection * speed * multiplyDeltaBy;

        // FRAME BY FRAME ANIMATION!!!! YEAHHHHHH
        float animationDealyTime = myAnimations.meeleAttacks[comboIndex].frameTime;
        // endingFrame is the frame at which the swing counts as over and may be cut short by
        // movement or a held button. The animation can run past it.
        int endingFrame = myAnimations.meeleAttacks[comboIndex].endingFrame;
        List<Sprite> currentAnimationSprites = new List<Sprite>();
        // Get the raw list of frames.
        Sprite[] getAnimationFrames = PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(myAnimations.meeleAttacks[comboIndex].attackAnimation, animationDirection).frames;

        // attackFrames serves twice: as the number of leading frames to skip, and as the starting
        // value of the frame counter. A running axe skips 3 frames and starts counting at 3, with
        // movement at frame 3 and the collider at frame 7.
        int attackFrames = 0;
        int colliderFrame = 2;
        int frameWhenMovementStarts = 0;

        if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
        {
            colliderFrame = 7;
            frameWhenMovementStarts = 4;
            if(running == true)
            {
                frameWhenMovementStarts = 3;
                colliderFrame = 7;
                attackFrames = 3;
            }


        }

        // During the leap, the collider and movement frames are pushed to 99. For any shorter
        // animation, the airborne swing therefore arms no hitbox and starts no lunge.
        if (jumpAttacking == true)
        {
            myDirection = fireDirection;
            colliderFrame = 99;
            attackFrames = 0;
            frameWhenMovementStarts = 99;
        }

        
        // The landing finish arms its collider at frame 1. Because its wait comes after the
        // collider check, the hitbox is set on the very first pass with no delay.
        if (jumpAttackingFinish == true)
        {
            attackFrames = 0;
            frameWhenMovementStarts = 99;
            colliderFrame = 1;
        }

        // Fill the list with the appropriated number of frames. This will allow you to delete the first frames for WindChip and SpeedChip.
        for (int i = 0; i + attackFrames < getAnimationFrames.Length; i++)
        {
            currentAnimationSprites.Add(getAnimationFrames[attackFrames + i]);
        }

        // These will cut frames and time on the animation to make the strike look faster.
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SpeedChipB", myInfo.playerNum) > 0)
        {
            // SpeedChipB shortens ground swings. The sword drops its first 2 frames and the axe
            // drops 1, and the collider and ending frames move earlier to match. Frame time is
            // scaled by 0.8 in every case, for example from 0.05 s to 0.04 s. Leap and landing
            // swings keep all their frames but still get the faster timing.
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Sword)
            {
                animationDealyTime *= 0.8f;
                if (jumpAttacking == false && jumpAttackingFinish == false)
                {
                    currentAnimationSprites.RemoveAt(0);
                    currentAnimationSprites.RemoveAt(0);
                    colliderFrame--;
                    endingFrame -= 2;
                }
            }
            else
            {

                animationDealyTime *= 0.8f;
                if (jumpAttacking == false && jumpAttackingFinish == false)
                {
                    currentAnimationSprites.RemoveAt(0);

                    colliderFrame = Mathf.Clamp(colliderFrame - 1, 0, 99);
                    endingFrame = Mathf.Clamp(endingFrame - 1, 0, 99);
                }
            }
        }


        // By operator precedence, the swing sound is skipped only for a landing finish on elevated
        // ground flagged as deepWater.
        if (jumpAttackingFinish == false || (jumpAttackingFinish == true && myPhysics.currentElevatedGround == null || (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.deepWater == false)))
        {
            // Anim volume
            float animVolume = 1;

            // Later checks override earlier ones, so the meteor volume wins, then fire, then
            // freeze, then electric. A weapon with both freeze and fire gets 0.8.
            if (currentWeaponObject.eletricPossibility > 0)
            {
                animVolume = 1.15f;
            }
            if (currentWeaponObject.freezePossibility > 0)
            {
                animVolume = 1.2f;
            }
            if (currentWeaponObject.firePossibility > 0)
            {
                animVolume = 0.8f;
            }
            if (currentWeaponObject.meteorWeapon == true)
            {
                animVolume = 0.75f;
            }

            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Sword)
            {
                // Sword element sounds start with the swing, and an electric-only sword delays
                // them by 0.1 s. Axe element sounds are played at the collider frame instead.
                if (currentWeaponObject.eletricPossibility > 0 && currentWeaponObject.firePossibility == 0)
                {
                    StartCoroutine(ElementalWeaponSound(currentWeaponObject, 0.1f));
                }
                else
                {
                    StartCoroutine(ElementalWeaponSound(currentWeaponObject));
                }
            }


            // The handle is kept so that SwordHitWall can lower this sound if the swing is stopped
            // by a wall.
            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SpeedChipB", myInfo.playerNum) > 0)
            {
                lastAttackSound = AudioController.Play(myAnimations.meeleAttacks[comboIndex].soundEffect, 1f, animVolume);
                lastAttackSound.setParameterValue("speedchip", 1);
            }
            else
            {
                lastAttackSound = AudioController.Play(myAnimations.meeleAttacks[comboIndex].soundEffect, 1f, animVolume);
            }
        }

        // The animator plays the frames on its own. The loop below only waits the same frame time,
        // to keep the collider, lunge and end checks in step with the visible frame.
        myAnimations.PlayGenericAnimation(currentAnimationSprites.ToArray(), animationDealyTime, 1, false);

        // The counter starts at the skip offset and stops at the trimmed list's count, so skipped
        // frames shorten this loop as well as the animation.
        while (attackFrames < currentAnimationSprites.Count)
        {
            if (attackFrames == frameWhenMovementStarts && jumpAttacking == false)
            {
                // Spawn smoke as the strike strarts
                if (axis != Vector3.zero)
                {
                    DynamicSmokeObject smoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
                    smoke.PlaySmoke(Helpers.Get8AxisDirection(fireDirection.normalized), 0);
                }

                // Continue forward movement only when the player is moving.
                myPhysics.delta = targetDelta;
                // Kills any earlier delta tween, so that two tweens do not both write
                // myPhysics.delta. The new tween eases the lunge to zero with an OutSine curve.
                if (deltaTween != null)
                {
                    deltaTween.Kill(false);
                }
                deltaTween = DOTween.To(() => (Vector3)myPhysics.delta, x => myPhysics.delta = (Vector3)x, Vector3.zero, tweenDuration).SetEase(Ease.OutSine);
                myDirection = fireDirection;
            }

            // Normal swings wait one frame before advancing the counter. The landing finish waits
            // later in the loop instead.
            if (jumpAttackingFinish == false)
            {
                yield return gameTime.WaitForSeconds(animationDealyTime);

            }

            attackFrames++;

            // AXE AND SPINNER LOGIC
            if (attackFrames == colliderFrame)
            {
            

                // At the collider frame, the axe picks one element sound in the order freeze-only,
                // fire (delayed by 0.2 s), electric, then meteor.
                if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
                {

                    // AUDIO IF HAS ELEMENTAL POSSIBILITY
                    if (currentWeaponObject.freezePossibility > 0 && currentWeaponObject.firePossibility == 0)
                    {
                        StartCoroutine(ElementalWeaponSound(currentWeaponObject));
                    }
                    else if (currentWeaponObject.firePossibility > 0)
                    {
                        StartCoroutine(ElementalWeaponSound(currentWeaponObject, 0.2f));
                    }
                    else if (currentWeaponObject.eletricPossibility > 0)
                    {
                        StartCoroutine(ElementalWeaponSound(currentWeaponObject));
                    }
                    else if (currentWeaponObject.meteorWeapon)
                    {
                        StartCoroutine(ElementalWeaponSound(currentWeaponObject));
                    }
                }

                // Axe hits and landing finishes shake the camera and use strong vibration. Sword
                // combo hits only use a light vibration.
                if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe || jumpAttackingFinish == true)
                {

                    PseudoSingleton<CameraSystem>.instance.startShake(8, 5, false);
                    PseudoSingleton<GlobalInputManager>.instance.StrongVibration(myInfo.playerNum, 0.12f);

                }
                else
                {
                    PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
                }



                // you can put the sword sound effects also here in this if;
                // select weaponType of attack collider
                if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Sword)
                {
                    SetSwordAttackCollider(animationDirection);
                }
                else
                {
                    SetAxeAttackCollider(animationDirection);
                }

                // for sword its necessary to flip the collider depending the direction.
                if (fireDirection.x < 0)
                {
                    meeleAttackCollider.offset = new Vector2(meeleAttackCollider.offset.x * -1, meeleAttackCollider.offset.y);
                }

                // Atribute Atack Collider Info.
                SetMeleeAttackColliderDamage(currentWeaponObject);

                // If you hit a wall in the first hits with ElevatedGround blocks in the way. Stop the attack (the axe and the sword)
                RaycastHit2D wallStopCheck = PseudoSingleton<Helpers>.instance.WorldRaycast(transform.position, fireDirection, myPhysics.globalHeight + 1, 1.5f, false, myPhysics.currentElevatedGround);
                // The swing stops only on ElevatedGround that allows sword bounces and has no
                // bamboo, holdable or pillar component. Any other hit, or no hit, lets the swing
                // continue.
                if (wallStopCheck.collider != null)
                {
                    if (wallStopCheck.transform.GetComponent<ElevatedGround>() != null)
                    {
                        if (wallStopCheck.transform.GetComponent<ElevatedGround>().dontBounceSword == false)
                        {
                            if (wallStopCheck.transform.GetComponent<BambooController>() == null && wallStopCheck.transform.GetComponent<HoldableObject>() == null && wallStopCheck.transform.GetComponent<DestructablePillar>() == null)
                            {
                                // Meteor weapons destroy a RockBlock found as the third child of
                                // the struck block, and they mark the scene as interacted with.
                                if (wallStopCheck.transform.childCount >= 3 && wallStopCheck.transform.GetChild(2).GetComponent<RockBlock>() != null)
                                {
                                    if (myInfo.lastHoldWeapon == "MeteorBlade" || myInfo.lastHoldWeapon == "MeteorAxe")
                                    {
                                        LevelController.playerInteractedWithScene = true;
                                        wallStopCheck.transform.GetChild(2).GetComponent<RockBlock>().DestroyBlock(true);
                                    }
                                }

                                // THIS Prevents the ice block atack on only move by first hit
                                if (myInfo.lastHoldWeapon == "MeteorBlade" || myInfo.lastHoldWeapon == "MeteorAxe")
                                {
                                    // A meteor hit pushes an ice block away from the swing,
                                    // opposite the hit normal, unless another ice block is already
                                    // moving.
                                    if (wallStopCheck.transform.GetComponent<PushableObject>() != null && wallStopCheck.transform.GetComponent<PushableObject>().AnotherIceBlockMoving() == false)
                                    {

                                        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.rockBlockDestroy, 0.5f, 1.0f);
                                        wallStopCheck.transform.GetComponent<PushableObject>().pushedByMeteor = true;
                                        wallStopCheck.transform.GetComponent<ElevatedGround>().pushForce = wallStopCheck.normal * (-1);
                                        wallStopCheck.transform.GetComponent<PushableObject>().ApplyDelta();
                                    }
                                }

                                SwordHitWall();
                                // Ends the coroutine at once. The end-of-swing reset below is
                                // skipped, which is why the next call clears jumpAttackingFinish
                                // first.
                                yield break;
                            }
                        }
                    }
                }
            }

            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(myInfo.GetHoldWeapon()).meteorWeapon == true)
            {
                // The meteor shot comes 1 frame after the collider for axes and 2 for swords. It
                // is only fired if nothing was hit yet and the swing is not a landing finish. For
                // example, a sword with its collider at frame 2 fires at frame 4.
                int spawnMeteorShotFrame = 1;

                if(attackingWithAxe == false)
                {
                    spawnMeteorShotFrame = 2;
                }

                if (attackFrames == colliderFrame + spawnMeteorShotFrame && hitSomething == false && jumpAttackingFinish == false)
                {
                    InstantiateMeteorShot(fireDirection);
                }
            }



            if (jumpAttackingFinish == true)
            {
                yield return gameTime.WaitForSeconds(animationDealyTime);
            }


            // When the attack ends. I need create different cases for Sword.
            if (attackFrames >= endingFrame)
            {
                attackingWithAxe = false;
                meeleAttacking = false;

                if (axis != Vector3.zero || ButtonSystem.GetKey(lastMeeleWeaponButton) == true)
                {
                    break;
                }
            }
        }

        if (jumpAttackingFinish == true)
        {
            // -1 makes the next quick sword swing advance to combo step 0.
            jumpAttackingFinish = false;
            comboIndex = -1;
        }

        // After launching a leap, the coroutine exits with jumpAttacking still set. The reset and
        // charge logic below wait for the landing call.
        if (jumpAttacking == true)
        {
            yield break;
        }


        // For every mapped direction except RIGHT and UP_RIGHT, the facing's y is forced to zero
        // or below. For example, a swing in direction UP turns myDirection (0,1) into (0,-1).
        if (animationDirection != AxisDirections.RIGHT && animationDirection != AxisDirections.UP_RIGHT)
        {
            myDirection.y = -Mathf.Abs(myDirection.y);
        }

        meeleAttacking = false;
        myPhysics.delta = Vector2.zero;
        myAnimations.ResetAnimations();

        // Holding the attack button with stamina left goes straight into a charge, with the axe
        // flag set from the weapon class. Otherwise control returns to the regular fire-held
        // check.
        if (ButtonSystem.GetKey(lastMeeleWeaponButton) == true && staminaDrained == false)
        {
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                chargingWithAxe = true;
            }
            else
            {
                chargingWithAxe = false;
            }
            StartCoroutine("MeleeAttackCharge");
            yield break;
        }
        else
        {
            CheckIfFireIsHeldDown();
            yield break;
        }
    }

    /// <summary>
    /// Plays the sound for each element the weapon has, each checked separately. A fire meteor
    /// weapon, for example, plays four sounds. The delay runs on game time.
    /// </summary>
    IEnumerator ElementalWeaponSound(WeaponObject currentWeaponObject, float delay = 0)
    {
        yield return gameTime.WaitForSeconds(delay);
        if (currentWeaponObject.firePossibility > 0)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.flameElemental, 2.4f, 1.3f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.flameThrower, 1.25f, 1f);
        }
        if (currentWeaponObject.meteorWeapon == true)
        {
            // The third argument is randomized, within 0.6 to 0.8 for the first dark sound and 0.5
            // to 0.9 for the second.
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.darkElemental, 0.7f, 0.6f + (UnityEngine.Random.value * 0.2f));
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.darkElemental2, 0.7f, 0.5f + (UnityEngine.Random.value * 0.4f));
        }
        if (currentWeaponObject.freezePossibility > 0)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.iceElemental, 1.7f, 0.8f);
        }
        if (currentWeaponObject.eletricPossibility > 0)
        {
            // Electric axes layer two thunder calls that differ only in their third argument, 0.6
            // and 0.9. Swords play one.
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.thunderElemental, 2f, 0.6f);
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.thunderElemental, 2f, 0.9f);
            }
            else
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.thunderElemental, 1.6f, 0.8f);
            }
        }


    }


    public void InstantiateMeteorShot(Vector3 shotDirection)
    {
    }

    /// <summary>
    /// Stops a blocked swing. It shakes the camera, vibrates the controller, lowers the current
    /// swing sound to 0.4 if that sound is still valid, and plays the wall sound. After
    /// StopAllStatus, it sets delta to the raw fire direction and hands the player to
    /// AttackFailBounceBack with 0.4 and 4.
    /// </summary>
    public void SwordHitWall()
    {
        PseudoSingleton<CameraSystem>.instance.startShake(5, 5, false);
        PseudoSingleton<GlobalInputManager>.instance.StrongVibration(myInfo.playerNum, 0.12f);

        if (lastAttackSound.isValid())
        {
            lastAttackSound.setVolume(0.4f);
        }

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.swordHitWall, 1.2f, 1);
        StopAllStatus();
        myPhysics.delta = fireDirection ;
        myDirection = fireDirection;
        AttackFailBounceBack(myPhysics, 0.4f, 4);
    }

    /// <summary>
    /// Writes damage and element chances into the collider's Atributes and sets how long the
    /// collider stays active. Each damage rule below recomputes from base damage or scales the
    /// current value, so the order of the rules matters.
    /// </summary>
    public void SetMeleeAttackColliderDamage(WeaponObject currentWeaponObject)
    {
        if (meeleAttackColliderDuration == null)
        {
            meeleAttackColliderDuration = meeleAttackCollider.GetComponent<DisableAfter>();
        }


        // Base damage from the player and weapon. Spin and landing rules below overwrite it rather
        // than adding to it.
        meeleAttackCollider.GetComponent<Atributes>().damage = myInfo.CalculatePlayerDamage(currentWeaponObject);

        // Apply bonus modificaitions here:
        if (spinAttacking == true)
        {
            // Spin multiplier is 2.6 for swords and 2.25 for axes, plus 0.7 per SpinChipA, rounded
            // up. For example, base 10 on a sword with two chips gives 10 × (2.6 + 1.4) = 40.
            float finalMD = 2.6f;
            if (currentWeaponObject.meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                finalMD = 2.25f;
            }
            if(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SpinChipA", myInfo.playerNum) > 0)
            {
                meeleAttackCollider.GetComponent<Atributes>().damage = Mathf.CeilToInt(myInfo.CalculatePlayerDamage(currentWeaponObject) * (finalMD + (0.7f * PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SpinChipA", myInfo.playerNum))));
          
            }
            else
            {
                meeleAttackCollider.GetComponent<Atributes>().damage = Mathf.CeilToInt(myInfo.CalculatePlayerDamage(currentWeaponObject) * finalMD);
            }
        }
        if (jumpAttackingFinish == true && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("JumperChip", myInfo.playerNum) > 0)
        {
            // The landing bonus recomputes from base damage, adding 0.5 per JumperChip, so it
            // replaces any spin value instead of stacking with it. For example, base 10 with one
            // chip gives 15.
            meeleAttackCollider.GetComponent<Atributes>().damage = Mathf.CeilToInt(myInfo.CalculatePlayerDamage(currentWeaponObject) * (1 + (0.5f * PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("JumperChip", myInfo.playerNum))));

        }
        if (ridingSpinner == true && spinnerAttacking == true)
        {
            // Spinner attacks double the current value, rounded down, then multiply by 1.33
            // rounded up when the Attack buff is active. For example, 15 becomes 30, then 40.
            meeleAttackCollider.GetComponent<Atributes>().damage = Mathf.FloorToInt(meeleAttackCollider.GetComponent<Atributes>().damage * 2f);
            if (PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Attack, myInfo.playerNum))
            {
                meeleAttackCollider.GetComponent<Atributes>().damage = Mathf.CeilToInt(meeleAttackCollider.GetComponent<Atributes>().damage * 1.33f);
            }
        }
            

        meeleAttackCollider.GetComponent<Atributes>().freezePossibility = currentWeaponObject.freezePossibility;
        meeleAttackCollider.GetComponent<Atributes>().firePossibility = currentWeaponObject.firePossibility;
        meeleAttackCollider.GetComponent<Atributes>().eletricPossibility = currentWeaponObject.eletricPossibility;

        if(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", myInfo.playerNum) > 0)
        {
            // GlitchChip adds 15 to each element chance on top of the weapon's own values.
            meeleAttackCollider.GetComponent<Atributes>().freezePossibility += 15;
            meeleAttackCollider.GetComponent<Atributes>().firePossibility += 15;
            meeleAttackCollider.GetComponent<Atributes>().eletricPossibility += 15;
        }

        // This is needed for some effects that cannot happen for axes, like chaining and poison
        meeleAttackCollider.GetComponent<Atributes>().meleeWeaponClass = currentWeaponObject.meleeWeaponClass;
        // The collider stays on for 0.1 s, or 0.25 s during a spin. While riding the spinner,
        // DisableAfter is turned off, so the collider stays active until other code turns it off.
        meeleAttackColliderDuration.time = 0.1f;
        if (spinAttacking == true)
        {
            meeleAttackColliderDuration.time = 0.25f;
        }
        if (ridingSpinner == true)
        {
            meeleAttackCollider.GetComponent<DisableAfter>().enabled = false;
            
        }
        else
        {
            meeleAttackCollider.GetComponent<DisableAfter>().enabled = true;
        }

        // This is gross, but it was the only way to make my Sword take effect when its on the edge of a elevated gorund.
        meeleAttackCollider.gameObject.SetActive(false);
        meeleAttackCollider.gameObject.SetActive(true);

    }
}
