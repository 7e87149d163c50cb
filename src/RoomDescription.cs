/*
 * Stores serializable per-room settings (scene and area names, size, door slots per side,
 * lighting, chests, audio event paths and parameter names) and works out the door layout of a
 * horizontally mirrored room. The copy constructor carries over only some of the fields. The
 * Flipped methods read the Av door lists, so those lists must be set before any of them is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;

[System.Serializable]
public class RoomDescription
{
    public string sceneName;
    public string areaName;

    [HideInInspector]
    public RoomType myRoomType;
    [HideInInspector]
    public Vector2 roomSize;
    //keeps track of each side's doors
    [HideInInspector]
    public List<int> AvUpDoors, AvDownDoors, AvRightDoors, AvLeftDoors;
    public bool flip;
    public bool interior;
    public bool lavaAlwaysOn;
    public float cameraSize = 9;
    public CustomLightSettings customLight;
    public ChestObject[] chestList;
    [FMODUnity.EventRef]
    public string music;
    [FMODUnity.EventRef]
    public string ambiance;
    [FMODUnity.EventRef]
    public string dungeonMusic;
    public string musicNpcName;

    public string parameterToTurnOn;
    public string parameterToTurnOff;

    /// <summary>
    /// The four door lists and customLight are copied by reference, so the copy and its source
    /// share them and a change to either list shows in both. flip, interior, lavaAlwaysOn,
    /// cameraSize, chestList and musicNpcName are not copied and keep their defaults; cameraSize
    /// stays 9.
    /// </summary>
    public RoomDescription(RoomDescription copy)
    {
        this.sceneName = copy.sceneName;
        this.areaName = copy.areaName;
        this.myRoomType = copy.myRoomType;
        this.roomSize = copy.roomSize;
        this.AvUpDoors = copy.AvUpDoors;
        this.AvDownDoors = copy.AvDownDoors;
        this.AvRightDoors = copy.AvRightDoors;
        this.AvLeftDoors = copy.AvLeftDoors;
        this.customLight = copy.customLight;
        this.music = copy.music;
        this.ambiance = copy.ambiance;
        this.parameterToTurnOff = copy.parameterToTurnOff;
        this.parameterToTurnOn = copy.parameterToTurnOn;
        this.dungeonMusic = copy.dungeonMusic;
    }
    /// <summary>
    /// Swaps slots 1 and 3 and keeps slot 2. For example, AvUpDoors {1,2} gives [3,2]. Any slot
    /// other than 1, 2 or 3 is dropped, and the result always follows the order 1, 3, 2.
    /// </summary>
    public List<int> FlippedUpDoors()
    {
        List<int> tempList = new List<int>();
        if (AvUpDoors.Contains(3)) { tempList.Add(1); }
        if (AvUpDoors.Contains(1)) { tempList.Add(3); }
        if (AvUpDoors.Contains(2)) { tempList.Add(2); }
        return tempList;
    }
    public List<int> FlippedDownDoors()
    {
        List<int> tempList = new List<int>();
        if (AvDownDoors.Contains(3)) { tempList.Add(1); }
        if (AvDownDoors.Contains(1)) { tempList.Add(3); }
        if (AvDownDoors.Contains(2)) { tempList.Add(2); }
        return tempList;
    }
    /// <summary>
    /// Mirroring puts the left wall's doors on the right. The method returns the same list instance
    /// as AvLeftDoors, not a new list.
    /// </summary>
    public List<int> FlippedRightDoors()
    {
        return AvLeftDoors;
    }
    public List<int> FlippedLeftDoors()
    {
        return AvRightDoors;
    }
}

/// <summary>
/// Holds light colors and post-processing profiles for each time of day. All four colors default to
/// white.
/// </summary>
[Serializable]
public class CustomLightSettings
{
    public bool useCustomLightColors;
    public Color morningLightColor = Color.white;
    public Color dayLightColor = Color.white;
    public Color eveningLightColor = Color.white;
    public Color nightLightColor = Color.white;
    public PostProcessingProfile morningCameraProfile;
    public PostProcessingProfile dayCameraProfile;
    public PostProcessingProfile eveningCameraProfile;
    public PostProcessingProfile nightCameraProfile;
}
