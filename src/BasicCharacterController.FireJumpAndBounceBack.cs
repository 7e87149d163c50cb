/*
 * Runs the player character's weapon firing, jumping and landing, safe-ground tracking, pause and
 * map popups, the slowed companion mode, and knockback. FireCoroutine reads the two weapon buttons
 * and may switch the held weapon. It then branches to a spinner attack, a sword or shuriken
 * coroutine, or a gun loop that fires while a button is held. ArmRotation turns the arm while
 * attacking is true, and FireReleased restarts WaitAndDisableFire, which can later clear
 * attacking. Landing takes the landing height change and picks a hole fall, a sword follow-up, an
 * instant reset or LandingCoroutine. Bounce methods set myPhysics.delta and tween it back to zero.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using iTween = DG.Tweening.DOTween;
using DG.Tweening;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// Resolves which weapon slot the pressed button selects, then dispatches on the held weapon's
    /// class. Many checks end the coroutine with yield break before anything fires, so a press can
    /// do nothing at all.
    /// </summary>
    IEnumerator FireCoroutine()
    {
        if (ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input))
        {
            // The switch runs when the equipped weapon differs from slot 0's item or from
            // lastHoldWeapon; either mismatch is enough to call HoldWeaponAt.
            if (myInfo.GetCurrentEquippedWeapon() != myInfo.GetWeaponAtIndex(0).itemName || myInfo.GetCurrentEquippedWeapon() != myInfo.lastHoldWeapon)
            {
                // A slot whose item name is the string "Null" ends the whole coroutine, not just
                // the switch.
                if (myInfo.GetWeaponAtIndex(0).itemName == "Null")
                {
                    yield break;
                }
                // A press that ValidWeaponPress rejects also stops here, before the weapon is
                // switched.
                if (!ValidWeaponPress(0))
                {
                    yield break;
                }

                myInfo.HoldWeaponAt(0);
            }
        }

        // This is checked after slot 0, so with both buttons held slot 1 ends up held if its
        // checks pass. If slot 1 is "Null", the coroutine stops even though slot 0 was already
        // switched.
        if (ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input))
        {
            if (myInfo.GetCurrentEquippedWeapon() != myInfo.GetWeaponAtIndex(1).itemName || myInfo.GetCurrentEquippedWeapon() != myInfo.lastHoldWeapon)
            {
                if (myInfo.GetWeaponAtIndex(1).itemName == "Null")
                {
                    yield break;
                }
                if (!ValidWeaponPress(1))
                {
                    yield break;
                }
                myInfo.HoldWeaponAt(1);
            }
        }

        // ArmRotation reads this flag, so it follows the held weapon's name as it stands after any
        // switch.
        myAnimations.hookshotEquipped = myInfo.GetHoldWeapon().Contains("Hookshot");

        // Only melee-class slots record their button, so the last melee button is never
        // overwritten by a gun press.
        if (ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input) && myInfo.GetWeaponAtIndex(0).weaponClass == EquipmentClass.Melee)
        {
            lastMeeleWeaponButton = GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input;
        }

        if (ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input) && myInfo.GetWeaponAtIndex(1).weaponClass == EquipmentClass.Melee)
        {
            lastMeeleWeaponButton = GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input;
        }

        // Looked up once here and used only by the melee branch to test for the shuriken class.
        WeaponObject myWeaponObject = Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon());

        // While riding the spinner, every press becomes SpinnerAttack and nothing else in this
        // coroutine runs.
        if (ridingSpinner)
        {
            SpinnerAttack();
            yield break;
        }

        // A melee attack clears the attacking flag here and is allowed during a dash; any other
        // class is refused while dashing.
        if (myInfo.GetCurrentWeaponClass() == EquipmentClass.Melee)
        {
            attacking = false;
        }
        else if (dashing)
        {
            yield break;
        }

        // On mobile, a gun press while airborne clears attacking and stops without firing.
        if (!myPhysics.grounded && GlobalGameManager.instance.mobile && myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun)
        {
            attacking = false;
            yield break;
        }

        UpdateFireDirection();

        // Reset on every press and set only when dashing while myInfo.canJump is false.
        forceJumpAttack = false;

        if (dashing && !myInfo.canJump)
        {
           forceJumpAttack = true;
        }

        // Read again because the weapon may have changed above. An empty, null or "Null" name
        // stops the coroutine.
        string currentHoldWeapon = myInfo.GetHoldWeapon();

        if (String.IsNullOrEmpty(currentHoldWeapon))
        {
            yield break;
        }

        if (currentHoldWeapon == "Null")
        {
            yield break;
        }

        // For a grounded melee attack with Zsize below 1 and no jump attack in progress, delta and
        // axis are aimed along fireDirection at the character's speed. Status effects are cleared
        // only if stamina is not drained.
        if (myPhysics.grounded && myInfo.GetCurrentWeaponClass() == EquipmentClass.Melee && !ridingSpinner)
        {
            if (myPhysics.Zsize < 1 && !jumpAttacking && !jumpAttackingFinish)
            {
                myPhysics.delta = fireDirection * speed;
                axis = myPhysics.delta;
            }

            if (!staminaDrained)
            {
                StopAllStatus();
            }
        }

        // With drained stamina this branch is skipped. Control falls through to EndGuard and the
        // gun check, which fails for melee, so the press ends without an attack.
        if (myInfo.GetCurrentWeaponClass() == EquipmentClass.Melee && !staminaDrained)
        {
            // The shuriken branch always returns, so a shuriken weapon never reaches
            // SwordCoroutine. A throw needs the character grounded and CanThrowShuriken; otherwise
            // a grounded press that passes CanFire only resets animations.
            if (myWeaponObject.meleeWeaponClass == MeleeWeaponClass.Shuriken)
            {
                if (!staminaDrained && CanThrowShuriken() && myPhysics.grounded)
                {
                    // Only one sword or shuriken coroutine runs at a time. The previous one is
                    // stopped before its handle is replaced.
                    if (currentSwordCoroutine != null)
                    {
                        StopCoroutine(currentSwordCoroutine);
                    }
                    currentSwordCoroutine = StartCoroutine(ShurikenCoroutine());
                    lastTimePressedShuriken = Time.time;
                }
                else if (myPhysics.grounded && CanFire())
                {
                    myAnimations.ResetAnimations();
                }

                yield break;
            }

            if (currentSwordCoroutine != null)
            {
                StopCoroutine(currentSwordCoroutine);
            }
            currentSwordCoroutine = StartCoroutine(SwordCoroutine());
            yield break;
        }

        // Reached only by non-melee weapons; the guard is ended before the gun check.
        EndGuard(false);

        // The gun loop repeats while the character is grounded, or climbing outside a climbing
        // transition and climb-down animation. When neither holds, the loop exits and attacking
        // keeps its current value.
        if (myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun && !healing && !ridingSpinner)
        {
            while (myPhysics.grounded || (climbing && !climbingTransition && !ClimbingDownAnimation()))
            {
                // Releasing both weapon buttons ends the loop.
                if (!ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input) && !ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input))
                {
                    yield break;
                }

                // For a hookshot, the slot is re-resolved on every pass, so pressing the other
                // button mid-loop can switch weapons. A switch to a non-hookshot weapon ends the
                // loop.
                if (myInfo.GetHoldWeapon().Contains("Hookshot"))
                {
                    if (ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input))
                    {
                        if (myInfo.GetCurrentEquippedWeapon() != myInfo.GetWeaponAtIndex(0).itemName || myInfo.GetCurrentEquippedWeapon() != myInfo.lastHoldWeapon)
                        {
                            if (myInfo.GetWeaponAtIndex(0).itemName == "Null")
                            {
                                yield break;
                            }
                            
                            myInfo.HoldWeaponAt(0);
                        }
                    }

                    if (ButtonSystem.GetKey(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input))
                    {
                        if (myInfo.GetCurrentEquippedWeapon() != myInfo.GetWeaponAtIndex(1).itemName || myInfo.GetCurrentEquippedWeapon() != myInfo.lastHoldWeapon)
                        {
                            if (myInfo.GetWeaponAtIndex(1).itemName == "Null")
                            {
                                yield break;
                            }

                            myInfo.HoldWeaponAt(1);
                        }
                    }

                    if (!myInfo.GetHoldWeapon().Contains("Hookshot"))
                    {
                        yield break;
                    }

                    // While climbing, only "Hookshot2" may keep firing; any other hookshot clears
                    // attacking and stops.
                    if (climbing && myInfo.GetHoldWeapon() != "Hookshot2")
                    {
                        attacking = false;
                        yield break;
                    }
                }

                // attacking set to true keeps ArmRotation's loop alive. On mobile,
                // FireCoroutineFix is stopped and restarted by name so only one instance runs.
                attacking = true;
                afterJump = false;
                StartCoroutine("ArmRotation");
                myAnimations.ResetAnimations();
                if (GlobalGameManager.instance.mobile)
                {
                    StopCoroutine("FireCoroutineFix");
                    StartCoroutine("FireCoroutineFix");
                }

                // The cursor animates when there is side-axis aim input or the player's input type
                // is keyboard.
                if (MouseController.instance.playerAimInterface[myInfo.playerNum].currentSideAxis != Vector3.zero || GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
                {
                    MouseController.instance.playerAimInterface[myInfo.playerNum].AnimateCursor();
                }

                // Rate gate: a shot needs Time.time past lastGunFireTime plus half of
                // miscVariables[0].value. For example, a value of 0.4 allows one shot every 0.2
                // seconds; other passes only yield a frame.
                if (Time.time > lastGunFireTime + Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).miscVariables[0].value * 0.5f)
                {
                    UpdateFireDirection();
                    // Sprite indices drop to 0 only when this player has bullets for the held
                    // weapon or freeze guns may be used without limit. ArmRotation sets them to 3.
                    if (Helpers.instance.GetEquipmentData(myInfo.GetHoldWeapon()).currentBullets[myInfo.playerNum] > 0 || CanUseFreezeGunsInfinitly())
                    {
                        myAnimations.currentUpperBodySpriteIndex = 0;
                        myAnimations.armSpriteIndex = 0;
                    }

                    // A weapon whose name contains "magnet", in any case, holds magnets active for
                    // 0.3 s of game time instead of running GunFireCoroutine. The loop waits for
                    // either one before its next pass.
                    if (Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).itemName.ToLower().Contains("magnet"))
                    {
                        ActivateMagnets();
                        yield return gameTime.WaitForSeconds(0.3f);
                        DisableMagnets();
                    }
                    else
                    {
                        yield return StartCoroutine(GunFireCoroutine());
                    }
                }
                // Yielding one frame keeps the loop to at most one pass per frame.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Sets the upper-body and arm sprite indices to 3, then refreshes fireDirection each frame
    /// while attacking is true. The arm pivot rotates only with a hookshot equipped and no hookshot
    /// firing or movement. The angle is atan2 in degrees: fireDirection (0,1) gives 90, and (-1,0)
    /// gives 180.
    /// </summary>
    IEnumerator ArmRotation()
    {
        myAnimations.currentUpperBodySpriteIndex = 3;
        myAnimations.armSpriteIndex = 3;

        while (attacking)
        {
            if (!hookshotFiring && !hookshotMovement)
            {
                UpdateFireDirection();
                float ang = Mathf.Atan2(fireDirection.y, fireDirection.x) * Mathf.Rad2Deg;

                if (myAnimations.hookshotEquipped)
                {
                    myAnimations.armPivot.eulerAngles = Vector3.forward * ang;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Ignored during melee or spin attacks. Otherwise it records the unscaled release time and,
    /// only if a released button's slot holds a gun, restarts WaitAndDisableFire so its timer
    /// starts over.
    /// </summary>
    public virtual void FireReleased()
    {
        if (meeleAttacking || spinAttacking)
        {
            return;
        }
        lastTimeFired = Time.unscaledTime;
        if (((ButtonSystem.GetKeyUp(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input) && myInfo.GetWeaponAtIndex(0).weaponClass == EquipmentClass.Gun) 
            ||(ButtonSystem.GetKeyUp(GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input) && myInfo.GetWeaponAtIndex(1).weaponClass == EquipmentClass.Gun)))
        {
            StopCoroutine("WaitAndDisableFire");
            StartCoroutine("WaitAndDisableFire");
        }
    }

    /// <summary>
    /// After 0.1 s it disables magnets, then waits 6 s, plus 99 s more if a hookshot is equipped at
    /// that moment. It then waits in 0.1 s steps until hookshot firing and movement end. Only then,
    /// if still attacking, does it stop FireCoroutine and clear attacking.
    /// </summary>
    IEnumerator WaitAndDisableFire()
    {
        yield return gameTime.WaitForSeconds(0.1f);
        DisableMagnets();
        yield return gameTime.WaitForSeconds(6);
        if (myAnimations.hookshotEquipped)
        {
            yield return gameTime.WaitForSeconds(99);
        }
        while (hookshotFiring || hookshotMovement)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        if (attacking)
        {
            Debug.Log("Parou aqui");
            StopCoroutine("FireCoroutine");
            attacking = false;
        }
    }

    /// <summary>
    /// A jump is refused while holding an object, healing, hit, dead or in a melee attack. It
    /// starts only from height 0 when not landing, jumping or stamina-drained. It costs 4 stamina
    /// while running and 6 otherwise.
    /// </summary>
    public virtual void Jump()
    {
        if (holdingObject || healing || gotHit || dead || meeleAttacking)
        {
            return;
        }
        if (myPhysics.height == 0 && !landing && !staminaDrained && !jumping)
        {
            StopAllStatus();
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics, false);
            }

            myAnimations.hookshotEquipped = false;

            // The hookshot flag and attacking are cleared and any landing coroutine is stopped, so
            // a jump cancels firing and a pending landing.
            attacking = false;
            if (landingCoroutineInst != null)
            {
                StopCoroutine(landingCoroutineInst);
            }
            jumping = true;
            if (running)
            {
                DrainStamina(4);
            }
            else
            {
                DrainStamina(6);
            }

            // Leftward facing is shown by flipping the sprite, then myDirection.x is made positive
            // for good. For example, (-1,1) flips the sprite and the jump animation is chosen from
            // (1,1).
            myAnimations.myAnimator.SetFlipX(myDirection.x < 0);
            myDirection.x = Mathf.Abs(myDirection.x);
            myAnimations.StopAllCoroutines();
            myAnimations.PlayAnimation("Jump" + Helpers.Get8AxisDirection(myDirection), -1, 0, 1f, false, true);
            // The jump starts by setting heightDelta to jumpHeight.
            myPhysics.heightDelta = jumpHeight;
        }
    }

    /// <summary>
    /// The flags cleared first reset on every call, even when one of the early returns below
    /// follows.
    /// </summary>
    public void Landing(float heightDelta)
    {
        justJumped = false;
        recoveringFromFall = false;
        smallJump = false;
        justLeftJetpack = false;
        coyoteJumping = false;
        wallJumping = false;
        characterCutscene = false;
        numberOfWaterSkips = 0;
        // Ground counts as solid when there is no elevated ground, or it is neither deep water nor
        // a hole. Only on solid ground do hookshot movement, hookshot climbing or climbing end the
        // call, so falling into water or a hole still goes on.
        if ((myPhysics.currentElevatedGround == null || (!myPhysics.currentElevatedGround.deepWater && !myPhysics.currentElevatedGround.hole)))
        {
            if (hookshotMovement || hookshotClimbing || climbing)
            {
                return;
            }
        }

        // While riding the spinner, only a landing on deep water or a hole stops the ride and
        // continues; any other landing returns.
        if (ridingSpinner)
        {
            if (myPhysics.currentElevatedGround != null) 
            {
                if (myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.hole) {
                    StopRidingSpinner();
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }
        climbingQuit = false;
        if (climbingTransition)
        {
            climbingTransition = false;
            AudioController.Play(GlobalGameManager.instance.gameSounds.playerLandingSound);
        }

        // Same solid-ground test: a death animation, an ongoing landing or spikes end the call,
        // but over a hole or water they do not.
        if ((myPhysics.currentElevatedGround == null || (!myPhysics.currentElevatedGround.deepWater && !myPhysics.currentElevatedGround.hole)))
        {
            if (deathAnimation || landing || spiked)
            {
                return;
            }
        }

        // A dead player already falling into a hole finishes here. Height is reset, all coroutines
        // stop, the player is made visible, the default time scale is restored and PlayerDeath
        // starts.
        if (dead && fallingIntoHole)
        {
            myPhysics.heightDelta = 0;
            StopAllStatus();
            StopAllCoroutines();
            MakePlayerVisible();
            AudioController.Play(GlobalGameManager.instance.gameSounds.playerLandingSound);
            Time.timeScale = gameTime.instance.defaultTimeScale;
            fallingIntoHole = false;
            StartCoroutine("PlayerDeath");
            return;
        }

        fallingIntoHole = false;
        if (landingCoroutineInst != null)
        {
            StopCoroutine(landingCoroutineInst);
        }

        // Holes, deep water and spikes start FallIntoHole for a living player. All coroutines are
        // stopped first, and the player is hidden only for deep water.
        if (myPhysics.currentElevatedGround != null)
        {
            if (myPhysics.currentElevatedGround.hole || myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.spikes)
            {
                if (!dead && myInfo.currentLife > 0)
                {
                    if (holdingObject)
                    {
                        // The throw speed grows with current speed: a delta magnitude of 10 gives
                        // 14 + 4 = 18.
                        myHoldingObject.ThrownAt(myDirection, 14 + myPhysics.delta.magnitude * 0.4f);
                    }

                    if (jumpAttacking && myPhysics.currentElevatedGround.deepWater && MapManager.instance.playerRoom.areaName == "Aquarium")
                    {
                        if (currentSwordCoroutine != null)
                        {
                            StopCoroutine(currentSwordCoroutine);
                        }
                        currentSwordCoroutine = StartCoroutine(SwordCoroutine());
                    }

                    myPhysics.heightDelta = 0;
                    StopAllStatus();
                    StopAllCoroutines();
                    if (myPhysics.currentElevatedGround.deepWater)
                    {
                        MakePlayerInvisible();
                    }
                    // The handle is kept so a later Landing or Jump can stop this fall.
                    landingCoroutineInst = StartCoroutine(FallIntoHole());
                    return;
                }
            }
        }

        // Landing on ground that carries a BambooController calls its GotHit with this character's
        // transform.
        if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.GetComponent<BambooController>() != null) {
            myPhysics.currentElevatedGround.GetComponent<BambooController>().GotHit(transform);

        }

        // A jump attack that lands hands off to a fresh SwordCoroutine and skips the smoke and
        // landing reset.
        if (jumpAttacking)
        {
            if (currentSwordCoroutine != null)
            {
                StopCoroutine(currentSwordCoroutine);
            }

            currentSwordCoroutine = StartCoroutine(SwordCoroutine());
            return;
        }

        // Two pooled smoke puffs are shifted 0.65 left and right and 0.15 down from where the pool
        // places them.
        ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, true).myTransform.position += Vector3.right * 0.65f + Vector3.up * -0.15f;
        ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, myPhysics, true, true).myTransform.position += Vector3.right * -0.65f + Vector3.up * -0.15f;
        
        if (dashing || dead)
        {
            return;
        }

        if (gotHit || meeleAttacking || bouncingBack)
        {
            return;
        }

        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics, false);
        }

        if (deltaTween != null)
        {
            deltaTween.Kill();
        }

        if (dashing)
        {
            return;
        }

        // A light landing resets at once: |heightDelta| under 12, not jumping, not holding or
        // carrying, or just off the spinner. Because Jump sets jumping, a normal jump always goes
        // to LandingCoroutine unless justLeftSpinner is set; a -8 step-off resets at once.
        if ((Mathf.Abs(heightDelta) < 12 && !jumping && !holdingObject && !carryingRaquel) || justLeftSpinner)
        {
            myPhysics.heightDelta = 0;
            jumping = false;
            landing = false;
            if (!healing)
            {
                myAnimations.ResetAnimations();
            }
        }
        else
        {
            landingCoroutineInst = StartCoroutine(LandingCoroutine(heightDelta));
        }
    }

    /// <summary>
    /// Clears jumping and attacking and sets landing for the lockout below. The landing animation
    /// plays only when nothing is held or carried.
    /// </summary>
    IEnumerator LandingCoroutine(float heightDelta)
    {
        climbingDash = false;
        jumping = false;
        landing = true;
        attacking = false;
        myAnimations.StopAllCoroutines();

        // Within the first second after scene load, movement is not zeroed, and later no sound
        // plays and there is no wait.
        if (gameTime.timeSinceSceneLoad > 1)
        {
            axis = new Vector3(0, 0, 0);
            myPhysics.delta = new Vector3(0, 0, 0);
        }
        if (!holdingObject && !carryingRaquel)
        {
            if (myDirection.x < 0)
            {
                myAnimations.myAnimator.SetFlipX(true);
            }
            else
            {
                myAnimations.myAnimator.SetFlipX(false);
            }

            // The direction is copied and restored so only the animation name uses the positive x.
            Vector3 tempDir = myDirection;
            myDirection.x = Mathf.Abs(myDirection.x);
            myAnimations.PlayAnimation("Landing" + Helpers.Get8AxisDirection(myDirection), 1, 0, 1f, false, false);
            myDirection = tempDir;
        }

        justLeftSpinner = false;
        jumpedWhileRiddingSpinner = false;
        GlobalInputManager.instance.NormalVibration(myInfo.playerNum, 0.08f);

        if (gameTime.timeSinceSceneLoad > 1)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.playerLandingSound);
            // A drop with |heightDelta| above 20 keeps landing set for 0.4 s; smaller drops keep
            // it for 0.2 s.
            if (Mathf.Abs(heightDelta) > 20)
            {
                yield return gameTime.WaitForSeconds(0.4f);
            }
            else
            {
                yield return gameTime.WaitForSeconds(0.2f);
            }
        }
        landing = false;
        // One frame passes after landing clears; animations are then reset unless a melee attack
        // has started.
        yield return null;
        if (!meeleAttacking)
        {
            myAnimations.ResetAnimations();
        }
    }

    /// <summary>
    /// Saves the current position and global height as safePosition and safeHeight. Points over
    /// holes or water are rejected except in the listed areas, room or the factory exterior. A
    /// point inside a wall is rejected unless forced. The highest ground must not be a hole unless
    /// forced, and globalHeight must be at least 0.
    /// </summary>
    public void RegisterSafeGround(bool force = false)
    {
        if (Helpers.instance.OverlapHoleOrWater(myPhysics.myTransform.position) && MapManager.instance.playerRoom.areaName != "Museum" && MapManager.instance.playerRoom.areaName != "Aquarium" && MapManager.instance.playerRoom.areaName != "SuburbsRails" && MapManager.instance.playerRoom.sceneName != "SuburbsFillRoom2" && !iAmAtFactoryExterior)
        {
            return;
        }

        if (CenterPointInsideWall() && !force)
        {
            return;
        }

        if (force || HighestGroundIsNotHole(myPhysics.myTransform.position))
        {
            if (myPhysics.globalHeight >= 0)
            {
                safeHeight = myPhysics.globalHeight;

                // previousSafePosition moves only when it is unset or more than 3 units from the
                // old safe spot, so it lags behind. For example, with safe at (5,0) and previous
                // at (1,0), the distance is 4, so previous becomes (5,0) before safe moves on.
                if (Vector3.Distance(safePosition, previousSafePosition) > 3f || previousSafePosition == Vector3.zero)
                {
                    previousSafePosition = safePosition;
                }

                safePosition = myPhysics.myTransform.position;
            }
        }
    }

    /// <summary>
    /// Takes the highest global ground position among the non-movable ElevatedGround colliders at
    /// the point, starting from -9999.
    /// </summary>
    public bool HighestGroundIsNotHole(Vector3 pos)
    {
        Collider2D[] stuffFound = Physics2D.OverlapPointAll(pos, 256);
        float highestGround = -9999;
        bool foundElevatedGround = false;
        foreach (Collider2D col in stuffFound)
        {
            if (col.GetComponent<ElevatedGround>() != null)
            {
                foundElevatedGround = true;
                if (!col.GetComponent<ElevatedGround>().movableGround && col.GetComponent<ElevatedGround>().GetGlobalGroundPosition() > highestGround)
                {
                    highestGround = col.GetComponent<ElevatedGround>().GetGlobalGroundPosition();
                }
            }
        }
        // No ElevatedGround at all counts as not a hole.
        if (!foundElevatedGround)
        {
            return true;
        }
        // If every ElevatedGround found is movable, highestGround stays -9999 and the result is
        // false.
        if (highestGround >= 0)
        {
            return true;
        }
        return false;
    }

    public virtual void JumpReleased()
    {
    }

    /// <summary>
    /// Ignored within 0.5 s unscaled after lastTimeInCutscene. During companion time a pause press
    /// only exits that mode. The pause popup opens only when no popup is open, after
    /// TButtonNavigation.myPlayer is set to this player.
    /// </summary>
    public virtual void PausePressed()
    {
        if (Time.unscaledTime < lastTimeInCutscene + 0.5f)
        {
            return;
        }

        if (companionTime)
        {
            ExitCompanionTime();
            return;
        }

        if (PopupManager.instance.currentPopups.Count == 0)
        {
                TButtonNavigation.myPlayer = myInfo.playerNum;
                PopupManager.instance.AddPopup(PopupManager.instance.pausePopup, gameObject);
        }
    }

    /// <summary>
    /// Blocked in "FlashbackRoom"; the map opens only in the main story game type with no popup
    /// open.
    /// </summary>
    public virtual void MapPressed()
    {
        if (MapManager.instance.playerRoom != null && MapManager.instance.playerRoom.sceneName == "FlashbackRoom")
        {
            return;
        }

        if (PopupManager.instance.currentPopups.Count == 0 && Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            TButtonNavigation.myPlayer = myInfo.playerNum;
            PopupManager.instance.AddPopup(PopupManager.instance.mapPopup, gameObject);
        }
    }

    /// <summary>
    /// Scales timeScale to 0.05 and fixedDeltaTime by the same factor, and ExitCompanionTime
    /// divides it back. The companionTime guard stops repeated calls from compounding, so 0.02 goes
    /// to 0.001 and back to 0.02.
    /// </summary>
    public void ActivateCompanionCharacter(int index)
    {
        if (gotHit || bouncingBack || companionTime)
        {
            return;
        }
        companionActivationTime = Time.unscaledTime;
        Time.timeScale = 0.05f;
        Time.fixedDeltaTime *= 0.05f;
        MobileControllersManager.instance.HideMobileControllers();
        currentActiveCompanion = index;
        companionTime = true;
    }

    /// <summary>
    /// Input within 0.1 s unscaled of activation is ignored. Otherwise it closes the popup and
    /// places a pooled particle at the input position.
    /// </summary>
    public void CompanionInputRecieved(Vector3 companionInputPosition)
    {
        if (!companionTime)
        {
            return;
        }

        if (Time.unscaledTime - companionActivationTime < 0.1f)
        {
            return;
        }

        PopupManager.instance.ClosePopup();

        Transform particle = companionClickPool.activateObject().transform;
        particle.position = companionInputPosition;
        particle.gameObject.SetActive(true);
    }

    /// <summary>
    /// timeScale goes back to the default, not to whatever it was before companion time started.
    /// </summary>
    public void ExitCompanionTime()
    {
        if (companionTime)
        {
            PopupManager.instance.ResetPopupList();
            MobileControllersManager.instance.ShowMobileControllers();
            CameraSystem.instance.scriptedMovement = false;
            Time.timeScale = gameTime.instance.defaultTimeScale;
            Time.fixedDeltaTime /= 0.05f;
            companionTime = false;
        }
    }

    /// <summary>
    /// Skipped while already bouncing, falling into a hole or in a cutscene; on the spinner it
    /// becomes SpinnerAttackFail. bouncingBack is set before the coroutine starts, which passes
    /// playerIsRecievingAttack as false.
    /// </summary>
    public virtual void AttackBounceBack(SortingObject bounceBackOrigin, float strength = 25, float time = 0.3f)
    {
        if (bouncingBack || fallingIntoHole)
        {
            return;
        }

        if (PlayerInfo.cutscene)
        {
            return;
        }

        if (ridingSpinner)
        {
            SpinnerAttackFail(bounceBackOrigin);
            return;
        }

        bouncingBack = true;
        if (currentBounceBackCoroutine != null)
        {
            StopCoroutine(currentBounceBackCoroutine);
        }
        currentBounceBackCoroutine = StartCoroutine(BounceBackCoroutine(bounceBackOrigin, strength, time, false));
    }

    /// <summary>
    /// Sets an initial knockback delta, then eases delta to zero over time with OutSine.
    /// bouncingBack clears once that time has passed.
    /// </summary>
    public IEnumerator BounceBackCoroutine(SortingObject bounceBackOrigin, float strength = 25, float time = 0.3f, bool playerIsRecievingAttack = true)
    {
        if (PlayerInfo.cutscene)
        {
            yield break;
        }

        GetBounceDeltaFrom(bounceBackOrigin, strength, playerIsRecievingAttack);

        // Any running delta tween is killed so two tweens never write delta at once.
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }

        deltaTween = iTween.To(() => myPhysics.delta, x => myPhysics.delta = x, new Vector3(0, 0, 0), time).SetEase(Ease.OutSine);

        yield return gameTime.WaitForSeconds(time);
        bouncingBack = false;
    }

    /// <summary>
    /// Picks the knockback direction from the first matching source. A grounded or HopSpider enemy
    /// moving while attacking or clashable pushes along its delta. An attacking CrabBossClaw pushes
    /// along its last attack direction. A Move component pushes along its movement. Otherwise it
    /// reverses own delta when the origin is an enemy, or reverses facing when the origin is this
    /// character's physics. usingSpinner skips straight to the fallback.
    /// </summary>
    void GetBounceDeltaFrom(SortingObject bounceBackOrigin, float strength, bool playerIsRecievingAttack = true, bool usingSpinner = false)
    {
        TopdownPhysics bouncePhysics = bounceBackOrigin.GetComponent<TopdownPhysics>();
        EnemyController bounceEnemy = bounceBackOrigin.GetComponent<EnemyController>();

        if (!usingSpinner)
        {
            if (playerIsRecievingAttack && bouncePhysics != null && bouncePhysics.delta != Vector3.zero && bounceEnemy != null)
            {
                if (bounceEnemy.myPhysics.grounded || bounceEnemy.GetComponent<HopSpiderEnemy>() != null)
                {
                    if (bounceEnemy.attacking || bounceEnemy.myHitBox.clashable)
                    {
                        Debug.Log("Getting delta from enemy");
                        myPhysics.delta = bounceEnemy.myPhysics.delta.normalized;
                        myPhysics.delta *= strength;
                        myPhysics.delta.z = 0;
                        return;
                    }
                }
            }

            if (bounceBackOrigin.GetComponent<CrabBossClaw>() != null && bounceBackOrigin.GetComponent<CrabBossClaw>().duringAttack)
            {
                Debug.Log("Pegou delta do crab boss claw");
                myPhysics.delta = bounceBackOrigin.GetComponent<CrabBossClaw>().lastAttackDirection.normalized * strength;
                myPhysics.delta.z = 0;
                return;
            }

            if (playerIsRecievingAttack && bounceBackOrigin.GetComponent<Move>() != null)
            {
                Debug.Log("move???");
                myPhysics.delta = bounceBackOrigin.GetComponent<Move>().movement.normalized * strength;
                myPhysics.delta.z = 0;
                return;
            }

            if (myPhysics.delta != Vector3.zero && bounceEnemy != null)
            {
                myPhysics.delta = -myPhysics.delta.normalized * strength;
                myPhysics.delta.z = 0;
                return;
            }

            if (bounceBackOrigin == myPhysics)
            {
                myPhysics.delta = -myDirection.normalized * strength;
                myPhysics.delta.z = 0;
                return;
            }
        }

        // The origin's dependencies are set up when its myTransform is unset, before its position
        // is read.
        if (bounceBackOrigin.myTransform == null)
        {
            bounceBackOrigin.SetDependencies();
        }

        // The fallback pushes away from the origin, with z taken from myTransform. An origin at
        // (2,0) with the player at (0,0) and strength 25 gives a delta of (-25,0,0).
        Vector3 tPos = bounceBackOrigin.myTransform.position;
        tPos.z = myTransform.position.z;
        myPhysics.delta = (tPos - transform.position);
        myPhysics.delta = -myPhysics.delta.normalized * strength;
        return;
    }

    /// <summary>
    /// Refused during an attack fail, a hole fall, a spin attack, being hit or a jump attack.
    /// Unlike AttackBounceBack it does not check bouncingBack, so it can replace a running bounce.
    /// It sets both bouncingBack and attackFail and records lastAttackFailTime.
    /// </summary>
    public virtual void AttackFailBounceBack(SortingObject bounceBackOrigin, float duration = 1, float strength = 4, bool slowDown = true, bool affectedBySteadyChip = false)
    {
        Debug.Log("Character attack fail " + Time.time);
        if (attackFail || fallingIntoHole || spinAttacking || gotHit || jumpAttackingFinish || jumpAttacking)
        {
            return;
        }

        if (ridingSpinner)
        {
            SpinnerAttackFail(bounceBackOrigin);
            return;
        }

        GlobalInputManager.instance.NormalVibration(myInfo.playerNum, 0.08f);
        StopAllStatus();
        lastAttackFailTime = Time.time;
        bouncingBack = true;
        attackFail = true;
        if (currentBounceBackCoroutine != null)
        {
            StopCoroutine(currentBounceBackCoroutine);
        }
        currentBounceBackCoroutine = StartCoroutine(AttackFailBounceBackCoroutine(bounceBackOrigin, duration, strength, slowDown, affectedBySteadyChip));
    }
}
