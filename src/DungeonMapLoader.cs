/*
 * Generates or fetches the room list of the current area, tracks which room the player is in, and
 * moves between room scenes. Start seeds UnityEngine.Random and clones the graph database. When a
 * LevelController exists, it runs RecieveMapData, which waits, generates the Downtown and MuseumF2
 * maps if the area is missing, and then picks playerRoom from the active scene. Every move method
 * updates the shared dungeonMap/playerRoom state and adds the room's index to its area's visited
 * list. It then runs LoadPlayerRoom, which swaps the current scene for the target one behind a
 * transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonMapLoader : PseudoSingleton<DungeonMapLoader>
{
    //Read only (during play mode):
    public List<AlreadyPlacedRoom> dungeonMap;
    public AlreadyPlacedRoom playerRoom;
    public VisitedRoomDescription visitedRoomDescriptionData;

    public string areaName;

    public int mapSeed;

    /// <summary>
    /// Shared by every scene load in LoadPlayerRoom; each load overwrites it.
    /// </summary>
    AsyncOperation asyncOperation;

    public void Start()
    {
        // Seeding here makes every later UnityEngine.Random draw, including those made during map
        // generation, repeat for the same mapSeed.
        UnityEngine.Random.InitState(mapSeed);
        // Reading Random.value takes one value from the seeded sequence, so removing this log
        // shifts every later random result.
        Debug.Log("Random number = " + UnityEngine.Random.value);

        CreateInstanceOfGraphDatabase();

        if (PseudoSingleton<LevelController>.instance != null)
        {
            LoadMap();
        }
    }

    public void CreateInstanceOfGraphDatabase()
    {
        // Generation works on this clone, so changes such as ChangeGraphName never reach
        // originalGraphsDatabase.
        PseudoSingleton<DungeonMapGenerator>.instance.graphsDatabaseInstance = Instantiate(PseudoSingleton<DungeonMapGenerator>.instance.originalGraphsDatabase);
    }

    public void LoadMap()
    {
        // The coroutine is started by name, so StopCoroutine with the same string can stop it.
        StartCoroutine("RecieveMapData");
    }

    IEnumerator RecieveMapData()
    {
        // The name is captured before the wait; the else branch reads the map with this captured
        // name, while the check below reads areaName again after the wait.
        string originalAreaName = PseudoSingleton<DungeonMapLoader>.instance.areaName;
        dungeonMap = null;
        // Clearing both lists first means no caller sees the previous area's map while this one is
        // pending.
        PseudoSingleton<DungeonMapGenerator>.instance.finalMapRoomList = null;

        yield return gameTime.WaitForSeconds(2f);

        if (PseudoSingleton<Helpers>.instance.GetGeneratedArea(PseudoSingleton<DungeonMapLoader>.instance.areaName) == null)
        {
            yield return GenerateEveryArea();
        }
        else
        {
            // Reached when the area was already generated, so no generation or waiting happens.
            dungeonMap = PseudoSingleton<Helpers>.instance.GetGeneratedArea(originalAreaName).dungeonMap;
            GetStartingPlayerRoom();
        }
    }

    IEnumerator GenerateEveryArea()
    {
        Debug.Log("Generating every area...");

        yield return GenerateAreaMap("Downtown");
        yield return GenerateAreaMap("MuseumF2");

        // dungeonMap is read again for areaName here, because GenerateAreaMap left it holding the
        // last generated area's list.
        dungeonMap = PseudoSingleton<Helpers>.instance.GetGeneratedArea(PseudoSingleton<DungeonMapLoader>.instance.areaName).dungeonMap;
        GetStartingPlayerRoom();
    }

    public void ChangeGraphName(string oldName, string newName)
    {
        foreach(AreaGraph graph in  PseudoSingleton<DungeonMapGenerator>.instance.graphsDatabaseInstance.areaGraphs)
        {
            if(graph.areaName == oldName)
            {
                graph.areaName = newName;
            }
        }
    }

    public IEnumerator GenerateAreaMap(string newAreaName)
    {
        if (PseudoSingleton<Helpers>.instance.GetGeneratedArea(newAreaName) == null)
        {
            // Resetting the list before GenerateMap keeps the polling loop from taking the
            // previous area's result as this one.
            PseudoSingleton<DungeonMapGenerator>.instance.finalMapRoomList = null;
            PseudoSingleton<DungeonMapGenerator>.instance.GenerateMap(newAreaName);
            // A null or empty list both count as unfinished, so the loop checks again every 0.2
            // seconds until rooms appear.
            while (PseudoSingleton<DungeonMapGenerator>.instance.finalMapRoomList == null || PseudoSingleton<DungeonMapGenerator>.instance.finalMapRoomList.Count == 0)
            {
                Debug.Log("Waiting for " + newAreaName + " to be finished.");
                yield return gameTime.IndependentWaitSeconds(0.2f);
            }
            dungeonMap = PseudoSingleton<DungeonMapGenerator>.instance.finalMapRoomList;
            // The first room of the new list is passed to CreateGeneratedAreaData, which is then
            // looked up again through GetGeneratedArea.
            PseudoSingleton<Helpers>.instance.CreateGeneratedAreaData(dungeonMap[0]);
            PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(newAreaName).dungeonMap = dungeonMap;
        }
    }

    public void GetStartingPlayerRoom()
    {
        if (dungeonMap != null && dungeonMap.Count > 0)
        {
            //Get starting room based on scene:
            foreach (AlreadyPlacedRoom alreadyPlacedRoom in dungeonMap)
            {
                // The first room whose scene matches the active scene wins, because the loop
                // breaks after the match.
                if (alreadyPlacedRoom.myRoomDescription.sceneName == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
                {
                    playerRoom = alreadyPlacedRoom;

                    //If this room has not been visited - Set it as visited
                    if (!PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Contains(playerRoom.index))
                    {
                        PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Add(playerRoom.index);
                    }

                    break;
                }
            }

            //If room was not found - Start on the first index (hub)
            if (playerRoom == null)
            {
                // The fallback applies only while playerRoom is still null; a room set earlier is
                // kept if no scene matches.
                playerRoom = dungeonMap[0];
            }
        }
    }

    public void MoveToNextRoom(AxisDirections doorDirection)
    {
        if (playerRoom == null)
        {
            GetStartingPlayerRoom();
        }

        // foreach keeps enumerating the doors of the room it started with, even after playerRoom
        // is reassigned inside the loop.
        foreach (MapRoomDoor doors in playerRoom.doors)
        {
            if (doors.doorDirection == doorDirection)
            {
                AlreadyPlacedRoom newRoom = GetRoomByIndex(doors.targetIndex);
                playerRoom = newRoom;

                if (!PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Contains(playerRoom.index))
                {
                    PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Add(playerRoom.index);
                }

                // Each door facing doorDirection updates playerRoom and starts a load.
                StartCoroutine(LoadPlayerRoom(doorDirection, playerRoom.myRoomDescription.sceneName));
            }
        }
    }

    IEnumerator LoadPlayerRoom(AxisDirections transitionDirection, string nextSceneName)
    {
        string currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        // TransitionIn is started but not awaited, so it plays while the scenes below load and
        // unload.
        StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(transitionDirection));

        //Load global game manager scene
        if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName("GlobalGameManagerScene").isLoaded)
        {
            // The manager scene is loaded additively so it stays loaded alongside the room scenes.
            asyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("GlobalGameManagerScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            asyncOperation.allowSceneActivation = true;
            yield return asyncOperation;
            // The extra frame gives the newly loaded scene's objects an update before tempCamera
            // is checked.
            yield return null;
        }

        //Wait until temporary camera is activated:
        while (!PseudoSingleton<GlobalGameManager>.instance.tempCamera.activeInHierarchy)
        {
            yield return null;
        }

        if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // Progress is saved only in MainStory games, and before the old scene is unloaded.
            PseudoSingleton<GlobalGameData>.instance.SaveData();
        }   

        // The scene name was captured at the start, so this unloads the scene that was active when
        // the load began.
        yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(currentScene);
        yield return null;

        asyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(nextSceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        asyncOperation.allowSceneActivation = true;
        // gameTime.SceneChanged is called both before and after the load completes.
        gameTime.SceneChanged();
        yield return asyncOperation;
        gameTime.SceneChanged();

        // An additive load does not make the scene active, and GetStartingPlayerRoom matches rooms
        // against the active scene's name.
        UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(nextSceneName));

        PseudoSingleton<GlobalGameManager>.instance.tempCamera.SetActive(true);

        // Like TransitionIn, TransitionOut is started without waiting for it.
        StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(transitionDirection));
    }

    public void LoadInteriorScene(AxisDirections targetDirection, string sceneName)
    {
        // Unlike the other load methods, this leaves playerRoom and the visited list unchanged.
        StartCoroutine(LoadPlayerRoom(targetDirection, sceneName));
    }

    public void LoadOtherAreaRoom(string targetArea, string nodeName)
    {
        // areaName and dungeonMap are switched before the lookup, so GetRoomByNodeName searches
        // the target area's rooms.
        areaName = targetArea;
        dungeonMap = PseudoSingleton<Helpers>.instance.GetGeneratedArea(targetArea).dungeonMap;
        AlreadyPlacedRoom newRoom = GetRoomByNodeName(nodeName);
        playerRoom = newRoom;

        if (!PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Contains(playerRoom.index))
        {
            PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Add(playerRoom.index);
        }

        StartCoroutine(LoadPlayerRoom(AxisDirections.MIDDLE, playerRoom.myRoomDescription.sceneName));
    }

    public void LoadNodeScene(string nodeName)
    {
        // Only the current dungeonMap is searched, and there is no break, so every room with this
        // nodeName starts its own load.
        foreach(AlreadyPlacedRoom room in dungeonMap)
        {
            if(room.nodeName == nodeName)
            {
                playerRoom = room;

                if (!PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Contains(playerRoom.index))
                {
                    PseudoSingleton<GlobalGameData>.instance.GetCurrentAreaData(playerRoom.myRoomDescription.areaName).visitedRooms.Add(playerRoom.index);
                }

                StartCoroutine(LoadPlayerRoom(AxisDirections.MIDDLE, playerRoom.myRoomDescription.sceneName));
            }
        }
    }

    public int GetNextRoomID(AxisDirections doorDirection)
    {
        if (playerRoom == null)
        {
            GetStartingPlayerRoom();
        }

        foreach (MapRoomDoor doors in playerRoom.doors)
        {
            if (doors.doorDirection == doorDirection)
            {
                // Returns the first door facing that direction.
                return doors.targetIndex;
            }
        }

        // When no door faces that way, the result is 0, which is the same value as a door leading
        // to a room with index 0.
        return 0;
    }

    public int GetNextRoomID(AxisDirections doorDirection, AlreadyPlacedRoom targetRoom)
    {
        // This does the same search as the overload above, but on the given room, without reading
        // or changing playerRoom.
        foreach (MapRoomDoor doors in targetRoom.doors)
        {
            if (doors.doorDirection == doorDirection)
            {
                return doors.targetIndex;
            }
        }

        return 0;
    }

    public AlreadyPlacedRoom GetRoomByIndex(int index, string areaName = "")
    {
        // An empty areaName searches the current dungeonMap; otherwise it searches the named
        // area's generated map.
        List<AlreadyPlacedRoom> roomsList = dungeonMap;
        if(!string.IsNullOrEmpty(areaName))
        {
            roomsList = PseudoSingleton<Helpers>.instance.GetGeneratedArea(areaName).dungeonMap;
        }

        foreach(AlreadyPlacedRoom room in roomsList)
        {
            // Rooms are matched on their index field, not on their position in the list; null is
            // returned if none match.
            if(room.index == index)
            {
                return room;
            }
        }

        return null;
    }

    public AlreadyPlacedRoom GetRoomByNodeName(string name)
    {
        foreach(AlreadyPlacedRoom room in dungeonMap)
        {
            if(room.nodeName == name)
            {
                return room;
            }
        }

        return null;
    }

    public AlreadyPlacedRoom GetRoomByNodeName(string targetNodeName, string targetAreaName)
    {
        // This overload searches the named area's map instead of the current dungeonMap.
        foreach (AlreadyPlacedRoom room in PseudoSingleton<Helpers>.instance.GetGeneratedArea(targetAreaName).dungeonMap)
        {
            if (room.nodeName == targetNodeName)
            {
                return room;
            }
        }

        return null;
    }
}
