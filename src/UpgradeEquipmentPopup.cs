/*
 * Runs a weapon upgrade shop: it lists the player's upgradable weapons as buttons with stat and
 * price previews, checks materials and money on click, then confirms, plays an upgrade animation
 * popup and raises the weapon's level. GenerateShopWindow, or OnEnable in the free variant, fills
 * currentEquipments and builds the buttons. ClickedOnItem leads to ConfirmPurchase, which hands
 * the method name FinishPurchase to a confirmation popup; FinishPurchase2 and ClosedConfirmation
 * then run as PopupManager popup-closed callbacks, with currentUpgradedItem carrying the weapon
 * name through them. With freeUpgradeType set, prices, money, materials, the material preview and
 * the return button links are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeEquipmentPopup : MonoBehaviour
{
    public GameObject itemButtonPrefab;
    public FText description;
    public GameObject returnButton;
    public static int selectedItemIndex;
    public RectTransform portraitPosition;
    public List<EquipmentData> currentEquipments;
    /// <summary>
    /// Factor applied to each upgrade price before rounding up with Mathf.CeilToInt;
    /// GenerateShopWindow sets it from the NPC's affinity.
    /// </summary>
    public float shopPriceMultiplier;
    public FText playerMoney;
    public bool freeUpgradeType;
    public GameObject materialsWindow;
    public GameObject upgradeWeaponAnimationPopup;

    /// <summary>
    /// Set once the free variant has built its buttons in OnEnable, so enabling the popup again
    /// does not rebuild them.
    /// </summary>
    public bool alreadyGenerated;
    private GameObject currentPortrait;
    /// <summary>
    /// Weapon name chosen in ConfirmPurchase and read later by FinishPurchase and FinishPurchase2,
    /// so it must stay unchanged until the upgrade finishes.
    /// </summary>
    private string currentUpgradedItem;
    public GameObject emptyText;
    /// <summary>
    /// Material preview slots filled by SelectedItem; itemLabels and countText are indexed at the
    /// same positions, so all three arrays need at least as many entries as the longest material
    /// list.
    /// </summary>
    public Image[] itemSprites;
    public FText[] itemLabels;

    public FText[] countText;

    /// <summary>
    /// Name of the button last shown by SelectedItem, so selecting the same button again does not
    /// rebuild the preview.
    /// </summary>
    private string lastItemName;

    public void GenerateShopWindow(string npcName, bool flipPortrait = true)
    {
        // Affinity 2 gives 0.8, 3 gives 0.6, 4 or more gives 0.4, and any other value keeps 1. For
        // example, a price of 33 at affinity 3 becomes 19.8, which rounds up to 20.
        if (npcName != "Alma")
        {
            UnityEngine.Debug.Log("Afinidade = " + PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity);
            shopPriceMultiplier = 1f;
            if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity == 2)
            {
                shopPriceMultiplier = 0.8f;
            }
            else if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity == 3)
            {
                shopPriceMultiplier = 0.6f;
            }
            else if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4)
            {
                shopPriceMultiplier = 0.4f;
            }
        }
        else
        {
            // "Alma" gets a fixed 0.8 multiplier regardless of affinity, the materials window
            // centered at x = 0, and no portrait.
            shopPriceMultiplier = 0.8f;
            materialsWindow.transform.localPosition = new Vector3(0, materialsWindow.transform.localPosition.y, 0);
        }

        currentEquipments = PseudoSingleton<Helpers>.instance.GetPlayerUpgradableWeapons();

        if (npcName != "Alma")
        {
            GeneratePortrait(npcName, flipPortrait);
        }

        // With no upgradable weapons, focus goes to the return button and no item buttons are
        // built.
        if (PouchIsEmpty())
        {
            PseudoSingleton<TEventSystem>.instance.SelectObject(returnButton);
            return;
        }

        GenerateEquipmentButtons();
    }

    public void OnEnable()
    {
        // The free variant builds its list only on the first enable. The shop variant's list comes
        // from GenerateShopWindow, so here it only restarts the portrait's idle loop and rewrites
        // the money label as "$" plus the player's money.
        if (freeUpgradeType)
        {
            if (!alreadyGenerated)
            {
                currentEquipments = PseudoSingleton<Helpers>.instance.GetPlayerUpgradableWeapons();
                GenerateEquipmentButtons();
                alreadyGenerated = true;
            }
        }
        else
        {
            if (currentPortrait != null)
            {
                currentPortrait.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
            }

            playerMoney.originalText = "";
            playerMoney.text = "$" + PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney;
            playerMoney.ApplyText();
            playerMoney.UpdateGrid();
        }
    }

    public void GeneratePortrait(string npcName, bool flipPortrait)
    {
        // The portrait is placed under portraitPosition's parent at its world position, then moved
        // to the first sibling slot.
        currentPortrait = Instantiate(PseudoSingleton<Helpers>.instance.GetNPCObject(npcName).portrait,
            portraitPosition.transform.parent);
        currentPortrait.transform.localScale = Vector3.one;

        if (flipPortrait)
        {
            // A scale of (-1, 1, 1) mirrors the portrait horizontally; flipPortrait defaults to
            // true.
            currentPortrait.transform.localScale = new Vector3(-1, 1, 1);
        }

        currentPortrait.transform.position = portraitPosition.position;
        currentPortrait.transform.SetAsFirstSibling();
        currentPortrait.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
    }

    /// <summary>
    /// Melee weapons count as weapon, every other weapon class as gun; a name that is neither weapon nor
    /// armor falls back to material.
    /// </summary>
    public ItemType GetItemType(string equipmentName)
    {
        if (PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentName) != null)
        {
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentName).weaponClass == EquipmentClass.Melee)
            {
                return ItemType.weapon;
            }
            else
            {
                return ItemType.gun;
            }
        }
        else if (PseudoSingleton<Helpers>.instance.GetArmorObject(equipmentName) != null)
        {
            return ItemType.armor;
        }

        return ItemType.material;
    }

    public void GenerateEquipmentButtons()
    {
        // Removes buttons from earlier builds but keeps the hidden prefab. Destroy is deferred
        // until the end of the frame, so childCount and the child indices do not change inside
        // this loop, and a plain i++ visits every child.
        int i = 0;
        while (i < itemButtonPrefab.transform.parent.childCount)
        {
            if (itemButtonPrefab.transform.parent.GetChild(i).gameObject != itemButtonPrefab)
            {
                Destroy(itemButtonPrefab.transform.parent.GetChild(i).gameObject);
            }

            i++;
        }


        GameObject lastButtonGenerated = null;
        foreach (EquipmentData currentItem in currentEquipments)
        {
            // Skips "Null", the five named hookshot, spinner and meteor items, and any weapon
            // whose level is 5 or more.
            if (currentItem.equipmentName != "Null" && currentItem.equipmentName != "Hookshot1" && currentItem.equipmentName != "Hookshot2" && currentItem.equipmentName != "Spinner" && currentItem.equipmentName != "MeteorBlade" && currentItem.equipmentName != "MeteorAxe" && PseudoSingleton<Helpers>.instance.GetEquipmentData(currentItem.equipmentName)
                    .currentLevel < 5)
            {
                GetItemType(currentItem.equipmentName);

                GameObject newItemButton =
                    Instantiate(itemButtonPrefab, itemButtonPrefab.transform.parent);
                ItemObject referenceItem =
                    PseudoSingleton<Helpers>.instance.GetItemObject(currentItem.equipmentName);

                // ClickedOnItem, ConfirmPurchase and SelectedItem read this name back to find the
                // weapon.
                newItemButton.gameObject.name = currentItem.equipmentName;

                newItemButton.transform.GetChild(0).GetComponent<FText>().fontID = 3;
                newItemButton.transform.GetChild(0).GetComponent<FText>().text =
                    PseudoSingleton<Helpers>.instance.GetCorrectItemName(referenceItem.itemName);

                WeaponObject reference = PseudoSingleton<Helpers>.instance.GetWeaponObject(currentItem.equipmentName);

                // Non-gun classes preview attack and guns preview bullets. At level 2, for
                // example, the label shows the level 2 value, then the level 3 value.
                if (reference.weaponClass != EquipmentClass.Gun)
                {
                    newItemButton.transform.GetChild(0).GetComponent<FText>().text +=
                        " - [attack] " + reference.GetWeaponAttackAtLevel(currentItem.currentLevel) + " > [attack] " +
                        reference.GetWeaponAttackAtLevel(currentItem.currentLevel + 1);
                }
                else
                {
                    newItemButton.transform.GetChild(0).GetComponent<FText>().text +=
                        " - [bullet] " + reference.GetBulletsAtLevel(currentItem.currentLevel) + " > [bullet] " +
                        reference.GetBulletsAtLevel(currentItem.currentLevel + 1);
                }

                newItemButton.transform.GetChild(1).GetComponent<FText>().text = "";

                if (!freeUpgradeType)
                {
                    // This is the price of the next level after the multiplier, rounded up: a
                    // price of 33 at 0.8 is 26.4 and shows as $27. The tag is red when that amount
                    // exceeds the player's money.
                    if (Mathf.CeilToInt(reference.GetUpgradePriceAtLevel(currentItem.currentLevel + 1) *
                                        shopPriceMultiplier) >
                        PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney)
                    {
                        newItemButton.transform.GetChild(1).GetComponent<FText>().text += "[red]";
                    }
                    else
                    {
                        newItemButton.transform.GetChild(1).GetComponent<FText>().text += "[white]";
                    }

                    newItemButton.transform.GetChild(1).GetComponent<FText>().text +=
                        "$" + Mathf.CeilToInt(reference.GetUpgradePriceAtLevel(currentItem.currentLevel + 1) *
                                              shopPriceMultiplier);
                    newItemButton.transform.GetChild(1).GetComponent<FText>().ApplyText();
                }

                newItemButton.transform.GetChild(2).GetComponent<Image>().sprite =
                    PseudoSingleton<Helpers>.instance.GetWeaponObject(currentItem.equipmentName).itemMenuIcon;
                newItemButton.transform.GetChild(2).GetComponent<Image>().SetNativeSize();

                // The first button links to the return button, in the shop variant only. Each
                // later button is chained up and down to the previous one, which builds a vertical
                // list in creation order.
                if (lastButtonGenerated == null)
                {
                    if (!freeUpgradeType)
                    {
                        returnButton.GetComponent<TButtonNavigation>().onRight = newItemButton.gameObject;
                        returnButton.GetComponent<TButtonNavigation>().onDown = newItemButton.gameObject;
                        newItemButton.GetComponent<TButtonNavigation>().onUp = returnButton;
                    }
                }
                else
                {
                    lastButtonGenerated.GetComponent<TButtonNavigation>().onDown = newItemButton.gameObject;
                    newItemButton.GetComponent<TButtonNavigation>().onUp = lastButtonGenerated;
                }

                newItemButton.gameObject.SetActive(true);
                if (lastButtonGenerated == null)
                {
                    // Only the free variant moves focus to the first button.
                    if (freeUpgradeType)
                    {
                        PseudoSingleton<TEventSystem>.instance.SelectObject(newItemButton.gameObject);
                    }
                }

                lastButtonGenerated = newItemButton;

                if (!freeUpgradeType)
                {
                    newItemButton.GetComponent<TButtonNavigation>().onLeft = returnButton;
                }

                newItemButton.GetComponent<TButtonNavigation>().reafirmNeighboors = true;
            }
        }
    }

    public void ClickedOnItem(GameObject itemButton)
    {
        // The free variant goes straight to confirmation. The shop variant needs at least one of
        // each material from GetNecessaryMaterialsForUpgrade and enough money for the price; if
        // either is missing, the CantUpgrade message shows.
        if (freeUpgradeType)
        {
            ConfirmPurchase(itemButton.gameObject);
        }
        else
        {
            bool canUpgrade = true;

            WeaponObject reference = PseudoSingleton<Helpers>.instance.GetWeaponObject(itemButton.gameObject.name);
            EquipmentData equipmentData =
                PseudoSingleton<Helpers>.instance.GetEquipmentData(itemButton.gameObject.name);

            foreach (ItemObject currentObject in reference.GetNecessaryMaterialsForUpgrade())
            {
                if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(currentObject.itemName) == 0)
                {
                    canUpgrade = false;
                }
            }

            if (canUpgrade)
            {
                // Uses the same rounded, multiplied price as the button label and FinishPurchase2,
                // so the shown, checked and charged amounts match.
                if (PseudoSingleton<PlayersManager>.instance.players[0].CanHaveMoneyTransaction(
                    Mathf.CeilToInt(reference.GetUpgradePriceAtLevel(equipmentData.currentLevel + 1) *
                                    shopPriceMultiplier)))
                {
                    ConfirmPurchase(itemButton.gameObject);
                }
                else
                {
                    CantUpgrade();
                }
            }
            else
            {
                CantUpgrade();
            }
        }
    }

    public void ConfirmPurchase(GameObject itemButton)
    {
        // The name stored here is used after the confirmation popup closes. The button's name is
        // also what the prompt shows.
        currentUpgradedItem = itemButton.gameObject.name;
        PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "FinishPurchase",
            TranslationSystem.FindTerm("Terms", "ConfirmUpgrade") + " " +
            PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemButton.gameObject.name) + "?");
    }

    public void FinishPurchase()
    {
        // When the pause popup is open, pausable sounds are resumed for the animation and paused
        // again near the end of FinishPurchase2.
        if (PausePopup.instance != null)
        {
            AudioController.UnpausePausableSounds();
        }

        // FinishPurchase2 is subscribed before the animation popup opens and unsubscribes itself
        // first, so later popup closings do not run it again. The newly added popup is the last
        // entry in currentPopups, which is how ApplyItem reaches it.
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate += FinishPurchase2;
        PseudoSingleton<PopupManager>.instance.AddPopup(upgradeWeaponAnimationPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<UpgradeWeaponAnimationPopup>().ApplyItem(currentUpgradedItem);
    }


    public void FinishPurchase2()
    {
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= FinishPurchase2;

        WeaponObject reference = PseudoSingleton<Helpers>.instance.GetWeaponObject(currentUpgradedItem);
        EquipmentData equipmentData =
            PseudoSingleton<Helpers>.instance.GetEquipmentData(currentUpgradedItem);
        List<ItemObject> chosenNecessaryItems = new List<ItemObject>();

        chosenNecessaryItems = reference.GetNecessaryMaterialsForUpgrade();

        // Money and materials are taken only in the shop variant. The price is read before
        // currentLevel++, so the charge is for the level being bought; moving the increment
        // earlier would charge for the level after it.
        if (!freeUpgradeType)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].MoneyTransaction(
                Mathf.CeilToInt(reference.GetUpgradePriceAtLevel(equipmentData.currentLevel + 1) * shopPriceMultiplier));

            foreach (ItemObject currentItem in chosenNecessaryItems)
            {
                // Exactly one of each material is consumed, matching the x1 in SelectedItem and
                // the at-least-one check in ClickedOnItem.
                PseudoSingleton<Helpers>.instance.ConsumeItem(currentItem.itemName, 1);
            }
        }

        equipmentData.currentLevel++;

        // The flag is added only once, so dataStrings gets no duplicates.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("UpgradedWeaponOnce"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("UpgradedWeaponOnce");
        }

        if (currentEquipments != null && currentEquipments.Count > 0)
        {
            // A rebuild refreshes stats, prices and the level 5 filter for the new level.
            GenerateEquipmentButtons();
        }

        if (PausePopup.instance != null)
        {
            AudioController.PausePausableSounds();
        }

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        // Subscribed before the message opens, so closing that message runs ClosedConfirmation.
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate += ClosedConfirmation;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject,
            PseudoSingleton<Helpers>.instance.GetCorrectItemName(currentUpgradedItem) + " " +
            TranslationSystem.FindTerm("Terms", "Upgraded"));
    }


    public void ClosedConfirmation()
    {
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= ClosedConfirmation;
        // Closes popups one at a time until currentPopups is empty.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            PseudoSingleton<PopupManager>.instance.ClosePopup();
        }
    }

    public void CantUpgrade()
    {
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject,
            TranslationSystem.FindTerm("Terms", "CantUpgrade"));
    }

    public bool PouchIsEmpty()
    {
        // An empty list shows emptyText and makes GenerateShopWindow return before building
        // buttons.
        if (currentEquipments.Count == 0)
        {
            emptyText.SetActive(true);
            return true;
        }

        return false;
    }

    public void SelectedItem(GameObject itemButton)
    {
        // The free variant has no material preview.
        if (freeUpgradeType)
        {
            return;
        }

        if (lastItemName == itemButton.gameObject.name)
        {
            return;
        }

        lastItemName = itemButton.gameObject.name;

        List<ItemObject> chosenNecessaryItems = new List<ItemObject>();
        ItemObject weaponReference =
            PseudoSingleton<Helpers>.instance.GetItemObject(itemButton.gameObject.name);

        chosenNecessaryItems = weaponReference.GetNecessaryMaterialsForUpgrade();

        // All slots are hidden first, so slots left over from a weapon with more materials do not
        // stay visible.
        int i = 0;
        while (i < itemSprites.Length)
        {
            itemSprites[i].gameObject.SetActive(false);
            itemLabels[i].gameObject.SetActive(false);
            countText[i].gameObject.SetActive(false);
            i++;
        }

        i = 0;
        while (i < chosenNecessaryItems.Count)
        {
            ItemObject currentObject = PseudoSingleton<Helpers>.instance.GetItemObject(chosenNecessaryItems[i].itemName);
            bool haveThisSubweapon = false;

            // Any count above zero counts as owned. A missing material gets a (1, 0.3, 0.3) red
            // tint on its icon and [red] tags on its name and count.
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(currentObject.itemName) > 0)
            {
                haveThisSubweapon = true;
            }

            itemSprites[i].gameObject.SetActive(true);
            itemSprites[i].sprite = currentObject.itemMenuIcon;
            itemSprites[i].SetNativeSize();

            if (!haveThisSubweapon)
            {
                itemSprites[i].color = new Color(1, 0.3f, 0.3f);
            }
            else
            {
                itemSprites[i].color = Color.white;
            }

            if (!haveThisSubweapon)
            {
                itemLabels[i].text = "[red]";
            }
            else
            {
                itemLabels[i].text = "[white]";
            }

            itemLabels[i].fontID = 3;
            itemLabels[i].originalText = "";
            itemLabels[i].text += PseudoSingleton<Helpers>.instance.GetCorrectItemName(currentObject.itemName);
            itemLabels[i].gameObject.SetActive(true);


            if (!haveThisSubweapon)
            {
                countText[i].text = "[red]";
            }
            else
            {
                countText[i].text = "[white]";
            }

            countText[i].fontID = 3;
            countText[i].originalText = "";
            // x1 matches the single unit that FinishPurchase2 consumes for each material.
            countText[i].text += "x1";
            countText[i].gameObject.SetActive(true);

            i++;
        }
    }
}
