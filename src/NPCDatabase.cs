/*
 * Defines NPC data in two layers. NPCDatabase is a ScriptableObject asset holding NPCObject
 * entries, which are fixed per-NPC definitions: sale items, portrait, starting location, hours and
 * display flags. NPCData is the serializable per-NPC state built from such values through its
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NPCDatabase : ScriptableObject
{
    public NPCObject[] npcList;
}

[Serializable]
public class NPCObject
{
    public string npcName;
    public int totalHours;
    public List<string> itemsOnSale;
    public GameObject portrait;
    public string startingLocation;
    public Sprite[] idleSprites;
    public bool dontShowHearts;
    public bool dontShowOnList;
    public bool showNotification;
}

[Serializable]
public class NPCData
{
    public string npcName;
    public int remainingHours;
    public List<string> itemsOnSale;

    public int
        affinity; /* 1 = Neutral 2 = Trust 3 = Bestfriend, new NPC has a default affinity value of 1, same as before affinity was implemented. */

    public string location;
    public bool met;
    public bool killedByGrimReaper;

    /// <summary>
    /// New state starts at affinity 1 and stores the passed item list reference itself; met and
    /// killedByGrimReaper start false by default.
    /// </summary>
    public NPCData(string name, int hours, List<string> items, string startingLocation)
    {
        this.npcName = name;
        this.remainingHours = hours;
        this.itemsOnSale = items;
        this.affinity = 1;
        this.location = startingLocation;
    }
}
