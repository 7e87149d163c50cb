/*
 * Rolls and shows a set of dungeon rewards from which the player must pick a given number. On
 * enable it adjusts the counts for boss rooms and ordinary dungeon rooms. It then either spawns
 * the fixed itemNames or rolls random reward types, keeps only the types the player can still
 * receive, turns each type into an item name and spawns the names through the base spawner. Each
 * collected item lowers the picks left, and at zero the controller and every spawned item are
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class DungeonRewardController : DungeonItemSpawner
{
    /// <summary>
    /// numOfItems caps how many reward slots are rolled. numYouHaveToPick is how many items must be
    /// collected before the rewards close.
    /// </summary>
    public int numOfItems;
    public int numYouHaveToPick;

    public List<string> itemNames;
    public List<RewardType> itemTypes;
    [HideInInspector]
    public int itemsAlreadyPicked;

    /// <summary>
    /// Chip names already handed out in the current roll, so AvailableChips skips them and one roll
    /// never offers the same chip twice.
    /// </summary>
    List<string> alreadyChosenChips;

    public void OnEnable()
    {

        // Boss rooms and the crash-site boss-rush scene: Dungeon mode offers 5 items. BossRush
        // needs 2 picks and any other mode needs 1.
        if (Helpers.instance.IsDungeonBossRoom(SceneManager.GetActiveScene().name) || SceneManager.GetActiveScene().name == "IndustriesCrashSiteBossRush")
        {
            if(Helpers.instance.GetPlayerData().gameType == GameType.Dungeon)
                numOfItems = 5;

            if (Helpers.instance.GetPlayerData().gameType == GameType.BossRush)
            {
                numYouHaveToPick = 2;
            }
            else
            {
                numYouHaveToPick = 1;

            }

        }
        // Ordinary Dungeon-mode rooms, other than the intro room, the shop and the crash-site
        // scene, get a Chip added to the candidate types and 4 slots.
        if (!Helpers.instance.IsDungeonBossRoom(SceneManager.GetActiveScene().name))
        {
            if (SceneManager.GetActiveScene().name != "IndustriesCrashSiteBossRush" && SceneManager.GetActiveScene().name != "DungeonRaidIntroRoom" && SceneManager.GetActiveScene().name != "DungeonRaidShop")
            {
                if (Helpers.instance.GetPlayerData().gameType == GameType.Dungeon)
                { 
                    itemTypes.Add(RewardType.Chip);
                    numOfItems = 4;
                }
            }
        }

        // A non-empty itemNames list spawns those exact names and skips random rolling.
        if(itemNames == null || itemNames.Count == 0)
            ActivateRewards(numOfItems, numYouHaveToPick, itemTypes);
        else
            ActivateRewards(numYouHaveToPick, itemNames);

    }
    public void ActivateRewards(int numberOfItems, int numberYouHaveToPick, List<RewardType> rewardTypes)
    {
        // Reset per roll so chip exclusions from an earlier roll don't carry over.
        alreadyChosenChips = new List<string>();

        // Types the player can't currently receive are dropped before rolling.
        List<RewardType> possibleRewards = new List<RewardType>();
        foreach (RewardType nextRewardType in rewardTypes)
        {
            if (CanRevieveRewardOfType(nextRewardType))
            {
                possibleRewards.Add(nextRewardType);
            }
        }

        List<RewardType> chosenRewards = new List<RewardType>();
        // Types are drawn without replacement, so each type appears at most once. With Weapon,
        // Chip and Cog possible and numberOfItems 4, only 3 slots are filled.
        while (chosenRewards.Count < numberOfItems && possibleRewards.Count > 0)
        {

            int chooseReward = Random.Range(0, possibleRewards.Count);

            chosenRewards.Add(possibleRewards[chooseReward]);
            possibleRewards.RemoveAt(chooseReward);
        }

        // With a single configured type that type fills every slot, provided that type passed
        // its filter; otherwise chosenRewards stays empty.
        if(rewardTypes.Count == 1 && chosenRewards.Count > 0)
        {
            for (int i = 0; i < numberOfItems - 1; i++)
            {
                chosenRewards.Add(chosenRewards[0]);
            }
        }
        

        List<string> chosenItems = new List<string>();
        foreach (RewardType reward in chosenRewards)
        {
            //Give a random weapons
            if (reward == RewardType.Weapon)
            {
                List<string> availableWeapons = AvailableWeapons();
                chosenItems.Add(availableWeapons[Random.Range(0, availableWeapons.Count)]);
            }

            //Give a random chip
            if (reward == RewardType.Chip)
            {
                List<string> availableChips = AvailableChips();
                chosenItems.Add(availableChips[Random.Range(0, availableChips.Count)]);
                // Recorded so the next chip slot in this roll draws from a list without it.
                alreadyChosenChips.Add(chosenItems[chosenItems.Count - 1]);
            }

            //Give a random cog
            if (reward == RewardType.Cog)
            {

                // Candidates are every cog in the database plus the Stamina cog. The loop rerolls
                // until it lands on neither SyringeCog nor, when the player already has the Revive
                // buff, ReviveCog.
                List<CogObject> availableCogs = new List<CogObject>(Lists.instance.cogsDatabase.cogList);
                availableCogs.Add(Helpers.instance.GetCogObject(PlayerBuffTypes.Stamina));

                string cogSelected = "";
                //Don't give the syringe cog, nor the revive cog if the player already has it
                do
                {
                    cogSelected = availableCogs[Random.Range(0, availableCogs.Count)].itemName;
                } while (cogSelected == "SyringeCog" || (cogSelected == "ReviveCog" && Helpers.instance.PlayerHaveBuff(PlayerBuffTypes.Revive, 0)));
                chosenItems.Add(cogSelected);
            }

            //Give bolts
            if (reward == RewardType.Bolts)
            {
                chosenItems.Add("Bolts");
            }

            //Give a refill
            if (reward == RewardType.Refill)
            {
                chosenItems.Add("Refill");
            }

            if (reward == RewardType.Upgrade)
            {
                chosenItems.Add("Upgrade");
            }

            if(reward == RewardType.Syringe)
            {
                // Integer Random.Range excludes its upper bound, so when PortableCrafting isn't
                // owned it is offered 1 time in 3. Failing that, Syringe is offered 1 time in 4,
                // and otherwise this slot adds nothing, so chosenItems can be shorter than
                // chosenRewards.
                if(Random.Range(0,3) == 0 && Helpers.instance.PlayerHaveItem("PortableCrafting") == 0)
                {
                    chosenItems.Add("PortableCrafting");
                }
                else if (Random.Range(0, 4) == 0)
                {
                    chosenItems.Add("Syringe");
                }
            }

            if (reward == RewardType.DisposableSyringe)
            {

                chosenItems.Add("DisposableSyringe");
            }


        }

        ActivateRewards(numberYouHaveToPick, chosenItems);

    }

    
    public void ActivateRewards(int numberYouHaveToPick, List<string> rewards)
    {
        SpawnItems(rewards);
        ShowItemPickText();
    }
    
    public void ShowItemPickText()
    {
        // In a shop the text is only reset when it differs, and no pick count is tracked.
        if (shop)
        {
            if (inGameText.text != TranslationSystem.FindTerm("Terms", "BuyItems", false))
            {
                inGameText.text = TranslationSystem.FindTerm("Terms", "BuyItems", false);
                inGameText.gameObject.SetActive(false);
                inGameText.gameObject.SetActive(true);
            }
            return;
        }
        // Picks left map to the Pick1 to Pick5 terms, and other values leave the text unchanged.
        // E.g. with 2 to pick, the first collection shows Pick1 and the second hides everything.
        int pickleft = numYouHaveToPick - itemsAlreadyPicked;
        if (pickleft == 5)
            inGameText.text = TranslationSystem.FindTerm("Terms", "Pick5", false);
        if (pickleft == 4)
            inGameText.text = TranslationSystem.FindTerm("Terms", "Pick4", false);
        if (pickleft == 3)
            inGameText.text = TranslationSystem.FindTerm("Terms", "Pick3", false);
        if (pickleft == 2)
            inGameText.text = TranslationSystem.FindTerm("Terms", "Pick2", false);
        if (pickleft == 1)
            inGameText.text = TranslationSystem.FindTerm("Terms", "Pick1", false);


        if (pickleft == 0)
        {
            gameObject.SetActive(false);
            foreach (var item in spawnedItems)
            {
                item.gameObject.SetActive(false);
            }
        }

        // Turning the text object off and on re-runs its OnEnable, including after the last pick.
        inGameText.gameObject.SetActive(false);
        inGameText.gameObject.SetActive(true);

    }
    public override void ItemCollected()
    {
        itemsAlreadyPicked++;
        ShowItemPickText();
    }

    /// <summary>
    /// Weapon and Chip need at least one available item. Syringe and DisposableSyringe need fewer
    /// than 3 owned, and Upgrade needs an upgradable weapon. Other types such as Bolts and Refill
    /// always pass.
    /// </summary>
    public bool CanRevieveRewardOfType(RewardType rewardType)
    {
        if (rewardType == RewardType.Weapon)
        {
            if (AvailableWeapons().Count == 0)
                return false;

            return true;
        }

        if (rewardType == RewardType.Chip)
        {
            if (AvailableChips().Count == 0)
                return false;

            return true;
        }

        if (rewardType == RewardType.Cog)
        {
            // A cog is allowed while P1 holds fewer cogs than GetMaxCogs, or while P2 holds fewer
            // than 6 and the player count exceeds GetMaxCogs.
            if (Helpers.instance.GetPlayerData().p1Buffs.Count < Helpers.instance.GetMaxCogs() ||              //If P1 have lower amount of cogs than the maximum they can at the moment
               (Helpers.instance.GetPlayerData().p2Buffs.Count < 6 &&                                         //If P2 have lower amount of cogs than 6
                    GlobalInputManager.instance.inputData.numberOfPlayers > Helpers.instance.GetMaxCogs()))   //and the DAMP is needed for the P2
                return true;

            return false;
        }

        if(rewardType == RewardType.Syringe)
        {
            if (Helpers.instance.PlayerHaveItem("Syringe") >= 3) 
                return false;

            return true;
        }

        if (rewardType == RewardType.DisposableSyringe)
        {
            if (Helpers.instance.PlayerHaveItem("DisposableSyringe") >= 3)
                return false;

            return true;
        }

        if (rewardType == RewardType.Upgrade)
        {
            if (Helpers.instance.GetPlayerUpgradableWeapons().Count > 0)
            {
                return true;
            }

            return false;
        }


        return true;
    }

    public List<string> AvailableWeapons()
    {
        List<string> availableRewards = new List<string>();
        foreach (WeaponObject item in Lists.instance.weaponDatabase.weaponList)
        {
            // Excludes weapons flagged wontAppearInDungeon, a fixed set of names, and any the
            // player already owns.
            if (item.wontAppearInDungeon == false && item.itemName != "Null" && item.itemName != "Spinner" && item.itemName != "MeteorBlade" && item.itemName != "MeteorAxe" && item.itemName != "Hookshot1" && item.itemName != "MagneticGunPos" && item.itemName != "RaquelAxe" && Helpers.instance.PlayerHaveItem(item.itemName) == 0)
                availableRewards.Add(item.itemName);
        }

        return availableRewards;
    }
    public List<string> AvailableChips()
    {
        List<string> availableRewards = new List<string>();
        foreach (ChipObject item in Lists.instance.chipDatabase.chipList)
        {
            if (item.wontAppearInDungeon == false)
            {
                // MerchantChip and chips already chosen in this roll are skipped whenever
                // alreadyChosenChips has been set, as ActivateRewards does first.
                if (alreadyChosenChips != null && (alreadyChosenChips.Contains(item.itemName) || item.itemName == "MerchantChip"))
                    continue;

                //the health chip can repeat itself
                if (Helpers.instance.PlayerHaveItem(item.itemName) == 0 || item.itemName == "HealthChip" || item.itemName == "StaminaChip")
                {
                    // Owned chips are skipped except HealthChip and StaminaChip, which stay
                    // available however many the player has.
                    availableRewards.Add(item.itemName);


                    // StaminaChip goes in three times, so it is weighted. With only HealthChip and
                    // StaminaChip available the list is [Health, Stamina, Stamina, Stamina], and
                    // Stamina is drawn 3 times in 4.
                    if (item.itemName == "StaminaChip")
                    {
                        availableRewards.Add(item.itemName);
                        availableRewards.Add(item.itemName);
                    }

                }
            }
        }

        return availableRewards;
    }
}
