/*
 * Picks fishing and found-item rewards, grades the timing of a fishing reaction, and drives the
 * player's Raquel-carrying, object lifting and throwing, guarding and dash-input actions. The two
 * loot pickers share previousItem and itemTries, so consecutive results from either one avoid
 * repeats. The action methods gate on shared flags such as fishing, carryingRaquel, holdingObject,
 * guarding, climbing and dashIndex. They then run timed sequences as coroutines started and
 * stopped by name, so restarting a sequence first cancels the running one. Several methods call
 * StopAllStatus before starting, to clear whichever action was in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// Builds a rarer reward in stages: a weapon or blueprint, then a cog, then bolts, with a
    /// possible swap to an area material. It re-rolls by recursion when the result repeats the
    /// previous one.
    /// </summary>
    public string GetRareFishItem()
    {
        string itemFilchered = "";
        if (itemFilchered == "")
        {
            // Exactly 20 perfect catches always allows the weapon roll. Above 20 it happens one
            // time in 99, because Unity's integer Random.Range excludes its upper bound.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfPerfectCatches == 20 || (PseudoSingleton<Helpers>.instance.GetPlayerData().numberOfPerfectCatches > 20 && Random.Range(1, 100) == 1))
            {
                // Each fishing-findable weapon the player owns neither as an item nor as a
                // blueprint qualifies with a 1-in-4 roll. The blueprint is set only by the first
                // qualifier, but any later qualifier can overwrite it with a full weapon name. For
                // example, A qualifies and gives "ABlueprint", its 1-in-7 roll fails, then B
                // qualifies and its roll succeeds, so the result is "B".
                foreach (ItemObject i in PseudoSingleton<Lists>.instance.weaponDatabase.weaponList)
                {
                    if (i.canBeFoundFishing == true && Random.Range(1, 5) == 1 && PseudoSingleton<Helpers>.instance.PlayerHaveItem(i.itemName + "Blueprint") == 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem(i.itemName) == 0)
                    {
                        if (itemFilchered == "")
                        {
                            itemFilchered = i.itemName + "Blueprint";
                        }
                        // A qualifying weapon becomes the full item on a 1-in-7 roll, or always
                        // when the player already holds the blueprint chosen so far.
                        if ((Random.Range(1, 8) == 1) || (PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemFilchered)) > 0)
                        {
                            itemFilchered = i.itemName;
                        }
                    }
                }
            }
        }

        // Without a weapon result, a cog is offered on a 1-in-2 roll, but only while this player's
        // buff list is below GetMaxCogs. Otherwise the fallback is Bolts2.
        if (itemFilchered == "" && (Random.Range(1, 3) == 1) && (((myInfo.playerNum == 0) && (PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count < PseudoSingleton<Helpers>.instance.GetMaxCogs()))
            || (myInfo.playerNum == 1) && (PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Count < PseudoSingleton<Helpers>.instance.GetMaxCogs())))
        {
            bool cogFound = false;
            while (!cogFound)
            {
                // Rolls again until the pick is neither SyringeCog nor ReviveCog, so those two are
                // never handed out here.
                itemFilchered = PseudoSingleton<Lists>.instance.cogsDatabase.cogList[Random.Range(0, PseudoSingleton<Lists>.instance.cogsDatabase.cogList.Length - 1)].itemName;
                if (itemFilchered != "SyringeCog" && itemFilchered != "ReviveCog")
                    cogFound = true;
            }
        }
        else if (itemFilchered == "")
        {
            itemFilchered = "Bolts2";
        }

        // Because && binds tighter than ||, once itemTries exceeds 15 the result is always
        // replaced from the area pool. Below that, a Bolts2 result is replaced on a 1-in-9 roll,
        // and only while the cog cap is not reached.
        if ((itemTries > 15) || (Random.Range(1, 10) == 1) && (itemFilchered == "Bolts2") && (((myInfo.playerNum == 0) && (PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count < PseudoSingleton<Helpers>.instance.GetMaxCogs()))
               || (myInfo.playerNum == 1) && (PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Count < PseudoSingleton<Helpers>.instance.GetMaxCogs())))
        {
            List<string> fishItems = new List<string>();
            fishItems.Add("MetalScrap");
            fishItems.Add("IronBar");
            // The pool holds the two base materials plus the current area's own items, and
            // GetItemPlayerLacks chooses among them.
            fishItems.AddRange(PseudoSingleton<MapManager>.instance.currentAreaDescription.areaItems);
            itemFilchered = PseudoSingleton<Helpers>.instance.GetItemPlayerLacks(fishItems);
        }

        // A Bolts2 result is upgraded to Bolts3 one time in six.
        if ((itemFilchered == "Bolts2") && (Random.Range(0, 6) == 0))
        {
            itemFilchered = "Bolts3";
        }

        // After more than 20 calls the remembered item is cleared, so the repeat check below stops
        // rejecting results because of the last pick.
        if (itemTries > 20)
        {
            previousItem = "";
        }

        // Counts every call, recursive ones included, so a run of rejections eventually reaches
        // the thresholds at 15 and 20 above.
        itemTries++;

        if (previousItem != null)
        {
            // Rejects an exact repeat, and also two bolt results or two cog results in a row,
            // since "Bolts1", "Bolts2" and "Bolts3" all contain "Bolt".
            if (itemFilchered == previousItem || ((itemFilchered.Contains("Bolt") && (previousItem.Contains("Bolt"))) || ((itemFilchered.Contains("Cog") && (previousItem.Contains("Cog"))))))
            {
                return (GetRareFishItem());
            }
        }

        previousItem = itemFilchered;

        return (itemFilchered);
    }

    /// <summary>
    /// Chooses a common reward with a single chain of rolls. While under the cog cap the odds are
    /// cog 1/6, area material 5/18, Bolts2 5/18 and Bolts1 5/18. At the cap, each of the last three
    /// is 1/3.
    /// </summary>
    public string GetBasicItem()
    {
        string itemFilchered = "";

        // The cog branch applies only while this player's buff list is below GetMaxCogs, with the
        // same pick loop and exclusions as the rare picker.
        if (itemFilchered == "" && (Random.Range(1, 7) == 1) && (((myInfo.playerNum == 0) && (PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count < PseudoSingleton<Helpers>.instance.GetMaxCogs()))
               || (myInfo.playerNum == 1) && (PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Count < PseudoSingleton<Helpers>.instance.GetMaxCogs())))
        {
            bool cogFound = false;
            while (!cogFound)
            {
                itemFilchered = PseudoSingleton<Lists>.instance.cogsDatabase.cogList[Random.Range(0, PseudoSingleton<Lists>.instance.cogsDatabase.cogList.Length - 1)].itemName;
                if (itemFilchered != "SyringeCog" && itemFilchered != "ReviveCog")
                    cogFound = true;
            }
        }
        else if (Random.Range(1, 4) == 1)
        {
            List<string> fishItems = new List<string>();
            fishItems.Add("MetalScrap");
            fishItems.Add("IronBar");
            fishItems.AddRange(PseudoSingleton<MapManager>.instance.currentAreaDescription.areaItems);
            itemFilchered = PseudoSingleton<Helpers>.instance.GetItemPlayerLacks(fishItems);
        }
        else if (Random.Range(1, 3) == 1)
        {
            itemFilchered = "Bolts2";
        }
        else
        {
            itemFilchered = "Bolts1";
        }

        // Shares itemTries and previousItem with GetRareFishItem, so the repeat rule applies
        // across calls to both pickers.
        if (itemTries > 20)
        {
            previousItem = "";
        }

        itemTries++;

        if (previousItem != null)
        {
            // Same repeat rule as the rare picker, but the re-roll can never fall back to a forced
            // area item, so it relies on the reset after 20 tries.
            if (itemFilchered == previousItem || ((itemFilchered.Contains("Bolt") && (previousItem.Contains("Bolt"))) || ((itemFilchered.Contains("Cog") && (previousItem.Contains("Cog"))))))
            {
                return (GetBasicItem());
            }
        }
            
        previousItem = itemFilchered;

        return (itemFilchered);
    }

    /// <summary>
    /// Grades the reaction by its delay after fishTime and stores the grade in fishLevel. It also
    /// raises endFishingAnimation.
    /// </summary>
    public void StopFishingInput()
    {
        endFishingAnimation = true;

        // Percentage of luck given by GoldenRod
        float goldenRodBonusPercentage = 0f;

        // The bonus widens only the two success windows. The 1.4-second limit for the -1 grade
        // stays fixed.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("GoldenRod") > 0)
        {
            goldenRodBonusPercentage = 0.15f;
        }

        // Without the rod, a press within 0.34 s gives 2, within 0.65 s gives 1, within 1.4 s
        // gives -1, and anything later gives 0. With the rod the first two limits become 0.49 s
        // and 0.80 s, so a press at 0.45 s scores 2 instead of 1.
        if (Time.time < fishTime + 0.34f + goldenRodBonusPercentage)
        {
            fishLevel = 2;
        }
        else if (Time.time < fishTime + 0.65f + goldenRodBonusPercentage)
        {
            fishLevel = 1;
        }
        else if (Time.time < fishTime + 1.4f)
        {
            fishLevel = -1;
        }
        else
        {
            fishLevel = 0;
        }
    }

    /// <summary>
    /// Runs only while fishing or finishing a catch, so calling it at other times does nothing.
    /// </summary>
    public void EndFishing()
    {
        if (fishing == true || endingFishing == true)
        {
            // The coroutines are stopped by name, which only reaches coroutines that were started
            // with the string overload.
            StopCoroutine("DetectFishCycle");
            StopCoroutine("FishingCoroutine");
            fishing = false;
            // Puts the reflection sprite back to its vertically mirrored scale after the fishing
            // animation has changed it.
            myAnimations.myAnimator.myReflexTransform.localScale = new Vector3(1f, -1f, 1f);
            myAnimations.ResetAnimations();
            endingFishing = false;
            if (currentFishSpot != null)
            {
                // Lets the fish spot decide whether to vanish, then frees it for reuse.
                currentFishSpot.CheckIfDisappear();
                currentFishSpot.beingUsed = false;
            }
        }
    }

    /// <summary>
    /// Dropping is refused near an NPC or in mid-air.
    /// </summary>
    public void StopCarryingRaquel()
    {
        if (nearNPC)
            return;

        if (!myPhysics.grounded)
            return;

        StartCoroutine("StopCarryingRaquelCoroutine");
    }

    public bool CanCarryRaquel()
    {
        if (!CanFire(false, false))
            return false;
        if (meeleAttacking)
            return false;
        if (healing)
            return false;
        if (dashing)
            return false;
        // Requires an exact ground height of zero, so any hop or raised position blocks pickup.
        if (myPhysics.height != 0)
            return false;

        return true;
    }

    public void StartCarryingRaquel()
    {
        // Marks this player as the only carrier.
        if (myInfo.playerNum == 0)
        {
            RaquelBody.player1Carrying = true;
            RaquelBody.player2Carrying = false;
        }
        else
        {
            RaquelBody.player1Carrying = false;
            RaquelBody.player2Carrying = true;
        }
        // Clears attacking before StopAllStatus, so no attack carries over into the pickup
        // cutscene.
        attacking = false;

        StopAllStatus(true, true, true, true);
        StartCoroutine("StartCarryingRaquelCoroutine");
    }

    IEnumerator StartCarryingRaquelCoroutine()
    {
        // Freezes input and movement, then faces diagonally down on the current side. Mathf.Sign
        // returns 1 for zero, so a zero x faces right.
        characterCutscene = true;
        axis = Vector3.zero;
        myPhysics.delta = Vector3.zero;
        myDirection.y = -0.5f;
        myDirection.x = (Mathf.Sign(myDirection.x) * 0.5f);

        if (myDirection.x < 0)
            myAnimations.myAnimator.SetFlipX(true);
        else
            myAnimations.myAnimator.SetFlipX(false);

        // Set before the animation, so other code treats the player as carrying while the pickup
        // plays.
        carryingRaquel = true;

        //Play the first animation function until it is finished
        yield return (myAnimations.PlayGenericAnimationYielder(myAnimations.gettingRaquel, 0.06f, 1, false, true));

        characterCutscene = false;
        // Also clears the global cutscene flag once the pickup animation ends.
        PlayerInfo.cutscene = false;
    }

    /// <summary>
    /// Splits the drop animation in two and spawns the body between the halves. carryingRaquel
    /// stays true during the first half.
    /// </summary>
    IEnumerator StopCarryingRaquelCoroutine()
    {
        characterCutscene = true;
        axis = Vector3.zero;
        myPhysics.delta = Vector3.zero;
        myDirection.y = -0.5f;
        myDirection.x = (Mathf.Sign(myDirection.x) * 0.5f);

        if (myDirection.x < 0)
            myAnimations.myAnimator.SetFlipX(true);
        else
            myAnimations.myAnimator.SetFlipX(false);

        //Play the first animation function until it is finished
        yield return (myAnimations.PlayGenericAnimationYielder(myAnimations.droppingRaquel1, 0.06f, 1, false, false));

        // DropRaquel also clears characterCutscene, so the flag is raised again by nothing before
        // the second animation half.
        DropRaquel();

        carryingRaquel = false;

        yield return (myAnimations.PlayGenericAnimationYielder(myAnimations.droppingRaquel2, 0.06f, 1, false, true));

        characterCutscene = false;
    }

    /// <summary>
    /// Clears both carrier flags whichever player calls it, and saves the position and room for the
    /// body. It then spawns the body 0.66 units along the facing direction. For example, facing
    /// (0.5, -0.5) normalizes to about (0.71, -0.71) and places it about (0.47, -0.47) away.
    /// </summary>
    public void DropRaquel()
    {
        if (myInfo.playerNum == 0)
        {
            RaquelBody.player1Carrying = false;
            RaquelBody.player2Carrying = false;
        }
        else
        {
            RaquelBody.player1Carrying = false;
            RaquelBody.player2Carrying = false;
        }
        RaquelBody.raquelPosition = transform.position;
        RaquelBody.raquelRoom = PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
        characterCutscene = false;

        GameObject raquelBody = Instantiate(PseudoSingleton<Lists>.instance.raquelBody) as GameObject;
        raquelBody.transform.position = transform.position + (new Vector3(myDirection.normalized.x, myDirection.normalized.y, 0) * 0.66f);
    }

    /// <summary>
    /// Starts a lift only after several checks. StopAllStatus runs before NearAHoldableObject and
    /// the later checks, so a lift refused by those checks still clears the current status.
    /// </summary>
    public void LiftObject()
    {
        if (nearHoldingObjects.Count <= 0)
            return;

        if (!CanFire(false, false))
            return;

        if (holdingObject || meeleAttacking || liftingObject || throwingObject || myPhysics.currentPushableObject != null)
            return;

        StopAllStatus(true, true, true, true);

        bool objectNear = NearAHoldableObject();
        if (!objectNear)
            return;
        if (ridingMecha)
            return;
        if (myHoldingObject == null)
            return;
        if (myHoldingObject.playingTween)
            return;
        // Refuses objects more than 1.5 height units above or below the player.
        if (Mathf.Abs(myHoldingObject.myPhysics.globalHeight - myPhysics.globalHeight) > 1.5f)
            return;
        StartCoroutine("LiftHoldingObjectANim");
    }

    /// <summary>
    /// Ignored while a throw or lift is already running. placeOnGround is stored for
    /// ThrowObjectANim to read.
    /// </summary>
    public void ThrowObject(bool placeOnGround = false)
    {
        if (throwingObject || liftingObject || throwingObject)
            return;
        // placingObjectOnGround is stored for ThrowObjectANim to read.
        placingObjectOnGround = placeOnGround;

        // Clears the tap-tracking values and running before the throw starts.
        lastAxisTap = Vector2.zero;
        running = false;
        lastTapTime = 0;

        StartCoroutine("ThrowObjectANim");
    }

    /// <summary>
    /// Starts a guard. With crate set and no melee weapon, it instead slams the held crate. Holding
    /// anything other than a crate whose respawn conditions hold blocks the guard, as does a shovel
    /// action still in progress.
    /// </summary>
    public void BeginGuard(bool crate = false)
    {
        if (holdingObject && (myHoldingObject != null))
        {
            if (myHoldingObject.GetComponent<HoldableCrate>() == null || myHoldingObject.GetComponent<HoldableCrate>().ConditionsForCrateRespawn() == false)
            {
                return;
            }
            else if (holdingObject == true)
            {
                if (usingShovel)
                    return;
            }
        }

        if (!CanFire(false, crate))
        {
            return;
        }

        if (crate == true)
        {
            // With a melee weapon, the crate is set down and hit at once, and a normal guard
            // follows.
            if (myInfo.PlayerHaveMeleeWeapon())
            {
                crate = false;

                myHoldingObject.PlacedOnGround(myDirection);
                myHoldingObject.GotHit(null);
                myHoldingObject = null;
                holdingObject = false;
            }
        }

        StopAllStatus(true, true, true, false);

        if (crate == false)
        {
            // Guns and shurikens cannot guard, so the melee weapon is drawn first. An axe plays
            // the guard animation at 0.02 s per frame instead of 0.04 s.
            if (myInfo.GetCurrentWeaponClass() == EquipmentClass.Gun || PseudoSingleton<Helpers>.instance.GetWeaponObject(myInfo.GetCurrentEquippedWeapon()).meleeWeaponClass == MeleeWeaponClass.Shuriken)
            {
                myInfo.HoldMeleeWeapon();
            }
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(myInfo.GetCurrentEquippedWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                myAnimations.PlayGenericAnimation(myAnimations.guardAnimation1, 0.02f, 1, false, false);
            }
            else
            {
                myAnimations.PlayGenericAnimation(myAnimations.guardAnimation1, 0.04f, 1, false, false);
            }
            // While moving, the sprite is flipped when delta.x is zero or positive and unflipped
            // when it is negative. Standing still, the flip toggles when facing up or at low life.
            if (myPhysics.delta != Vector3.zero)
            {
                if (myPhysics.delta.x < 0)
                {
                    myAnimations.myAnimator.SetFlipX(false);
                }
                else
                {
                    myAnimations.myAnimator.SetFlipX(true);
                }
            }
            else
            {
                if(myDirection.y > 0)
                    myAnimations.myAnimator.ToggleFlipX();
                else if(myInfo.LowLife())
                    myAnimations.myAnimator.ToggleFlipX();
            }
        }
        else
        {

            // The crate slam aims with the live stick input and keeps the old facing when the
            // stick is neutral.
            axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
            axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();

            if (axis != Vector3.zero)
                myDirection = axis;

            Vector3 normalizedDirection = myDirection.normalized;
            // X is made absolute because the 8-way animation name covers the right side only, and
            // SetFlipX mirrors it for the left.
            normalizedDirection.x = Mathf.Abs(normalizedDirection.x);

            if (myDirection.normalized.x < 0)
            {
                myAnimations.myAnimator.SetFlipX(true);
            }
            else
            {
                myAnimations.myAnimator.SetFlipX(false);
            }

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.staminaBoom, 0.75f, 1f + Random.value * 0.5f);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollected, 1.4f, 1.4f + Random.value * 0.5f);
            myAnimations.PlayAnimation("Landing" + Helpers.Get8AxisDirection(normalizedDirection), 1, 0, 1, false, false);

            myHoldingObject.spriteRotationComponent.transform.DOKill();
            // Drops the crate sprite 1.25 units and nudges it 0.25 along the aim. After a 0.55 s
            // delay it tweens back to rest in 0.15 s, then resyncs the sprites with the height.
            myHoldingObject.spriteRotationComponent.transform.localPosition = Vector3.up * -1.25f;
            myHoldingObject.spriteRotationComponent.transform.localPosition += myDirection * 0.25f;
            myHoldingObject.spriteRotationComponent.transform.DOLocalMove(Vector3.zero, 0.15f, false).OnComplete(myPhysics.SetSpritesAtHeight).SetDelay(0.55f);

            PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(Vector3.right), 0, 0.6f);
            PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(Vector3.left), 0, 0.6f);

            PseudoSingleton<CameraSystem>.instance.startShake(3, 3, false);
        }
        // Both branches stop movement, cost 6 stamina and run the same guard timeline.
        myPhysics.delta = Vector3.zero;
        axis = Vector3.zero;
        DrainStamina(6, false);
        StartCoroutine("GuardCoroutine");
    }

    /// <summary>
    /// Timeline: a 0.175 s parry window, then either a 0.325 s windup and 0.05 s of guarding (0.55
    /// s in all) or, when holding an object, a 0.4 s shovel phase (0.575 s in all). Both end
    /// through EndGuard.
    /// </summary>
    IEnumerator GuardCoroutine()
    {
        meeleAttackCollider.GetComponent<PlayerMeleeAttackCollider>().ClearRicochetList();
        if (holdingObject == true)
        {
            usingShovel = true;
        }
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerGuardingSound, 1f, 1f);
        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
        myAnimations.hookshotEquipped = false;
        attacking = false;
        lastParryHitBox = null;

        running = false;
        // While beginGuarding is true, EndGuard returns at once, so outside calls cannot cut the
        // windup short.
        beginGuarding = true;

        parryCollider.SetActive(true);
        parryActive = true;

        yield return gameTime.WaitForSeconds(0.175f);

        parryCollider.SetActive(false);

        if (holdingObject == false)
        {
            parryActive = false;
            yield return gameTime.WaitForSeconds(0.325f);
            beginGuarding = false;

            guarding = true;

            yield return gameTime.WaitForSeconds(0.05f);
        }
        else
        {
            parryActive = false;
            beginGuarding = false;
            guarding = false;

            usingShovel = true;
            yield return gameTime.WaitForSeconds(0.4f);
            usingShovel = false;

            // guarding is set just before EndGuard, because EndGuard returns early unless guarding
            // is true.
            guarding = true;
        }

        EndGuard(true);
    }

    /// <summary>
    /// Ends a guard only after the windup, and only if one is active. It stops the coroutine by
    /// name, so an early outside call also cancels its remaining waits.
    /// </summary>
    public void EndGuard(bool resetAnimations)
    {
        if (beginGuarding)
        {
            return;
        }
        if (!guarding)
        {
            return;
        }

        StopCoroutine("GuardCoroutine");
        guarding = false;
        if (resetAnimations)
            myAnimations.ResetAnimations();
    }

    /// <summary>
    /// Checks run in this order and each may return: finishing actions, a spinner-grind attack,
    /// hazards and cutscenes, jump bookkeeping, stamina and recent attacks, wall kicks and air
    /// limits, then the press itself.
    /// </summary>
    public virtual void GetDashInput()
    {
        if (endingFishing || endingShovel || staminaChargeEffect)
            return;

        bool fallingDash = false;

        // The spinner attack is checked before deathRisk and the other blocks, so it can fire
        // where a dash could not.
        if (spinnerGrinding && ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).dash))
        {
            SpinnerAttack();
            return;
        }

        if (deathRisk)
            return;
        if (fallingIntoHole || dead || freeze || hookshotMovement)
            return;

        if (myPhysics.grounded && coyoteJumping)
        {
            coyoteJumping = false;
        }

        if (PlayerInfo.cutscene)
            return;

        // Touching ground or climbing restores every air jump.
        if (myPhysics.grounded || climbing)
        {
            dashIndex = 0;
            upwardDash = false;
            canDoUpwardAttack = true;
        }
        else
        {
            // Rising, or falling faster than -10, counts as already airborne. With at most one
            // jump, that uses up the jump (dashIndex 1). A slow fall outside coyote time and the
            // jetpack allows a falling dash instead.
            if (myPhysics.heightDelta > 0 || myPhysics.heightDelta < -10)
            {
                if (dashIndex == 0 && myInfo.maxJumps <= 1)
                    dashIndex = 1;
            }
            else if (!coyoteJumping && !usingJetpack)
            {
                fallingDash = true;
            }
        }
        if (justJumped)
            fallingDash = false;

        // A drained stamina bar blocks the dash only when Zsize is under 1.
        if (staminaDrained && myPhysics.Zsize < 1f) 
            return;
        if (JustDidAMeleeAttack())
            return;
        if (gotHit || bouncingBack || companionTime || Time.time < lastAttackTime + 0.2f || fallingIntoHole || spinAttacking || dead)
            return;

        if (wallKicked)
        {
            axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
            axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
            axis = axis.normalized;

            // After a wall kick, input is accepted only when it points exactly away from the
            // facing while stationary, or when jumps remain and it differs from the facing.
            if (!((axis == -myDirection && myPhysics.delta == Vector3.zero) || (dashIndex < myInfo.maxJumps && axis != myDirection)))
            {
                return;
            }
        }
        else if (myPhysics.height != 0 && !myInfo.hasJetpack && dashIndex >= myInfo.maxJumps)
        {
                // With jumps spent and no jetpack, the only mid-air action is starting the
                // spinner, which needs the Spinner item and free hands.
                if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).dash) && !ridingSpinner && !climbing && myPhysics.height != 0 && !carryingRaquel && !healing && !staminaDrained && !holdingObject && !staminaDrained
                    && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Spinner") > 0)
                {
                    StopAllStatus(true, true, true, true);
                    StartRidingSpinner(false);
                    return;
                }
            return;
        }

        // Reached with a jetpack as well. An airborne press is still refused once jumps are spent,
        // unless it is a falling dash, wall kick or climb.
        if (myPhysics.height != 0 && !fallingDash && !wallKicked && !climbing && dashIndex >= myInfo.maxJumps)
        {
            return;
        }

        // coyoteJumping is set by each press below and cleared only on touching ground, so a
        // second press before landing is refused here.
        if (coyoteJumping && !wallKicked)
        {
            return;
        }

        if (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).dash))
        {
            if(!climbing)
                coyoteJumping = true;
            if (ridingSpinner == true)
            {
                // Jumping off a spinner refunds 7 stamina.
                FillStamina(7);

                running = false;
                JumpWhileRidingSpinner(false);
            }
            else
            {
                jumpedWhileRiddingSpinner = false;
            }

            // Carrying something gives only a small hop (heightDelta 13) with no dash.
            if (holdingObject == true || carryingRaquel == true)
            {
                myPhysics.heightDelta = 13;

                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerJumpSound, 1, 1f);
                return;
            }

            upwardAttack = false;
            healing = false;
            duringReload = false;
            myAnimations.upperBodyAnimationPlaying = false;

            // Characters that cannot jump roll instead. A roll already in progress is not
            // restarted while dashing.
            if (myInfo.canJump == false && !climbing)
            {
                if (!dashing)
                {
                    StopAllStatus(true, true, false, true);
                    StopCoroutine("RollFinish");
                    StopCoroutine("RollANim");
                    StartCoroutine("RollANim");
                }
            }
            else
            {
                Dash(0);
            }
        }
    }

    /// <summary>
    /// Runs until stopped externally, once every 0.1 s. Smoke intensity is 1.3 - 0.2 × height,
    /// clamped to 0.3 to 1, so height 2 gives 0.9 and height 5 or more gives 0.3. The first pass
    /// always uses 1.
    /// </summary>
    IEnumerator JetpackCoroutine()
    {
        bool firstLoopPassed = false;
        float tempSpeed = 0;
        while (true)
        {
            float smokeIntensity = Mathf.Clamp(1.3f - (myPhysics.height * 0.2f), 0.3f, 1);

            if (firstLoopPassed == false)
            {
                smokeIntensity = 1;
            }
            firstLoopPassed = true;


            // Particle lifetime grows with height, clamped to 0.2 to 0.8 s. For example, height 5
            // gives 0.5 s.
            tempSpeed = Mathf.Clamp((myPhysics.height * 0.1f), 0.2f, 0.8f);
            jetpackSmoke1.startLifetime = tempSpeed;
            jetpackSmoke2.startLifetime = tempSpeed;

            // No ground smoke is spawned over a hole. Both puffs are placed at height 0 and pushed
            // ahead by twice this frame's movement.
            if (myPhysics.currentElevatedGround == null || myPhysics.currentElevatedGround.hole == false)
            {
                DynamicSmokeObject smokeObject = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>();
                smokeObject.GetComponent<SortingObject>().height = 0;
                smokeObject.GetComponent<SortingObject>().SetSpritesAtHeight();
                smokeObject.transform.position += myPhysics.delta * Time.deltaTime * 2f;
                smokeObject.PlaySmoke(AxisDirections.LEFT, 0, smokeIntensity);

                DynamicSmokeObject rightsmokeObject = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>();
                rightsmokeObject.GetComponent<SortingObject>().height = 0;
                rightsmokeObject.GetComponent<SortingObject>().SetSpritesAtHeight();
                rightsmokeObject.transform.position += myPhysics.delta * Time.deltaTime * 2f;
                rightsmokeObject.PlaySmoke(AxisDirections.RIGHT, 0, smokeIntensity);
            }
            
            // Below height 5 over deep water, a splash from waterOrLavaSplosh appears on each pass
            // as well.
            if ((myPhysics.height < 5 && myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.deepWater == true))
            {
                GameObject splash = Instantiate(PseudoSingleton<Lists>.instance.waterOrLavaSplosh(myPhysics.currentElevatedGround)) as GameObject;
                splash.GetComponent<SortingObject>().CopyOtherObject(myPhysics, false);
                splash.GetComponent<SortingObject>().height = 0;
                splash.GetComponent<SortingObject>().SetSpritesAtHeight();
                splash.transform.position += Vector3.up * 0.1f;
            }
            yield return gameTime.WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Restarts the dash with the given impulse. climbingDash is true only for a climb not made
    /// with the hookshot.
    /// </summary>
    public virtual void Dash(float impulseStrength = 0)
    {
        climbingDash = false;
        if (climbing && !hookshotClimbing)
        {
            climbingDash = true;
        }
        landing = false;
        // wallKicked is kept across StopAllStatus, so DashCoroutine can still see that the dash
        // came from a wall kick.
        bool wasWallKicked = wallKicked;
        StopAllStatus(true, false, false, true);
        wallKicked = wasWallKicked;
        StopCoroutine("RollFinish");

        StopCoroutine("DashCoroutine");
        StartCoroutine("DashCoroutine", impulseStrength);
    }
}
