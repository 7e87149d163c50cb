/*
 * Lists the player's blueprint items as a column of navigable buttons and shows a recipe panel for
 * the selected one, next to a grid of the crafting materials the player owns. Start checks the
 * open popups for a CraftingPopup to choose the instruction text, fills the material grid, hides
 * the recipe panel, shows the empty message if no blueprints are owned, and then starts the
 * coroutine that builds the buttons. Each button is named after its item, and SelectedItem uses
 * that name to load the recipe and, through lastItemName, to avoid loading the same one twice.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlueprintsPopup : MonoBehaviour
{
    public GameObject itemButtonPrefab;
    public GameObject emptyText;
    public GameObject returnButton;
    public RecipePopup recipePopup;
    public GameObject tutorialText;
    public FText recipeText;
    public Transform craftingMaterialButtonGrid;
    /// <summary>
    /// True when a CraftingPopup was open at Start; SelectedItem then puts the "ClickToCraft" text
    /// back after an error message.
    /// </summary>
    bool craftingPopupVersion;
    public void Start()
    {
        // The loop does not stop at the first match, so each open CraftingPopup runs this block
        // again, including GenerateMaterialsList.
        foreach (PopupObject popup in PopupManager.instance.currentPopups)
        {
            if (popup.GetComponent<CraftingPopup>() != null)
            {
                tutorialText.gameObject.SetActive(false);
                GenerateMaterialsList();
                craftingPopupVersion = true;
                recipeText.GetComponent<RectTransform>().anchoredPosition = new Vector3(-84.3f, 0, 1);
                recipeText.text = TranslationSystem.FindTerm("Terms", "ClickToCraft");
                recipeText.originalText = "";
                recipeText.ApplyText(true, true, "", true);
            }
        }

        if (!craftingPopupVersion)
        {
            tutorialText.gameObject.SetActive(false);
            recipeText.GetComponent<RectTransform>().anchoredPosition = new Vector3(-84.3f, 0, 1);
            recipeText.text = TranslationSystem.FindTerm("Terms", "CraftAtTable");
            recipeText.originalText = "";
            recipeText.ApplyText(true, true, "", true);
            GenerateMaterialsList();
        }

        recipePopup.gameObject.SetActive(false);
        CheckIfPouchIsEmpty();
        StartCoroutine("GeneratePouchItems");
    }

    /// <summary>
    /// Fills grid slots in the order materials appear in playerItems; the grid needs at least as
    /// many children as owned materials, or GetChild throws.
    /// </summary>
    /// <summary>
    /// Shakes the recipe text to show that the craft cannot be made.
    /// </summary>
    public void FailAnimation()
    {
        // DOKill(true) first completes any tween already running on the text, so quick repeated
        // failures do not stack scale offsets; SetUpdate(true) makes the punch ignore
        // Time.timeScale.
        recipeText.transform.DOKill(true);
        recipeText.transform.DOPunchScale(Vector3.one * 0.1f, 0.3f).SetUpdate(true);
    }

    public void GenerateMaterialsList()
    {
        craftingMaterialButtonGrid.gameObject.SetActive(true);

        // Names are gathered in playerItems order, one entry per matching item, so grid slot i
        // gets the i-th owned material.
        List<string> materialsToSearch = new List<string>();

        foreach (PlayerItemData item in Helpers.instance.GetPlayerData().playerItems)
        {
            if (Helpers.instance.GetItemObject(item.itemName).itemType == ItemType.material)
            {
                materialsToSearch.Add(item.itemName);
            }
        }

        for (int i = 0; i < materialsToSearch.Count; i++)
        {
            craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().InitiateButton(materialsToSearch[i]);
        }

    }

    public IEnumerator GeneratePouchItems()
    {
        int amountOfItemsCreated = 0;

        GameObject previousButton = null;

        foreach (PlayerItemData playerItemData in Helpers.instance.GetPlayerData().playerItems)
        {
            if (Helpers.instance.GetItemObject(playerItemData.itemName).itemType == ItemType.blueprint)
            {
                GameObject newItemButton = Instantiate(itemButtonPrefab, itemButtonPrefab.transform.parent);
                // Removing "Blueprint" leaves the plain item name, so "LampBlueprint" becomes
                // "Lamp". SelectedItem passes this name to ShowRecipe.
                newItemButton.gameObject.name = playerItemData.itemName.Replace("Blueprint", "");
                newItemButton.transform.GetChild(0).GetComponent<FText>().fontID = 3;
                newItemButton.transform.GetChild(0).GetComponent<FText>().text = Helpers.instance.GetCorrectItemName(newItemButton.gameObject.name);
                newItemButton.transform.GetChild(1).GetComponent<FText>().fontID = 3;
                newItemButton.transform.GetChild(1).GetComponent<FText>().text = "";

                newItemButton.transform.GetChild(2).GetComponent<Image>().sprite = Helpers.instance.GetItemObject(playerItemData.itemName).itemMenuIcon;
                newItemButton.transform.GetChild(2).GetComponent<Image>().SetNativeSize();

                newItemButton.GetComponent<TButtonNavigation>().reafirmNeighboors = true;

                // Consecutive buttons are linked up and down, and every button leads left to
                // returnButton.
                if (amountOfItemsCreated > 0)
                {
                    newItemButton.GetComponent<TButtonNavigation>().onUp = previousButton;
                    previousButton.GetComponent<TButtonNavigation>().onDown = newItemButton;
                }

                newItemButton.GetComponent<TButtonNavigation>().onLeft = returnButton;

                newItemButton.gameObject.SetActive(true);

                previousButton = newItemButton;

                if (amountOfItemsCreated == 0)
                {
                    returnButton.GetComponent<TButtonNavigation>().onRight = newItemButton;
                    returnButton.GetComponent<TButtonNavigation>().onDown = newItemButton;
                }

                amountOfItemsCreated++;

                // The count is checked after it is incremented, so the first eight buttons appear
                // in the same frame and a 0.125 s wait follows each button from the eighth on.
                // With twelve blueprints, the last button appears 0.5 s after the first eight.
                if (amountOfItemsCreated > 7)
                {
                    yield return gameTime.IndependentWaitSeconds(0.125f);
                }
            }
        }

    }

    /// <summary>
    /// Filters blueprints the same way GeneratePouchItems does. Only a count of zero changes
    /// anything, so with at least one blueprint emptyText keeps its current state.
    /// </summary>
    public void CheckIfPouchIsEmpty()
    {
        int amountOfItemsInPouh = 0;

        foreach (PlayerItemData playerItemData in Helpers.instance.GetPlayerData().playerItems)
        {
            if (Helpers.instance.GetItemObject(playerItemData.itemName).itemType == ItemType.blueprint)
            {
                amountOfItemsInPouh++;
            }
        }

        if (amountOfItemsInPouh == 0)
        {
            emptyText.SetActive(true);

            recipePopup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Name of the button last passed to SelectedItem, used to skip reloading the same recipe.
    /// </summary>
    string lastItemName;

    public bool showedErrorMessage;

    public void SelectedItem(GameObject itemButton)
    {
        recipePopup.gameObject.SetActive(true);

        // The panel is activated before this check, so selecting the same button again shows a
        // hidden panel without calling ShowRecipe.
        if(lastItemName == itemButton.gameObject.name)
        {
            return;
        }

        lastItemName = itemButton.gameObject.name;

        recipePopup.ShowRecipe(itemButton.gameObject.name);

        if (craftingPopupVersion)
        {
            if (showedErrorMessage)
            {
                recipeText.text = TranslationSystem.FindTerm("Terms", "ClickToCraft");
                recipeText.originalText = "";
                recipeText.ApplyText(true, true, "", true);
            }
            showedErrorMessage = false;
        }

        // Once a recipe has been shown, the text sits 70 units lower than the position Start gave
        // it.
        recipeText.GetComponent<RectTransform>().anchoredPosition = new Vector3(-84.3f, -70, 1);
    }

    public void ClickedOnItem(GameObject itemButton)
    {
    }

    public Image[] imagesToFlash;
}
