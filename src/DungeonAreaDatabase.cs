/*
 * Asset holding dungeon area settings: each area's scene list, boss scene and challangeRoom, plus
 * area and room limits.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class DungeonAreaDatabase : ScriptableObject
{
    public int areasUntilBoss, maxRoomsPerArea;
    public DungeonAreaObject[] areaList;
}

[Serializable]
public class DungeonAreaObject
{
    public string areaName, bossScene, challangeRoom;
    public List<string> sceneNames;
}
