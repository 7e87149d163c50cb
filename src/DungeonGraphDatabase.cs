/*
 * Data definitions for dungeon layouts: per-area graphs of room nodes with their connections,
 * doors, elevators, rewards and day and night audio, plus a pool of secret rooms. The copy
 * constructor builds a new array that holds the same AreaGraph references as the source. The
 * graphs themselves are shared, not duplicated.
 */
using UnityEngine;
using TMPro;

public class DungeonGraphDatabase : ScriptableObject {
	public AreaGraph[] areaGraphs;

	public DungeonGraphDatabase (DungeonGraphDatabase copy) {
		//copy other list to my list
		areaGraphs = new AreaGraph[copy.areaGraphs.Length];
		int i = 0;
		foreach (AreaGraph graph in copy.areaGraphs) {
			// Copies element by element with a separate index i that runs alongside the foreach.
			areaGraphs[i] = copy.areaGraphs[i];
			i ++;
		}
		Debug.Log("New graph database created");
	}
}

[System.Serializable]
public class AreaGraph {
	public string areaName;
	public DungeonNode[] nodes;
	public DungeonNode[] secretRoomsPool;
	public int secretRoomsQt;
}
[System.Serializable]
public class DungeonNode {
	public string name;
	public RoomType roomType;
	public bool mimicPreviousRoomFlip;
	public DungeonConnection[] nodeConnections;
	public CopyAnotherAreaNode copyOtherAreaNode;
	public ExtraDoors[] extraDoors;
	public NodeElevator[] nodeElevators;
	public bool canRecieveExtraDoors = false;
	public bool canRecieveSecretDoor = false;
	public RoomReward roomReward;
	public string tryToBeNearThisRoom;
	public Sprite roomIcon;
	public AreaConnection[] areaConnections;
	public string[] interiorScenes;
	public bool neverFlip;
	public bool alwaysFlip;
	public string dayMusic;
	public string nightMusic;
	public string dayAmbiance;
	public string nightAmbiance;
	[FMODUnity.EventRef]
	public string music;
	[FMODUnity.EventRef]
	public string ambiance;
}
