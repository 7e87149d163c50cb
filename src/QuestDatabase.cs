/*
 * ScriptableObject asset of quest definitions: each quest has a name, related NPC names, ordered
 * phases with objective and location, and a reward of bolts plus item names with quantities. The
 * asset also references a reconnect-controller window object.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestDatabase : ScriptableObject
{
    public GameObject reconnectControllerWindow;
    public QuestObject[] questList;
}

[System.Serializable]
public class QuestObject
{
    public string questName;
    public string[] relatedNPC;
    public List<QuestPhases> questPhases;
    public QuestReward questReward;
}

[System.Serializable]
public class QuestPhases
{
    public string objectiveName;
    public string location;
}

[System.Serializable]
public class QuestReward
{
    public int bolts;
    public List<MaterialQuantyObject> items;
}


[System.Serializable]
public class MaterialQuantyObject
{
    public string itemName;
    public int quanty;
}
