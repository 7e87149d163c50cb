/*
 * Each time this object is enabled, adds its value to the player money of the loaded save slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponExpCollect : MonoBehaviour
{
    public int value;
    void OnEnable()
    {
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].currentStats.playerMoney += value;
    }
}
