/*
 * Builds and drives a pause-menu map screen: a column of region buttons under a world map button,
 * a column of floor buttons for one region, and a room-by-room map of one generated area drawn
 * under mapSpritesParent. Start collects the visited areas and their regions, spawns the region
 * buttons, then shows the region holding the player's current area. Choosing a region or floor
 * clears the drawn map with DeleteLastMap and redraws it with ShowAreaMap, which then starts the
 * DoorPlacement coroutine to link room sprites for directional navigation. currentRegion,
 * currentArea, seenRegions and lastFloorButton carry state between these calls, and
 * TButtonNavigation onUp/onDown/onLeft/onRight links are rewired on every change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIMap : PseudoSingleton<UIMap>
{
    /// <summary>
    /// Order matters: seenRegions must be filled before the region buttons are spawned from it, and
    /// ShowRegion must set currentArea before ShowAreaMap draws it. lastRegionName starts null, so
    /// this first ShowRegion never returns early.
    /// </summary>
    public void Start()
    {
        GetSeenRegionsAndAreas();
        SpawnRegionButtons();

        DeleteLastMap();

        RegionDescription newRegion  = Helpers.instance.GetAreaRegion(DungeonMapLoader.instance.areaName);
        ShowRegion(newRegion);

        ShowAreaMap();

        // When the pause menu was last left on the map, restore focus: the floor buttons' left
        // link goes back to the player's region button, and the floor button that
        // GenerateFloorButtons stored during ShowRegion is selected.
        if(PauseMenuPopup.lastMenuPos == LastMenuPosition.Map)
        {
            foreach(GameObject button in mapMenuButtons)
            {
                if(button.gameObject.name == newRegion.regionName)
                {
                    ReassingFloorsButtonsLeftTarget(button);
                }
            }
            

            if (lastFloorButton != null)
            {
                TEventSystem.instance.SelectObject(lastFloorButton);                
            }
        }

        // A world map instance is created inside the world map screen on each Start and placed at
        // its local origin.
        GameObject world = (GameObject)Instantiate(worldMapPrefab, worldMapScreen.transform);
        world.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Chains the buttons vertically, with worldItem walking down the list. For regions A and B:
    /// world.onDown = A, A.onUp = world, A.onDown = B, B.onUp = A. The last button gets no onDown
    /// here.
    /// </summary>
    public void SpawnRegionButtons()
    {
        mapMenuButtons = new List<GameObject>();
        TButtonNavigation worldItem = worldMapButton.GetComponent<TButtonNavigation>();
        mapMenuButtons.Add(worldItem.gameObject);

        for (int i = 0; i < seenRegions.Count; i++)
        { 
            // Clones go under the template's own parent so they lay out beside it; the template
            // itself is never added to mapMenuButtons.
            GameObject regionButton = Instantiate(regionButtonPrefab, regionButtonPrefab.transform.parent);
            TButtonNavigation regionItem = regionButton.GetComponent<TButtonNavigation>();
            mapMenuButtons.Add(regionItem.gameObject);
            regionItem.transform.GetChild(0).GetComponent<UITranslateText>().myElement = seenRegions[i];
            // The object name is set to the region name because ShowRegion, SelectedRegion and the
            // character icon code look region buttons up by name.
            regionItem.gameObject.name = seenRegions[i];
            worldItem.onDown = regionItem.gameObject;
            regionItem.onUp = worldItem.gameObject;

            regionButton.gameObject.SetActive(true);
            worldItem = regionItem;
        }
    }

    /// <summary>
    /// An area counts as seen once it has at least one visited room, or always when revealAllMap is
    /// set. seenRegions keeps first-seen order without duplicates, and that order becomes the order
    /// of the region buttons.
    /// </summary>
    public void GetSeenRegionsAndAreas()
    {
        seenAreas = new List<string>();
        seenRegions = new List<string>();

        foreach (GeneratedArea gen in Helpers.instance.GetPlayerData().generatedAreas)
        {
            if (gen.visitedRooms.Count > 0 || revealAllMap)
            {
                if (!seenAreas.Contains(gen.areaName) || revealAllMap)
                {
                    seenAreas.Add(gen.areaName);
                }

                string regionName = Helpers.instance.GetAreaRegion(gen.areaName).regionName;
                if (!seenRegions.Contains(regionName))
                {
                    seenRegions.Add(regionName) ;
                }
            }
        }
    }

    /// <summary>
    /// The button's object name, set to its region name in SpawnRegionButtons, is the lookup key.
    /// </summary>
    public void SelectedRegion(GameObject regionButton)
    {
        DeleteLastMap();
        ShowRegion(Helpers.instance.GetAreaRegion(regionButton.gameObject.name));
        ShowAreaMap();
    }

    public void SelectedRegion(string regionName)
    {
        DeleteLastMap();
        ShowRegion(Helpers.instance.GetAreaRegion(regionName));
        ShowAreaMap();
    }

    /// <summary>
    /// Holds the last region shown. If the same region is chosen again, ShowRegion returns early,
    /// so SelectedRegion redraws the floor already held in currentArea instead of resetting it.
    /// </summary>
    string lastRegionName;
    /// <summary>
    /// Picks currentArea as the player's area if it belongs to this region, otherwise as the
    /// region's firstSpawnArea, and then rebuilds the floor buttons for the region.
    /// </summary>
    public void ShowRegion(RegionDescription region)
    {
        if(lastRegionName == region.regionName)
        {
            return;
        }

        lastRegionName = region.regionName;

        //REGION BUTTON
        currentRegion = region;

        //FIRST AREA
        currentArea = null;
        foreach (string areaName in region.floorAreas)
        {
            //FOUND THE NAME OF THE CURRENT AREA
            if(DungeonMapLoader.instance.areaName == areaName)
            {
                currentArea = Helpers.instance.GetGeneratedArea(DungeonMapLoader.instance.areaName);
            }
        }
        //CURRENT ROOM IS NOT IN THE ROOM REGION
        if(currentArea == null)
        {
            //FIND  THE SPAWN AREA
            currentArea = Helpers.instance.GetGeneratedArea(region.firstSpawnArea);
            // floorAreas and floorNames are read as parallel arrays: the index of firstSpawnArea
            // in floorAreas picks the floor name shown in the header.
            int areaIndex = 0;
            for (; areaIndex < region.floorNames.Length; areaIndex++)
            {
                if (region.floorAreas[areaIndex] == region.firstSpawnArea)
                {
                    break;
                }
            }

            fullAreaName.originalText = "";
            fullAreaName.text = TranslationSystem.FindTerm("MapTerms", region.regionName, false)+" - "+ region.floorNames[areaIndex];
            fullAreaName.ApplyText();
        }

        // Every floor button's left link is pointed at this region's button, so moving left from
        // the floors returns to it.
        foreach (GameObject button in mapMenuButtons)
        {
            if (button.gameObject.name == region.regionName)
            {
                ReassingFloorsButtonsLeftTarget(button);
            }
        }

        //SPAWN FLOOR BUTTONS
        GenerateFloorButtons();
    }

    public List<GameObject> mapMenuButtons = new List<GameObject>();

    /// <summary>
    /// Reuses a fixed pool of children under floorButtonsParent instead of spawning buttons: the
    /// first n show this region's floor names and the rest are hidden. Child i is always floor i.
    /// </summary>
    public void GenerateFloorButtons()
    {
        for (int i = 0; i < currentRegion.floorNames.Length; i++)
        {
            floorButtonsParent.GetChild(i).gameObject.SetActive(true);
            floorButtonsParent.GetChild(i).transform.GetChild(0).GetComponent<FText>().text = currentRegion.floorNames[i];
            floorButtonsParent.GetChild(i).transform.GetChild(0).GetComponent<FText>().ApplyText(true);
        }

        for (int i = currentRegion.floorNames.Length; i < floorButtonsParent.childCount; i++)
        {
            floorButtonsParent.GetChild(i).gameObject.SetActive(false);
        }

        // Links wrap around. With 3 floors: onDown runs 0→2, 1→0, 2→1 and onUp runs 0→1, 1→2, 2→0.
        for (int i = 0; i < currentRegion.floorNames.Length; i++)
        {
            if (i == 0)
            {
                floorButtonsParent.GetChild(i).GetComponent<TButtonNavigation>().onDown = floorButtonsParent.GetChild(currentRegion.floorNames.Length - 1).gameObject;
            }
            else
            {
                floorButtonsParent.GetChild(i).GetComponent<TButtonNavigation>().onDown = floorButtonsParent.GetChild(i - 1).gameObject;
            }

            if (i == currentRegion.floorNames.Length - 1)
            {
                floorButtonsParent.GetChild(i).GetComponent<TButtonNavigation>().onUp = floorButtonsParent.GetChild(0).gameObject;
            }
            else
            {
                floorButtonsParent.GetChild(i).GetComponent<TButtonNavigation>().onUp = floorButtonsParent.GetChild(i + 1).gameObject;
            }

            // The floor holding currentArea becomes the right-hand target of the region buttons,
            // the left-hand target of the materials button, and the stored lastFloorButton.
            if (currentRegion.floorAreas[i] == currentArea.areaName)
            {
                ReassingMaterialsButtonsTarget(floorButtonsParent.GetChild(i).gameObject);
                ReassingMapButtonsTarget(floorButtonsParent.GetChild(i).gameObject);
                lastFloorButton = floorButtonsParent.GetChild(i).gameObject;

            }

            // Child 1 of a floor button marks the floor the player is on. The header text is
            // rewritten only for that floor.
            if (currentRegion.floorAreas[i] == DungeonMapLoader.instance.areaName)
            {
                floorButtonsParent.GetChild(i).transform.GetChild(1).gameObject.SetActive(true);
                fullAreaName.originalText = "";
                fullAreaName.text = TranslationSystem.FindTerm("MapTerms", currentRegion.regionName, false) + " - " + currentRegion.floorNames[i];
                fullAreaName.ApplyText();
            }
            else
            {
                floorButtonsParent.GetChild(i).transform.GetChild(1).gameObject.SetActive(false);
            }
        }

        //DISABLE UNVISITED AREAS

        for (int i = 0; i < currentRegion.floorAreas.Length; i++)
        {
            // This runs after all the earlier loops, so it overrides their activation and hides
            // every floor with no visited room unless revealAllMap is set.
            if (Helpers.instance.GetGeneratedArea(currentRegion.floorAreas[i]).visitedRooms.Count == 0 && !revealAllMap)
            {
                floorButtonsParent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }	

    /// <summary>
    /// The button's sibling index is used as the floor index, which relies on child i being floor i
    /// as GenerateFloorButtons sets it up.
    /// </summary>
    public void SelectedFloorButton(GameObject floorButton)
    {
        lastFloorButton = floorButton;
        ChangeFloor(floorButton.transform.GetSiblingIndex());

        ReassingMaterialsButtonsTarget(floorButton);
        ReassingMapButtonsTarget(floorButton);
    }

    /// <summary>
    /// Handles focus on a region button or on the world map button. The character icon shows on the
    /// player's region button only while another button is selected.
    /// </summary>
    public void SelectedMapButton(GameObject mapButton)
    {
        lastMapButton = mapButton;

        ReassingFloorsButtonsLeftTarget(mapButton);

        if (mapButton.gameObject.name != Helpers.instance.GetAreaRegion(DungeonMapLoader.instance.areaName).regionName)
        {
            ShowCharacterIconOnRegionButton();
        }
        else
        {
            RemoveCharacterIconOnRegionButton();
        }

        // Switching to the world view happens only while the area map mask is showing. It hides
        // the mask and the floor column, clears both text fields, and makes the materials button
        // lead left back to the world map button.
        if (mapButton == worldMapButton)
        {
            if (mapMask.gameObject.activeInHierarchy)
            {
                mapMask.gameObject.SetActive(false);
                floorButtonsParent.gameObject.SetActive(false);
                worldMapScreen.gameObject.SetActive(true);

                fullAreaName.originalText = "";
                fullAreaName.text = "";
                fullAreaName.ApplyText();

                roomName.originalText = "";
                roomName.text = "";
                roomName.ApplyText();

                materialsButton.onLeft = worldMapButton;
                return;
            }
        }
        else
        {
            // Any region button brings the area map back when the world view is showing.
            if (!mapMask.gameObject.activeInHierarchy)
            {
                mapMask.gameObject.SetActive(true);
                floorButtonsParent.gameObject.SetActive(true);
                worldMapScreen.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Child 1 of a region button is the character icon.
    /// </summary>
    public void ShowCharacterIconOnRegionButton()
    {
        string regionName = Helpers.instance.GetAreaRegion(DungeonMapLoader.instance.areaName).regionName;
        foreach(GameObject button in mapMenuButtons)
        {
            if (button.name == regionName)
            {
                button.transform.GetChild(1).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Walks every list entry, including the world map button, so each needs a child at index 1.
    /// </summary>
    public void RemoveCharacterIconOnRegionButton()
    {
        foreach (GameObject button in mapMenuButtons)
        {
            button.transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Restored as the selection in Start when the menu reopens on the map.
    /// </summary>
    public GameObject lastFloorButton;
    void ReassingMaterialsButtonsTarget(GameObject floorButton)
    {
        materialsButton.onLeft = floorButton;
    }

    public GameObject lastMapButton;

    void ReassingFloorsButtonsLeftTarget(GameObject targetButton)
    {
        for (int i = 0; i < floorButtonsParent.childCount; i++)
        {
            floorButtonsParent.GetChild(i).GetComponent<TButtonNavigation>().onLeft = targetButton;
        }
    }

    /// <summary>
    /// The world map button is skipped, so its right link is never redirected to a floor.
    /// </summary>
    void ReassingMapButtonsTarget(GameObject floorButton)
    {
        for (int i = 0; i < mapMenuButtons.Count; i++)
        {
            if (mapMenuButtons[i].gameObject != worldMapButton)
            {
                mapMenuButtons[i].GetComponent<TButtonNavigation>().onRight = floorButton;
            }
        }
    }

    /// <summary>
    /// floorNum indexes both floorNames and floorAreas. ShowAreaMap(false) keeps the current scroll
    /// offset of the map.
    /// </summary>
    public void ChangeFloor(int floorNum)
    {
        fullAreaName.originalText = "";
        fullAreaName.text = TranslationSystem.FindTerm("MapTerms", currentRegion.regionName, false) + " - " + currentRegion.floorNames[floorNum];
        fullAreaName.ApplyText();

        DeleteLastMap();
        currentArea = Helpers.instance.GetGeneratedArea(currentRegion.floorAreas[floorNum]);
        ShowAreaMap(false);
    }

    public RectTransform mapSpritesParent;

    /// <summary>
    /// Only active children are destroyed, so inactive children stay. Unity defers Destroy to the
    /// end of the frame, so childCount and the indices stay stable while this loop runs.
    /// </summary>
    public void DeleteLastMap()
    {
        for (int i = 0; i < mapSpritesParent.childCount; i++)
        {
            if (mapSpritesParent.GetChild(i).gameObject.activeInHierarchy)
            {
                Destroy(mapSpritesParent.GetChild(i).gameObject);
            }
        }
    }

    public GameObject mapRoomPrefab;
    public GameObject mapDoorPrefab;
    /// <summary>
    /// These hold the smallest and largest room-centre positions drawn. ShowAreaMap resets them to
    /// ±9999 sentinels so the first room replaces them.
    /// </summary>
    public Vector2 minBounds;
    public Vector2 maxBounds;

    [HideInInspector]
    public GeneratedArea currentArea;
    [HideInInspector]
    public RegionDescription currentRegion;
    public Transform floorButtonsParent;

    /// <summary>
    /// Draws every visited room of currentArea (every room with revealAllMap) as a sprite, along
    /// with door markers, connection icons to other regions, and special room icons.
    /// resetMapPosition recentres the map on the drawn rooms.
    /// </summary>
    public void ShowAreaMap(bool resetMapPosition = true)
    {
        minBounds = new Vector2(9999, 9999);
        maxBounds = new Vector2(-9999, -9999);
        // One map tile equals 8 UI units.
        int mapSquareScale = 8;

        if(currentArea == null)
        {
            return;
        }

        // Clears the room-name text on the template before cloning, so rooms in an area the player
        // is not in start with no name.
        if (currentArea.areaName != DungeonMapLoader.instance.playerRoom.areaName)
        {
            mapRoomPrefab.GetComponent<MapRoomPrefab>().roomName.text = "";
            mapRoomPrefab.GetComponent<MapRoomPrefab>().roomName.originalText = "";
            mapRoomPrefab.GetComponent<MapRoomPrefab>().roomName.ApplyText();
        }

        foreach (AlreadyPlacedRoom alreadyPlacedRoom in currentArea.dungeonMap)
        {
            RoomDescription roomDescription = Helpers.instance.GetRoomDescription(alreadyPlacedRoom);

            if (currentArea.visitedRooms.Contains(alreadyPlacedRoom.index) || revealAllMap)
            {
                //SPAWN ROOM SPRTE
                GameObject room = (GameObject)Instantiate(mapRoomPrefab, mapSpritesParent);
                room.gameObject.GetComponent<MapRoomPrefab>().roomIndex = alreadyPlacedRoom.index;
                room.gameObject.name = alreadyPlacedRoom.myRoomDescription.sceneName;
                room.gameObject.SetActive(true);
                room.transform.localScale = Vector3.one;
                RectTransform rect = room.GetComponent<RectTransform>();

                //SET POSITIONS
                rect.sizeDelta = (Vector2.right * (mapSquareScale * roomDescription.roomSize.x) + Vector2.up * (mapSquareScale * roomDescription.roomSize.y));
                // Worked example: roomSize (2,1) gives sizeDelta (16,8), and coordinates (3,-2)
                // give anchoredPosition (24,-16).
                rect.anchoredPosition = Vector2.right * mapSquareScale * alreadyPlacedRoom.coordinates.x + Vector2.up * mapSquareScale * alreadyPlacedRoom.coordinates.y;
                room.gameObject.GetComponent<BoxCollider2D>().size = rect.sizeDelta;

                //RECENT ROOM
                if (alreadyPlacedRoom == DungeonMapLoader.instance.playerRoom)
                {
                    // The player's room pulses to blue and back forever. SetUpdate(true) makes the
                    // DOTween tween ignore Time.timeScale. All other rooms move to the front of
                    // the sibling order, so the player's room draws above them.
                    rect.GetChild(0).GetComponent<Image>().DOColor(Color.blue, 0.5f).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
                }
                else
                {
                    rect.SetAsFirstSibling();
                }

                //OFFSET POINT
                rect.anchoredPosition += Vector2.right * rect.sizeDelta.x * 0.5f;
                rect.anchoredPosition -= Vector2.up * rect.sizeDelta.y * 0.5f;
                rect.anchoredPosition -= Vector2.right * mapSquareScale * 0.5f;
                rect.anchoredPosition += Vector2.up * mapSquareScale * 0.5f;

                //SET MAP BOUNDYS
                if (rect.anchoredPosition.y < minBounds.y)
                {
                    minBounds.y = rect.anchoredPosition.y;
                }

                if (rect.anchoredPosition.x < minBounds.x)
                {
                    minBounds.x = rect.anchoredPosition.x;
                }

                if (rect.anchoredPosition.y > maxBounds.y)
                {
                    maxBounds.y = rect.anchoredPosition.y;
                }

                if (rect.anchoredPosition.x > maxBounds.x)
                {
                    maxBounds.x = rect.anchoredPosition.x;
                }

                if (resetMapPosition)
                {
                    // Recomputed after every room, so the last room leaves the map centred on the
                    // midpoint of all the bounds. For min (-10,-20) and max (30,40) the offset is
                    // (-10,-10).
                    mapSpritesParent.anchoredPosition = (maxBounds + minBounds) * -0.5f;
                }

                //SPAWN OTHER REGION ICONS
                if (alreadyPlacedRoom.areaConnections != null)
                {
                    foreach (AreaConnection areaConnection in alreadyPlacedRoom.areaConnections)
                    {
                        GameObject regionIcon = null;

                        if (areaConnection.direction == AxisDirections.UP)
                        {
                            regionIcon = room.transform.GetChild(1).gameObject;
                        }

                        if (areaConnection.direction == AxisDirections.DOWN)
                        {
                            regionIcon = room.transform.GetChild(2).gameObject;
                        }

                        if (areaConnection.direction == AxisDirections.LEFT)
                        {
                            regionIcon = room.transform.GetChild(3).gameObject;
                        }

                        if (areaConnection.direction == AxisDirections.RIGHT)
                        {
                            regionIcon = room.transform.GetChild(4).gameObject;
                        }

                        if (seenRegions.Contains(areaConnection.nextRegionName))
                        {
                            regionIcon.transform.GetChild(0).GetComponent<UITranslateText>().myKeyElement = "MapTerms";
                            regionIcon.transform.GetChild(0).GetComponent<UITranslateText>().myElement = areaConnection.nextRegionName;
                        }
                        else
                        {
                            regionIcon.transform.GetChild(0).gameObject.SetActive(false);
                        }

                        regionIcon.gameObject.SetActive(true);
                        // Moving the icon out of the room and to the end of the map's children
                        // draws it above the rooms. It also lowers the room's childCount, which
                        // the childCount - 3 lookup below reads.
                        regionIcon.transform.parent = room.transform.parent;
                        regionIcon.transform.SetAsLastSibling();
                    }
                }
                
                //SELECT NICE ICONS
                foreach (AreaGraph graph in DungeonMapGenerator.instance.graphsDatabaseInstance.areaGraphs)
                {
                    if(graph.areaName == currentArea.areaName)
                    {
                        foreach(DungeonNode node in graph.nodes)
                        {
                            if(node.name == alreadyPlacedRoom.nodeName)
                            {
                                if(node.roomIcon != null)
                                {
       
                                    Transform extraIcon = room.transform.GetChild(room.transform.childCount - 3);
                                    extraIcon.gameObject.SetActive(true);
                                    extraIcon.GetComponent<Image>().sprite = node.roomIcon;
                                    extraIcon.GetComponent<Image>().SetNativeSize();
                                    extraIcon.transform.parent = room.transform.parent;
                                    extraIcon.SetAsLastSibling();
                                    break;
                                }
                                else if (node.nodeElevators != null && node.nodeElevators.Length == 1 && !node.nodeElevators[0].isHole && node.areaConnections.Length == 0)
                                {
                                    Transform extraIcon = room.transform.GetChild(room.transform.childCount - 3);


                                    Sprite elevIcon = upElevatorIcon;
                                    if(node.nodeElevators[0].downElevator)
                                    {
                                        elevIcon = downElevatorIcon;
                                    }

                                    extraIcon.gameObject.SetActive(true);
                                    extraIcon.GetComponent<Image>().sprite = elevIcon;
                                    extraIcon.GetComponent<Image>().SetNativeSize();
                                    // In the player's room the elevator icon is drawn at half
                                    // alpha.
                                    if (alreadyPlacedRoom == DungeonMapLoader.instance.playerRoom)
                                    {
                                        Color bg = extraIcon.GetComponent<Image>().color;
                                        extraIcon.GetComponent<Image>().color = new Color(bg.r, bg.g, bg.b, 0.5f);
                                    }
                                    extraIcon.transform.parent = room.transform.parent;
                                    extraIcon.SetAsLastSibling();
                                    break;
                                }
                                
                            }
                        }
                        break;
                    }
                }

                foreach (MapRoomDoor mapRoomDoor in alreadyPlacedRoom.doors)
                {
                    //SPAWN DOOR CONNECTIONS
                    GameObject door = (GameObject)Instantiate(mapDoorPrefab, mapSpritesParent);
                    door.gameObject.SetActive(true);
                    door.transform.localScale = Vector3.one;
                    RectTransform doorRect = door.GetComponent<RectTransform>();

                    // A locked door is grayed out unless some openedDoors entry lists both room
                    // indices, the one on each side of the door.
                    if (mapRoomDoor.locked)
                    {
                        int roomID1 = alreadyPlacedRoom.index;
                        int roomID2 = DungeonMapLoader.instance.GetNextRoomID(mapRoomDoor.doorDirection, alreadyPlacedRoom);

                        bool openedDoorExtraCheck = false;
                        foreach (OpenedKeyDoors opdoors in currentArea.openedDoors)
                        {
                            if (opdoors.roomIds.Contains(roomID1) && opdoors.roomIds.Contains(roomID2))
                            {
                                openedDoorExtraCheck = true;
                            }
                        }

                        if (!openedDoorExtraCheck)
                        {
                            doorRect.GetComponent<Image>().color = Color.gray;
                        }
                    }

                    // Each door marker is half a tile square. It sits on its door tile, shifted
                    // half a tile along the vector Helpers.AxisDirectionToVector3 returns for the
                    // door's direction.
                    doorRect.sizeDelta = Vector2.right * mapSquareScale * 0.5f + Vector2.up * mapSquareScale * 0.5f;
                    doorRect.anchoredPosition = (Vector2.right * mapSquareScale * mapRoomDoor.doorTile.x
                        + Vector2.up * mapSquareScale * mapRoomDoor.doorTile.y);
                    doorRect.anchoredPosition += (Vector2)Helpers.AxisDirectionToVector3(mapRoomDoor.doorDirection) * 0.5f * mapSquareScale;

                    // Setting Transform.parent keeps the world position, so the marker stays where
                    // it was placed but now moves with its room.
                    doorRect.parent = rect;

                    //RECENT ROOM
                    if (alreadyPlacedRoom == DungeonMapLoader.instance.playerRoom)
                    {
                        doorRect.GetComponent<Image>().DOColor(Color.blue, 0.5f).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
                    }
                }

                if (alreadyPlacedRoom == DungeonMapLoader.instance.playerRoom)
                {
                    room.GetComponent<MapRoomPrefab>().ShowRoomName();
                }

                room.GetComponent<MapRoomPrefab>().ApplyPin();
            }
        }

        // The coroutine is started by name, so renaming DoorPlacement would break this call.
        this.StartCoroutine("DoorPlacement");
    }

    /// <summary>
    /// Waiting first lets the sprites passed to Destroy in DeleteLastMap actually leave the
    /// hierarchy; otherwise GetRoomByIndex could match a stale sprite with the same roomIndex. Each
    /// drawn room is then linked through its doors to the target room's sprite, or to null when the
    /// target was not drawn.
    /// </summary>
    IEnumerator DoorPlacement()
    {
        yield return gameTime.IndependentWaitSeconds(0.1f);

        foreach (AlreadyPlacedRoom alreadyPlacedRoom in currentArea.dungeonMap)
        {
            if (GetRoomByIndex(alreadyPlacedRoom.index) != null)
            {
                foreach (MapRoomDoor mapRoomDoor in alreadyPlacedRoom.doors)
                {
                    if (mapRoomDoor.doorDirection == AxisDirections.DOWN)
                    {
                        GetRoomByIndex(alreadyPlacedRoom.index).GetComponent<TButtonNavigation>().onDown = GetRoomByIndex(mapRoomDoor.targetIndex);
                    }

                    if (mapRoomDoor.doorDirection == AxisDirections.UP)
                    {
                        GetRoomByIndex(alreadyPlacedRoom.index).GetComponent<TButtonNavigation>().onUp = GetRoomByIndex(mapRoomDoor.targetIndex);
                    }

                    if (mapRoomDoor.doorDirection == AxisDirections.RIGHT)
                    {
                        GetRoomByIndex(alreadyPlacedRoom.index).GetComponent<TButtonNavigation>().onRight = GetRoomByIndex(mapRoomDoor.targetIndex);
                    }

                    if (mapRoomDoor.doorDirection == AxisDirections.LEFT)
                    {
                        GetRoomByIndex(alreadyPlacedRoom.index).GetComponent<TButtonNavigation>().onLeft = GetRoomByIndex(mapRoomDoor.targetIndex);
                    }
                }
            }
        }

        foreach (AlreadyPlacedRoom alreadyPlacedRoom in currentArea.dungeonMap)
        {
            if (GetRoomByIndex(alreadyPlacedRoom.index) != null)
            {
                GetRoomByIndex(alreadyPlacedRoom.index).GetComponent<MapRoomPrefab>().FindNearRooms(false);
            }
        }
    }

    /// <summary>
    /// Scans the map children in order and returns the first room sprite with a matching roomIndex,
    /// or null when none matches. Children without a MapRoomPrefab are skipped.
    /// </summary>
    public GameObject GetRoomByIndex(int index)
    {
        for (int i = 0; i < mapSpritesParent.childCount; i++)
        {
            if (mapSpritesParent.GetChild(i).GetComponent<MapRoomPrefab>() != null)
            {
                if (mapSpritesParent.GetChild(i).GetComponent<MapRoomPrefab>().roomIndex == index)
                {
                    return mapSpritesParent.GetChild(i).gameObject;
                }
            }
        }

        return null;
    }

    public GameObject worldMapButton;
    public GameObject worldMapScreen;
    public GameObject mapMask;
    public GameObject regionButtonPrefab;

    public MapRoomPrefab lastSelectedRoom;

    public List<string> seenRegions;
    public List<string> seenAreas;

    /// <summary>
    /// When set, the visited-room checks are bypassed in GetSeenRegionsAndAreas,
    /// GenerateFloorButtons and ShowAreaMap.
    /// </summary>
    public bool revealAllMap;

    public FText fullAreaName;
    public FText roomName;

    public TButtonNavigation materialsButton;

    public Sprite upElevatorIcon;
    public Sprite downElevatorIcon;

    public GameObject worldMapPrefab;
}
