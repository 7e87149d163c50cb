/*
 * A ScriptableObject asset holding region descriptions. Each one names an entry area, per-floor
 * areas and names, and a terminal area and node.
 */
using UnityEngine;

public class RegionDatabase : ScriptableObject
{
    //REgion list:
    public RegionDescription[] regionList;
}

[System.Serializable]
public class RegionDescription 
{
    public string regionName;

    //Entrance
    public string firstSpawnArea;

    //FLoors:
    public string[] floorAreas;
    public string[] floorNames;

    //------
    //LAST:
    public string terminalArea;
    public string terminalNode;
}
