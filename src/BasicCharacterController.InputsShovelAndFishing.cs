/*
 * Reads one player's input each frame and turns it into movement, running, stamina charge, firing,
 * guarding, reloading, healing and interaction, and runs the shovel-digging and fishing sequences
 * that interaction can start. GetInputs is a chain of early returns: reload handling while time is
 * paused, then menu and freeze input, blocking states, locked input, axis and run logic, and
 * finally at most one grounded button action per frame. StartShovel and StartFishing set their
 * state flags and start ShovelCoroutine or FishingCoroutine by name. Those coroutines play timed
 * animations, award an item through a popup and then call EndShovel or EndFishing, while
 * endingShovel and endingFishing make GetInputs return early until the sequence finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using XInputDotNetPure;

public partial class BasicCharacterController : MonoBehaviour {

    //--------------------------------------------------------  Major functions ------------------------------------------------------------

    public virtual void GetInputs() {
        // Time stopped with this player's weapon HUD hidden: a reload that is pressed or already
        // showing its bar is marked as perfect once, and nothing else is read this frame.
        if (Time.timeScale == 0 && !PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[myInfo.playerNum].gameObject.activeInHierarchy) {

            if (reloadPressed || PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[myInfo.playerNum].reloadBar.gameObject.activeSelf) {
                // The flag makes this branch run only once per pause, so the sound parameter is
                // not set again every frame.
                if (!perfectReloadDuringCutscene) {
                    Debug.Log("Recarregou = " + PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[myInfo.playerNum].reloadBar.gameObject.activeSelf.ToString());
                    reloadSoundInstance.setParameterValue("perfectReload", 1f);
                    perfectReloadDuringCutscene = true;
                    reloadPressed = false;
                }
            }

            return;
        }

        // Completes the perfect reload stored during the pause, once time runs at normal speed and
        // the weapon HUD is visible again. The flag is cleared first, so this block runs once: it
        // hides the bar, plays the animation and refills the bullets.
        if (!fallingIntoHole && !dead && !endingFishing && !endingShovel && perfectReloadDuringCutscene && Time.timeScale == 1 && PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[myInfo.playerNum].gameObject.activeInHierarchy) {
            PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[myInfo.playerNum].reloadBar.gameObject.SetActive(false);
            Debug.Log("Finished!!!!!!");
            perfectReloadDuringCutscene = false;
            PerfectReloadAnimation();

            PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[myInfo.playerNum].RefillBulletsAutomatically();
        }

        // Menu and freeze input are skipped during cutscenes; while frozen, only GetFreezeInput
        // runs.
        if (!PlayerInfo.cutscene) {
            GetMenuInputs();
            if (freeze) {
                GetFreezeInput();
                return;
            }
        }

        // While falling, dead, finishing a fish or dig, or in a stamina charge, nothing below is
        // read.
        if (fallingIntoHole || dead || endingFishing || endingShovel || staminaChargeEffect) {
            return;
        }

        // A reload press while reloadPressed is already set goes to PressedReload here, before the
        // ignoreInputs and cutscene return below, and ends this frame's input.
        if (!carryingRaquel && PseudoSingleton<LifeBarsManager>.instance != null && PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[myInfo.playerNum].gameObject.activeInHierarchy && !Time.timeScale.Equals(0f) && PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.activeInHierarchy) {
            if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).reload) && reloadPressed && myInfo.PlayerHaveGunWeapon()) {
                PressedReload();
                return;
            }
        }

        //if we are locking his movement when attacking
        if (myInfo.ignoreInputs || PlayerInfo.cutscene) {
            // When input is locked mid-attack, the fire coroutine is stopped and the release is
            // run, unless the hookshot is firing or moving.
            if (attacking) {
                if (!hookshotFiring && !hookshotMovement) {
                    Debug.Log("Parou aqui");
                    StopCoroutine("FireCoroutine");
                    FireReleased();
                    attacking = false;
                }
            }
            return;
        }

        // Landing, or being off the ground without running, clears the tap tracking, so a double
        // tap cannot span a jump.
        if (landing || (myPhysics.height != 0 && !running)) {
            lastAxisTap = Vector2.zero;
            running = false;
            lastTapTime = 0;
        }

        if (carryingRaquel) {
            running = false;
        }

        // Movement input is read only when Zsize is above 1; otherwise axis keeps its previous
        // value.
        if (myPhysics.Zsize > 1) {
            // Locked-movement profiles and keyboards read the two axes separately; other devices
            // get the whole vector from GetAxis.
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).lockedMovement || (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)) {
                currentInputDetection.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
                currentInputDetection.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
            } else {
                currentInputDetection = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).GetAxis();
            }
            // Starting or keeping a run is checked only when grounded and in none of these states.
            if (myPhysics.grounded && !deathRisk && !meleeCharging && !healing && !ridingSpinner && !ridingMecha && !carryingRaquel  && !beginGuarding && !fishing && !usingShovel && !staminaDrained && myPhysics.currentPushableObject == null &&
                !climbing && !hookshotClimbing && !landing && !hookshotMovement && !hookshotFiring) {
                if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).PressingLeftAnalogButton()) {
                    StartRunning(true);
                }
                // Holding run calls StartRunning(false). If that leaves running false,
                // startedRunWithDoubleTap is cleared, and running is then forced true either way.
                if (running == false) {
                    if (ButtonSystem.GetKey(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run)) {
                        StartRunning(false);
                        if (running == false) {
                            startedRunWithDoubleTap = false;
                        }
                        running = true;
                    }
                }
                // In hold-to-run mode without the analog stick, the run ends on release of the run
                // button. A run not started by double tap also ends on any frame the button is not
                // held.
                if (!PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).runIsToggle) {
                    if (!PseudoSingleton<GlobalInputManager>.instance.PlayerIsUsingAnalogStickToRun(myInfo.playerNum)) {

                        if (running == true) {
                            if (ButtonSystem.GetKeyUp(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run)) {
                                running = false;
                            }
                        }
                        if (running == true && !startedRunWithDoubleTap) {
                            if (!ButtonSystem.GetKey(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run)) {
                                running = false;
                            }
                        }
                    }
                }


                // axis still holds last frame's value here, so this detects the first frame of a
                // new stick or key tap. If the previous tap was 0.15 s or more ago, running stops,
                // except on ground marked as steps. For example, with taps at 5.00 and 5.10,
                // running is kept; with taps at 5.00 and 5.20, it is cleared.
                if (axis.x == 0 && axis.y == 0) {
                    if (currentInputDetection.x != 0 || currentInputDetection.y != 0) {
                        if (lastTapTime + 0.15f <= Time.time) {
                            if (myPhysics.currentElevatedGround == null || !myPhysics.currentElevatedGround.steps) {
                                running = false;
                            }
                        }
                        lastAxisTap.x = currentInputDetection.x;
                        lastAxisTap.y = currentInputDetection.y;
                        lastTapTime = Time.time;
                    }
                }
            }

            // On mobile the virtual stick value replaces axis only when it is nonzero, otherwise
            // the old axis stays. Elsewhere the input is normalized, so a diagonal of (1,1)
            // becomes about (0.71,0.71) and a zero input stays zero.
            if (PseudoSingleton<GlobalGameManager>.instance.mobile) {
                if (PseudoSingleton<VirtualAnalogStick>.instance.realAnalogValue != Vector3.zero) {
                    axis = PseudoSingleton<VirtualAnalogStick>.instance.realAnalogValue;
                }
            } else {
                axis.x = currentInputDetection.x;
                axis.y = currentInputDetection.y;
                axis = axis.normalized;
            }

        }

        // Standing still (or stamina drained) and free to act, two run presses less than 0.3 s
        // apart start a stamina charge. Presses at 8.0 and 8.25 trigger it; presses at 8.0 and 8.4
        // do not.
        if (axis.magnitude == 0 || staminaDrained) {
            if (!holdingObject && !carryingRaquel && !usingShovel && !fishing && CanFire(false, false) && myPhysics.grounded && !meleeCharging && !climbing && !hookshotMovement && !hookshotClimbing && !ridingMecha && !ridingSpinner && !deathRisk) {
                if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run)) {
                    if (Time.time - lastTimePressedRun < 0.3f) {
                        StaminaChargePressed();
                    }
                }
            }
        }
        // Updated after the check above, so that check compares against the previous press and not
        // this one.
        if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).run)) {
            lastTimePressedRun = Time.time;
        }

        // Fire input is ignored while carrying. With stamina drained, it is read only when Zsize
        // is above 1.
        if (!carryingRaquel) {
            if (!staminaDrained || (myPhysics.Zsize > 1))
                DetectFireInput();
        }
        // Every action below needs the player on the ground.
        if (!myPhysics.grounded)
            return;

        // Guard while holding a breakable crate calls BeginGuard(true) and returns, ahead of the
        // interact and plain guard checks below.
        if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).guard) && !staminaDrained && !deathRisk && !carryingRaquel) {
            if (holdingObject && myHoldingObject != null) {
                if (myHoldingObject.GetComponent<HoldableCrate>() != null && myHoldingObject.GetComponent<HoldableCrate>().breakable) {
                    BeginGuard(true);
                    return;
                }
            }
        }

        //Lifting an object if the player is not holding anything
        if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).interact) && !deathRisk && !usingShovel) {
            // Interact is resolved in priority order: stop fishing, stop carrying, throw the held
            // object, lift the nearest holdable, then try fishing or digging.
            if (fishing) {
                StopFishingInput();
                return;
            }
            if (carryingRaquel) {
                StopCarryingRaquel();
                return;
            }
            if (holdingObject) {
                if (myPhysics.grounded && !nearNPC) {
                    ThrowObject(true);
                }
                return;
            } else {
                if (nearHoldingObjects.Count > 0 && NearAHoldableObject() != null) {
                    if (myPhysics.grounded && !nearNPC) {
                        LiftObject();
                        return;
                    }
                } else if (!nearNPC && !nearMinorNPC && CanFire(false, false)) {
                    // Fishing is tried first. The shovel starts only if StartFishing found no
                    // spot, no input popup is active, no dog is close and the player owns a
                    // shovel.
                    if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("FishingRod") > 0) {
                        StartFishing();
                    }
                    if (!fishing && !IngameInputPopupManager.instance.AtLeastOneActive() && !NearDog() && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Shovel") > 0) {
                        StartShovel();
                    }
                }
            }
        }

        // Reload, heal and guard each return after handling, so at most one of them acts per
        // frame. A guard press without a melee weapon still returns.
        if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).reload) && myInfo.PlayerHaveGunWeapon() && !carryingRaquel) {
            PressedReload();
            return;
        }
        if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).heal) && !carryingRaquel) {
            HealPressed();
            return;
        }
        if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).guard) && !staminaDrained && !deathRisk && !carryingRaquel) {
            if (myInfo.PlayerHaveMeleeWeapon()) {
                BeginGuard(false);
            }
            return;
        }
        if (ButtonSystem.GetKeyUp(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).guard) && !deathRisk && !carryingRaquel) {
            EndGuard(true);
            return;
        }
    }

    /// <summary>
    /// Picks the closest active holdable that is not lifted, storing it in myHoldingObject as well
    /// as returning it. If the closest one is farther than 4 units, or the list is empty (distance
    /// stays 9999), the result is null. With objects at 2.5 and 3.1 units, the 2.5 one is returned.
    /// </summary>
    public HoldableObject NearAHoldableObject() {
        float lastDistance = 9999;
        myHoldingObject = null;
        foreach (HoldableObject holdable in nearHoldingObjects) {
            if (holdable.gameObject.activeInHierarchy && !holdable.lifted) {
                if (Vector3.Distance(transform.position, holdable.transform.position) < lastDistance) {
                    myHoldingObject = holdable;
                    lastDistance = Vector3.Distance(transform.position, holdable.transform.position);
                }
            }
        }
        if (lastDistance > 4)
            myHoldingObject = null;
        return myHoldingObject;
    }

    /// <summary>
    /// Only the first dog in currentDogs is checked: it must be within 1.5 units and report that it
    /// can be interacted with.
    /// </summary>
    public bool NearDog() {
        if (PseudoSingleton<LevelController>.instance.currentDogs != null && PseudoSingleton<LevelController>.instance.currentDogs.Count > 0 &&
            Vector3.Distance(transform.position, PseudoSingleton<LevelController>.instance.currentDogs[0].transform.position) < 1.5f && PseudoSingleton<LevelController>.instance.currentDogs[0].GetComponent<CompanionController>().CanInteractWithDog()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only starts on the ground. Other states are cleared first, and the coroutine is started by
    /// name so EndShovel can stop it by name.
    /// </summary>
    public void StartShovel() {
        if (myPhysics.grounded) {
            StopAllStatus(true, true, true, true);
            usingShovel = true;
            endingShovel = false;
            StartCoroutine("ShovelCoroutine");
        }
    }
    
    /// <summary>
    /// Searches only when globalHeight is within 0.1 of zero. It tests colliders under the player's
    /// position on layer mask 512 and returns the first DigHole not yet used, or null.
    /// </summary>
    public DigHole GetDigHole() {
        if (myPhysics.globalHeight < 0.1f && myPhysics.globalHeight > -0.1f) {
            foreach(Collider2D collider in Physics2D.OverlapPointAll(transform.position, 512)) {
                if ((collider.GetComponent<DigHole>() != null) && !collider.GetComponent<DigHole>().HoleUsed()) {
                    return collider.GetComponent<DigHole>();
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The hole is found once at the start and checked again after the 0.3 s wait before any reward
    /// is given.
    /// </summary>
    IEnumerator ShovelCoroutine() {
        bool shovelFailed = true;
        DigHole targetDigHole = GetDigHole();

        if (targetDigHole != null)
        {
            shovelFailed = false;
        }

        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shovelBegin, 1, 1);

        if (shovelFailed)
        {
            myAnimations.PlayAnimation("ShovelFail", 1);
        }
        else
        {
            myAnimations.PlayAnimation("Shovel", 1);
        }

        // Saved so EndShovel can restore the facing after the dig animation.
        flipXBeforeShovel = myAnimations.myAnimator.mySpriteRenderer.flipX;

        if (myAnimations.myAnimator.mySpriteRenderer.flipX) {
            myAnimations.myAnimator.SetFlipX(true);
        } else {
            myAnimations.myAnimator.SetFlipX(false);
        }
        // If the player was moving when digging started, the facing is flipped once more.
        if (myPhysics.delta != Vector3.zero) {
            myAnimations.myAnimator.ToggleFlipX();
        }

        // 6 × 0.05 s = 0.3 s before the result.
        yield return gameTime.WaitForSeconds(0.05f * 6);

        string treasureItemName = "";

        if (!shovelFailed && targetDigHole != null && !targetDigHole.HoleUsed())
        {
            PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shovelSuccess, 1, 1);

            // Set before the reward so GetInputs ignores input for the rest of the sequence.
            endingShovel = true;
            PseudoSingleton<CameraSystem>.instance.startShake(7, 5);
            PseudoSingleton<gameTime>.instance.SlowDown(0.1f, 0.2f);

            itemTries = 0;

            PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfTreasureDig++;
            // Uses equality, so the achievement is requested once, on exactly the twentieth dig.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfTreasureDig == 20) {
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Digger");
            }

            // Item choice order: rare holes give "Bolts4"; the CavesShop scene with the
            // "CavesShopHole2" data string gives "TreasurePhotos" and hides the tutorial;
            // otherwise GetBasicItem decides.
            if (targetDigHole.rareHole)
            {
                treasureItemName = "Bolts4";
            }

            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "CavesShop" && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CavesShopHole2"))
            {
                PseudoSingleton<TutorialController>.instance.HideTutorial(true);
                treasureItemName = "TreasurePhotos";
            }
            else
            {
                treasureItemName = GetBasicItem();
            }

            // The hole is saved as used before its item jumps out.
            targetDigHole.SaveHole();
            targetDigHole.MaterialJump(treasureItemName);
        }

		else{
			// Falhou em achar uma hole
			PseudoSingleton<GlobalInputManager>.instance.WeakVibration(myInfo.playerNum, 0.05f);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shovelFail, 1, 1);
			PseudoSingleton<CameraSystem>.instance.startShake(4, 3);
		}

        // An empty name means the dig failed, which only waits 0.4 s before ending.
        if (treasureItemName != "") {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollected, 1, 1);
            yield return gameTime.WaitForSeconds(0.20f);

            // A pá "guarda" no pau
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shovelEnd, 1, 1);
            yield return gameTime.WaitForSeconds(1f);


            string popupString = PseudoSingleton<Helpers>.instance.GetNewItemText(treasureItemName);
            targetDigHole.materialTransform.gameObject.layer = 0;

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1);

            TButtonNavigation.myPlayer = myInfo.playerNum;
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, popupString, false);
            // One frame passes so the new popup is counted. The loop then waits until every popup
            // is closed, and only then is the item added.
            yield return null;
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
            TButtonNavigation.myPlayer = myInfo.playerNum;
            PseudoSingleton<Helpers>.instance.AddPlayerItem(treasureItemName);
            yield return gameTime.WaitForSeconds(0.2f);
            targetDigHole.MaterialGetAnimation();
        } else {
            yield return gameTime.WaitForSeconds(0.4f);
        }
        // Ends the sequence from inside the coroutine; EndShovel can also be called from
        // elsewhere.
        EndShovel();

    }

    public void EndShovel() {
        // Does nothing unless a dig is running or ending, so calling it twice is harmless.
        if (usingShovel || endingShovel) {
            StopCoroutine("ShovelCoroutine");
            usingShovel = false;
            myAnimations.ResetAnimations();
            myAnimations.myAnimator.SetFlipX(flipXBeforeShovel);
            endingShovel = false;
        }
    }

    public void StartFishing() {
        // Fishing is refused on movable ground.
        if (myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.movableGround) {
            return;
        }
        detectedFishingSpot = false;
        // Facing mostly sideways (|y| < 0.2) probes left or right; any other facing, up included,
        // probes the lower diagonal on that side. x of exactly 0 counts as right.
        if (Mathf.Abs(myDirection.y) < 0.2f) {
            if (myDirection.x < 0) {
                DetectFishSpot(AxisDirections.LEFT);
            }
            if (myDirection.x >= 0) {
                DetectFishSpot(AxisDirections.RIGHT);
            }
        } else {
            if (myDirection.x < 0) {
                DetectFishSpot(AxisDirections.DOWN_LEFT);
            }
            if (myDirection.x >= 0) {
                DetectFishSpot(AxisDirections.DOWN_RIGHT);
            }
        }
        // If the facing direction found nothing, all four directions are tried. DetectFishSpot
        // returns early once one succeeds, so the first match in this order wins.
        if (!detectedFishingSpot) {
            DetectFishSpot(AxisDirections.DOWN_LEFT);
            DetectFishSpot(AxisDirections.DOWN_RIGHT);
            DetectFishSpot(AxisDirections.LEFT);
            DetectFishSpot(AxisDirections.RIGHT);

        }
        // Fishing state is reset only when a spot was found; otherwise the press has no effect
        // here.
        if (detectedFishingSpot) {
            StopAllStatus(true, true, true, true);
            fishLevel = 0;
            fishTime = 0;
            fishing = true;
            endFishingAnimation = false;
            StartCoroutine("FishingCoroutine");
        }
    }

    /// <summary>
    /// Each direction probes ground at a fixed offset and looks for fish one unit lower. For LEFT,
    /// ground is probed at (-3.85, -0.09) and fish at (-3.85, -1.09). The ground must be deep
    /// water. On success it stores the spot, the flip and the animation suffix. LEFT and RIGHT both
    /// use "RIGHT" animations, told apart only by the flip.
    /// </summary>
    public void DetectFishSpot(AxisDirections direction) {
        if (detectedFishingSpot) return;

        // Cleared on every call, so after a failed probe it holds the last probed ground or null.
        detectedFishingGround = null;

        if (direction == AxisDirections.LEFT) {
            detectedFishingGround = PseudoSingleton<Helpers>.instance.HighestGround(transform.position + new Vector3(-3.85f, -0.09000003f), 0.5f);
            if (detectedFishingGround != null && detectedFishingGround.deepWater && HasFish(new Vector3(-3.85f, -1.09f))) {
                fishSpotPosition = transform.position + new Vector3(-3.85f, -1.09f);
                detectedFishingSpot = true;
                flipCharacterDuringFish = false;
                fishingAnimationDirection = "RIGHT";
            }
        }
        if (direction == AxisDirections.RIGHT) {
            detectedFishingGround = PseudoSingleton<Helpers>.instance.HighestGround(transform.position + new Vector3(3.85f, -0.09000003f), 0.5f);
            if (detectedFishingGround != null && detectedFishingGround.deepWater && HasFish(new Vector3(3.85f, -1.09f))) {
                fishSpotPosition = transform.position + new Vector3(3.85f, -1.09f);
                detectedFishingSpot = true;
                flipCharacterDuringFish = true;
                fishingAnimationDirection = "RIGHT";
            }
        }
        if (direction == AxisDirections.DOWN_LEFT) {
            detectedFishingGround = PseudoSingleton<Helpers>.instance.HighestGround(transform.position + new Vector3(-1.46f, -2.23f), 0.5f);
            if (detectedFishingGround != null && detectedFishingGround.deepWater && HasFish(new Vector3(-1.46f, -3.23f))) {
                fishSpotPosition = transform.position + new Vector3(-1.46f, -3.23f);
                detectedFishingSpot = true;
                flipCharacterDuringFish = false;
                fishingAnimationDirection = "DOWN";
            }
        }
        if (direction == AxisDirections.DOWN_RIGHT) {
            detectedFishingGround = PseudoSingleton<Helpers>.instance.HighestGround(transform.position + new Vector3(1.46f, -2.23f), 0.5f);
            if (detectedFishingGround != null && detectedFishingGround.deepWater && HasFish(new Vector3(1.46f, -3.23f))) {
                fishSpotPosition = transform.position + new Vector3(1.46f, -3.23f);
                detectedFishingSpot = true;
                flipCharacterDuringFish = true;
                fishingAnimationDirection = "DOWN";
            }
        }
    }

    /// <summary>
    /// targetPos is an offset from the player. It returns the first collider within radius 1 on
    /// layer mask 512 tagged "Fish" whose FishSpot is neither in use nor deactivated, storing that
    /// spot in currentFishSpot.
    /// </summary>
    public bool HasFish(Vector3 targetPos) {
        targetPos = transform.position + targetPos;
        Collider2D[] colliders = Physics2D.OverlapCircleAll(targetPos, 1, 512);
        foreach (Collider2D col in colliders) {
            if (col.gameObject.tag == "Fish" && col.GetComponent<FishSpot>() != null && !col.GetComponent<FishSpot>().beingUsed && !col.GetComponent<FishSpot>().deactivated) {
                currentFishSpot = col.GetComponent<FishSpot>();
                return true;
            }
        }
        return false;
    }

    IEnumerator FishingCoroutine() {
        // currentFishSpot was set by HasFish during StartFishing; marking it used keeps other
        // searches from choosing it.
        currentFishSpot.beingUsed = true;


        // Scaling myReflexTransform to zero makes it invisible for the whole catch.
        myAnimations.myAnimator.myReflexTransform.localScale = Vector3.zero;



        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.rodCast, 1.6f, 1);
        myAnimations.PlayAnimation("FishingStart" + fishingAnimationDirection, 1, 0, 1.2f);
        if (flipCharacterDuringFish) {
            myAnimations.myAnimator.SetFlipX(true);
        } else {
            myAnimations.myAnimator.SetFlipX(false);
        }

        // Timings use 0.05 s per frame scaled by 1.2. Sideways casts wait 9 frames (0.54 s) before
        // the splash and 2 more (0.12 s) after; downward casts wait 10 (0.6 s) and 1 (0.06 s).
        int frameToAppear = 9;
        int afterSploshFrames = 2;
        if (fishingAnimationDirection == "DOWN") {
            frameToAppear = 10;
            afterSploshFrames = 1;
        }

        yield return gameTime.WaitForSeconds((frameToAppear * 0.05f) * 1.2f);

        PseudoSingleton<GlobalInputManager>.instance.WeakVibration(myInfo.playerNum, 0.05f);
        // The splash prefab depends on the detected ground; it is placed 0.4 below the spot at 0.7
        // scale, sorted like the player.
        GameObject splosh = Instantiate(PseudoSingleton<Lists>.instance.waterOrLavaSplosh(detectedFishingGround));
        splosh.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
        splosh.transform.position = (fishSpotPosition - Vector3.up * 0.4f);
        splosh.transform.localScale = Vector3.one * 0.7f;

        yield return gameTime.WaitForSeconds((afterSploshFrames * 0.05f) * 1.2f);

        myAnimations.PlayAnimation("Fishing" + fishingAnimationDirection, -1, 0, 1.2f);
        // DetectFishCycle runs alongside, and this loop waits frame by frame until
        // endFishingAnimation is true. fishLevel is read afterwards.
        StartCoroutine("DetectFishCycle");
        while (!endFishingAnimation) {
            yield return null;
        }

        currentFishSpot.CheckIfDisappear();

        // From here GetInputs returns early until EndFishing.
        endingFishing = true;

        string fishItemName = "";
        // fishLevel 2 gives a rare fish and counts a perfect catch, with the achievement on
        // exactly the twentieth. Level 1 gives a basic item, and -1 shows MISS. The value 0 set by
        // StartFishing matches no branch, so there is no text and no item.
        if (fishLevel == 2) {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollected, 1, 1);
            PseudoSingleton<InGameTextController>.instance.ShowText("PERFECT!", transform.position + Vector3.up * (myPhysics.globalHeight + myPhysics.Zsize * 1.5f), 1, ColorNames.Green, 0, 1, true, ColorNames.White, 1, ColorNames.Black);
            PseudoSingleton<CameraSystem>.instance.startShake(7, 5);
            PseudoSingleton<gameTime>.instance.SlowDown(0.1f, 0.2f);

            itemTries = 0;

            PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfPerfectCatches++;
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfPerfectCatches == 20) {
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("PerfectCatch");
            }

            fishItemName = GetRareFishItem();
        }
        if (fishLevel == 1) {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollected, 1, 1);
            PseudoSingleton<InGameTextController>.instance.ShowText("GOOD!", transform.position + Vector3.up * (myPhysics.globalHeight + myPhysics.Zsize * 1.5f), 1, ColorNames.White, 0, 1, true, ColorNames.White, 1, ColorNames.Black);
            PseudoSingleton<CameraSystem>.instance.startShake(4, 3);
            PseudoSingleton<gameTime>.instance.SlowDown(0.05f, 0.1f);

            itemTries = 0;
            fishItemName = GetBasicItem();
        }

        if (fishLevel == -1) {
            PseudoSingleton<InGameTextController>.instance.ShowText("MISS!", transform.position + Vector3.up * (myPhysics.globalHeight + myPhysics.Zsize * 1.5f), 1, ColorNames.White, 0, 1, true, ColorNames.White, 1, ColorNames.Black);
        }
        // The spot's use is counted only when an item was won.
        if (fishItemName != "") {
            currentFishSpot.AddUse();
            currentFishSpot.MaterialJumpToPlayer(myPhysics.transform, fishSpotPosition, fishItemName);
        }

        // The detection cycle stops once the result is decided, before the rod is pulled out.
        StopCoroutine("DetectFishCycle");


        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.rodRemove, 1.4f, 1);

        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
        // End animation, then a second splash 0.12 s later and a 0.8 s pause.
        myAnimations.PlayAnimation("FishingEnd" + fishingAnimationDirection, 1, 0, 1.2f);
        yield return gameTime.WaitForSeconds(0.12f);
        splosh = Instantiate(PseudoSingleton<Lists>.instance.waterOrLavaSplosh(detectedFishingGround));
        splosh.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
        splosh.transform.position = (fishSpotPosition - Vector3.up * 0.4f);
        splosh.transform.localScale = Vector3.one * 0.7f;
        yield return gameTime.WaitForSeconds(0.80f);

        if (fishItemName != "") {
            yield return gameTime.WaitForSeconds(0.15f);
            // The popup starts with the GoodCatch term, replaced by PerfectCatch for level 2,
            // followed by a newline and the item text.
            string popupString = TranslationSystem.FindTerm("Terms", "GoodCatch");
            if (fishLevel == 2) {
                popupString = TranslationSystem.FindTerm("Terms", "PerfectCatch");
            }
            popupString += "\n";
            popupString += PseudoSingleton<Helpers>.instance.GetNewItemText(fishItemName);

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1);
            TButtonNavigation.myPlayer = myInfo.playerNum;
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, popupString, false);
            // Same popup wait as the dig: one frame, then until no popups remain, and only then is
            // the item added.
            yield return null;
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
            TButtonNavigation.myPlayer = myInfo.playerNum;
            PseudoSingleton<Helpers>.instance.AddPlayerItem(fishItemName);
            yield return gameTime.WaitForSeconds(0.2f);
            currentFishSpot.MaterialGetAnimation();



        }
        // Reached on every outcome, including a miss or level 0.
        EndFishing();

    }
}
