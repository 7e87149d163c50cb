/*
 * Runs the character's jump-and-dash, landing, fire-button handling, spinner riding and a ground
 * probe, all through shared controller state such as axis, myDirection, running, dashing,
 * wallKicked and the myPhysics delta, heightDelta and gravity fields. DashCoroutine reads input
 * once, picks speed and direction, holds briefly before launch, then steers each frame until
 * grounded, catching wall grabs that become kicks or short climbs. On landing it either hands off
 * to RollFinish or keeps the run going. StartRidingSpinner turns the melee collider into a
 * standing hitbox and starts RidingSpinnerCoroutine, which syncs particles and audio parameters
 * until ridingSpinner is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using XInputDotNetPure;
using DG.Tweening;
using UnityEngine;
using FMODUnity;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// A nonzero impulseStrength forces an upward launch: the stick is ignored, heightDelta takes
    /// impulseStrength, no stamina is drained, running does not lower gravity and air speed is
    /// scaled by 1.25.
    /// </summary>
    IEnumerator DashCoroutine(float impulseStrength = 0f)
    {
        // Holds the wall grabbed for a small jump, so later frames can damp speed on narrow walls
        // or drop sideways drift against a moving ice platform.
        ElevatedGround currentWall = null;
        //Dash setup

        float extraDashSpeed = 15f * 0.75f;
        if(running)
        {
            extraDashSpeed = 15f * 1.05f;
        }
        if (staminaDrained)
        {
            extraDashSpeed = 15f * 0.30f;
        }

        dashing = true;
        // Zsize shrinks for the dash and goes back to 1.5 on the running-landing path or in
        // RollFinish.
        myPhysics.Zsize = .5f;

        // Keyboard profiles and locked movement read the two axes separately, while other profiles
        // use GetAxis as one vector.
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).lockedMovement || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
        {
            axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
            axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
        }
        else
        {
            axis = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).GetAxis();
        }

        Vector3 icePlatformMovement = Vector3.zero;
        // Ice drift is sampled once at launch, only when standing on elevated ground that has
        // IcePlatformMovement and the stick leans past 0.3 horizontally. The sign is flipped in a
        // flipped room, and the result is added to the steering target every frame.
        if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.GetComponent<IcePlatformMovement>() != null && Mathf.Abs(axis.x) > 0.3f)
        {
            if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
            {
                icePlatformMovement -= myPhysics.currentElevatedGround.GetComponent<IcePlatformMovement>().speed;
            }
            else
            {
                icePlatformMovement += myPhysics.currentElevatedGround.GetComponent<IcePlatformMovement>().speed;
            }
        }

        // Normalizing makes straight and diagonal input equal in length; a zero vector stays zero.
        axis = axis.normalized;

        // A climbing dash with no input goes straight up. Mostly-up input (y > 0.7) drops x, and
        // clearly-down input (y < -0.5) quits climbing and ends the coroutine. Anything else
        // becomes sideways: (0.9, -0.44) keeps x and zeroes y, while (0.8, -0.6) quits.
        if(climbingDash)
        {
            if(axis == Vector3.zero)
            {
                axis.y = 1f;
            }
            if(axis.y > 0.7f)
            {
                axis.x = 0f;
            }
            else
            {
                if (axis.y < -0.5f)
                {
                    StopAllStatus(true, true, true, true);
                    CancelClimbing();
                    climbingQuit = true;
                    yield break;
                }
                else
                {
                    axis.y = 0f;
                }
            }
        }

        if(impulseStrength != 0)
        {
            axis = Vector3.zero;
        }

        //Idle wall kicks imply restart of combo
        if (!upwardAttack && myPhysics.height != 0)
        {
            // A stationary wall kick (wallKicked with zero delta) keeps dashIndex; any other
            // airborne non-upward dash pushes it up by 999.
            if (!wallKicked || myPhysics.delta != Vector3.zero)
            {
                dashIndex += 999;
            }
        }

        // Both directions are snapped to eight directions, so the wall-jump test below can compare
        // exact opposites, such as facing right into a wall and pushing left.
        var joystickDirection = Helpers.AxisDirectionToVector3(Helpers.Get8AxisDirection(axis.normalized));
        var myDirectionInCardinalAxis = Helpers.AxisDirectionToVector3(Helpers.Get8AxisDirection(myDirection.normalized));

        if(axis != Vector3.zero)
        {
            // myDirection keeps the last nonzero input, so a neutral stick keeps the old facing.
            myDirection = axis;
        }

        var myDirectionToAnimation = myDirection.normalized;
        // x is made positive so only right-facing animation variants are named; left is handled
        // through SetFlipX.
        myDirectionToAnimation.x = Mathf.Abs(myDirectionToAnimation.x);

        //Walljump only cases
        if (axis != Vector3.zero && !upwardAttack)
        {
            if (wallKicked)
            {
                // A wall jump needs the character to be stationary on the wall with the stick
                // pointing away from the facing, and it costs 6 stamina. Any other direction while
                // wall-kicked resets animations and status and ends the dash.
                if (myPhysics.delta == Vector3.zero && joystickDirection == -myDirectionInCardinalAxis)
                {
                    PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
                    myAnimations.PlayAnimation("WallJump" + PseudoSingleton<Helpers>.instance.Get4AxisDirection(myDirectionToAnimation).ToString());
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerWallGrabSound);
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerWallJumpSound);
                    wallJumping = true;
                    DrainStamina(6f);
                }
                else
                {
                    myAnimations.ResetAnimations();
                    StopAllStatus(true, true, true, true);
                    yield break;
                }
            }
            else
            {
                JumpVibration();
                // A directional roll started in the air sets dashIndex to 9999.
                if (!myPhysics.grounded)
                {
                    dashIndex = 9999;
                }
                myAnimations.PlayAnimation("Rolling" + Helpers.Get8AxisDirection(myDirectionToAnimation).ToString());
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerJumpSound);
                wallJumping = false;
            }
        }

        // No input outside a climbing dash plays the straight upward jump.
        if (axis == Vector3.zero && !climbingDash)
        {
            JumpVibration();
            myAnimations.PlayAnimation("JumpUpward");
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerJumpSound);
        }
            
        wallKicked = false;

        if (!PlayerInfo.cutscene)
        {
            if (axis != Vector3.zero)
            {
                myPhysics.delta = myDirection.normalized * extraDashSpeed;
            }
        }

        if (axis != Vector3.zero)
        {
            if (axis.x < 0f)
            {
                myAnimations.myAnimator.SetFlipX(true);
            }
            else
            {
                myAnimations.myAnimator.SetFlipX(false);
            }
        }

        upwardDash = false;
        // Horizontal velocity is cleared for the wind-up pause below; the dash velocity is set
        // after the wait.
        myPhysics.delta = Vector3.zero;

        var wasClimbingDash = climbingDash;

        // In the air, vertical motion is frozen for 0.1 s with climbingDash turned off, then the
        // launch uses 1.05× jumpHeight and the flag is restored. From the ground the pause is 0.05
        // s and the launch uses plain jumpHeight.
        if (myPhysics.height != 0)
        {
            climbingDash = false;
            myPhysics.heightDelta = 0f;
            myPhysics.gravity = 0f;
            yield return gameTime.WaitForSeconds(.1f);
        myPhysics.heightDelta = jumpHeight * 1.05f;
            climbingDash = wasClimbingDash;
            myPhysics.gravity = 70f;
        }
        else
        {
             yield return gameTime.WaitForSeconds(.05f);
            myPhysics.heightDelta = jumpHeight;
            myPhysics.gravity = 70f;
        }

        // Upward dashes are no input, an upward attack, or climbing upward. Non-climbing ones
        // launch at 1.3× jumpHeight, or at impulseStrength when given. upwardDash then turns off
        // in-air steering and wall grabs, and makes the loop set speed straight from live input.
        if (axis == Vector3.zero || upwardAttack || (climbingDash && axis.y > 0f))
        {
            if(upwardAttack)
            {
                canDoUpwardAttack = false;
                wallKicked = false;
            }
            else if(myPhysics.height != 0)
            {
                //Upward jumping on idle breaks dash combo
                dashIndex = 9999;
            }

            if (!climbingDash)
            {
                myPhysics.heightDelta = jumpHeight * 1.3f;
                if (impulseStrength != 0f)
                {
                    myPhysics.heightDelta = impulseStrength;
                }
            }

            upwardDash = true;
            if (!PlayerInfo.cutscene)
            {
                axis = myDirection;
            }
        }

        if(axis != Vector3.zero)
        {
            myDirection = axis;
        }

        myPhysics.gravity = 70f;

        if(running && impulseStrength == 0f)
        {
            // Running dashes fall a little slower, unless launched by an impulse.
            myPhysics.gravity = 65f;
        }

        // Drained stamina adds another 0.05 s hold, then launches at plain jumpHeight under
        // heavier gravity (80), overriding the higher upward launch.
        if(staminaDrained)
        {
            myPhysics.delta = Vector3.zero;
            myPhysics.heightDelta = 0f;
            yield return gameTime.WaitForSeconds(0.05f);
            myPhysics.heightDelta = jumpHeight; 
            myPhysics.gravity = 80f;

            if(axis == Vector3.zero)
            {
                myPhysics.delta = Vector3.zero;
            }
        }

        // Impulse launches cost no stamina; a dash costs 6 from the ground and 4 in the air.
        if (impulseStrength == 0f)
        {
            if (myPhysics.grounded)
            {
                DrainStamina(6f);
            }
            else
            {
                DrainStamina(4f);
            }
        }

        if (!upwardDash)
        {
            DashSmoke();
        }

       // Only matters after a wall grab, which sets it to the small push toward the wall; small
       // jumps then travel along that direction.
       var dashVector3 = myPhysics.delta;

        if (!upwardAttack)
        {
            // Every dash except an upward attack increments dashIndex; a wall grab resets it to 0.
            dashIndex++;
        }
        justJumped = true;

        // Forcing grounded false makes the loop below run. This method never sets grounded back to
        // true, so the loop ends only when something outside this method does.
        myPhysics.grounded = false;

        smallJump = false;

        // Starting horizontal velocity is the facing direction at the chosen speed.
        myPhysics.delta = myDirection.normalized *  extraDashSpeed;

        Vector3 pressedDirection = Vector3.zero;

        // One iteration per frame until landing; each ends with yield return null, and a wall grab
        // adds a short timed wait.
        while (!myPhysics.grounded)
        {
            // Steering applies to directional dashes, or to any dash during a jump attack, and
            // never while hanging from a wall kick.
            if (!upwardDash || jumpAttacking)
            {
                if (!wallKicked)
                {
                    var readPressedDirection = false;
                    if ((!jumpAttacking) && (!wallKicked) && (!smallJump))
                    {
                        // During a wall jump, live input is ignored until the fall is faster than
                        // 14 (heightDelta < -14), so the character first carries away from the
                        // wall.
                        if(!wallJumping || myPhysics.heightDelta < -14)
                        {
                            if (!PlayerInfo.cutscene)
                            {
                                readPressedDirection = true;
                                if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).lockedMovement || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
                                {
                                    pressedDirection.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
                                    pressedDirection.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
                                }
                                else
                                {
                                    pressedDirection = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).GetAxis();
                                    // The dead zone works on the normalized components: (0.95,
                                    // 0.15) normalizes to about (0.988, 0.156), so y is zeroed and
                                    // the steer is purely horizontal.
                                    if (Mathf.Abs(pressedDirection.normalized.x) < .2f)
                                    {
                                        pressedDirection.x = 0;
                                    }
                                    if (Mathf.Abs(pressedDirection.normalized.y) < .2f)
                                    {
                                        pressedDirection.y = 0;
                                    }
                                }

                                // While rising or falling slowly (heightDelta > -10), sideways
                                // input in a climbing dash snaps to exactly left or right.
                                if(climbingDash && Mathf.Abs(pressedDirection.x) > 0.2f && myPhysics.heightDelta > - 10)
                                {
                                    pressedDirection.x = Mathf.Sign(pressedDirection.x);
                                    pressedDirection.y = 0f;
                                }

                                if (pressedDirection != Vector3.zero)
                                {
                                    myDirection = pressedDirection.normalized;
                                }
                            }
                        }
                    }

                    // Without a live read, a wall jump keeps pushing along its facing.
                    if (wallJumping && !readPressedDirection)
                    {
                        pressedDirection = myDirection.normalized;
                    }

                    if (PlayerInfo.cutscene)
                    {
                        pressedDirection = Vector3.zero;
                    }

                    if (jumpAttacking)
                    {
                        pressedDirection = myDirection.normalized;
                    }

                    // Velocity eases toward input times speed plus ice drift at 80 units/s per
                    // second. At 60 fps that is about 1.33 per frame, so reversing from +11.25 to
                    // -11.25 takes about 17 frames; a jump attack snaps straight to the target
                    // instead.
                    if (pressedDirection != Vector3.zero)
                    {
                        if (jumpAttacking)
                        {
                            myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, pressedDirection.normalized * extraDashSpeed + icePlatformMovement, 9999999 * Time.deltaTime);
                        }
                        myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, pressedDirection.normalized * extraDashSpeed + icePlatformMovement, 80 * Time.deltaTime);
                    }
                }
            }

            // The wall checks below read myPhysics.currentWall and currentWallNormal after this
            // call.
            myPhysics.BasicCollision(myPhysics.myCollider, 8, false, false, false, false, false, true);

            if (!jumpAttacking && !jumpAttackingFinish)
            {
                // A wall grab needs all of these: touching a wall, not an upward dash, not already
                // kicked, and either height above 1, running, or standing over deep water or
                // spikes. The character must be falling with stamina left, not on an infinity
                // wall's upward face, on a grabbable wall, and low enough if the jump began on a
                // spinner.
                if (myPhysics.currentWall != null && (!upwardDash) && (!wallKicked))
                {
                    if (myPhysics.height > 1f || running || (myPhysics.currentElevatedGround != null && ((myPhysics.currentElevatedGround.deepWater || myPhysics.currentElevatedGround.spikes))))
                    {
                        if (myPhysics.heightDelta < 0f && !staminaDrained)
                        {
                            if (!myPhysics.currentWall.infinityWall || myPhysics.currentWallNormal != Vector3.up)
                            {
                                if (myPhysics.currentWall.impossibleToGrab == false)
                                {
                                    if (!jumpedWhileRiddingSpinner || myPhysics.height < 1.2f)
                                    {
                                        // Input must push along the wall normal's axis. For a
                                        // normal of (1, 0), |pressed.x| must be at least 0.1; for
                                        // (0, 1), |pressed.y| must be.
                                        if ((!(Mathf.Abs(myPhysics.currentWallNormal.y) < .1f && Mathf.Abs(pressedDirection.x) < .1f)) && (!(Mathf.Abs(myPhysics.currentWallNormal.x) < .1f && Mathf.Abs(pressedDirection.y) < .1f)))
                                        {
                                            // Grabbing stops running, faces into the wall, and
                                            // sets a small 3.375 push toward it. It hovers with
                                            // heightDelta 0.001 and zero gravity, resets dashIndex
                                            // and re-enables the upward attack.
                                            running = false;
                                            myPhysics.gravity = 70f;
                                            wallKicked = true;
                                            dashIndex = 0;
                                            canDoUpwardAttack = true;
                                            myDirection = -myPhysics.currentWallNormal;
                                            myDirectionToAnimation = myDirection.normalized;
                                            myDirectionToAnimation.x = Mathf.Abs(myDirectionToAnimation.x);
                                            myAnimations.myAnimator.SetFlipX(myDirection.x < 0f);
                                            myPhysics.delta = (myDirection.normalized) * 4.5f *0.75f;
                                            dashVector3 = myPhysics.delta;
                                            myPhysics.heightDelta = 0.001f;
                                            myPhysics.gravity = 0f;

                                            PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);

                                            // If the wall top is less than 1.5 above the current
                                            // height, the grab becomes a small climb over it
                                            // rather than a kick.
                                            if (myPhysics.currentWall.GetMyHeightAt(myTransform.position) - myPhysics.globalHeight< 1.5f)
                                            {
                                                smallJump = true;
                                            }

                                            if (smallJump)
                                            {
                                                currentWall = myPhysics.currentWall;
                                                // An ice platform before its birthTime does not
                                                // start a climb; ground is re-checked instead.
                                                if (currentWall.GetComponent<IcePlatform>() != null && Time.time < currentWall.GetComponent<IcePlatform>().birthTime)
                                                {
                                                    Debug.Log("Snap!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                                                    myPhysics.CheckCurrentGround();
                                                }
                                                else
                                                {
                                                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerWallGrabSound);
                                                    myAnimations.PlayAnimation("WallClimb" + PseudoSingleton<Helpers>.instance.Get4AxisDirection(myDirectionToAnimation).ToString());
                                                    // A small climb pauses 0.1 s, then rises at 1.075×
                                                    // jumpHeight.
                                                    yield return gameTime.WaitForSeconds(.1f);
                                                    myPhysics.heightDelta = jumpHeight * 1.075f;
                                                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerWallClimbSound);
                                                }
                                            }
                                            else
                                            {
                                                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerWallGrabSound);
                                                myAnimations.PlayAnimation("WallKick" + PseudoSingleton<Helpers>.instance.Get4AxisDirection(myDirectionToAnimation).ToString());
                                                
                                                // Near the top of an infinity wall, outside a
                                                // climbing dash, the kick is only 0.25× jumpHeight
                                                // instead of the full jumpHeight.
                                                if(myPhysics.currentWall.infinityWall && myPhysics.height > myPhysics.currentWall.infinityWallSize - 1f && !climbingDash)
                                                {
                                                    yield return gameTime.WaitForSeconds(0.15f);
                                                    myPhysics.heightDelta = jumpHeight * 0.25f;
                                                }
                                                else
                                                {
                                                    yield return gameTime.WaitForSeconds(.15f);
                                                    myPhysics.heightDelta = jumpHeight * 1.0f;
                                                }

                                                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerWallClimbSound);
                                            }
                                            
                                            // Gravity comes back after the grab pause; while the
                                            // character hovered it was zero.
                                            myPhysics.gravity = 70f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        // After a wall kick once falling faster than 10, during a small jump, or for any upward
        // dash, horizontal velocity is set directly each frame rather than eased.
        if ((wallKicked && (myPhysics.heightDelta < -10 || smallJump)) || upwardDash)
            {
                if (smallJump)
                {
                     axis = dashVector3.normalized;

                    // A small jump that heads against a moving ice platform's x speed loses its
                    // horizontal motion; for example, platform speed.x = 2 and axis.x = -1 give a
                    // zero axis.
                    if (currentWall != null && currentWall.GetComponent<IcePlatform>() != null && currentWall.GetComponent<IcePlatformMovement>() != null && 
                    axis.x != 0f && Mathf.Sign(axis.x) != Mathf.Sign(currentWall.GetComponent<IcePlatformMovement>().speed.x))
                    {
                        axis = Vector3.zero;
                    }
                }
                else
                {
                    axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
                    axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
                    axis = axis.normalized;
                }
                    

                if(jumpAttacking)
                {
                    axis = myDirection;
                }

                if (fallingIntoHole)
                {
                    myPhysics.delta = Vector3.zero;
                }
                
                if(impulseStrength != 0)
                {
                    // Impulse launches travel 1.25× faster through the air.
                    myPhysics.delta = axis * speed * 1.25f;
                }
                else
                {
        myPhysics.delta = axis * speed;
                }

                // On a narrow wall (width under 2) above ground level, a small jump's horizontal
                // speed is halved.
                if (currentWall != null && smallJump && currentWall.myCollider.size.x < 2f && myPhysics.delta.x != 0f && currentWall.GetGlobalGroundPosition() != 0)
                {
                    myPhysics.delta *= 0.5f;
                }
            }

            yield return null;
        }

        // A landing during or after a jump attack skips the landing animation and state reset
        // below.
        if(jumpAttacking || jumpAttackingFinish)
        {
            yield break;
        }
        
        axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
        axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();

        if (axis != Vector3.zero)
        {
            myDirection = axis;
        }

        myDirectionToAnimation = myDirection.normalized;
        myDirectionToAnimation.x = Mathf.Abs(myDirectionToAnimation.x);

        // A normal landing happens when not running, with no input, in a cutscene, or against a
        // wall. It plays the landing animation and lets RollFinish clear dashing and running.
        // Otherwise the run continues straight out of the landing.
        if (!running || axis == Vector3.zero || PlayerInfo.cutscene || myPhysics.currentWall != null)
        {
            running = false;
            myAnimations.PlayAnimation("Landing" + Helpers.Get8AxisDirection(myDirectionToAnimation).ToString());
            if (myDirection.normalized.x < 0f)
            {
                myAnimations.myAnimator.SetFlipX(true);
            }
            else
            {
                myAnimations.myAnimator.SetFlipX(false);
            }
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerLandingSound);
            wallKicked = false;
            StartCoroutine("RollFinish");
        }
        else
        {
            if(axis != Vector3.zero && !staminaDrained)
            {
                DashSmoke();
            }
            PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerWallGrabSound);
            if (myPhysics.delta != Vector3.zero && axis != Vector3.zero && !staminaDrained)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerRollSound);
            }

            if (deltaTween != null)
            {
                deltaTween.Kill();
            }

            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }

            // When the run continues, dash state is cleared here rather than in RollFinish.
            // afterJump stays true for 0.3 s.
            dashing = false;
            wallKicked = false;
            myPhysics.Zsize = 1.5f;
            afterJump = true;
            attacking = false;
            myAnimations.ResetAnimations();
            CheckIfFireIsHeldDown();
            yield return gameTime.WaitForSeconds(0.3f);
            afterJump = false;
        }
    }

    public void JumpVibration()
    {
        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);      
    }

    /// <summary>
    /// Nothing happens while stamina is drained unless riding a spinner. Smoke spawns only on the
    /// ground with input and no upward attack, or always while riding. It sits one unit ahead along
    /// the velocity and points by input, else velocity, else facing.
    /// </summary>
    public void DashSmoke(float scale = 1f)
    {
        if(!staminaDrained || ridingSpinner)
        {
            if ((myPhysics.height == 0f && axis != Vector3.zero && !upwardAttack) || ridingSpinner)
            {
                var smokeObject = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
                smokeObject.transform.position += myPhysics.delta.normalized * 1f;
                if (axis != Vector3.zero)
                {
                    smokeObject.PlaySmoke(Helpers.Get8AxisDirection(axis.normalized), 0, scale);
                }
                else if (myPhysics.delta != Vector3.zero)
                {
                    smokeObject.PlaySmoke(Helpers.Get8AxisDirection(myPhysics.delta.normalized), 0, scale);
                }
                else
                {
                    smokeObject.PlaySmoke(Helpers.Get8AxisDirection(myDirection.normalized), 0, scale);
                }
            }

            // The trail stops whenever the stamina check passes, even if no smoke was spawned.
            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }
        }
    }

    /// <summary>
    /// Stops the character after a normal landing and restores Zsize after 0.1 s, or 0.2 s when
    /// drained. Animations are reset 0.075 s later unless a melee attack has started meanwhile.
    /// </summary>
    IEnumerator RollFinish()
    {
        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
        myPhysics.delta = Vector3.zero;
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }
        dashing = false;
        running = false;
        axis = Vector3.zero;
        yield return gameTime.WaitForSeconds(.1f);
        if (staminaDrained)
        {
            yield return gameTime.WaitForSeconds(.1f);
        }
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        myPhysics.Zsize = 1.5f;
        yield return gameTime.WaitForSeconds(.075f);

        if (!meeleAttacking)
        {
            myAnimations.ResetAnimations();
        }
        CheckIfFireIsHeldDown();
        running = false;
    }

    //Controller mechanics

    public void DetectFireInput()
    {
         // Fire input is ignored for 0.5 s after a shuriken press, and during spin attacks, melee
         // charging or freeze.
         if(Time.time - lastTimePressedShuriken < 0.5f)
        {
            return;
        }

        if (spinAttacking || meleeCharging || freeze)
        {
            return;
        }

        if (PseudoSingleton<GlobalGameManager>.instance.mobile)
        {
            // On mobile, fireIsPressed tracks the stick's last state, so Fire and FireReleased run
            // only on changes. A press while holding an object throws it and leaves fireIsPressed
            // false.
            if (fireIsPressed)
            {
                if (!fireAnalogStick.pressed)
                {
                    fireIsPressed = false;
                    FireReleased();
                    return;
                }
            }
            else
            {
                if (fireAnalogStick.pressed)
                {
                    if (holdingObject)
                    {
                        ThrowObject(false);
                    }
                    else
                    {
                        fireIsPressed = true;
                        Fire();
                        return;
                    }

                }
            }
        }
        else
        {
            // Release is handled before press, so releasing and pressing in the same frame ends
            // with fireIsPressed true.
            if (ButtonSystem.GetKeyUp(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input) ||
                ButtonSystem.GetKeyUp(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input))
            {
                fireIsPressed = false;
                FireReleased();
            }
            if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input) ||
                ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input))
            {
                if (holdingObject)
                {
                    // Held objects can be thrown only while grounded.
                    if(myPhysics.grounded)
                    {
                        ThrowObject(false);
                    }
                }
                else
                {
                    WeaponObject myCurrentWeapon = null;
                    // Slot 0 is the default; weapon1Input selects slot 1 and wins when both are
                    // pressed in the same frame.
                    myCurrentWeapon = myInfo.GetWeaponAtIndex(0);
                    if(ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input))
                    {
                        myCurrentWeapon = myInfo.GetWeaponAtIndex(1);
                    }

                    // A gun press is ignored while the axe is attacking.
                    if(myCurrentWeapon.weaponClass == EquipmentClass.Gun && attackingWithAxe)
                    {
                        return;
                    }

                    // More than 0.2 s after the last attack, running is cancelled by a melee in
                    // progress, by speed under 5, or by an attack made between 0.3 s and 1 s ago.
                    if (Time.time > lastAttackTime + 0.2f)
                    {
                        if (running && meeleAttacking)
                        {
                            running = false;
                        }
                        if (running && myPhysics.delta.magnitude < 5f)
                        {
                            running = false;
                        }
                        if (running && Time.time < lastAttackTime + 1f && Time.time > lastAttackTime + 0.3f)
                        {
                            running = false;
                        }
                    }
                    // A melee older than 0.2 s is interrupted (the axe keeps its flag), its tween
                    // killed and velocity zeroed, so the next Fire starts from rest.
                    if (meeleAttacking && Time.time > lastAttackTime + 0.2f)
                    {
                        if(!attackingWithAxe)
                        meeleAttacking = false;
                        if (deltaTween != null)
                        {
                            deltaTween.Kill();
                        }
                        myPhysics.delta = Vector3.zero;
                    }

                    fireIsPressed = true;
                    Fire();
                }
            }        
        }
    }

        /// <summary>
        /// A screen-transition start skips vibration, the riding animation and the spawn particles,
        /// and resets animations instead. The spinner sound instance created here gets its
        /// parameters from RidingSpinnerCoroutine.
        /// </summary>
        public void StartRidingSpinner(bool duringScreenTransition = false)
    {
        ridingSpinner = true;
        running = false;
        attacking = false;
        myAnimations.hookshotEquipped = false;
        DeactivateHookshotAim();
        spinnerRidingEvent = RuntimeManager.CreateInstance(PseudoSingleton<GlobalGameManager>.instance.gameSounds.spinnerRidingSound);
        spinnerRidingEvent.start();
        if (!duringScreenTransition)
        {
            PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
        }
        
        // The melee collider is turned into a 3×3 hitbox centered on the player with the Spinner
        // weapon's damage. DisableAfter is turned off so the hitbox stays active.
        SetMeleeAttackColliderDamage(PseudoSingleton<Helpers>.instance.GetWeaponObject("Spinner"));
        meeleAttackCollider.GetComponent<DisableAfter>().enabled = false;
        meeleAttackCollider.gameObject.SetActive(true);
        meeleAttackCollider.offset = Vector3.zero;
        meeleAttackCollider.size = Vector3.one * 3f;

        // An idle keyboard player starts moving at 5 along the fire direction, and the facing
        // follows.
        if(axis == Vector3.zero && !duringScreenTransition && PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
        {
            UpdateFireDirection();
            myPhysics.delta = fireDirection * 5f;
            myDirection = myPhysics.delta.normalized;
        }

        myAnimations.StopAllCoroutines();
        myAnimations.myAnimator.StopAllAnimations();
        if (!duringScreenTransition)
        {
            myAnimations.PlayAnimation("RidingSpinner", 1, 0, 1f, false, true);
            Instantiate(enemySpawnParticlesPrefab, transform).transform.position = transform.position + Vector3.up * myPhysics.globalHeight - Vector3.forward * 0.1f;
        }
        else
        {
            myAnimations.ResetAnimations();
            myAnimations.CheckArm();
        }
        StartCoroutine("RidingSpinnerCoroutine");
        
    }

    /// <summary>
    /// Loops until ridingSpinner is cleared. Every frame while grinding, and every 0.05 s
    /// otherwise, it updates the ground particles and the sound parameters.
    /// </summary>
    IEnumerator RidingSpinnerCoroutine()
    {
        while(true)
        {
            if(!ridingSpinner)
            {
                yield break;
            }

            // Grounded effects start on the ground, or while grinding within 0.15 of the rail. The
            // isEmitting checks mean they toggle only on transitions, so the land sound plays once
            // per landing.
            if (myPhysics.height == 0f || (spinnerGrinding && myPhysics.globalHeight <= 0.15f))
            {
                if (!spinnerEffects.isEmitting)
                {
                    spinnerEffects.Play();
                    spinnerRidingEvent.setParameterValue("ground", 1f);
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.spinnerLandSound);
                }
            }
            if(myPhysics.height != 0f)
            {
                if (!spinnerGrinding || myPhysics.globalHeight > 0.15f)
                {
                    if (spinnerEffects.isEmitting)
                    {
                        spinnerEffects.Stop();
                        spinnerRidingEvent.setParameterValue("ground", 0f);
                    }
                }
            }

            // The speed parameter is the velocity magnitude over 16, clamped to 0–1: 8 gives 0.5
            // and 20 gives 1.
            spinnerRidingEvent.setParameterValue("speed", Mathf.Clamp01(myPhysics.delta.magnitude / 16));

            if (spinnerGrinding)
            {
                grindParticles.transform.position = transform.position + Vector3.up * -0.22f;
                grindParticles.transform.position += myPhysics.delta.normalized * 0.2f;
                // While grinding, the player is parented to the most recent rail in
                // previousSpinnerRails.
                if (previousSpinnerRails != null && previousSpinnerRails.Count > 0)
                {
                    transform.parent = previousSpinnerRails[previousSpinnerRails.Count - 1].transform;
                }
                yield return null;
            }
            else
            {
                yield return gameTime.WaitForSeconds(.05f);
            }
        }
    }

    /// <summary>
    /// Probes one myDirection step ahead on layer 8 (mask 256) and keeps the highest ElevatedGround
    /// surface found. It returns true when that surface is below the current global height. If
    /// nothing is hit it returns false; if only non-ElevatedGround colliders are hit, the highest
    /// stays at -999, so it returns true. For example, a height of 2 with ground at 1 gives true.
    /// </summary>
    public bool HoleAhead()
    {
        float higherGroundPosition = -999.0f;
        Collider2D[] hitColliders = Physics2D.OverlapPointAll(transform.position + myDirection, (int)Mathf.Pow(2, 8));
        foreach (Collider2D i in hitColliders)
        {
            if (i.GetComponent<ElevatedGround>() != null)
            {
                if (i.GetComponent<ElevatedGround>().GetGlobalGroundPosition() > higherGroundPosition)
                {
                    higherGroundPosition = i.GetComponent<ElevatedGround>().GetGlobalGroundPosition();
                }
            }
        }
        if (hitColliders.Length == 0)
        {
            return false;
        }

        if (higherGroundPosition < myPhysics.globalHeight)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
