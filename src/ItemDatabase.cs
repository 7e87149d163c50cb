/*
 * Defines items. A ScriptableObject asset holds a blueprint icon and the item list, each item
 * entry is serializable, and each recipe stores four rows of material ids. GetRealItemValue prices
 * keys by how many have been bought, and GetNecessaryMaterialsForUpgrade collects up to three
 * distinct materials from the recipe rows.
 */
using UnityEngine;

public class ItemDatabase : ScriptableObject
{
    public Sprite blueprintIcon;
    public ItemObject[] itemList;
}

[System.Serializable]
public class ItemObject
{
	public string itemName;
    public ItemType itemType;

    public Sprite itemMenuIcon;
    public float itemValue;

    public bool canBeFoundFishing;
    public bool wontAppearInDungeon;
	public bool cantBeCrafted;

    public CraftingRecipe myRecipe;

    /// <summary>
    /// The key price grows with purchases as value * (keysBought + 1), so a value of 10 with 2 keys
    /// bought gives 30. Without Helpers or player data, the plain value is returned.
    /// </summary>
    public float GetRealItemValue()
    {
        if (itemName == "Key" && PseudoSingleton<Helpers>.instance != null && PseudoSingleton<Helpers>.instance.GetPlayerData() != null)
        {
            return (PseudoSingleton<Helpers>.instance.GetPlayerData().keysBought + 1) * itemValue;
        }

        return itemValue;
    }

    public ItemObject(string newItemName, ItemType newItemType, float newItemValue)
    {
        itemName = newItemName;
        itemType = newItemType;
        itemValue = newItemValue;
    }

    public ItemObject()
    {

    }

    /// <summary>
    /// Scans rows 1 to 4 in order and skips id 0, materials already in the list, and anything after
    /// the third material. For example, rows {3, 0, 3}, {5}, {7}, {9} give materials 3, 5 and 7.
    /// </summary>
    public System.Collections.Generic.List<ItemObject> GetNecessaryMaterialsForUpgrade()
    {
        System.Collections.Generic.List<ItemObject> components = new System.Collections.Generic.List<ItemObject>();

        foreach (int line in myRecipe.line1)
        {
            if (!components.Contains(PseudoSingleton<Helpers>.instance.GetMaterial(line)) && components.Count < 3 && line != 0)
            {
                components.Add(PseudoSingleton<Helpers>.instance.GetMaterial(line));
            }
        }

        foreach (int line in myRecipe.line2)
        {
            if (!components.Contains(PseudoSingleton<Helpers>.instance.GetMaterial(line)) && components.Count < 3 && line != 0)
            {
                components.Add(PseudoSingleton<Helpers>.instance.GetMaterial(line));
            }
        }

        foreach (int line in myRecipe.line3)
        {
            if (!components.Contains(PseudoSingleton<Helpers>.instance.GetMaterial(line)) && components.Count < 3 && line != 0)
            {
                components.Add(PseudoSingleton<Helpers>.instance.GetMaterial(line));
            }
        }

        foreach (int line in myRecipe.line4)
        {
            if (!components.Contains(PseudoSingleton<Helpers>.instance.GetMaterial(line)) && components.Count < 3 && line != 0)
            {
                components.Add(PseudoSingleton<Helpers>.instance.GetMaterial(line));
            }
        }

        return components;
    }
}

[System.Serializable]
public class CraftingRecipe
{
	public int[] line1;
	public int[] line2;
	public int[] line3;
	public int[] line4;

    /// <summary>
    /// Empty arrays let a new recipe's rows be iterated without null checks.
    /// </summary>
    public CraftingRecipe()
    {
        line1 = new int[0];
        line2 = new int[0];
        line3 = new int[0];
        line4 = new int[0];
    }

}
