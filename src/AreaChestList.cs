/*
 * Serializable pairing of an area name with its chests. The constructor starts the chest list
 * empty, so it is never null after construction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using FMODUnity;
using XInputDotNetPure;
using TMPro;
using UnityEngine.SceneManagement;

[System.Serializable]
public class AreaChestList
{
    public string areaName;

    public List<ChestObject> chestList;

    public AreaChestList(string newAreaName)
    {
        areaName = newAreaName;
        chestList = new List<ChestObject>();
    }
}
