/*
 * Runs an NPC shop window. GenerateShopWindow sets a price multiplier from the NPC's affinity and
 * any equipped MerchantChip, and drops single-copy chips the player already owns from the sale
 * list. It then builds a portrait and one button per item, each cloned from a template and placed
 * as a sibling of it. Selecting a button shows the item's description and, for stackable goods, a
 * quantity that Update changes with left and right input. Clicking checks money and ownership
 * limits, then ConfirmPurchase opens a popup whose callback, FinishPurchase, grants the item and
 * charges the rounded-up total. OnEnable repaints money and price colours each time the window
 * reappears.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopPopup : MonoBehaviour
{
    public GameObject itemButtonPrefab;
    public FText description;
    public GameObject returnButton;
    public static int selectedItemIndex;
    public RectTransform portraitPosition;
    /// <summary>
    /// Factor applied to every shown and charged price. GenerateShopWindow sets it before the
    /// buttons are built.
    /// </summary>
    public float shopPriceMultiplier;
    public FText playerMoney;
    /// <summary>
    /// Portrait created by GeneratePortrait. OnEnable restarts its Idle loop when the window is
    /// shown again.
    /// </summary>
    GameObject currentPortrait;
    /// <summary>
    /// Name of the last selected button. SelectedItem ignores a repeat selection of the same name,
    /// so the description and amount are not reset.
    /// </summary>
    string lastItemName;
    /// <summary>
    /// Button whose price currently shows a quantity, or null while the return button is selected.
    /// Update only changes the amount while this is set.
    /// </summary>
    GameObject lastSelectedItem;
    /// <summary>
    /// Quantity to buy. It is reset to 1 on each new selection and kept by Update between 1 and
    /// GetMaxAmount, but never below 1.
    /// </summary>
    public int selectedAmount;
    public ScrollingMenu myScrollingMenu;
    /// <summary>
    /// Latch that makes one push of the stick change the amount once. Update clears it when the
    /// axis falls back under 0.5.
    /// </summary>
    bool pressedButton;
    /// <summary>
    /// Item name kept by ConfirmPurchase for FinishPurchase, which the confirmation popup calls
    /// with no arguments.
    /// </summary>
    string currentBoughtItem;
    public void OnEnable()
    {
        if (currentPortrait != null)
        {
            currentPortrait.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle", true);
        }

        playerMoney.originalText = "";
        playerMoney.text = "$" + Helpers.instance.GetPlayerData().currentStats.playerMoney.ToString();
        playerMoney.ApplyText();
        playerMoney.UpdateGrid();

        // Walks every sibling of the template and repaints prices at the current money. Children
        // whose name gives no item object are skipped by the null check.
        for (int i = 0; i < itemButtonPrefab.transform.parent.childCount; i++)
        {
            ItemObject newItem = (Helpers.instance.GetItemObject(itemButtonPrefab.transform.parent.GetChild(i).gameObject.name));
            if (newItem != null && itemButtonPrefab.transform.parent.GetChild(i) != lastSelectedItem)
            {
                GameObject itemButton = itemButtonPrefab.transform.parent.GetChild(i).gameObject;
                itemButton.transform.GetChild(1).GetComponent<FText>().originalText = "";
                itemButton.transform.GetChild(1).GetComponent<FText>().text = "";

                // The unrounded price of one unit is compared with money. With value 10 and
                // multiplier 0.7, a player holding 7 sees it in white.
                if (newItem.GetRealItemValue() * shopPriceMultiplier > Helpers.instance.GetPlayerData().currentStats.playerMoney)
                {
                    itemButton.transform.GetChild(1).GetComponent<FText>().text += "[red]";
                }
                else
                {
                    itemButton.transform.GetChild(1).GetComponent<FText>().text += "[white]";
                }

                itemButton.transform.GetChild(1).GetComponent<FText>().text += "$" + Mathf.CeilToInt(newItem.GetRealItemValue() * shopPriceMultiplier).ToString();
                itemButton.transform.GetChild(1).GetComponent<FText>().ApplyText();
            }
        }

        // The selected button is redrawn with its quantity total rather than the single-unit price
        // written above.
        if (lastSelectedItem != null)
        {
            ShowAmount(lastSelectedItem);
        }
    }

    public void GenerateShopWindow(string npcName, bool flipPortrait = true, float addedXPosition = 0f)
    {
        // Affinity below 2 keeps full price. Affinity 2 gives 0.8, 3 gives 0.7, and 4 or more
        // gives 0.6.
        shopPriceMultiplier = 1f;
        if (Helpers.instance.GetNPCData(npcName).affinity == 2)
        {
            shopPriceMultiplier = 0.8f;
        }
        else if (Helpers.instance.GetNPCData(npcName).affinity == 3)
        {
            shopPriceMultiplier = 0.7f;
        }
        else if (Helpers.instance.GetNPCData(npcName).affinity >= 4)
        {
            shopPriceMultiplier = 0.6f;
        }
        // A MerchantChip counted with either argument 0 or 1 halves the factor. With affinity 3
        // this gives 0.35, so an item worth 50 costs 17.5 and is shown as $18.
        if (Helpers.instance.NumberOfChipsEquipped("MerchantChip", 0) > 0 || Helpers.instance.NumberOfChipsEquipped("MerchantChip", 1) > 0)
        {
            shopPriceMultiplier *= 0.5f;
        }

        List<string> remainingItems = Helpers.instance.GetNPCData(npcName).itemsOnSale;
        // Names are collected first and removed afterwards, because removing from a List while a
        // foreach runs over it throws InvalidOperationException. A name owned twice is added
        // twice, and each Remove drops one matching entry.
        List<string> itemsToRemove = new List<string>();
        
        foreach (string s in remainingItems)
        {
            foreach(PlayerChipData player in Helpers.instance.GetPlayerData().playerChips)
            {
                if(player.chipName == s && Helpers.instance.GetChipObject(s).canOnlyHaveOne)
                {
                    itemsToRemove.Add(player.chipName);
                }
            }
        }

        foreach(string s in itemsToRemove)
        {
            remainingItems.Remove(s);
        }

        // The multiplier must be final before the buttons are built, since their price labels are
        // computed from it.
        GeneratePortrait(npcName, flipPortrait, addedXPosition);
        GenerateItemButtons(remainingItems);
    }

    public void GeneratePortrait(string npcName, bool flipPortrait, float addedXPosition = 0f)
    {
        // The portrait is parented to portraitPosition's parent and moved to its world position.
        // It is then shifted along x in anchored units, and flipped by a negative x scale when
        // requested.
        currentPortrait = Instantiate(Helpers.instance.GetNPCObject(npcName).portrait, portraitPosition.transform.parent, false);
        currentPortrait.transform.localScale = Vector3.one;
        if (flipPortrait)
        {
            currentPortrait.transform.localScale = new Vector3(-1, 1, 1);
        }
        currentPortrait.transform.position = portraitPosition.position;
        currentPortrait.GetComponent<RectTransform>().anchoredPosition += Vector2.right * addedXPosition;
        // Becoming the first sibling makes the portrait draw before the other UI children, so it
        // sits behind them.
        currentPortrait.transform.SetAsFirstSibling();
        currentPortrait.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle", true);
    }

    /// <summary>
    /// The lookups are tried in order: weapon, armor, chip, cog. A weapon with weaponClass 0 is a
    /// weapon and any other class is a gun. A name matched by none of them is a material.
    /// </summary>
    public ItemType GetItemType(string equipmentName)
    {
        if (Helpers.instance.GetWeaponObject(equipmentName) != null)
        {
            if (Helpers.instance.GetWeaponObject(equipmentName).weaponClass == 0)
            {
                return ItemType.weapon;
            }
            else
            {
                return ItemType.gun;
            }
        }

        if (Helpers.instance.GetArmorObject(equipmentName) != null)
        {
            return ItemType.armor;
        }

        if (Helpers.instance.GetChipObject(equipmentName) != null)
        {
            return ItemType.chip;
        }

        if (Helpers.instance.GetCogObject(equipmentName) != null)
        {
            return ItemType.cog;
        }

        return ItemType.material;
    }

    /// <summary>
    /// Child 0 of each button holds the name text, child 1 the price and child 2 the icon. Each
    /// button is named after its item so later handlers can look the item up by name. An empty list
    /// builds nothing and leaves the return button's links unchanged.
    /// </summary>
    public void GenerateItemButtons(List<string> itemsOnSale)
    {
        GameObject lastGeneratedButton = null;
        foreach (string s in itemsOnSale)
        {
            ItemType itemType = GetItemType(s);

            GameObject itemButton = Instantiate(itemButtonPrefab, itemButtonPrefab.transform.parent, false);
            ItemObject itemCopy = Helpers.instance.GetItemObject(s);

            itemButton.gameObject.name = s;
            itemButton.transform.GetChild(0).GetComponent<FText>().regularTextCantBeBig = true;
            itemButton.transform.GetChild(0).GetComponent<FText>().fontID = 3;
            itemButton.transform.GetChild(0).GetComponent<FText>().text = Helpers.instance.GetCorrectItemName(itemCopy.itemName);
            WeaponObject weaponObject = Helpers.instance.GetWeaponObject(s);
            if (weaponObject != null)
            {
                if (Helpers.instance.UsingRegularFont())
                {
                    itemButton.transform.GetChild(0).GetComponent<FText>().fontID = 0;
                }
                else
                {
                    itemButton.transform.GetChild(0).GetComponent<FText>().fontID = 3;
                }
                // Weapons get their stats label appended to the name. The font switches to 0 when
                // the regular font is in use.
                itemButton.transform.GetChild(0).GetComponent<FText>().text += " (" + weaponObject.WeaponStatsLabel(0) + ")";
            }

            itemButton.transform.GetChild(1).GetComponent<FText>().text = "";
            if (itemCopy.GetRealItemValue() * shopPriceMultiplier > Helpers.instance.GetPlayerData().currentStats.playerMoney)
            {
                itemButton.transform.GetChild(1).GetComponent<FText>().text += "[red]";
            }
            else
            {
                itemButton.transform.GetChild(1).GetComponent<FText>().text += "[white]";
            }

            // Price text appears at once for everything except weapons, guns, blueprints and
            // single-copy chips. Those keep the template's typing delay.
            if (itemCopy.itemType != ItemType.weapon && itemCopy.itemType != ItemType.gun && itemCopy.itemType != ItemType.blueprint)
            {
                itemButton.transform.GetChild(1).GetComponent<FText>().timeBetweenChars = 0f;
            }

            if (itemCopy.itemType == ItemType.chip)
            {
                if (Helpers.instance.GetChipObject(itemCopy.itemName).canOnlyHaveOne == false)
                {
                    itemButton.transform.GetChild(1).GetComponent<FText>().timeBetweenChars = 0f;
                }
            }

            itemButton.transform.GetChild(1).GetComponent<FText>().text += "$" + Mathf.CeilToInt(itemCopy.GetRealItemValue() * shopPriceMultiplier).ToString();
            itemButton.transform.GetChild(1).GetComponent<FText>().ApplyText();

            itemButton.transform.GetChild(2).GetComponent<Image>().sprite = itemCopy.itemMenuIcon;
            itemButton.transform.GetChild(2).GetComponent<Image>().SetNativeSize();
            // Chip icons take the chip colour. Single-copy chips also get a glow sized to
            // chipSize: 2 uses the double glow, 3 the triple, and any other size the single glow.
            if (itemCopy.itemType == ItemType.chip)
            {
                itemButton.transform.GetChild(2).GetComponent<Image>().color = Helpers.instance.GetChipObject(itemCopy.itemName).chipColor;
                string currentChipName = s;
                if (Helpers.instance.GetChipObject(currentChipName).canOnlyHaveOne == true)
                {
                    GameObject glowObject = Lists.instance.singleChipGlow;
                    if (Helpers.instance.GetChipObject(currentChipName).chipSize == 2)
                    {
                        glowObject = Lists.instance.doubleChipGlow;
                    }
                    if (Helpers.instance.GetChipObject(currentChipName).chipSize == 3)
                    {
                        glowObject = Lists.instance.tripleChipGlow;
                    }
                    GameObject newGlow = Instantiate(glowObject, itemButton.transform.GetChild(2).GetComponent<Image>().transform, false);
                    newGlow.transform.localScale = Vector3.one;
                    newGlow.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                    // Multiplying a Color scales all four channels, so the glow is brighter than
                    // the icon, including its alpha.
                    newGlow.GetComponent<Image>().color = Helpers.instance.GetChipObject(currentChipName).chipColor * 1.5f;
                }
            }

            if (itemCopy.itemType == ItemType.cog)
            {
                itemButton.transform.GetChild(2).GetComponent<Image>().color = Helpers.instance.GetCogObject(itemCopy.itemName).cogColor;
            }

            // Navigation forms a vertical chain. The first button links up to the return button,
            // whose right and down both point back to it. Each later button links up and down with
            // the one before it. The last button has no onDown set here.
            if (lastGeneratedButton == null)
            {
                returnButton.GetComponent<TButtonNavigation>().onRight = itemButton;
                returnButton.GetComponent<TButtonNavigation>().onDown = itemButton;
                itemButton.GetComponent<TButtonNavigation>().onUp = returnButton;
            }
            else
            {
                lastGeneratedButton.GetComponent<TButtonNavigation>().onDown = itemButton;
                itemButton.GetComponent<TButtonNavigation>().onUp = lastGeneratedButton;
            }
            lastGeneratedButton = itemButton;
            itemButton.GetComponent<TButtonNavigation>().onLeft = null;
            itemButton.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
            itemButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clicking the same item again returns early, so its description does not retype and its
    /// amount is not reset to 1.
    /// </summary>
    public void SelectedItem(GameObject itemButton)
    {
        if (lastItemName == itemButton.gameObject.name)
        {
            return;
        }
        lastItemName = itemButton.gameObject.name;

        ItemObject itemCopy = Helpers.instance.GetItemObject(itemButton.name);
        description.descriptionWaitTime = true;
        description.timeBetweenChars = 0.016f;
        description.color = Color.white;
        description.text = Helpers.instance.GetCorrectItemDescription(itemButton.name);
        description.originalText = "";
        description.ApplyText();

        // The previous button is returned to its single-unit price before the new one shows its
        // quantity.
        if(lastSelectedItem != null)
        {
            HideAmountFromItem(lastSelectedItem);
        }
        lastSelectedItem = itemButton;
        
        selectedAmount = 1;
        ShowAmount(itemButton);
    }

    /// <summary>
    /// Only stackable goods show a quantity. Weapons, guns, blueprints, the item named Key and
    /// single-copy chips keep their plain price. With value 12, multiplier 0.6 and amount 3, the
    /// total is 21.6 and the label reads $22 (3x), red if it exceeds the player's money.
    /// </summary>
    public void ShowAmount(GameObject itemButton)
    {
        ItemObject itemCopy = Helpers.instance.GetItemObject(itemButton.gameObject.name);

        if (itemCopy.itemType == ItemType.weapon || itemCopy.itemType == ItemType.gun || itemCopy.itemType == ItemType.blueprint)
        {
            return;
        }
        if (itemCopy.itemName == "Key") {
            return;
        }
        if (itemCopy.itemType == ItemType.chip && Helpers.instance.GetChipObject(itemCopy.itemName).canOnlyHaveOne)
        {
            return;
        }

        itemButton.transform.GetChild(1).GetComponent<FText>().text = "";
        if (itemCopy.GetRealItemValue() * shopPriceMultiplier * selectedAmount > Helpers.instance.GetPlayerData().currentStats.playerMoney)
        {
            itemButton.transform.GetChild(1).GetComponent<FText>().text += "[red]";
        }
        else
        {
            itemButton.transform.GetChild(1).GetComponent<FText>().text += "[white]";
        }

        itemButton.transform.GetChild(1).GetComponent<FText>().text += "$" + Mathf.CeilToInt(itemCopy.GetRealItemValue() * shopPriceMultiplier * selectedAmount).ToString() + " (" + selectedAmount + "x)";
        itemButton.transform.GetChild(1).GetComponent<FText>().originalText = "";
        itemButton.transform.GetChild(1).GetComponent<FText>().ApplyText();
    }

    /// <summary>
    /// Uses the same exclusions as ShowAmount and restores the one-unit price and colour.
    /// </summary>
    public void HideAmountFromItem(GameObject itemButton)
    {
        ItemObject itemCopy = Helpers.instance.GetItemObject(itemButton.gameObject.name);

        if (itemCopy.itemType == ItemType.weapon || itemCopy.itemType == ItemType.gun || itemCopy.itemType == ItemType.blueprint)
        {
            return;
        }
        if (itemCopy.itemName == "Key")
        {
            return;
        }
        if (itemCopy.itemType == ItemType.chip && Helpers.instance.GetChipObject(itemCopy.itemName).canOnlyHaveOne)
        {
            return;
        }

        itemButton.transform.GetChild(1).GetComponent<FText>().text = "";
        if (itemCopy.GetRealItemValue() * shopPriceMultiplier > Helpers.instance.GetPlayerData().currentStats.playerMoney)
        {
            itemButton.transform.GetChild(1).GetComponent<FText>().text += "[red]";
        }
        else
        {
            itemButton.transform.GetChild(1).GetComponent<FText>().text += "[white]";
        }

        itemButton.transform.GetChild(1).GetComponent<FText>().text += "$" + Mathf.CeilToInt(itemCopy.GetRealItemValue() * shopPriceMultiplier).ToString();
        itemButton.transform.GetChild(1).GetComponent<FText>().originalText = "";
        itemButton.transform.GetChild(1).GetComponent<FText>().ApplyText();
    }

    public void SelectedReturn()
    {
        // Clears the remembered name to a value unlike the item names, so reselecting the last
        // item afterwards is handled as a new selection.
        lastItemName = "returnnn";
        if(lastSelectedItem != null)
        {
            HideAmountFromItem(lastSelectedItem);
        }
        lastSelectedItem = null;
    }

    public void Update()
    {
        if (lastSelectedItem != null)
        {
            // Reacts once per push past half deflection. Left lowers the amount and right raises
            // it.
            if(pressedButton == false && Mathf.Abs(GlobalInputManager.instance.inputData.GetInputProfile (0).HorizontalAxisInterface()) >= 0.5f)
            {
                if (GlobalInputManager.instance.inputData.GetInputProfile(0).HorizontalAxisInterface() <= -0.5f)
                {
                    selectedAmount--;
                }
                if (GlobalInputManager.instance.inputData.GetInputProfile(0).HorizontalAxisInterface() >= 0.5f)
                {
                    selectedAmount++;
                }
                // Going below 1 clamps back to 1 with the select sound. Going above the cap plays
                // the negative sound and clamps to the cap. For example, with a cap of 5 and
                // amount 5, pushing right gives 6, then 5.
                if (selectedAmount < 1)
                {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect);
                    selectedAmount = 1;
                }
                else if (selectedAmount > GetMaxAmount(lastSelectedItem))
                {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
                    selectedAmount = GetMaxAmount(lastSelectedItem);

                    // A cap of zero or less, such as cogs already full, would clamp the amount to
                    // that value, so it is raised back to 1.
                    if (selectedAmount < 1)
                    {
                        selectedAmount = 1;
                    }
                }
                else
                {
                    AudioController.Play(GlobalGameManager.instance.gameSounds.menuSelect);
                }

                // The scrolling menu is told about the selected button again, and then the label
                // is redrawn with the new amount.
                myScrollingMenu.SelectedButton(lastSelectedItem);
                ShowAmount(lastSelectedItem);
                pressedButton = true;
            }
        }

        // This runs whether or not an item is selected, so the latch always clears once the stick
        // returns.
        if(Mathf.Abs(GlobalInputManager.instance.inputData.GetInputProfile (0).HorizontalAxisInterface()) < 0.5f)
        {
            pressedButton = false;
        }
    }

    /// <summary>
    /// Caps are: 1 for armor, weapons and guns, cogs up to GetMaxCogs minus the buffs the current
    /// player holds, stackable chips up to 5 owned, DisposableSyringe up to 3 owned, and 99 for
    /// anything else. The result can be zero or negative.
    /// </summary>
    public int GetMaxAmount(GameObject itemButton)
    {
        ItemObject itemCopy = Helpers.instance.GetItemObject(itemButton.gameObject.name);
        
        if (itemCopy.itemType == ItemType.armor || itemCopy.itemType == ItemType.gun || itemCopy.itemType == ItemType.weapon)
        {
            return 1;
        }
        if (itemCopy.itemType == ItemType.cog)
        {
            if(TButtonNavigation.myPlayer == 0)
            {
                // The cog cap uses the buff list of the player chosen by
                // TButtonNavigation.myPlayer. With GetMaxCogs 4 and three buffs held, the cap is
                // 1.
                return Helpers.instance.GetMaxCogs() - Helpers.instance.GetPlayerData().p1Buffs.Count;
            }
            else
            {
                return Helpers.instance.GetMaxCogs() - Helpers.instance.GetPlayerData().p2Buffs.Count;
            }
        }
        if (itemCopy.itemType == ItemType.chip)
        {
            if(Helpers.instance.GetChipObject(itemCopy.itemName).canOnlyHaveOne)
            {
                return 1;
            }
            return 5 - Helpers.instance.PlayerHaveItem(itemCopy.itemName);
        }

        if (itemCopy.itemName == "DisposableSyringe")
        {
            return 3 - Helpers.instance.PlayerHaveItem("DisposableSyringe");
        }
        return 99;
    }

    /// <summary>
    /// The affordability check rounds up, as the charge in FinishPurchase does: a total of 17.5
    /// is checked and charged as 18.
    /// </summary>
    public void ClickedOnItem(GameObject itemButton)
    {
        ItemObject itemCopy = Helpers.instance.GetItemObject(itemButton.gameObject.name);

        // Money is checked first, against player 0 only. Only when the rounded-up total is
        // affordable are the ownership limits checked.
        if (PlayersManager.instance.players[0].CanHaveMoneyTransaction(Mathf.CeilToInt(itemCopy.GetRealItemValue() * shopPriceMultiplier * selectedAmount)))
        {
            // Armor, guns, weapons and blueprints cannot be bought while one is already owned.
            if (itemCopy.itemType == ItemType.armor || itemCopy.itemType == ItemType.gun || itemCopy.itemType == ItemType.weapon || itemCopy.itemType == ItemType.blueprint)
            {
                if (Helpers.instance.PlayerHaveItem(itemCopy.itemName) > 0)
                {
                    PlayerAlreadyHave();
                    return;
                }
            }
            // A single-copy chip that is owned gives the AlreadyHave message. Any other chip with
            // five or more owned gives the CarryingTooMuch message.
            if (itemCopy.itemType == ItemType.chip)
            {
                if (Helpers.instance.GetChipObject(itemCopy.itemName).canOnlyHaveOne && Helpers.instance.PlayerHaveItem(itemCopy.itemName) > 0)
                {
                    PlayerAlreadyHave();
                    return;
                }
                else if (Helpers.instance.PlayerHaveItem(itemCopy.itemName) > 4)
                {
                    PlayerAlreadyHave(true);
                    return;
                }
            }
            if (itemCopy.itemName == "DisposableSyringe" && Helpers.instance.PlayerHaveItem("DisposableSyringe") >= 3)
            {
                FullOfDisposableSyringes();
                return;
            }
            //Cogs
            if (itemCopy.itemType == ItemType.cog)
            {
                if (TButtonNavigation.myPlayer == 0)
                {
                    if (Helpers.instance.GetPlayerData().p1Buffs.Count >= Helpers.instance.GetMaxCogs())
                    {
                        FullOfCogs();
                        return;
                    }
                }
                else
                {
                    if (Helpers.instance.GetPlayerData().p2Buffs.Count >= Helpers.instance.GetMaxCogs())
                    {
                        FullOfCogs();
                        return;
                    }
                }
            }
            // Passing every check only opens the confirmation. Nothing is granted or charged until
            // FinishPurchase runs.
            ConfirmPurchase(itemButton.gameObject.name);
        }
        else
        {
            CantPurchase();
        }
    }

    public void ConfirmPurchase(string itemName)
    {
        currentBoughtItem = itemName;
        ItemObject itemCopy = Helpers.instance.GetItemObject(itemName);
        // The popup receives this object and the callback name "FinishPurchase". Its text shows
        // the amount, the translated name and the same rounded-up total that FinishPurchase
        // charges.
        PopupManager.instance.ConfirmationPopup(this.gameObject, "FinishPurchase", TranslationSystem.FindTerm("Terms", "ConfirmPurchase") + " " + selectedAmount + "x " + Helpers.instance.GetCorrectItemName(itemName) + " - $" + Mathf.CeilToInt(itemCopy.GetRealItemValue() * shopPriceMultiplier * selectedAmount).ToString() + "?");
    }

    public void FinishPurchase()
    {
        ItemObject itemCopy = Helpers.instance.GetItemObject(currentBoughtItem);
        
        // Armor, weapons and guns are added as a single entry. GetMaxAmount keeps selectedAmount
        // at 1 for them, so the charge below is for one.
        if(itemCopy.itemType == ItemType.armor)
        {
            Helpers.instance.GetPlayerData().currentArmors.Add(new EquipmentData(currentBoughtItem));
        }
        else if(itemCopy.itemType == ItemType.gun || itemCopy.itemType == ItemType.weapon)
        {
            Helpers.instance.GetPlayerData().currentWeapons.Add(new EquipmentData(currentBoughtItem));
        }
        else
        {
            // Everything other than armor, guns and weapons is added as a stack of selectedAmount.
            Helpers.instance.AddPlayerItem(itemCopy.itemName, selectedAmount);
        }

        // Charges player 0 the rounded-up total of value times multiplier times amount, matching
        // the figure in the confirmation text.
        PlayersManager.instance.players[0].MoneyTransaction(Mathf.CeilToInt(itemCopy.GetRealItemValue() * shopPriceMultiplier * selectedAmount));
        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle);
        PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "YouBought") + " " + Helpers.instance.GetCorrectItemName(currentBoughtItem));

        // keysBought rises by one per purchase, whatever the selected amount is.
        if (itemCopy.itemName == "Key")
        {
            Helpers.instance.GetPlayerData().keysBought++;
            KeyInterface.instance.UpdateBar();
        }
    }

    /// <summary>
    /// isChip selects the carrying-limit message used for the five-chip cap. Otherwise the
    /// already-owned message is shown.
    /// </summary>
    public void PlayerAlreadyHave(bool isChip = false)
    {
        if (isChip)
        {
            PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "CarryingTooMuch"));
            return;
        }
        PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "AlreadyHave"));
    }

    /// <summary>
    /// Each message popup is raised on this object with a translated term from the Terms table.
    /// </summary>
    public void CantPurchase()
    {
        PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "CantBuy"));
    }

    public void FullOfCogs()
    {
        PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "CogsMax"));
    }

    public void FullOfDisposableSyringes()
    {
        PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "CraftedDisposableSyringeMax"));
    }
}
