/*
 * A per-player component that reads and writes this player's share of the loaded save slot (life,
 * syringes, bullets, equipped weapons, money) by indexing shared per-player arrays with playerNum,
 * and pushes each change to the HUD singletons. On enable it resolves the stats object, recomputes
 * totals from chips and buffs, registers itself with PlayersManager, then either refills or only
 * reloads stats depending on the screen transition and level time. A coroutine runs 0.1 seconds
 * later to apply the held weapon's animations. Damage dealt and damage taken are both derived from
 * equipped chip counts through Helpers. GetDependencies must run before currentLife or
 * currentSyringe are touched, because both index arrays on currentPlayerStats.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// This holds information about the player itself. And working also as the main way to interact with the singletons managers to and UI/Interface 
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    public BasicCharacterController myCharacter;
    /// <summary>
    /// Index into every per-player array used here: currentLife, currentSyringe, currentBullets,
    /// playersEquipData and the LifeBarsManager HUD lists; OnEnable treats 1 as the second player.
    /// </summary>
    public int playerNum;
    /// <summary>
    /// Replaced by the loaded slot's stats in GetDependencies whenever its life array is null or
    /// has fewer than two entries.
    /// </summary>
    public PlayerStats currentPlayerStats;
    //Current Stats
    [HideInInspector]
    public int currentLife {
        get {
            // Reads and writes go straight into the shared stats array, so the value lives in the
            // save data and not on this component.
            return currentPlayerStats.currentLife[playerNum];
        }
        set {
            currentPlayerStats.currentLife[playerNum] = value;
        }
    }

    [HideInInspector]
    public float currentSyringe {
        get {
            // Same storage scheme as currentLife, but as a float so UseSyringe can subtract whole
            // units from it.
            return currentPlayerStats.currentSyringe[playerNum];
        }
        set {
            currentPlayerStats.currentSyringe[playerNum] = value;
        }
    }
    

    public bool canJump;
    public bool hasJetpack;
    public bool canFire;
    public bool canHeal;
    /// <summary>
    /// Set by LoadPlayerStats from Helpers; currentLife is clamped down to it there and in
    /// HealPlayer.
    /// </summary>
    public int totalLife;
    /// <summary>
    /// Recomputed by LoadPlayerStats from StaminaChip, the stamina buff and FatigueChip, and never
    /// lower than 1.
    /// </summary>
    public float totalStamina;
    public float currentStamina;
    public float staminaSpeed;
    public bool ignoreInputs;
    public static bool cutscene;
    /// <summary>
    /// Layer applied by SetOutRoomLayer; normalLayer holds the layer to return to and stays 0 until
    /// SetOutRoomLayer first runs.
    /// </summary>
    public int outRoomLayer;
    private int normalLayer;
    /// <summary>
    /// Static, so it is shared by every PlayerInfo; once player 1 has been refilled it stays true,
    /// because nothing in this class sets it back to false.
    /// </summary>
    public static bool alreadyEnabledMultiplayer;

	void OnEnable(){

        // Resolves the stats object first, because LoadPlayerStats and the life property below
        // both index currentPlayerStats.
        GetDependencies();
        LoadPlayerStats();
        // Stamina starts full on every enable, using the total LoadPlayerStats just computed.
        currentStamina = totalStamina;
        UpdatePlayerCollectables();

        //Checks to see if the player is already in the player manager's list.
        if (!PlayersManager.instance.players.Contains(this))
        {
            PlayersManager.instance.players.Add(this);
        }

        // While moving between screens, stats are only reloaded so that life carries over.
        // Otherwise a refill happens early in a level, or on the second player's first appearance.
        if (!ScreenTransition.playerTransitioningScreens)
        {
            // For example, an enable 2 seconds after the scene loads refills life, while a
            // re-enable at 10 seconds keeps the current value.
            if (Time.timeSinceLevelLoad < 4)
            {
                RefillPlayerStats();
            }
            // Lets the second player join with full stats after the 4-second window has passed,
            // but only once.
            if (playerNum == 1 && !alreadyEnabledMultiplayer)
            {
                alreadyEnabledMultiplayer = true;
                RefillPlayerStats();           
            } 
        }
        else
        {
            // Reloads so that life is clamped to totals that chips may have changed.
            LoadPlayerStats();
        }

        UpdatePlayerInterface();

        // A player who arrives with no life is marked dead and deactivated. Because that clears
        // activeInHierarchy, the check below then skips starting the coroutine on an inactive
        // object.
        if (currentLife <= 0)
        {
            myCharacter.dead = true;
            gameObject.SetActive(false);
        }

        if (gameObject.activeInHierarchy)
        {
            

            StartCoroutine("DelayedOnEnable");
        }

        



    }

    /// <summary>
    /// Puts the player on outRoomLayer for a scene played outside the room; SetNormalLayer restores
    /// the layer it had.
    /// </summary>
    public void SetOutRoomLayer()
    {
        // Calling this twice without SetNormalLayer in between stores outRoomLayer here, so
        // SetNormalLayer would then keep the player on outRoomLayer.
        normalLayer = gameObject.layer;
        gameObject.layer = outRoomLayer;
    }

    public void SetNormalLayer()
    {
        gameObject.layer = normalLayer;
    }

    public void RefillAllBullets()
    {
        // Only this player's entry in each weapon's bullet array is set to that weapon's maximum
        // for its current level.
        foreach (EquipmentData currentEquipment in PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentWeapons)
        {
            currentEquipment.currentBullets[playerNum] = TotalBullets(currentEquipment.equipmentName, currentEquipment.currentLevel);
            
        }
    }

    public int TotalBullets(string itemName, int level)
    {
        return PseudoSingleton<Helpers>.instance.GetTotalBullets(itemName, level);
    }

    public void EmptyAllBullets()
    {
        foreach (EquipmentData currentEquipment in PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentWeapons)
        {
            currentEquipment.currentBullets[playerNum] = 0;
        }
    }

    public void AddTenthOfBullets()
    {
        foreach (EquipmentData currentEquipment in PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentWeapons)
        {
            // Adds ten percent of the maximum, rounded up, then clamps. For example, with a
            // maximum of 25 and 24 bullets, 24 + 3 = 27 is clamped to 25. A maximum of 0 adds
            // nothing.
            currentEquipment.currentBullets[playerNum] += Mathf.CeilToInt(TotalBullets(currentEquipment.equipmentName, currentEquipment.currentLevel) * 0.1f);
            currentEquipment.currentBullets[playerNum] = Mathf.Clamp(currentEquipment.currentBullets[playerNum], 0, TotalBullets(currentEquipment.equipmentName, currentEquipment.currentLevel ));
        }
    }

    public void DrifterRecharge()
    {
        // Each equipped DrifterChip runs one tenth-refill. With two chips and a maximum of 25, 10
        // bullets become 13 and then 16.
        for (int i = 0; i < PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("DrifterChip", playerNum); i++)
        {
            AddTenthOfBullets();
        }
        //Updates the bullets counter
        string playerCurrentHoldWeapon = GetPlayerGunWeapon();

        // GetPlayerGunWeapon returns "" when no gun is equipped, and then the HUD is left alone.
        if (!string.IsNullOrEmpty(playerCurrentHoldWeapon))
        {
            PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[playerNum].UpdatePlayerWeapon(PseudoSingleton<Helpers>.instance.GetWeaponObject(playerCurrentHoldWeapon));
            PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[playerNum].PingWeaponHUD();
        }

    }

    IEnumerator DelayedOnEnable()
    {
        // Waits 0.1 seconds after OnEnable, then applies the weapon's animations and refreshes the
        // HUD again.
        yield return new WaitForSeconds(0.1f);
        HoldWeapon(GetCurrentEquippedWeapon());
        UpdatePlayerInterface();
        yield break;
    }
    

    
    public void UpdatePlayerCollectables()
    {
        GetDependencies();

        // Abilities are only ever switched on here; not owning the item does not set canJump or
        // hasJetpack back to false.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
        {
            canJump = true;
        }

        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("RocketBoots") > 0)
        {
            hasJetpack = true;
        }

        UpdatePlayerInterface();
    }

    /// <summary>
    /// Default of 1 holds until LoadPlayerStats copies the value stored in the stats.
    /// </summary>
    public int maxJumps = 1;

    public void GetDependencies()
    {
        // Stats with fewer than two life entries are discarded so that indexing by playerNum 0 or
        // 1 has room.
        if (currentPlayerStats.currentLife == null || currentPlayerStats.currentLife.Length < 2)
            currentPlayerStats = null;

        if (currentPlayerStats == null)
            currentPlayerStats = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats;

        if (myCharacter == null)
        {
            // Fills the character reference from the same GameObject when it has not been
            // assigned.
            myCharacter = GetComponent<BasicCharacterController>();
        }
    }

    public void LoadPlayerStats()
    {
        GetDependencies();

        // Totals are rebuilt from scratch on each call, so chip changes take effect the next time
        // this runs.
        totalLife =  PseudoSingleton<Helpers>.instance.CalculateTotalLife(PseudoSingleton<GlobalGameData>.instance.loadedSlot, playerNum);
        // Base 27 plus 6 per StaminaChip. For example, 2 chips give 39, and the stamina buff
        // raises that to 58.5.
        totalStamina = 27 + (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("StaminaChip", playerNum) * 6);

        //Buff stamina from  Candy
        if (PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Stamina, playerNum))
        {
            totalStamina = totalStamina * 1.5f;
        }

        //Deflates Stamina from Fatigue Chip
        for (int i = 0; i < PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("FatigueChip", playerNum); i++)
        {
            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("FatigueChip", playerNum) > 0)
            {
                totalStamina = Mathf.FloorToInt(totalStamina * .5f);
            }
        }

        //Stops your stamina from being a negative value because of Fatigue.
        if (totalStamina < 1)
        {
            totalStamina = 1;

        }
        //Clamps your current life and stamina values
        if (currentLife > totalLife)
        {
            currentLife = totalLife;
        }

        if (currentStamina > totalStamina)
        {
            currentStamina = totalStamina;
        }
        //Set your maximum amount of "sky" jumps you can have.
        maxJumps = currentPlayerStats.maxJumps;

    }

    /// <summary>
    /// Order matters. Base attack for the weapon's level is scaled by the jump-attack finish, then
    /// class-specific bonuses apply, then the life-based and global chip multipliers, and finally a
    /// round up. For example, a base-10 sword with one StrengthChip, one SwordChip and one
    /// OffenseChip gives 12, then 14.4, then 17.28, which returns 18.
    /// </summary>
    public int CalculatePlayerDamage(WeaponObject currentWeapon)
    {
        float damage = currentWeapon.GetWeaponAttackAtLevel(PseudoSingleton<Helpers>.instance.GetEquipmentData(currentWeapon.itemName).currentLevel);

        if (myCharacter.jumpAttackingFinish)
        {
            // Rounded up on its own, so the 25 percent bonus of a jump finish is never lost to a
            // fraction.
            damage = Mathf.CeilToInt(damage * 1.25f);
        }

        if (currentWeapon.weaponClass == EquipmentClass.Melee)
        {
            // Each StrengthChip adds a flat 2 before any melee multiplier, so the multipliers
            // below scale it too.
            damage += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("StrengthChip", playerNum) * 2;
            if (PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Attack, playerNum))
            {
                damage = damage * 1.33f;
            }
            // A weapon has a single meleeWeaponClass, so at most one of the sword and axe
            // multipliers below can apply.
            float multplierPower = 1;

            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SwordChip", playerNum) > 0 && currentWeapon.meleeWeaponClass == MeleeWeaponClass.Sword)
            {
                multplierPower += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SwordChip", playerNum) * 0.2f;
                damage *= multplierPower; 
            }

            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AxeChip", playerNum) > 0 && currentWeapon.meleeWeaponClass == MeleeWeaponClass.Axe)
            {
                multplierPower += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AxeChip", playerNum) * 0.2f;
                damage *= multplierPower;
            }
        }
        else if (currentWeapon.itemName != "Spinner")
        {
            damage += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("BulletChip", playerNum);
        }
        else if (currentWeapon.itemName == "Spinner")
        {
            damage += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SpinnerChip", playerNum);
        }

        // LowLife returns false at full life, so RiskChip and PowerChip never apply on the same
        // hit.
        if (LowLife() && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("RiskChip", playerNum) > 0)
        {
            damage *= 1 + (0.25f * PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("RiskChip", playerNum));
        }

        if (currentLife == totalLife && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("PowerChip", playerNum) > 0)
        {
            damage *= 1 + (.25f * PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("PowerChip", playerNum));
        }

        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("OffenseChip", playerNum) > 0)
        {
            float multplierPower = 1;
            multplierPower += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("OffenseChip", playerNum) * 0.2f;
            damage *= multplierPower;
        }

        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("VirusChip", playerNum) > 0)
        {
            damage *= 1 + (.25f * PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("VirusChip", playerNum));
        }

        // FatigueChip adds 25 percent damage per chip, which offsets the stamina it removes in
        // LoadPlayerStats.
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("FatigueChip", playerNum) > 0)
        {
            damage *= 1 + (0.25f * PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("FatigueChip", playerNum));
        }


        return Mathf.CeilToInt(damage);
    }

    public void RefillPlayerStats()
    {
        GetDependencies();
        // Totals are reloaded first, so the refill below uses current chip and buff values.
        LoadPlayerStats();
        currentLife = totalLife;
        currentStamina = totalStamina;
        // Syringe charges are reset to the number of Syringe items owned.
        currentSyringe = PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe");
    }

    public void UpdatePlayerInterface()
    {

        // Only LifeBarsManager is checked for null; the BoltHUDController and KeyInterface
        // singletons are used without a check.
        if (LifeBarsManager.instance != null)
        {
            LifeBarsManager.instance.lifeBarList[playerNum].UpdateBar();
            PseudoSingleton<BoltHUDController>.instance.UpdateBar();         
            LifeBarsManager.instance.weaponHUDList[playerNum].VerifyBarExistance();
            PseudoSingleton<KeyInterface>.instance.UpdateBar();
            // The gun name may be "", which is passed to GetWeaponObject as it is.
            LifeBarsManager.instance.weaponHUDList[playerNum].UpdatePlayerWeapon(PseudoSingleton<Helpers>.instance.GetWeaponObject(GetPlayerGunWeapon()));
            LifeBarsManager.instance.syringeList[playerNum].VerifyBarExistance();
            LifeBarsManager.instance.syringeList[playerNum].UpdateBar();
        }
        
    }

    public bool FullLife()
    {
        // An inactive player, or one flagged deathRisk, never counts as at full life, even when
        // the numbers match.
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }

        if (myCharacter.deathRisk)
        {
            return false;
        }

        if (this.currentLife == this.totalLife)
        {
            return true;
        }

        return false;
    }

    public bool LowLife()
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }
        if (myCharacter.deathRisk)
        {
            return false;
        }

        // Low means below 35 percent or below 4, while still above zero and not full. With a total
        // of 10, a life of 3 is low; with a total of 3, a life of 2 is low and a life of 3 is not.
        if (currentLife < totalLife * 0.35f || currentLife < 4)
        {
            if (currentLife > 0)
            {
                if (this.currentLife == totalLife)
                {
                    return false;
                }
                return true;
            }

        }

        return false;
    }
    
    /// <summary>
    /// Caches the last applied weapon so HoldWeapon can skip redoing the same animation setup.
    /// </summary>
    [HideInInspector] public string lastHoldWeapon;

    public void HoldWeapon(string newWeapon)
    {
        if (newWeapon == lastHoldWeapon)
            return;
        //This is to condition your hands to hold a specific type of weapon.

        WeaponObject currentWeapon = PseudoSingleton<Helpers>.instance.GetWeaponObject(newWeapon);
        // Stores the weapon object's own itemName, which HoldWeaponAt then overwrites with the raw
        // slot string.
        lastHoldWeapon = currentWeapon.itemName;
        if (myCharacter.myAnimations == null)
        {
            myCharacter.GetDependencies();
        }

        // Body, idle, guard and diagonal animations always come from the melee weapon, falling
        // back to the "Null" weapon object. Only bodyAttack comes from the weapon being held.
        WeaponObject weaponMelee = PseudoSingleton<Helpers>.instance.GetWeaponObject(GetPlayerMeleeWeapon());

        if(weaponMelee == null)
        {
            weaponMelee = PseudoSingleton<Helpers>.instance.GetWeaponObject("Null");
        }

        if (weaponMelee != null)
        {
            myCharacter.myAnimations.bodyRun = weaponMelee.bodyRun;
            myCharacter.myAnimations.fullIdle = weaponMelee.fullIdle;
            myCharacter.myAnimations.tiredIdle = weaponMelee.tiredIdle;
            myCharacter.myAnimations.tiredWalking = weaponMelee.tiredWalking;
            myCharacter.myAnimations.guardAnimation1 = weaponMelee.guardAnimation1;
            myCharacter.myAnimations.guardAnimation2 = weaponMelee.guardAnimation2;

            myCharacter.myAnimations.semiDiagonal1 = weaponMelee.semiDiagonal1;
            myCharacter.myAnimations.semiDiagonal2 = weaponMelee.semiDiagonal2;
            myCharacter.myAnimations.semiDiagonal3 = weaponMelee.semiDiagonal3;
            myCharacter.myAnimations.semiDiagonal4 = weaponMelee.semiDiagonal4;
        }

        
        myCharacter.myAnimations.bodyAttack = currentWeapon.bodyAttack;
       

        WeaponObject realWeaponMelee = weaponMelee;

        // Swords use the "IronEdge" attack set with this sword's sound effects copied into it.
        // That writes into the shared IronEdge object and needs this sword to have at least as
        // many attacks as IronEdge.
        if (weaponMelee.weaponClass == EquipmentClass.Melee)
        {
            if(weaponMelee.meleeWeaponClass == MeleeWeaponClass.Sword)
            {
                realWeaponMelee = PseudoSingleton<Helpers>.instance.GetWeaponObject("IronEdge");

                for (int i = 0; i < realWeaponMelee.meeleAttacks.Length; i++)
                {
                    realWeaponMelee.meeleAttacks[i].soundEffect = weaponMelee.meeleAttacks[i].soundEffect;
                }
            }
            
        }

        myCharacter.myAnimations.meeleAttacks = realWeaponMelee.meeleAttacks;

        // Matched by substring, so both "Hookshot1" and "Hookshot2" set the flag.
        myCharacter.myAnimations.hookshotEquipped = newWeapon.Contains("Hookshot");
        
        myCharacter.myAnimations.twoHandedGunEquipped = currentWeapon.twoHandedGun;

        if (IngameWeaponsHUD.instance != null)
        {
            IngameWeaponsHUD.instance.UpdateHUD();
        }

        PlayersManager.instance.UpdatePlayerPalette(playerNum);

    }

    public void HoldMeleeWeapon()
    {
        PlayerEquipData myEquipment = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];

        //Check valid melee weapons
        for (int i = 0; i < myEquipment.weapons.Length; i++)
        {
            // The loop keeps the last matching slot, so with melee weapons in slots 0 and 2, slot
            // 2 is chosen; if nothing matches, the index stays unchanged.
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(myEquipment.weapons[i]).weaponClass == EquipmentClass.Melee && PseudoSingleton<Helpers>.instance.GetWeaponObject(myEquipment.weapons[i]).meleeWeaponClass != MeleeWeaponClass.Shuriken)
            {
                myEquipment.currentEquippedWeaponIndex = i;
            }
        }

        // HoldWeapon returns early if this is already lastHoldWeapon.
        HoldWeapon(this.GetCurrentEquippedWeapon());
    }

    public void HoldWeaponAt(int index)
    {
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum].currentEquippedWeaponIndex = index;
        HoldWeapon(this.GetCurrentEquippedWeapon());
        // Overwrites the name HoldWeapon stored, and maps "Null" to "" so that a later
        // HoldWeapon("Null") is not skipped.
        lastHoldWeapon = GetCurrentEquippedWeapon();
        if (lastHoldWeapon == "Null")
        {
            lastHoldWeapon = "";
        }
    }

    public bool PlayerHaveMeleeWeapon()
    {
        PlayerEquipData myEquipment = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        //Check valid melee weapons, while also ignoring shuriken since shuriken is not considered a melee weapon but more of a throwable
        foreach (string equipment in myEquipment.weapons)
        {
            // Empty "Null" slots are skipped before the lookup, and shurikens do not count as
            // melee.
            if (equipment != "Null" && PseudoSingleton<Helpers>.instance.GetWeaponObject(equipment).weaponClass == EquipmentClass.Melee && PseudoSingleton<Helpers>.instance.GetWeaponObject(equipment).meleeWeaponClass != MeleeWeaponClass.Shuriken)
                return true;
        }
        return false;
    }

    public string GetPlayerMeleeWeapon()
    {
        PlayerEquipData myEquipment = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        string secondaryMelee = "";

        foreach (string equipment in myEquipment.weapons)
        {
            // Returns the held weapon if it is melee; otherwise the last melee weapon in the list,
            // or "" when there is none.
            if(GetCurrentEquippedWeapon() == equipment)
                if (PseudoSingleton<Helpers>.instance.GetWeaponObject(equipment).weaponClass == EquipmentClass.Melee)
                    return equipment;
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(equipment).weaponClass == EquipmentClass.Melee)
                secondaryMelee = equipment;
        }
        return secondaryMelee;
    }


    public string GetPlayerGunWeapon()
    {
        PlayerEquipData myEquipment = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        string secondaryGun = "";

        foreach (string equipment in myEquipment.weapons)
        {
            // Returns the last gun in the list, excluding hookshots; Spinner counts here, unlike
            // in PlayerHaveGunWeapon.
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(equipment).weaponClass == EquipmentClass.Gun && equipment != "Hookshot1" && equipment != "Hookshot2")
                secondaryGun = equipment;
        }

        return secondaryGun;
    }

    public bool PlayerHaveGunWeapon()
    {
        PlayerEquipData myEquipment = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];

        foreach (string equipment in myEquipment.weapons)
        {
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(equipment).weaponClass == EquipmentClass.Gun && equipment != "Hookshot1" && equipment != "Hookshot2" && equipment != "Spinner")
                return true;
        }

        return false;
    }

    public WeaponObject GetWeaponAtIndex(int index)
    {
        PlayerEquipData myEquipment = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        return PseudoSingleton<Helpers>.instance.GetWeaponObject(myEquipment.weapons[index]);
    }

    public string GetHoldWeapon()
    {
        PlayerEquipData myData = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        // Gives the same result as GetCurrentEquippedWeapon.
        return myData.weapons[myData.currentEquippedWeaponIndex];
    }

    public string GetCurrentEquippedWeapon()
    {
        PlayerEquipData myData = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        return myData.weapons[myData.currentEquippedWeaponIndex];
    }

    public EquipmentClass GetCurrentWeaponClass()
    {
        PlayerEquipData myData = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        return PseudoSingleton<Helpers>.instance.GetWeaponObject(myData.weapons[myData.currentEquippedWeaponIndex]).weaponClass;
    }

    public bool IsUsingMeteorWeapon()
    {
        // Riding the spinner always reports no meteor weapon, whatever is equipped.
        if (myCharacter.ridingSpinner)
        {
            return false;
        }
        PlayerEquipData myData = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
        return PseudoSingleton<Helpers>.instance.GetWeaponObject(myData.weapons[myData.currentEquippedWeaponIndex]).meteorWeapon;
    }

    public void UseSyringe()
    {
        // Reads the stats through Helpers.GetPlayerData instead of currentPlayerStats. Built-in
        // charges are spent first, then a DisposableSyringe item; if there are neither, only the
        // interface is refreshed.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentSyringe[playerNum] >= 1)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentSyringe[playerNum] -= 1;
        }
        else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("DisposableSyringe") > 0)
        {
            PseudoSingleton<Helpers>.instance.ConsumeItem("DisposableSyringe", 1);
            // Both players' syringe bars are refreshed, because the disposable item count is not
            // kept per player.
            LifeBarsManager.instance.syringeList[0].UpdateBar();
            LifeBarsManager.instance.syringeList[1].UpdateBar();
        }

        UpdatePlayerInterface();
    }

    public bool CanUseSyringe()
    {
        // Uses the same two conditions, in the same order, as UseSyringe.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentSyringe[playerNum] >= 1)
        {
            return true;
        }
        else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("DisposableSyringe") > 0)
        {
            return true;
        }
        return false;
    }

    public void HealPlayer(int amount)
    {
        if (currentLife < totalLife)
        {
            // The cap only applies from above; the -999 floor allows negative amounts to drain
            // life. For example, a total of 10, a life of 7 and a heal of 5 gives 12, which is
            // clamped to 10.
            currentLife += amount;
            currentLife = Mathf.Clamp(currentLife, -999, totalLife);

            if(LifeBarsManager.instance != null)
            {
                LifeBarsManager.instance.lifeBarList[playerNum].UpdateBar();
            }
        }
        else
        {
            // At or above the total, any excess life is trimmed back to the total.
            currentLife = totalLife;
        }
    }

    public void RechargeSyringes()
    {
        currentSyringe = PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe");

        LifeBarsManager.instance.syringeList[playerNum].VerifyBarExistance();
        LifeBarsManager.instance.syringeList[playerNum].UpdateBar();
    }

    public void RechargeLife(int amount)
    {
        // Dead or inactive players are not healed.
        if (!myCharacter.dead && gameObject.activeInHierarchy)
        {
            HealPlayer(amount);
            LifeBarsManager.instance.lifeBarList[playerNum].UpdateBar();
            PseudoSingleton<LowHealthEffect>.instance.RefillHealth();
        }
    }

    /// <summary>
    /// Compeletelly refills the player life, stamina and life and normalize him by stopping all of his transformations.
    /// </summary>
    public void RechargeLife()
    {
        

        RefillPlayerStats();

        LifeBarsManager.instance.lifeBarList[playerNum].UpdateBar();

        // RefillPlayerStats has already filled life, so this call only lands in HealPlayer's
        // branch that sets life to the total.
        HealPlayer(999999);
        RechargeSyringes();
        myCharacter.StopAllStatus(true, true, true, true);
        myCharacter.myAnimations.ResetAnimations();
        PseudoSingleton<LowHealthEffect>.instance.RefillHealth();
    }

    public bool CanHaveMoneyTransaction(int cost)
    {
        // A cost equal to the money held is allowed.
        if(currentPlayerStats.playerMoney < cost)
        {
            return false;
        }

        return true;
    }

    public bool MoneyTransaction(int cost)
    {
        if (currentPlayerStats.playerMoney < cost)
        {
            return false;
        }
        // The sound plays only after the money check passes; all players' interfaces are then
        // refreshed.
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.moneyLost, 1, 1);

        currentPlayerStats.playerMoney -= cost;
        PlayersManager.instance.UpdateEveryPlayerInterface();
        return true;
    }

    /// <summary>
    /// Return if the player is really dead or not.
    /// </summary>
    public static bool AtLeastOnePlayerAlive()
    {
        // Iterates playerObjects rather than players; entries with no character, or whose own
        // GameObject is inactive, are ignored.
        foreach (PlayerInfo myPlayer in PlayersManager.instance.playerObjects)
        {
            if (myPlayer.myCharacter != null && myPlayer.gameObject.activeSelf && !myPlayer.myCharacter.dead)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Return if the player is really dead or not.
    /// </summary>
    public static bool AllPlayersAreAlive()
    {

        // Returns false only when player 0 is dead or inactive and there is either no second
        // player or player 1 is also down; one player down out of two still returns true.
        if (PlayersManager.instance.players[0].myCharacter.dead || !PlayersManager.instance.players[0].gameObject.activeSelf)
        {
            if (PlayersManager.instance.players.Count == 1 || PlayersManager.instance.players[1].myCharacter.dead || !PlayersManager.instance.players[1].gameObject.activeSelf)
            {
                return false;
            }
        }
        return true;
    }

    public static int NumberOfAlivePlayers()
    {
        int povertyCounter = 0;
        foreach (PlayerInfo myPlayer in PlayersManager.instance.players)
        {
            // Counts players that are active in the hierarchy and not dead.
            if (myPlayer.gameObject.activeInHierarchy && !myPlayer.myCharacter.dead)
            {
                povertyCounter++;
            }
        }
        return povertyCounter;
    }

    public int ApplyChipAndCogsToDamage(int damage)
    {
        // Each DefenseChip removes 1, with a floor of 1; GlitchChip and OffenseChip then add 1 per
        // chip. For example, 3 damage with two defense, one glitch and one offense chip gives 1,
        // then 2, then 3.
        damage -= PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("DefenseChip", playerNum);

        if (damage <= 0)
        {
            damage = 1;
        }


        damage += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", playerNum);

        if (!myCharacter.fallingIntoHole)
        {
            // OffenseChip's extra damage taken is skipped when falling into a hole.
            damage += PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("OffenseChip", playerNum);
        }

        //Negates the damage from candy
        if (PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Defense, playerNum))
        {
            // The defense buff zeroes the hit and spends one buff charge on each hit it absorbs.
            if (damage > 0)
            {
                damage = 0;
            }
            PseudoSingleton<BuffsInterfaceController>.instance.ReduceBuff(playerNum, PlayerBuffTypes.Defense, 1);
        }

        // Invincibility and an active gym minigame zero the damage after all the chip adjustments.
        if (InvincibilityCheat.invincibility || PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist
            || (GymMinigame.instance != null && GymMinigame.instance.duringMinigame))
        {
            damage = 0;
        }

        // The Endurance minigame is still told about the hit even though the damage was just set
        // to 0.
        if ((GymMinigame.instance != null && GymMinigame.instance.duringMinigame && GymMinigame.instance.currentMinigameType == GymMinigameType.Endurance))
        {
            GymMinigame.instance.PlayerGotHit();
        }
        return damage;
    }
}
