/*
 * Records a collected object as a string key in the loaded save slot's dataStrings list and checks
 * that list later.
 */
using System;
using System.Linq;
using UnityEngine;

public class UniqueCollectable : MonoBehaviour
{ 
    public string dataName;
    public BoxCollider2D myCollider;

    /// <summary>
    /// The key is the object name alone, or, once MapManager has a player room, the name twice plus
    /// the area and scene names. For example "Gem" in area "X", scene "R" gives "GemGemXR".
    /// </summary>
    public virtual void GetDataName()
    {
        dataName = gameObject.name;
        if(MapManager.instance != null && MapManager.instance.playerRoom != null)
        {
            dataName = dataName + gameObject.name + MapManager.instance.areaName + MapManager.instance.playerRoom.sceneName;
        }
    }

    public bool ObjectRegistred()
    {
        GetDataName();

        return GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Contains(dataName);
    }

    public void RegisterObject()
    {
        GetDataName();

        // The Contains check keeps each key only once.
        if (!GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Contains(dataName))
        {
            GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Add(dataName); 
        }
    }
}
