/*
 * Tracks which room the player is in and moves the player between rooms by loading Unity scenes.
 * Room connections come from the map popup instance it creates at start. Each room object there
 * lists neighbouring rooms per door direction, and a door is addressed by direction plus trigger
 * index. Moving sets the player room, records the visit through Helpers, then runs LoadPlayerRoom.
 * LoadPlayerRoom swaps scenes either with a transition and additive loading or with a direct
 * single load. The player room and area name prefer the current scene's SceneDescription when one
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Lists;


public class MapManager : PseudoSingleton<MapManager>
{
    public GameObject mapPopup;
    [HideInInspector]
    public GameObject mapPopupInstance;

    /// <summary>
    /// Cached room for the current scene; the getter rebuilds it when the scene changes.
    /// </summary>
    private RoomDescription _playerRoom;
    public RoomDescription playerRoom
    {
        get
        {
            if (PseudoSingleton<SceneDescription>.instance != null)
            {
                // Rebuilt only when nothing is cached or the cached scene name no longer matches
                // the current scene's room, so the flip picked below stays fixed for the rest of
                // the visit.
                if (_playerRoom == null || _playerRoom.sceneName != PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<SceneDescription>.instance.sceneName).sceneName)
                {
                    _playerRoom = new RoomDescription(PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<SceneDescription>.instance.sceneName));

                    // Boss rooms and the raid shop are never flipped. A scene with no raid room
                    // data gets a random flip, and raid rooms use the flip stored in their data.
                    if (PseudoSingleton<Helpers>.instance.IsDungeonBossRoom(SceneManager.GetActiveScene().name) || SceneManager.GetActiveScene().name == "DungeonRaidShop")
                    {
                        _playerRoom.flip = false;

                    }
                    else if (PseudoSingleton<Helpers>.instance.GetDungeonRaidRoomData() == null)
                    {
                        _playerRoom.flip = PseudoSingleton<Helpers>.instance.RandomBool();
                    }
                    else
                    {
                        _playerRoom.flip = PseudoSingleton<Helpers>.instance.GetDungeonRaidRoomData().flipRoom;
                    }
                }


                return _playerRoom;
            }
            else
            {
                // Without a SceneDescription, the value last set is returned as is, which may be
                // null.
                return _playerRoom;
            }
        }
        set
        {
            _playerRoom = value;
        }
    }


    public string areaName
    {
        get
        {
            if (PseudoSingleton<SceneDescription>.instance != null)
            {
                return PseudoSingleton<SceneDescription>.instance.areaName;
            }
            // Falls back to the player room, looking it up from the active scene name if none is
            // set, and to an empty string if that still gives nothing.
            if (playerRoom == null)
            {
                FindCurrentPlayerRoom();
            }
            return (playerRoom == null) ? "" : playerRoom.areaName;
        }
    }
    public AreaDescription currentAreaDescription
    {
        get
        {
            if (PseudoSingleton<SceneDescription>.instance != null)
            {
                return Helpers.GetAreaDescription(PseudoSingleton<SceneDescription>.instance.areaName);
            }
            if (playerRoom == null)
            {
                FindCurrentPlayerRoom();
            }
            return Helpers.GetAreaDescription(playerRoom.areaName);
        }
    }

    public IEnumerator Start()
    { 

        InstantiateMapPopup();

        // Polls every 0.1 seconds through gameTime's wait until a room with a non-empty scene name
        // is known; lookup only starts once a LevelController exists.
        while (playerRoom == null || playerRoom.sceneName.Length == 0)
        {
            if (LevelController.instance != null)
            {
                FindCurrentPlayerRoom();
            }

            yield return gameTime.IndependentWaitSeconds(0.1f);
        }

        
    }

    public void InstantiateMapPopup()
    {
        // Deactivating the source first makes the clone start inactive under this manager, so it
        // stays hidden until opened; GetRoomConnectionInfo reads room data from this clone.
        mapPopup.gameObject.SetActive(false);
        mapPopupInstance = Instantiate(mapPopup, transform);
        mapPopupInstance.gameObject.SetActive(false);
    }

    public void FindCurrentPlayerRoom()
    {
        // Looks up the room by the active scene name and records it as visited.
        playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(SceneManager.GetActiveScene().name);

        PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(playerRoom);
    }

    /// <summary>
    /// Searches the underground, surface and aboveground room lists in that order and returns the
    /// first object named roomName, or null when no list has it.
    /// </summary>
    public MapPopupRoom GetRoomConnectionInfo(string roomName)
    {
        MapPopupController mapPopupControllerInstance = mapPopupInstance.GetComponent<MapPopupController>();

        foreach (var item in mapPopupControllerInstance.undergroundRooms)
        {
            if (item.name == roomName)
            {
                return item.GetComponent<MapPopupRoom>();
            }
        }

        foreach (var item in mapPopupControllerInstance.surfaceRooms)
        {
            if (item.name == roomName)
            {
                return item.GetComponent<MapPopupRoom>();
            }
        }

        foreach (var item in mapPopupControllerInstance.abovegroundRooms)
        {
            if (item.name == roomName)
            {
                return item.GetComponent<MapPopupRoom>();
            }
        }

        return null;
    }

    public void LoadRoom(string roomName, bool useTransition = true)
    {
        Debug.Log("Interaction = false");
        // Clears the scene-interaction flag before the room is switched.
        LevelController.playerInteractedWithScene = false;
        RoomDescription targetRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(roomName);
        playerRoom = targetRoom;

        PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(targetRoom);

        // Uses MIDDLE as the transition direction, unlike door moves, which pass the door's
        // direction.
        StartCoroutine(LoadPlayerRoom(AxisDirections.MIDDLE, targetRoom.sceneName, useTransition));
    }

    /// <summary>
    /// The direction picks one of the current room's neighbour arrays and triggerID indexes it. For
    /// example, RIGHT with triggerID 1 gives the object name of rightRooms[1]. MoveToNextRoom and
    /// IsNextRoomInterior use the same lookup.
    /// </summary>
    public string GetNextRoomName(AxisDirections doorDirection, int triggerID)
    {
        MapPopupRoom currentRoom = GetRoomConnectionInfo(playerRoom.sceneName);

        GameObject[] tempRoomList = null;

        if (doorDirection == AxisDirections.UP)
        {
            tempRoomList = currentRoom.upRooms;
        }
        if (doorDirection == AxisDirections.RIGHT)
        {
            tempRoomList = currentRoom.rightRooms;
        }
        if (doorDirection == AxisDirections.LEFT)
        {
            tempRoomList = currentRoom.leftRooms;
        }
        if (doorDirection == AxisDirections.DOWN)
        {
            tempRoomList = currentRoom.downRooms;
        }

        return tempRoomList[triggerID].gameObject.name;
    }

    public void MoveToNextRoom(AxisDirections doorDirection, int triggerID)
    {
        MapPopupRoom currentRoom = GetRoomConnectionInfo(playerRoom.sceneName);

        GameObject[] tempRoomList = null;

        if (doorDirection == AxisDirections.UP)
        {
            tempRoomList = currentRoom.upRooms;
        }
        if (doorDirection == AxisDirections.RIGHT)
        {
            tempRoomList = currentRoom.rightRooms;
        }
        if (doorDirection == AxisDirections.LEFT)
        {
            tempRoomList = currentRoom.leftRooms;
        }
        if (doorDirection == AxisDirections.DOWN)
        {
            tempRoomList = currentRoom.downRooms;
        }

        string nextRoomName = tempRoomList[triggerID].gameObject.name;

        // Updates and records the player room before the scene load starts, so the new room is
        // already current while the old scene unloads.
        playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(nextRoomName);

        PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(playerRoom);

        StartCoroutine(LoadPlayerRoom(doorDirection, playerRoom.sceneName, true));
    }

    public bool IsNextRoomInterior(AxisDirections doorDirection, int triggerID)
    {
        MapPopupRoom currentRoom = GetRoomConnectionInfo(playerRoom.sceneName);

        GameObject[] tempRoomList = null;

        if (doorDirection == AxisDirections.UP)
        {
            tempRoomList = currentRoom.upRooms;
        }
        if (doorDirection == AxisDirections.RIGHT)
        {
            tempRoomList = currentRoom.rightRooms;
        }
        if (doorDirection == AxisDirections.LEFT)
        {
            tempRoomList = currentRoom.leftRooms;
        }
        if (doorDirection == AxisDirections.DOWN)
        {
            tempRoomList = currentRoom.downRooms;
        }

        string nextRoomName = tempRoomList[triggerID].gameObject.name;

        // Interior status comes from the neighbour's MapPopupRoom in the popup instance, not from
        // the room description.
        if (GetRoomConnectionInfo(nextRoomName).isInteriorRoom)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Holds whichever scene load is in progress; both loads in the transition path reuse it.
    /// </summary>
    AsyncOperation asyncOperation;
    IEnumerator LoadPlayerRoom(AxisDirections transitionDirection, string nextSceneName, bool useTransition = true)
    {
        // Captured first so the scene unloaded later is the one active when this load began.
        string currentScene = SceneManager.GetActiveScene().name;
        LevelController.playerInteractedWithScene = false;
        PseudoSingleton<PopupManager>.instance.DisableInGameTexts();

        if (useTransition)
        {
            // Started as its own coroutine, so the transition in runs alongside the steps below
            // instead of being awaited.
            StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(transitionDirection));

            // The global manager scene is loaded additively if missing, since the following steps
            // use its GlobalGameManager and temp camera.
            if(!SceneManager.GetSceneByName("GlobalGameManagerScene").isLoaded)
            {
                asyncOperation = SceneManager.LoadSceneAsync("GlobalGameManagerScene", LoadSceneMode.Additive);
                asyncOperation.allowSceneActivation = true;

                yield return asyncOperation;

                yield return null;
            }

            // Waits frame by frame until the temp camera is active before touching the current
            // scene.
            while(!PseudoSingleton<GlobalGameManager>.instance.tempCamera.activeInHierarchy)
            {
                yield return null;
            }

            // Saves, frees memory and resets object pools while the old scene is still loaded; the
            // direct path below skips the save.
            PseudoSingleton<GlobalGameData>.instance.SaveData();


            PseudoSingleton<GlobalGameManager>.instance.CleanMemory();

            if (ObjectPoolManager.instance != null)
            {
                ObjectPoolManager.instance.ResetPools();

            }

            // The old scene is fully unloaded, plus one frame, before the next one starts loading
            // additively.
            yield return SceneManager.UnloadSceneAsync(currentScene);

            yield return null;

            asyncOperation = SceneManager.LoadSceneAsync(nextSceneName, LoadSceneMode.Additive);
            asyncOperation.allowSceneActivation = true;
            // gameTime is told about the scene change both when loading starts and after it
            // completes.
            gameTime.SceneChanged();

            yield return asyncOperation;
            gameTime.SceneChanged();

            // Made active so SceneManager.GetActiveScene reports the new room, which
            // FindCurrentPlayerRoom and the boss room check in the playerRoom getter rely on.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(nextSceneName));

            PseudoSingleton<GlobalGameManager>.instance.tempCamera.SetActive(true);

            // The transition out is started without waiting, so this coroutine ends while it
            // plays.
            StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(transitionDirection));
        }
        else
        {
            PseudoSingleton<GlobalGameManager>.instance.CleanMemory();

            if (ObjectPoolManager.instance != null)
            {
                ObjectPoolManager.instance.ResetPools();

            }

            gameTime.SceneChanged();

            // LoadScene in its default single mode replaces the loaded scenes, with no transition
            // or save.
            SceneManager.LoadScene(nextSceneName);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(nextSceneName));

            currentScene = nextSceneName;
        }
    }
}
