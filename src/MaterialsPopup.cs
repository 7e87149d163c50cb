/*
 * Builds the pouch screen. GeneratePouchItems orders the player's items, clones a template button
 * for each material, quest item or gun, and wires their controller navigation into a two-column
 * grid next to the return button. Start shows the empty notice if needed and then builds the grid.
 * SelectedItem and ClickedOnItem take a button and use its name, which is the item name, to show a
 * description or open that item's popup. Meteor dust uses a confirmation flow: ClickedOnMeteorDust
 * asks, and MeteorDustConfirm grants hours and hooks ClosePopup to the popup manager's close
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class MaterialsPopup : MonoBehaviour
{
    public GameObject itemButtonPrefab;
    public FText description;
    public GameObject emptyText;
    public GameObject returnButton;
    public GameObject recipePopup;
    public GameObject craftingPopup;
    public GameObject blacksmithPopup;
    public GameObject chipPopup;
    /// <summary>
    /// Name of the button whose description is showing. It is null until the first selection, so
    /// the first call always writes a description.
    /// </summary>
    string lastItemName;
    public GameObject treasureAlbumPopup;

    public void Start()
    {
        // This runs before GeneratePouchItems, and so before CheckForSpinner can add a Spinner
        // entry; that entry does not count toward this check.
        CheckIfPouchIsEmpty();
        GeneratePouchItems();
    }
    public void GeneratePouchItems()
    {
        // counter counts created buttons, not list entries: even values go to the left column and
        // odd values to the right. lastItemC1 and lastItemC2 hold the newest button in the left
        // and right column, and lastItemC0 holds the newest button overall.
        int counter = 0;
        GameObject lastItemC1 = null;
        GameObject lastItemC2 = null;
        GameObject lastItemC0 = null;

        // Called first so that a Spinner entry it adds is included in the lists below.
        CheckForSpinner();

        //Moving the treasure series at the start
        List<PlayerItemData> fullList = new List<PlayerItemData>();
        // fullList gets the four pinned items in the fixed order TreasurePhotos,
        // PortableBlacksmith, PortableCrafting, MeteorDust, each from its own pass over
        // playerItems. materialList collects materials so they can be appended after all quest
        // items and guns.
        List<PlayerItemData> materialList = new List<PlayerItemData>();
        foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItem.itemName == "TreasurePhotos")
            {
                fullList.Add(playerItem);
            }
        }
        foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItem.itemName == "PortableBlacksmith")
            {
                fullList.Add(playerItem);
            }
        }
        foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItem.itemName == "PortableCrafting")
            {
                fullList.Add(playerItem);
            }
        }
        foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItem.itemName == "MeteorDust")
            {
                fullList.Add(playerItem);
            }
        }
        // Entries already pinned are skipped. The rest are split by type, with quest items and
        // guns keeping their playerItems order, and every other type is dropped.
        foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (fullList.Contains(playerItem) == false)
            {
                if (PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.questItem || PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.gun)
                {
                    fullList.Add(playerItem);
                }
                if (PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.material)
                {
                    materialList.Add(playerItem);
                }
            }
        }
        fullList.AddRange(materialList);

        // The type check repeats here because the pinned items were added by name only. A pinned
        // item of another type gets no button and does not advance counter.
        foreach (PlayerItemData playerItem in fullList)
        {
            if (PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.material
                || PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.questItem
                || PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.gun)
            {
                GameObject itemButton = Instantiate(itemButtonPrefab, itemButtonPrefab.transform.parent);
                // The button name is the lookup key for the label, the description and the click
                // handling; "Blueprint" is removed only for the label and description lookups.
                itemButton.gameObject.name = playerItem.itemName;
                // Children are used by index: 0 is the name label, 1 the quantity text such as x3,
                // and 2 the icon, sized to its sprite.
                itemButton.transform.GetChild(0).GetComponent<FText>().fontID = 3;
                itemButton.transform.GetChild(0).GetComponent<FText>().regularTextCantBeBig = true;
                itemButton.transform.GetChild(0).GetComponent<FText>().text = PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemButton.gameObject.name.Replace("Blueprint", ""));
                itemButton.transform.GetChild(1).GetComponent<FText>().fontID = 3;
                itemButton.transform.GetChild(1).GetComponent<FText>().text = "x" + playerItem.quanty.ToString();
                itemButton.transform.GetChild(2).GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemMenuIcon;
                itemButton.transform.GetChild(2).GetComponent<Image>().SetNativeSize();
                itemButton.GetComponent<TButtonNavigation>().reafirmNeighboors = true;

                // Even counter means the left column. The button's left neighbour is the return
                // button, and it links vertically to the previous left-column button; for example,
                // counter 2 links up to the button made at counter 0.
                if (counter%2 == 0)
                {
                    itemButton.GetComponent<TButtonNavigation>().onLeft = returnButton;

                    if (lastItemC1 != null)
                    {
                        lastItemC1.GetComponent<TButtonNavigation>().onDown = itemButton;
                        itemButton.GetComponent<TButtonNavigation>().onUp = lastItemC1;
                    }
                    lastItemC1 = itemButton;

                    // When counter equals the player's total item count minus one and a
                    // right-column button exists, the right button above gets this button as its
                    // down neighbour. This button's right then points to that button, and
                    // reafirmNeighboors is turned off on both.
                    if(counter == PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems.Count - 1)
                    {
                        if(lastItemC2 != null)
                        {
                            lastItemC2.GetComponent<TButtonNavigation>().onDown = itemButton;
                            lastItemC1.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
                            lastItemC2.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
                            lastItemC1.GetComponent<TButtonNavigation>().onRight = lastItemC2;
                        }
                    }

                    // The first button links up to the return button, and the return button links
                    // down to it.
                    if(counter == 0)
                    {
                        lastItemC1.GetComponent<TButtonNavigation>().onUp = returnButton;
                        returnButton.GetComponent<TButtonNavigation>().onDown = lastItemC1;
                    }
                }
                else
                {
                    // Odd counter means the right column. lastItemC0 is still the left button of
                    // the same row, so the two are linked sideways before the vertical link to the
                    // right button above. At counter 1 there is no right button above, so onUp is
                    // not set here.
                    itemButton.GetComponent<TButtonNavigation>().onLeft = lastItemC0;
                    lastItemC0.GetComponent<TButtonNavigation>().onRight = itemButton;
                    if (lastItemC2 != null)
                    {
                        lastItemC2.GetComponent<TButtonNavigation>().onDown = itemButton;
                        itemButton.GetComponent<TButtonNavigation>().onUp = lastItemC2;
                    }
                    lastItemC2 = itemButton;
                }

                itemButton.gameObject.SetActive(true);      
                // Updated after both branches so that the next odd button finds its row partner.
                lastItemC0 = itemButton;

                // The return button's right neighbour is the first button, matching the down
                // neighbour set above.
                if (counter == 0)
                {
                    returnButton.GetComponent<TButtonNavigation>().onRight = itemButton;
                }
                counter++;
            }      
        }
    }

    public void CheckIfPouchIsEmpty()
    {
        // Guns are not counted here, so a pouch holding only guns still shows the empty notice
        // while their buttons are built. The notice is only switched on here, never off.
        int resourceQuantity = 0;
        foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.material
                || PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.questItem)
            {
                resourceQuantity++;
            }
        }
        if(resourceQuantity == 0)
        {
            emptyText.SetActive(true);
        }
    }

    public void SelectedItem(GameObject itemButton)
    {
        // Returns without touching the description, so selecting the same button again does not
        // restart its text.
        if(lastItemName == itemButton.gameObject.name)
        {
            return;
        }
        lastItemName = itemButton.gameObject.name;
        // Resets the typing setup before each new text: 0.016 seconds per character, white, and
        // originalText cleared. Blueprint is stripped from the name, so a blueprint shows the
        // description of the item named by the rest.
        description.descriptionWaitTime = true;
        description.timeBetweenChars = 0.016f;
        description.originalText = "";
        description.color = Color.white;
        description.text = PseudoSingleton<Helpers>.instance.GetCorrectItemDescription(itemButton.name.Replace("Blueprint", ""));
        description.ApplyText(forceApply: true, checkPlayerNum: true);
    }

    public void ClickedOnItem(GameObject itemButton)
    {
        // The checks are independent ifs, and a name matching none of them does nothing. Blueprint
        // buttons get a recipe popup anchored on this popup, while the other popups are passed the
        // clicked button.
        if(itemButton.name.Contains("Blueprint"))
        {
            PseudoSingleton<PopupManager>.instance.AddPopup(recipePopup, this.gameObject);
            // The recipe popup is taken as the last entry in currentPopups, which assumes AddPopup
            // has just appended it.
            PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<RecipePopup>().
                ShowRecipe(itemButton.name.Replace("Blueprint", ""));
        }
        if(itemButton.name == "ChipBoard")
        {
            PseudoSingleton<PopupManager>.instance.AddPopup(chipPopup, itemButton.gameObject);
        }
        if (itemButton.name == "TreasurePhotos")
        {
            PseudoSingleton<PopupManager>.instance.AddPopup(treasureAlbumPopup, itemButton.gameObject);
        }
        if (itemButton.name == "PortableCrafting")
        {
            PseudoSingleton<PopupManager>.instance.AddPopup(craftingPopup, itemButton.gameObject);
        }
        if (itemButton.name == "PortableBlacksmith")
        {
            PseudoSingleton<PopupManager>.instance.AddPopup(blacksmithPopup, itemButton.gameObject);
            // The same last-entry lookup finds the blacksmith popup to fill its shop window.
            PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<UpgradeEquipmentPopup>().GenerateShopWindow("Alma", true);
        }
        if (itemButton.name == "MeteorDust")
        {
            ClickedOnMeteorDust();
        }
    }

    public void CheckForSpinner()
    {
        // Adds a Spinner entry with quantity 1 only when PlayerHaveItem reports at least one but
        // playerItems has no entry named Spinner.
        if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Spinner") >= 1)
        {
            bool haveIt = false;
            foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
            {
                if(playerItem.itemName == "Spinner")
                {
                    haveIt = true;
                    break;
                }
            }
            if(haveIt == false)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems.Add(new PlayerItemData("Spinner", 1));
            }
        }
    }

    #region Meteor Dust Functions

    public void ClickedOnMeteorDust()
    {
        // Refuses with a message when timeOfDayPasses is false, before any item check.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses == false)
        {
            string message = TranslationSystem.FindTerm("Terms", "CantDoThisNow");
            PseudoSingleton<PopupManager>.instance.MessagePopup(this.gameObject, message, false);
            return;
        }
        // Needs both the CollectedMeteorDustOnce flag and at least one MeteorDust; otherwise only
        // the negative sound plays. The AnimaChip check, with 0 and then 1 as second argument,
        // picks the chip wording, and the second confirmation line is always appended.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce") && PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorDust") > 0)
        {
            string message = TranslationSystem.FindTerm("Terms", "MeteorDustConfirm");
            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AnimaChip", 0) > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AnimaChip", 1) > 0)
            {
                message = TranslationSystem.FindTerm("Terms", "MeteorDustConfirmChip");
            }
            message += "\n" + TranslationSystem.FindTerm("Terms", "MeteorDustConfirm2");
            // The key string passed here equals the name of MeteorDustConfirm below.
            PseudoSingleton<PopupManager>.instance.ConfirmationPopup(this.gameObject, "MeteorDustConfirm", message, false, false);
        }
        else
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
        }
    }

    public void MeteorDustConfirm()
    {
        // Hooks ClosePopup onto the manager's close event, so that when the next popup closes, a
        // popup is closed again through ClosePopup.
        if (this.gameObject.GetComponent<MaterialsPopup>() != null)
        {
            PseudoSingleton<PopupManager>.instance.popupClosedDelegate += ClosePopup;
        }
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);
        // Worked total: 25 hours always, plus 23 with an AnimaChip equipped, giving 48. The
        // AlmaAlmostOutOfTime2 flag is removed whether or not it was present.
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours += 25;
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("AlmaAlmostOutOfTime2");
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AnimaChip", 0) > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AnimaChip", 1) > 0)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours += 23;
        }

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);

        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AnimaChip", 0) > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("AnimaChip", 1) > 0)
        {
            // The message is chosen by the same chip test that granted the extra hours.
            PseudoSingleton<PopupManager>.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "TimeIncreasedChip"), true);
        }
        else
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "TimeIncreased"), true);
        }
    }

    public void ClosePopup()
    {
        // Removes itself from the event first, so the handler added in MeteorDustConfirm fires for
        // one close only.
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= ClosePopup;
        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }
    #endregion
}
