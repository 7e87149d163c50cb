/*
 * Plain serializable data for dungeon map generation and navigation. Celula is a grid cell with
 * neighbour links and pathfinding bookkeeping. AlreadyPlacedRoom is a room placed on the map with
 * its size, position, audio, doors and reward. The smaller classes hold a scene/area reference, a
 * single door and a per-name usage counter. Apart from constructors, DistanceTo is the only code
 * here that computes anything.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Celula
{
    [HideInInspector]
    public List<Celula> celulasVizinhas;
    [HideInInspector]
    public Vector2 coordinates;

    [HideInInspector]
    public Celula previousVertex; //	Previous vertex in the optimal path from the source
    [HideInInspector]
    public float distanceToBeginning; //	Distance from the source

    [HideInInspector]
    public float distanceToTarget;
    [HideInInspector]
    public float overallDistance;

    [HideInInspector]
    public AlreadyPlacedRoom myRoom;

    /// <summary>
    /// Returns the Manhattan distance, the sum of the absolute x and y differences between the two
    /// cells. For example, from (1,2) to (4,0) it is 3 + 2 = 5.
    /// </summary>
    public float DistanceTo(Celula alvo)
    {
        Vector2 difference = alvo.coordinates - coordinates;
        return Mathf.Abs(difference.x) + Mathf.Abs(difference.y);
    }
}

[System.Serializable]
public class AlreadyPlacedRoom
{
    public string roomName;
    public string areaName;
    public int index;
    public Vector2 roomSize;
    public Vector2 coordinates;
    public bool flip;

    /// <summary>
    /// Unity does not serialize this link, so it is null after the room is saved and loaded or
    /// copied through serialization.
    /// </summary>
    [System.NonSerialized]
    public DungeonNode myNode;

    public RoomDescriptionReference myRoomDescription;

    public int roomSeed;
    [HideInInspector] public string dayMusic;
    [HideInInspector] public string nightMusic;
    [HideInInspector] public string dayAmbiance;
    [HideInInspector] public string nightAmbiance;
    /// <summary>
    /// FMODUnity.EventRef marks the string as an FMOD event path and shows an event picker for it
    /// in the inspector.
    /// </summary>
    [FMODUnity.EventRef] public string music;
    [FMODUnity.EventRef] public string ambiance;

    public string nodeName;
    public NodeElevator[] nodeElevators;

    public DungeonDoorsData myDoorsData;

    /// <summary>
    /// Like myNode, this is not serialized and only holds a scene Transform while the game runs.
    /// </summary>
    [System.NonSerialized]
    public Transform visualRepresentation;

    [HideInInspector] public bool canRecieveExtraDoors;
    [HideInInspector] public bool canRecieveSecretDoor;

    public RoomReward roomReward;

    [HideInInspector] public List<Celula> tilesUp;
    [HideInInspector] public List<Celula> tilesDown;
    [HideInInspector] public List<Celula> tilesLeft;
    [HideInInspector] public List<Celula> tilesRight;

    public AreaConnection[] areaConnections;

    public int roomPin;

    public List<AxisDirections> keyDoors = new List<AxisDirections>();
	
	public List<int> possibleUpDoors = new List<int>();
    public List<int> possibleDownDoors = new List<int>();
    public List<int> possibleLeftDoors = new List<int>();
    public List<int> possibleRightDoors = new List<int>();
    public List<MapRoomDoor> doors = new List<MapRoomDoor>();
    public List<AxisDirections> occupiedDoorSpaces = new List<AxisDirections>();
}

[System.Serializable]
public class RoomDescriptionReference
{
    public string sceneName;
    public string areaName;

    public RoomDescriptionReference(string newScene, string newArea)
    {
        sceneName = newScene;
        areaName = newArea;
    }
}

[System.Serializable]
public class MapRoomDoor
{
    public Vector2 doorTile;
    public int targetIndex;
    public AxisDirections doorDirection;
    public bool locked;
}

[System.Serializable]
public class UsedRoomDescriptions
{
    public string roomName;
    public int timesUsed;

    /// <summary>
    /// A new entry starts with a count of zero, and nothing in this class changes the count
    /// afterwards.
    /// </summary>
    public UsedRoomDescriptions(string newRoomName)
    {
        roomName = newRoomName;
        timesUsed = 0;
    }
}
