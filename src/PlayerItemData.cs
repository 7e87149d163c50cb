/*
 * Serializable item stack whose quantity is clamped to 0 to 99 on creation, so 150 becomes 99 and
 * -3 becomes 0.
 */
using UnityEngine;

[System.Serializable]
public class PlayerItemData
{
    public string itemName;
    public int quanty;
    public bool fragile;

    public PlayerItemData(string newItem, int newItemQuanty, bool newItemFragile = false)
    {
        newItemQuanty = Mathf.Clamp(newItemQuanty, 0, 99);        
        itemName = newItem;
        quanty = newItemQuanty;
        fragile = newItemFragile;
    }
}
