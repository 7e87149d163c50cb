/*
 * Asset listing the chests grouped by area. Each ChestObject is identified by its room and chest
 * name, which together form its save key when chests are counted.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestList : ScriptableObject
{
	public List<AreaChestList> areas;
	public List<ChestObject> chestList;
}

[System.Serializable]
public class ChestObject
{
	public string roomName;
	public string chestName;
	public string reward;
	public Abilities[] abilitiesNeeded;
	public bool dontCountToTotal;
}
