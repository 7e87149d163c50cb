/*
 * Runs a character's charged spin attack, sizes the melee hitbox for each facing, throws shurikens
 * and fires guns, all as parts of one partial controller that share its state flags
 * (meleeCharging, meeleAttacking, dashing and others), myPhysics, deltaTween and the melee
 * collider. The spin coroutine waits out a hold time shortened by SpinChipB chips, then on release
 * drains stamina, lunges, enlarges the collider and may burst meteor shots. The shuriken coroutine
 * steps through the attack animation frame by frame, starting a slide on frame 2 and spawning the
 * projectile on frame 4. The gun coroutine settles ammo and the Reload buff, spawns smoke and
 * casing effects, then picks a spread pattern by weapon name and ends on the weapon's cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// Coroutine that yields one frame per loop pass; it ends only through one of its yield breaks:
    /// stamina drained, an early release on the ground, or a finished spin.
    /// </summary>
    IEnumerator MeleeAttackCharge() {
        meeleAttacking = false;
        float startingTime = Time.time;
        // MeleeAttackFlash keeps flashing only while this flag is true, so every exit path clears
        // it.
        meleeCharging = true;
        running = false;
        if (chargingWithAxe) myAnimations.PlayAnimation("AxeSpinAttackBegin");
        else myAnimations.PlayAnimation("SwordSpinAttackBegin");

        bool chargeTimePassed = false;
        // The base hold time is 0.7s; SpinChipB chips cut it: one chip gives 0.35s, two give
        // 0.175s, three or more give 0.05s.
        float chargeTime = 0.7f;

        if(Helpers.instance.NumberOfChipsEquipped("SpinChipB", myInfo.playerNum) == 1) chargeTime = 0.35f;
        if(Helpers.instance.NumberOfChipsEquipped("SpinChipB", myInfo.playerNum) == 2) chargeTime = 0.175f;
        if(Helpers.instance.NumberOfChipsEquipped("SpinChipB", myInfo.playerNum) > 2) chargeTime = 0.05f;
        if (chargingWithAxe) AudioController.Play(GlobalGameManager.instance.gameSounds.axeSpinAttackBeginSound);
        else AudioController.Play(GlobalGameManager.instance.gameSounds.swordSpinAttackBeginSound);
        while (true) {
            // Checked at the start of every pass, so running out of stamina cancels the spin
            // whether or not the charge has completed.
            if (staminaDrained) {
                meleeCharging = false;
                spinAttacking = false;
                yield break;
            }

            yield return null;

            // Before full charge, this stalls while airborne, dashing, landing or with Zsize below
            // 1. startingTime is fixed and Time.time keeps running, so the stalled time still
            // counts toward chargeTime.
            if (!chargeTimePassed) {
                while (!myPhysics.grounded || dashing || landing || myPhysics.Zsize < 1f) yield return null;
            }

            if (!ButtonSystem.GetKey(lastMeeleWeaponButton, false)) {
                // Letting go before the charge completes cancels quietly, with no stamina spent.
                if (!chargeTimePassed && myPhysics.grounded && !dashing) {
                    meleeCharging = false;
                    myAnimations.ResetAnimations();
                    yield break;
                } else if(chargeTimePassed){
                    StopAllStatus(true, true, false, true);
                    if (dashing || !myPhysics.grounded) {
                        myPhysics.heightDelta = 7;
                    }
                    // The cost multiplier follows the held weapon's class, not chargingWithAxe: an
                    // axe costs 1.5x and anything else 2x, so a weapon cost of 10 drains 15 or 20.
                    if (Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe) {
                        DrainStamina(Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).cost * 1.5f);
                    } else {
                        DrainStamina(Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).cost * 2);
                    }
                    staminaRechargeDelay = 1;
                    // Cleared here and read again after the enlarged collider is set; the meteor
                    // burst below needs it to still be false then.
                    hitSomething = false;
                    spinAttacking = true;
                    UpdateFireDirection();
                    // The lunge starts at 20x fireDirection and the tween below eases it to zero
                    // over 0.3s. Any older tween is killed first so two tweens never write delta
                    // at the same time.
                    myPhysics.delta = fireDirection * 20;
                    // On a non-keyboard device with no movement axis and no side axis, the lunge
                    // is dropped and the spin happens in place.
                    if (GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType != InputType.Keyboard && axis == Vector3.zero && GlobalInputManager.instance.inputData.GetInputProfile(myInfo.playerNum).GetSideAxis() == Vector3.zero) {
                        myPhysics.delta = Vector3.zero;
                    }
                    if (deltaTween != null) deltaTween.Kill();
                    deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, 0.3f).SetEase(Ease.OutSine);
                    myDirection = fireDirection;
                    WeaponObject weapon = Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon());
                    // Later checks override earlier ones, so meteor (0.75) beats fire (0.8), which
                    // beats freeze (1.2), which beats electric (1.15); a weapon with both freeze
                    // and fire chances plays at 0.8.
                    float soundPitch = 1;
                    if (weapon.eletricPossibility > 0) soundPitch = 1.15f;
                    if (weapon.freezePossibility > 0) soundPitch = 1.2f;
                    if (weapon.firePossibility > 0) soundPitch = 0.8f;
                    if (weapon.meteorWeapon) soundPitch = 0.75f;
                    StartCoroutine(ElementalWeaponSound(weapon, 0.25f));
                    if (chargingWithAxe) AudioController.Play(GlobalGameManager.instance.gameSounds.axeSpinAttackSound, 1, soundPitch);
                    else AudioController.Play(GlobalGameManager.instance.gameSounds.swordSpinAttackSound, 1, soundPitch);
                    // Stops the looping flash sound that was stored when the charge completed.
                    chargeFlashingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    CameraSystem.instance.startShake(8, 5);
                    meleeCharging = false;
                    meeleAttacking = true;
                    if (chargingWithAxe) myAnimations.PlayAnimation("AxeSpinAttack");
                    else myAnimations.PlayAnimation("SwordSpinAttack");
                    GlobalInputManager.instance.StrongVibration(myInfo.playerNum, 0.12f);
                    // After a 0.1s wind-up, the hitbox grows to 7.5 by 7 with zero offset, so it
                    // covers every side of the character rather than one facing.
                    yield return gameTime.WaitForSeconds(0.1f);
                    meeleAttackCollider.size = new Vector2(7.5f, 7f);
                    meeleAttackCollider.offset = new Vector2(0, 0);
                    SetMeleeAttackColliderDamage(Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()));
                    // One frame passes before hitSomething is read for the meteor burst.
                    yield return null;
                    if(Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).meteorWeapon && !hitSomething) {
                        // Six shots: four diagonals at x = ±0.8, y = ±0.35, plus straight down and
                        // straight up.
                        InstantiateMeteorShot(new Vector3(0.8f, 0.35f));
                        InstantiateMeteorShot(new Vector3(0.8f, -0.35f));
                        InstantiateMeteorShot(new Vector3(-0.8f, 0.35f));
                        InstantiateMeteorShot(new Vector3(-0.8f, -0.35f));
                        InstantiateMeteorShot(new Vector3(0, -1));
                        InstantiateMeteorShot(new Vector3(0, 1));
                    }
                    // The spin stays active for a further 0.6s before the attack flag and statuses
                    // are cleared.
                    yield return gameTime.WaitForSeconds(0.6f);
                    meeleAttacking = false;
                    StopAllStatus(true, true, true, true);
                    yield break;
                }
                
            }

            // The chargeTimePassed guard makes this block run once per charge: feedback, a stored
            // looping flash sound, a smoke puff to each side, a shake and the flash coroutine. The
            // 0.05s wait before the 0.1s time stop also means no release is read during it.
            if (!chargeTimePassed && Time.time > startingTime + chargeTime) {
                chargeTimePassed = true;
                GlobalInputManager.instance.NormalVibration(myInfo.playerNum, 0.08f);
                AudioController.Play(GlobalGameManager.instance.gameSounds.spinAttackBoomSound);
                chargeFlashingSoundInstance = AudioController.Play(GlobalGameManager.instance.gameSounds.spinAttackFlashingSound);
                PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(Vector3.right));
                PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(Vector3.left));
                CameraSystem.instance.startShake(8, 5);
                // Started by name, which lets it also be stopped by name.
                StartCoroutine("MeleeAttackFlash");
                yield return gameTime.WaitForSeconds(0.05f);
                gameTime.instance.TimeStop(0.1f);
            }
            
        }
    }

    /// <summary>
    /// Alternates the flash material (0.05s) with the upper-body renderer's material (0.07s), a
    /// 0.12s cycle. The flag is tested only after the restoring step, so the loop always exits with
    /// the normal material back in place.
    /// </summary>
    IEnumerator MeleeAttackFlash() {
        float waitTime = 0.07f;
        while (meleeCharging) {
            myAnimations.myAnimator.mySpriteRenderer.sharedMaterial = Lists.instance.flashMaterial;
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimations.myAnimator.mySpriteRenderer.sharedMaterial = myAnimations.myUpperBodyAnimator.mySpriteRenderer.sharedMaterial;
            yield return gameTime.WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Sets the hitbox size and offset from the animation's facing. Only UP, DOWN, DOWN_RIGHT and
    /// UP_RIGHT are listed; RIGHT and every other value get the last box (5 by 3.5, offset 1,
    /// 0.75).
    /// </summary>
    public void SetSwordAttackCollider(AxisDirections animationDirection) {
        if (animationDirection == AxisDirections.UP) {
            meeleAttackCollider.size = new Vector2(3.5f, 3.5f);
            meeleAttackCollider.offset = new Vector2(0.25f, 1.75f);
        } else if (animationDirection == AxisDirections.DOWN) {
            meeleAttackCollider.size = new Vector2(4.5f, 3.5f);
            meeleAttackCollider.offset = new Vector2(0, -0.25f);
        } else if (animationDirection == AxisDirections.DOWN_RIGHT) {
            meeleAttackCollider.size = new Vector2(4.2f, 4.2f);
            meeleAttackCollider.offset = new Vector2(0.8f, -0.3f);
        } else if (animationDirection == AxisDirections.UP_RIGHT) {
            meeleAttackCollider.size = new Vector2(4.1f, 4.1f);
            meeleAttackCollider.offset = new Vector2(0.75f, 1.25f);
        } else {
            meeleAttackCollider.size = new Vector2(5, 3.5f);
            meeleAttackCollider.offset = new Vector2(1, 0.75f);
        }
    }

    /// <summary>
    /// Unlike the sword version, these are separate checks with no fallback. Facings other than the
    /// five listed (LEFT, UP_LEFT, DOWN_LEFT and others) leave the collider as it was.
    /// </summary>
    public void SetAxeAttackCollider(AxisDirections animationDirection) {
        if (animationDirection == AxisDirections.UP) {
            meeleAttackCollider.offset = new Vector2(0.4f, 2f);
            meeleAttackCollider.size = new Vector2(3.5f, 4f);
        }
        if (animationDirection == AxisDirections.DOWN) {
            meeleAttackCollider.offset = new Vector2(0.4f, -0.5f);
            meeleAttackCollider.size = new Vector2(3f, 5);
        }
        if (animationDirection == AxisDirections.DOWN_RIGHT) {
            meeleAttackCollider.offset = new Vector2(1.15f, -0.16f);
            meeleAttackCollider.size = new Vector2(3.8f, 4f);
        }
        if (animationDirection == AxisDirections.RIGHT) {
            meeleAttackCollider.offset = new Vector2(1.5f, 1);
            meeleAttackCollider.size = new Vector2(5, 3.5f);
        }
        if (animationDirection == AxisDirections.UP_RIGHT) {
            meeleAttackCollider.offset = new Vector2(1.5f, 1.75f);
            meeleAttackCollider.size = new Vector2(4, 3.5f);
        }
    }

    public bool CanThrowShuriken() {
        // The limit is ShurikenChip count + 1. With no chips, one shuriken is allowed, and this
        // returns false once shurikensThrow reaches 1; with two chips the limit is 3.
        if (shurikensThrow >= Helpers.instance.NumberOfChipsEquipped("ShurikenChip", myInfo.playerNum) + 1) return false;
        else return true;
    }

    IEnumerator ShurikenCoroutine() {
        WeaponObject currentWeaponObject = Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon());
        running = false;
        // Guarding ends before the eligibility check, so a refused throw still drops the guard.
        EndGuard(false);
        if (staminaDrained || !CanThrowShuriken()) {
            myAnimations.ResetAnimations();
            yield break;
        }
        // Other upper-body actions are cleared so the throw animation and flags take over.
        myAnimations.hookshotEquipped = false;
        attacking = false;
        healing = false;
        duringReload = false;
        myAnimations.upperBodyAnimationPlaying = false;
        meeleAttacking = true;
        UpdateFireDirection();
        MouseController.instance.playerAimInterface[myInfo.playerNum].AnimateCursor();

        AudioController.Play(myAnimations.meeleAttacks[0].soundEffect);
        // The animation uses only right-side and vertical sprites: left facings are folded to
        // their right mirrors, and the horizontal flip below restores the left look.
        AxisDirections a = Helpers.Get8AxisDirection(fireDirection);
        if (a == AxisDirections.LEFT) a = AxisDirections.RIGHT;
        if (a == AxisDirections.UP_LEFT) a = AxisDirections.UP_RIGHT;
        if (a == AxisDirections.DOWN_LEFT) a = AxisDirections.DOWN_RIGHT;
        if (fireDirection.x < 0) myAnimations.myAnimator.SetFlipX(true);
        else myAnimations.myAnimator.SetFlipX(false);

        // Standing still and not jump attacking gives a slide of speed x1 over 0.15s; otherwise it
        // is x2 over 0.22s. Delta is zeroed first, so the character holds still until the movement
        // frame.
        float tweenDuration = 0.15f;
        float slipingSpeedMultiplier = 0;
        Vector3 targetDelta = Vector3.zero;
        myPhysics.delta = targetDelta;
        if (axis == Vector3.zero && !jumpAttacking) {
            slipingSpeedMultiplier = 1;
            tweenDuration = 0.15f;
        } else {
            slipingSpeedMultiplier = 2;
            tweenDuration = 0.22f;
        }
        
        targetDelta = fireDirection * speed * slipingSpeedMultiplier;

        // Each loop pass waits one frameTime, keeping the frame counter in step with the animation
        // PlayGenericAnimation started; the whole throw lasts frames.Length x frameTime.
        float animationDealyTime = myAnimations.meeleAttacks[0].frameTime;
        Sprite[] currentAnimationSprites = Helpers.instance.GetDirectionalAnimation(myAnimations.meeleAttacks[0].attackAnimation, a).frames;
        myAnimations.PlayGenericAnimation(currentAnimationSprites, animationDealyTime);

        int attackFrames = 0;
        // With four or fewer frames the spawn frame is never reached, so no shuriken is made and
        // no stamina is drained.
        int frameWhenShurikenSpawns = 4;
        int frameWhenMovementStarts = 2;
        Debug.Log("Animation begin");
        while (attackFrames < currentAnimationSprites.Length) {
            if (attackFrames == frameWhenMovementStarts) {
                if (axis != Vector3.zero) {
                    PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>().PlaySmoke(Helpers.Get8AxisDirection(fireDirection.normalized));
                }
                myPhysics.delta = targetDelta;
                if (deltaTween != null) deltaTween.Kill();
                deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, tweenDuration).SetEase(Ease.OutSine);
                myDirection = fireDirection;
            }
            if (attackFrames == frameWhenShurikenSpawns) {
                GlobalInputManager.instance.NormalVibration(myInfo.playerNum, 0.08f);
                float finalCost = Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).cost;
                lastAttackTime = Time.time;
                DrainStamina(finalCost);
                // The prefab is switched off before Instantiate so the clone starts inactive and
                // can be set up before it is activated; the prefab is switched back on right
                // after.
                currentWeaponObject.shurikenPrefab.gameObject.SetActive(false);
                GameObject newShuriken = Instantiate(currentWeaponObject.shurikenPrefab, null);
                // The shuriken spawns one fireDirection ahead, moves at 10x fireDirection, and is
                // given the player's slide velocity as targetDelta.
                newShuriken.transform.position = transform.position + fireDirection;
                newShuriken.GetComponent<SortingObject>().CopyOtherObject(myPhysics, false);
                newShuriken.GetComponent<TopdownPhysics>().delta = fireDirection * 10;
                newShuriken.GetComponent<ShurikenController>().playerNum = myInfo.playerNum;
                newShuriken.GetComponent<ShurikenController>().targetDelta = targetDelta;
                currentWeaponObject.shurikenPrefab.gameObject.SetActive(true);
                Atributes shurikenAtribute = newShuriken.GetComponent<ShurikenController>().myAtributes;
                newShuriken.gameObject.SetActive(true);
                // Damage and elemental chances are written after SetActive(true), so code that
                // runs on enable sees the values the prefab had.
                shurikenAtribute.damage = myInfo.CalculatePlayerDamage(Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()));
                shurikenAtribute.freezePossibility = currentWeaponObject.freezePossibility;
                shurikenAtribute.firePossibility = currentWeaponObject.firePossibility;
                shurikenAtribute.eletricPossibility = currentWeaponObject.eletricPossibility;
            }
            yield return gameTime.WaitForSeconds(animationDealyTime);
            attackFrames++;
        }
        meeleAttacking = false;
        myPhysics.delta = Vector2.zero;
        myAnimations.ResetAnimations();
        CheckIfFireIsHeldDown();
    }

    public bool CanUseFreezeGunsInfinitly() {
        // Needs both a freeze chance above 10 on the held weapon and "FreezeMail" as this player's
        // armor in the loaded save slot. Either alone returns false.
        if (Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).freezePossibility > 10 && GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].playersEquipData[myInfo.playerNum].equippedArmor == "FreezeMail") {
            return true;
        } else return false;
    }

    public void ActivateMagnets() {
        magnetParticlesBackward.Play();
    }
    public void DisableMagnets() {
        magnetParticlesBackward.Stop();
    }

    IEnumerator GunFireCoroutine() {
        beginGuarding = false;
        parryActive = false;
        guarding = false;
        // With the hookshot equipped, the nested HookshotMovement runs to its end and no gun logic
        // follows.
        if (myAnimations.hookshotEquipped) {
            yield return HookshotMovement();
            yield break;
        }
        WeaponObject currentWeaponObject = Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon());

        // The Reload buff refills an empty magazine before firing, to the weapon's total for its
        // current level, and uses up one buff charge.
        if (Helpers.instance.PlayerHaveBuff(PlayerBuffTypes.Reload, myInfo.playerNum) && Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] <= 0) {
            Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] = Helpers.instance.GetTotalBullets(currentWeaponObject.itemName, Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentLevel);
            BuffsInterfaceController.instance.ReduceBuff(myInfo.playerNum, PlayerBuffTypes.Reload, 1);
        }
        // The HUD reacts before the ammo check, so even a dry trigger pull shakes and pings the
        // icon.
        LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].UpdatePlayerWeapon(currentWeaponObject);
        LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].ShakeIcon();
        LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].PingWeaponHUD();
        LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].CancelBulletRefill();

        // Out of ammo (unless the freeze armor case applies), this plays the empty sound, marks
        // the fire time and ends after four basic animation frames.
        if (Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] <= 0 && !CanUseFreezeGunsInfinitly()) {
            AudioController.Play(GlobalGameManager.instance.gameSounds.playerOutOfAmmoSound);
            lastGunFireTime = Time.time;
            yield return gameTime.WaitForSeconds(myAnimations.basicAnimationTime * 4);
            yield break;
        }

        // While dashing no shot is made and no bullet spent, but the closing cooldown wait below
        // still runs.
        if (!dashing) {
            LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].DropBolt();
            if (currentWeaponObject.itemName == "Shotgun") GlobalInputManager.instance.StrongVibration(myInfo.playerNum, 0.12f);
            else if (currentWeaponObject.itemName == "DoctorsPistol") GlobalInputManager.instance.NormalVibration(myInfo.playerNum, 0.08f);
            else GlobalInputManager.instance.WeakVibration(myInfo.playerNum, 0.05f);
            // Each shot costs one bullet; DoubleBarrelChip takes a second one only if one is left.
            // 3 bullets end at 1, but 1 bullet ends at 0 with no second taken.
            Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] -= 1;
            if (Helpers.instance.NumberOfChipsEquipped("DoubleBarrelChip", myInfo.playerNum) > 0 && Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] > 0) {
                Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] -= 1;
            }
            // With the Reload buff, a magazine just emptied is refilled at once for one more buff
            // charge; without it, reaching exactly 0 plays the magazine-empty sound.
            if (Helpers.instance.PlayerHaveBuff(PlayerBuffTypes.Reload, myInfo.playerNum)) {
                if (Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] <= 0) {
                    Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] = Helpers.instance.GetTotalBullets(currentWeaponObject.itemName, Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentLevel);
                    BuffsInterfaceController.instance.ReduceBuff(myInfo.playerNum, PlayerBuffTypes.Reload, 1);
                }
            } else {
                if (Helpers.instance.GetEquipmentData(currentWeaponObject.itemName).currentBullets[myInfo.playerNum] == 0) {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.magazineEmptySound);
                }
            }
            LifeBarsManager.instance.weaponHUDList[myInfo.playerNum].UpdatePlayerWeapon(currentWeaponObject);
            Vector3 finalFireDirection = fireDirection.normalized;
            
            GameObject newVFX = ObjectPoolManager.instance.ActivatePoolObject("GunFireSmokes", Vector3.zero, false);
            newVFX.transform.parent = transform.parent;
            // The smoke is placed 0.75 units along the fire direction plus a tenth of the current
            // velocity, and its child is raised by the character's height plus 1.25.
            newVFX.transform.position = transform.position + fireDirection.normalized * 0.75f + myPhysics.delta * 0.1f;
            newVFX.transform.GetChild(0).transform.localPosition = Vector3.up * (myPhysics.globalHeight + 1.25f);
            // Atan2 takes (x, y) here, unlike the (y, x) used for the spreads below. Firing right
            // gives 90 - 90 = 0 degrees about X; firing up gives -90; a further 90 degrees about Y
            // is then added.
            newVFX.transform.GetChild(0).eulerAngles = (Mathf.Atan2(finalFireDirection.x, finalFireDirection.y) * Mathf.Rad2Deg - 90) * Vector3.right;
            newVFX.transform.GetChild(0).eulerAngles += Vector3.up * 90;
            newVFX.gameObject.SetActive(true);

            ScenarioDebris newDebris = null;
            // Every weapon except the two throwers ejects a casing, so newDebris is non-null in
            // the shotgun branch below.
            if (currentWeaponObject.itemName != "Flamethrower" && currentWeaponObject.itemName != "Icethrower") {
                newDebris = ObjectPoolManager.instance.ActivateSortingObjectPool("BulletDebrisPool", false, myPhysics).GetComponent<ScenarioDebris>();
            }
            // Contains also matches GranadeShotgun. The casing is moved ahead by fireDirection
            // only while AttackBounceBack uses it, then returned to the character.
            if (currentWeaponObject.itemName.Contains("Shotgun")) {
                newDebris.transform.position += fireDirection;
                AttackBounceBack(newDebris.GetComponent<SortingObject>(), 10f, 0.1f);
                newDebris.transform.position = transform.position;
                // Shotgun-type weapons show smoke children 0 and 2 with a stronger shake (6, 5);
                // all others show children 1 and 3 with a (3, 3) shake.
                newVFX.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
                newVFX.transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
                newVFX.transform.GetChild(0).transform.GetChild(2).gameObject.SetActive(true);
                newVFX.transform.GetChild(0).transform.GetChild(3).gameObject.SetActive(false);
                CameraSystem.instance.startShake(6, 5);
            } else {
                newVFX.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
                newVFX.transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
                newVFX.transform.GetChild(0).transform.GetChild(2).gameObject.SetActive(false);
                newVFX.transform.GetChild(0).transform.GetChild(3).gameObject.SetActive(true);
                CameraSystem.instance.startShake(3, 3);
            }
            if (newDebris != null) {
                // The int overload of Random.Range excludes its maximum, so the casing gets 8 to
                // 11 as the first argument and flies backward at 3 or 4 times the fire direction.
                newDebris.ApplyMovement(Random.Range(8, 12), finalFireDirection * -Random.Range(3, 5), Vector3.zero);
                newDebris.myPhysics.height += 1;
                newDebris.GetComponent<ScenarioDebris>().debrisRenderer.color = Color.yellow;
                newDebris.GetComponent<ScenarioDebris>().noFallEffect = true;
            }
            // Weapon behavior is chosen by exact item name; any name not listed falls through to
            // the single-bullet branch.
            if (currentWeaponObject.itemName == "GranadeLauncher") {
                InstantiateGranade(granadePool, finalFireDirection, 10);
                CheckForDoubleBarrel(granadePool, finalFireDirection, true);
            } else if (currentWeaponObject.itemName == "IceGranade") {
                // Without the chip, one grenade goes straight ahead. With it, two go at -25 and
                // +25 degrees and none on the center line: firing at 0 degrees gives -25 and 25.
                if (Helpers.instance.NumberOfChipsEquipped("DoubleBarrelChip", myInfo.playerNum) == 0) {
                    InstantiateGranade(granadePool, finalFireDirection, 9, true);
                } else {
                    Vector3[] secondaryGranadeDirections = new Vector3[2];
                    secondaryGranadeDirections[0] = finalFireDirection;
                    float baseAngle = Mathf.Atan2(finalFireDirection.y, finalFireDirection.x) * Mathf.Rad2Deg;
                    float currentAngle = (baseAngle + -25) * Mathf.Deg2Rad;
                    secondaryGranadeDirections[0] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                    currentAngle = (baseAngle + 25) * Mathf.Deg2Rad;
                    secondaryGranadeDirections[1] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                    foreach (Vector3 dir in secondaryGranadeDirections) {
                        InstantiateGranade(granadePool, dir, 9, true);
                    }
                }
            }else if (currentWeaponObject.itemName == "GranadeShotgun") {
                // A center grenade plus two at ±35 degrees, each also passed through the
                // double-barrel check.
                Vector3[] secondaryGranadeDirections = new Vector3[3];
                secondaryGranadeDirections[0] = finalFireDirection;
                float baseAngle = Mathf.Atan2(finalFireDirection.y, finalFireDirection.x) * Mathf.Rad2Deg;
                float currentAngle = (baseAngle + -35) * Mathf.Deg2Rad;
                secondaryGranadeDirections[1] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                currentAngle = (baseAngle + 35) * Mathf.Deg2Rad;
                secondaryGranadeDirections[2] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                foreach (Vector3 dir in secondaryGranadeDirections) {
                    InstantiateGranade(granadePool, dir, 10);
                    CheckForDoubleBarrel(granadePool, dir, true);
                }
            }
            else if (currentWeaponObject.itemName == "Shotgun") {
                // Five pellets at 0, +16, +32, -16 and -32 degrees from the aim: firing up (90
                // degrees) gives 90, 106, 122, 74 and 58.
                Vector3[] secondaryBulletDirections = new Vector3[5];
                secondaryBulletDirections[0] = finalFireDirection;
                float baseAngle = Mathf.Atan2(finalFireDirection.y, finalFireDirection.x) * Mathf.Rad2Deg;
                float currentAngle = (baseAngle + 16) * Mathf.Deg2Rad;
                secondaryBulletDirections[1] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                currentAngle = (baseAngle + 32) * Mathf.Deg2Rad;
                secondaryBulletDirections[2] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                currentAngle = (baseAngle - 16) * Mathf.Deg2Rad;
                secondaryBulletDirections[3] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                currentAngle = (baseAngle - 32) * Mathf.Deg2Rad;
                secondaryBulletDirections[4] = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                foreach (Vector3 dir in secondaryBulletDirections) {
                    InstantiateBullet(blaster1Pool, dir, 40);
                    CheckForDoubleBarrel(blaster1Pool, dir, false);
                }
            } else {
                // A two-handed gun fired within 0.2s of the last shot gets an integer jitter of -3
                // to 2 degrees, because the int Random.Range excludes 3.
                if (Time.time < lastGunFireTime + 0.2f && currentWeaponObject.twoHandedGun) {
                    float currentAngle = (Mathf.Atan2(finalFireDirection.y, finalFireDirection.x) * Mathf.Rad2Deg + Random.Range(-3, 3)) * Mathf.Deg2Rad;
                    finalFireDirection = new Vector3(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle), 0);
                }
                // Both throwers use flamePool, with the extra flag set for ice, and neither goes
                // through the double-barrel check.
                if (currentWeaponObject.itemName == "Flamethrower") {
                    InstantiateBullet(flamePool, finalFireDirection, 40);
                } else if (currentWeaponObject.itemName == "Icethrower") {
                    InstantiateBullet(flamePool, finalFireDirection, 40, true);
                } else {
                    InstantiateBullet(blaster1Pool, finalFireDirection, 40);
                    CheckForDoubleBarrel(blaster1Pool, finalFireDirection, false);
                }
            }
            // Recorded for the 0.2s jitter window; the dry-fire path also sets it.
            lastGunFireTime = Time.time;
        }
        // The cooldown comes from miscVariables[0] of the weapon held at this moment, and it runs
        // after dashes and after real shots alike.
        yield return gameTime.WaitForSeconds(Helpers.instance.GetWeaponObject(myInfo.GetHoldWeapon()).miscVariables[0].value);
    }
}
