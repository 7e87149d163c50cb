/*
 * Serializable save records for procedurally generated dungeon areas. A GeneratedArea holds one
 * area's visited room ids, room map, the puzzle chosen for each room, the collected cog count and
 * the opened key doors. The smaller classes store pins, visited room layouts and spawner choices.
 * The only logic is looking up a room's chosen puzzle by its id.
 */
using System.Collections.Generic;
using UnityEngine;

//PROCEDURAL GENERATION SAVIN

[System.Serializable]
public class GeneratedArea
{
    public string areaName;
    public int areaFloor;
    public List<int> visitedRooms = new List<int>();
    public List<AlreadyPlacedRoom> dungeonMap;
    public List<ChosenPuzzleForRoom> chosenPuzzles = new List<ChosenPuzzleForRoom>();

    public int collectedCogsInThisArea;
    public List<OpenedKeyDoors> openedDoors = new List<OpenedKeyDoors>();


    /// <summary>
    /// visitedRooms gets a fresh list here as well as from its initializer; dungeonMap has no
    /// initializer and stays null until something assigns it.
    /// </summary>
    public GeneratedArea(string name)
    {
        areaName = name;
        visitedRooms = new List<int>();
    }

    /// <summary>
    /// Scans chosenPuzzles in order and returns true at the first entry with this roomID; an empty
    /// list gives false.
    /// </summary>
    public bool ChosenAPuzzleForRoom(int roomID)
    {
        foreach (ChosenPuzzleForRoom data in chosenPuzzles)
        {
            if (data.roomID == roomID)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first entry whose roomID matches, so with duplicate ids the later entries are
    /// never reached; returns null when nothing matches, so the caller must handle null or call
    /// ChosenAPuzzleForRoom first.
    /// </summary>
    public ChosenPuzzleForRoom GetPuzzleForRoom(int roomID)
    {
        foreach (ChosenPuzzleForRoom data in chosenPuzzles)
        {
            if (data.roomID == roomID)
                return data;
        }
        return null;
    }
}

[System.Serializable]
public class OpenedKeyDoors
{
    public List<int> roomIds = new List<int>();

    /// <summary>
    /// Keeps the two room ids in the order given; nothing sorts or deduplicates them.
    /// </summary>
    public OpenedKeyDoors(int room1, int room2)
    {
        roomIds.Add(room1);
        roomIds.Add(room2);
    }
}

[System.Serializable]
public class ChosenPuzzleForRoom
{
    public int roomID; //Specify to wich room this puzzle was given
    [HideInInspector]
    public string chosenPuzzle; //This is the runtime name of the Object

    [HideInInspector]
    public string puzzleName;
    //This is the same as the name but needs to be saved as well to load PuzzleData objects

    public ChosenPuzzleForRoom(int newRoomID, string newPuzzle, string newPuzzleName)
    {
        roomID = newRoomID;
        chosenPuzzle = newPuzzle;
        puzzleName = newPuzzleName;
    }
}

[System.Serializable]
public class PinData
{
    public int pinID;
    public Vector3 pinPosition;
    public int pinFloor;

    public PinData(int id, Vector3 pos, int floor)
    {
        pinID = id;
        pinPosition = pos;
        // The z component of pos is dropped, so every pin is stored at z = 0.
        pinPosition.z = 0;
        pinFloor = floor; 
    }
}

[System.Serializable]
public class VisitedRoomDescription
{
    public string roomDescriptionName;
    public List<ActivatedObjectsData> spawners = new List<ActivatedObjectsData>();
    public bool unlockedTerminal;

    public VisitedRoomDescription(string newSceneName)
    {
        roomDescriptionName = newSceneName;
    }
}

[System.Serializable]
public class ActivatedObjectsData
{
    public string spawnerName;
    /// <summary>
    /// chosenChild is not set by the constructor and starts at 0.
    /// </summary>
    public int numberOfChilds;
    public int chosenChild;
    public int roomIndex;

    public ActivatedObjectsData(string newSpawnerName, int tNumberOfChilds, int tRoomIndex)
    {
        spawnerName = newSpawnerName;
        numberOfChilds = tNumberOfChilds;
        roomIndex = tRoomIndex;
    }
}
