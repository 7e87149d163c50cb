/*
 * Serializable equipment save data: EquipmentData holds one item's name, level, class and bullet
 * counts, and PlayerEquipData holds a player's loadout by name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EquipmentData
{
    public string equipmentName;
    public int currentLevel;
    public EquipmentClass equipmentClass;
    public int[] currentBullets;
    public int totalBullets;

    public EquipmentData(string newEquipmentName)
    {
        equipmentName = newEquipmentName;
        currentLevel = 0;
        equipmentClass = Helpers.instance.GetEquipmentClass(newEquipmentName);

        totalBullets = Helpers.instance.GetTotalBullets(newEquipmentName, 0);
        // Two bullet counters, both filled with the level-0 total.
        currentBullets = new int[2];

        currentBullets[0] = totalBullets;
        currentBullets[1] = totalBullets;
    }

    /// <summary>
    /// Level 0 gives an empty suffix, and level 3 gives " +3".
    /// </summary>
    public string UpgradeLabel()
    {
        if (currentLevel == 0)
            return "";
        else
            return " +" + currentLevel.ToString();
    }
}

[System.Serializable]
public class PlayerEquipData
{
    public int currentEquippedWeaponIndex;
    public string[] weapons;
    public string equippedArmor;
    public List<string> chips;
}
