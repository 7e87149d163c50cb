/*
 * Shows a crafting recipe as a grid of ingredient slots and marks which ones the player's
 * inventory can cover. ShowRecipe flattens the recipe's four rows into slot order and sizes the
 * grid from them. It then checks each slot against a private copy of the player's items, using up
 * one unit per matched slot through PlayerHaveItem and ConsumePlayerItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecipePopup : MonoBehaviour
{
    public Transform recipeGrid;
    public CraftingRecipe currentRecipe;
    public FText recipeName;
    private List<PlayerItemData> playerItems;
    public void ShowRecipe(string itemName)
    {
        Helpers.DisableAllChild(recipeGrid);
        Debug.Log("Showing recipe for = " + itemName);
        recipeName.gameObject.SetActive(true);
        recipeName.text = Helpers.instance.GetCorrectItemName(itemName);
        recipeName.originalText = "";
        recipeName.ApplyText();
        currentRecipe = Helpers.instance.GetItemObject(itemName).myRecipe;
        List<int> l = new List<int>();
        l.AddRange(currentRecipe.line1);
        l.AddRange(currentRecipe.line2);
        l.AddRange(currentRecipe.line3);
        l.AddRange(currentRecipe.line4);
        int column = 0;
        int line = 0;
        // The column count comes from row 1 and the row count from the non-empty rows, so slot i
        // matches child i only when the other rows have row 1's length. For example, rows of 3, 3,
        // 0 and 0 give a 3-column grid of 6 slots.
        column = currentRecipe.line1.Length;
        if (currentRecipe.line1.Length != 0) line++;
        if (currentRecipe.line2.Length != 0) line++;
        if (currentRecipe.line3.Length != 0) line++;
        if (currentRecipe.line4.Length != 0) line++;
        recipeGrid.GetComponent<GridLayoutGroup>().constraintCount = column;
        int maxSize = column * line;
        // The grid needs at least this many children; children past this count stay hidden by
        // DisableAllChild.
        for (int i = 0; i < maxSize; i++)
        {
            recipeGrid.GetChild(i).gameObject.SetActive(true);
        }
        // Builds new PlayerItemData objects, so the consumption below lowers these counts and not
        // the player's own data.
        playerItems = new List<PlayerItemData>();
        foreach(PlayerItemData d in Helpers.instance.GetPlayerData().playerItems)
        {
            playerItems.Add(new PlayerItemData(d.itemName, d.quanty, false));
        }
        for (int i = 0; i < l.Count; i++)
        {
            // An id of 0 marks an empty slot, shown with no icon on a white background.
            if (l[i] == 0)
            {
                recipeGrid.GetChild(i).GetChild(0).GetComponent<Image>().enabled = false;
                recipeGrid.GetChild(i).GetComponent<Image>().color = Color.white;
                continue;
            }
            recipeGrid.GetChild(i).GetChild(0).GetComponent<Image>().enabled = true;
            recipeGrid.GetChild(i).GetChild(0).GetComponent<Image>().sprite = Helpers.instance.GetMaterial(l[i]).itemMenuIcon;
            recipeGrid.GetChild(i).GetChild(0).GetComponent<Image>().SetNativeSize();
            // Each covered slot uses up one unit. A recipe needing two of a material when the
            // player has one shows the first slot white and the second red with a grey icon.
            if (PlayerHaveItem(Helpers.instance.GetMaterial(l[i]).itemName))
            {
                ConsumePlayerItem(Helpers.instance.GetMaterial(l[i]).itemName);
                recipeGrid.GetChild(i).GetComponent<Image>().color = Color.white;
                recipeGrid.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.white;
                continue;
            }
            recipeGrid.GetChild(i).GetComponent<Image>().color = Color.red;
            recipeGrid.GetChild(i).GetChild(0).GetComponent<Image>().color = Color.grey;
        }
    }
    public bool PlayerHaveItem(string itemName)
    {
        foreach (PlayerItemData pid in playerItems)
        {
            if (pid.itemName == itemName && pid.quanty > 0) return true;
        }
        return false;
    }
    public void ConsumePlayerItem(string itemName)
    {
        foreach (PlayerItemData pid in playerItems)
        {
            // Every entry with a matching name is decremented, not just the first.
            if (pid.itemName == itemName)
            {
                pid.quanty--;
            }
        }
    }
}
