/*
 * Builds a dungeon layout for one area graph on a square grid of Celula objects. Each graph node
 * gets a room, and filler rooms form corridors between connected nodes; secret rooms and extra
 * doors are added afterwards. GenerateMap selects a graph and starts GenerateMapCoroutine, which
 * visits the nodes in list order. It puts each node's room next to the room of its first
 * connection with PlaceAdjacentRoom. Further connections are routed by LinkTwoRooms through the
 * path search in EncontrarCaminho. mapCells, areaCells and mapRoomList are working state shared by
 * ApplyRoomToMatrix, CreateDoorBetween and the placement code, and they are released once the map
 * is done. Any placement failure calls Reload, which advances the map seed, reseeds Unity's random
 * generator and restarts the whole run for the same graph.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonMapGenerator : PseudoSingleton<DungeonMapGenerator>
{
    /// <summary>
    /// Side length of the square grid. GenerateCellMap creates matrixSize × matrixSize cells, and a
    /// node with no connections is placed at the center: with 40, that is (20, 20).
    /// </summary>
    public int matrixSize = 40;
    public DungeonGraphDatabase originalGraphsDatabase;
    [HideInInspector]
    public DungeonGraphDatabase graphsDatabaseInstance;
    /// <summary>
    /// Stays null while a run is in progress. At the end it receives the finished room list, with
    /// node references and neighbour tile lists cleared from every room.
    /// </summary>
    public List<AlreadyPlacedRoom> finalMapRoomList;
    /// <summary>
    /// Working list for the current run. CreateNodeRoom and CreateFillRoom set each room's index to
    /// Count + 1, so indices start at 1 and match list position plus one. The copy step relies on
    /// this when it reads originalArea[door.targetIndex - 1].
    /// </summary>
    public List<AlreadyPlacedRoom> mapRoomList;

    public GameObject roomPrefab;
    public GameObject doorPrefab;
    public GameObject availableTilePrefab;
    public GameObject shortestPathPrefab;
    public Transform availableTileParent;
    public GameObject matrixTilePrefab;
    public Transform matrixTileParent;

    [HideInInspector]
    public List<Celula> areaCells = new List<Celula>();

    [HideInInspector]
    public Celula[,] mapCells;

    /// <summary>
    /// Use count per scene name. GetLeastUsedRoom and GetRoomDescription read and increment it to
    /// spread room scenes evenly across the map.
    /// </summary>
    public List<UsedRoomDescriptions> usedRoomDescriptions = new List<UsedRoomDescriptions>();

    /// <summary>
    /// Set only by GenerateMap(string), from the area description.
    /// InitializeUsedRoomDescriptionsList, GetLeastUsedRoom and GetRoomDescription all read it, so
    /// a direct GenerateMap(int) call depends on an earlier GenerateMap(string).
    /// </summary>
    RoomsDatabase roomsDatabase;


    /// <summary>
    /// Written into every created room's areaName. At the end it selects the area's default music
    /// and ambiance for rooms whose node sets none.
    /// </summary>
    string lastGeneratedArea;

    /// <summary>
    /// Returns the first room in list order whose node has this name, or null. Filler rooms have no
    /// node and are skipped. The i &lt; 100 bound limits the search to the first 100 rooms in
    /// mapRoomList.
    /// </summary>
    public AlreadyPlacedRoom GetAlreadyPlacedRoomByNode(string nodeName)
    {
        for (int i = 0; i < mapRoomList.Count && i < 100; i++)
        {
            if (mapRoomList[i].myNode != null && mapRoomList[i].myNode.name == nodeName)
            {
                return mapRoomList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Exact match on roomName, which is the node or filler name with numbers appended, not the
    /// node name alone. Returns null on no match; the search stops after 100 rooms.
    /// </summary>
    public AlreadyPlacedRoom GetAlreadyPlacedRoom(string roomName)
    {
        for (int i = 0; i < mapRoomList.Count && i < 100; i++)
        {
            if (mapRoomList[i].roomName == roomName)
            {
                return mapRoomList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Linear search by index rather than direct list access. Returns null when no room in the
    /// first 100 carries that index.
    /// </summary>
    public AlreadyPlacedRoom GetAlreadyPlacedRoom(int index)
    {
        for (int i = 0; i < mapRoomList.Count && i < 100; i++)
        {
            if (mapRoomList[i].index == index)
            {
                return mapRoomList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Fills every slot with a new Celula whose coordinates equal its array position. Fresh cells
    /// also drop any neighbour lists and path distances cached by EncontrarCaminho during an
    /// earlier attempt. mapCells must be allocated first.
    /// </summary>
    public void GenerateCellMap()
    {
        for (int a = 0; a < matrixSize; a++)
        {
            for (int b = 0; b < matrixSize; b++)
            {
                Celula c = new Celula();
                c.coordinates = new Vector2(b, a);
                mapCells[b, a] = c;
            }
        }
    }
    /// <summary>
    /// Loads the area's room database and then starts a run for each graph whose areaName matches.
    /// Each GenerateMap(int) call stops all running coroutines, so with several matching graphs
    /// only the run for the last one continues past its first yield.
    /// </summary>
    public void GenerateMap(string areaName)
    {
        lastGeneratedArea = areaName;
        roomsDatabase = Helpers.GetAreaDescription(areaName).roomsDatabase;
        int index = 0;
        foreach (var graph in graphsDatabaseInstance.areaGraphs)
        {
            if (graph.areaName == areaName)
            {
                GenerateMap(index);
            }
            index++;
        }
    }
    /// <summary>
    /// Stores the graph index so Reload can restart the same graph. Stopping every coroutine first
    /// ensures at most one run is active on this component.
    /// </summary>
    public void GenerateMap(int targetGraph)
    {
        graphIndex = targetGraph;
        StopAllCoroutines();
        if (mapGeneratingCoroutine != null) StopCoroutine(mapGeneratingCoroutine);
        mapGeneratingCoroutine = GenerateMapCoroutine();
        StartCoroutine(mapGeneratingCoroutine);
    }
    /// <summary>
    /// Handle to the running GenerateMapCoroutine enumerator, so GenerateMap and Reload can stop it
    /// before starting another run.
    /// </summary>
    IEnumerator mapGeneratingCoroutine;
    /// <summary>
    /// Position within the current straight corridor, used in filler room names. LinkTwoRooms reads
    /// whatever value the last straight corridor left behind.
    /// </summary>
    int corridorIndex;
    int graphIndex;
    [HideInInspector]
    public List<UsedRoomDescriptions> previousRoomDescription;
    public IEnumerator GenerateMapCoroutine()
    {
        if (previousRoomDescription != null && previousRoomDescription.Count > 0)
        {
            usedRoomDescriptions = new List<UsedRoomDescriptions>();
            usedRoomDescriptions.AddRange(previousRoomDescription);
        }
        // Adds an entry for each database room whose scene name is not tracked yet, so
        // GetLeastUsedRoom can find a count for every candidate.
        InitializeUsedRoomDescriptionsList();

        // The grid, room list and free-cell list are all replaced here. A restarted run therefore
        // never sees rooms or cells from a failed attempt.
        mapCells = new Celula[matrixSize, matrixSize];
        AreaGraph currentAreaGraph = graphsDatabaseInstance.areaGraphs[graphIndex];
        mapRoomList = new List<AlreadyPlacedRoom>();
        finalMapRoomList = null;
        areaCells = new List<Celula>();
        GenerateCellMap();
        corridorIndex = 0;
        AlreadyPlacedRoom lastPlacedRoom = null;

        yield return gameTime.WaitForSeconds(0.1f);
        // Nodes are handled strictly in list order. A node's first connection must name a node
        // placed earlier: if GetAlreadyPlacedRoomByNode returns null, that node gets no room and
        // the loop moves on.
        foreach (DungeonNode node in currentAreaGraph.nodes)
        {
            // Copy branch: the node reproduces a room from another area already generated, at the
            // same coordinates and with the same flip. Its door is optionally rebuilt toward a
            // room of this area.
            if (!string.IsNullOrEmpty(node.copyOtherAreaNode.otherAreaName) && !string.IsNullOrEmpty(node.copyOtherAreaNode.otherAreaNodeName))
            {
                List<AlreadyPlacedRoom> originalArea = PseudoSingleton<Helpers>.instance.GetGeneratedArea(node.copyOtherAreaNode.otherAreaName).dungeonMap;
                foreach (AlreadyPlacedRoom originalAreaRoom in originalArea)
                {
                    if (originalAreaRoom.nodeName == node.copyOtherAreaNode.otherAreaNodeName)
                    {
                        // CreateNodeRoom takes the flip from originalAreaRoom. The coordinates
                        // come straight from the other area, so no free-space check is made before
                        // the room is written to the grid.
                        AlreadyPlacedRoom newRoom = CreateNodeRoom(node, (int)originalAreaRoom.coordinates.x, (int)originalAreaRoom.coordinates.y, null, originalAreaRoom);
                        ApplyRoomToMatrix(newRoom);

                        // With no doorTo, the copied room is placed without any door created here.
                        if (string.IsNullOrEmpty(node.copyOtherAreaNode.doorTo))
                        {
                            break;
                        }
                        // doorTo must name a node already placed in this area. Otherwise the run
                        // restarts with the next seed.
                        lastPlacedRoom = GetAlreadyPlacedRoomByNode(node.copyOtherAreaNode.doorTo);
                        if (lastPlacedRoom == null)
                        {
                            // Reload has already started a fresh run synchronously, and that run
                            // reset the shared fields. yield break stops this older run from
                            // continuing on the new state.
                            Reload();
                            yield break;
                        }
                        // Finds the door of the original room whose target sits at the coordinates
                        // of the linked room, and reuses that door's tile. Door targets are
                        // 1-based indices, hence the - 1.
                        foreach (var door in originalAreaRoom.doors)
                        {
                            if (originalArea[door.targetIndex - 1].coordinates == lastPlacedRoom.coordinates)
                            {
                                CreateDoorBetween(newRoom, lastPlacedRoom, door.doorTile, node.copyOtherAreaNode.lockedDoor);
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            else
            {

                if (node.nodeConnections.Length == 0)
                {
                    // A node without connections is a root and is placed at the grid center: for
                    // matrixSize 40, (int)(40 * 0.5f) gives 20 on both axes.
                    AlreadyPlacedRoom newRoom = CreateNodeRoom(node, (int)(matrixSize * 0.5f), (int)(matrixSize * 0.5f));
                    ApplyRoomToMatrix(newRoom);
                    lastPlacedRoom = newRoom;
                }
                else
                {
                    lastPlacedRoom = GetAlreadyPlacedRoomByNode(node.nodeConnections[0].nodeName);
                    if (lastPlacedRoom != null)
                    {
                        // 99999 never equals a corridor index, so no filler gets the key unless
                        // haveKeyAsReward picks one. Random.Range with int bounds excludes the
                        // maximum: a distance of 3 yields 0, 1 or 2.
                        int keyIndex = 99999;
                        if (node.nodeConnections[0].haveKeyAsReward)
                        {
                            keyIndex = UnityEngine.Random.Range(0, node.nodeConnections[0].distance);
                        }

                        // Builds a straight chain of exactly distance filler rooms, each placed
                        // against the previous one, before the node's own room is attached to the
                        // last of them.
                        corridorIndex = 0;
                        while (corridorIndex < node.nodeConnections[0].distance)
                        {
                            // The 150, 150 position is overwritten by PlaceAdjacentRoom when
                            // placement succeeds. The filler's description is the least-used room
                            // of the connection's room types, with no size filter.
                            AlreadyPlacedRoom fillerRoom = CreateFillRoom(lastPlacedRoom, corridorIndex, GetFillRoomDescription(node.nodeConnections[0]), 150, 150, node.nodeConnections[0]);
                            if (corridorIndex == keyIndex)
                            {
                                fillerRoom.roomReward = RoomReward.Key;
                            }
                            else
                            {
                                fillerRoom.roomReward = RoomReward.Cogs;
                            }
                            // PlaceAdjacentRoom with restartIfFail true has already called Reload
                            // on failure, so this run only has to stop.
                            if (!PlaceAdjacentRoom(fillerRoom, lastPlacedRoom, true))
                            {
                                yield break;
                            }
                            lastPlacedRoom = fillerRoom;
                            corridorIndex++;
                        }
                        // The last filler is passed as previousRoom for flip mimicking.
                        // CreateNodeRoom replaces it with the first connection's room whenever the
                        // node has connections.
                        AlreadyPlacedRoom newRoom = CreateNodeRoom(node, 0, 0, lastPlacedRoom);

                        // tryToBeNearThisRoom reorders candidate tiles by distance to that room;
                        // an unknown name gives null and leaves the random order.
                        // PlaceAdjacentRoom has already reloaded on failure, so this second Reload
                        // advances the seed once more before restarting.
                        if (!PlaceAdjacentRoom(newRoom, lastPlacedRoom, true, node.nodeConnections[0].locked, GetAlreadyPlacedRoomByNode(node.tryToBeNearThisRoom)))
                        {
                            Reload();
                            yield break;
                        }
                        if (node.nodeConnections.Length > 1)
                        {
                            for (int nodeConnectionIndex = 1; nodeConnectionIndex < node.nodeConnections.Length; nodeConnectionIndex++)
                            {
                                // Each extra connection is joined by a path of filler rooms from
                                // the connected room to the new room. The loop below then adjusts
                                // the flip of each created filler.
                                List<AlreadyPlacedRoom> createdList = LinkTwoRooms(newRoom, GetAlreadyPlacedRoomByNode(node.nodeConnections[nodeConnectionIndex].nodeName), node.nodeConnections[nodeConnectionIndex]);
                                foreach (AlreadyPlacedRoom createdRoom in createdList)
                                {
                                    // verifica se flipando essa sala fica diferente da original

                                    RoomDescription drr = PseudoSingleton<Helpers>.instance.GetRoomDescription(createdRoom.myRoomDescription);
                                    // Door slot lists for the room as currently oriented. The four
                                    // flip checks all test the same flag, so either all four lists
                                    // are the flipped variants or none are.
                                    List<int> avDownDoors = drr.AvDownDoors;
                                    List<int> avRightDoors = drr.AvRightDoors;
                                    List<int> avLeftDoors = drr.AvLeftDoors;
                                    List<int> avUpDoors = drr.AvUpDoors;
                                    if (createdRoom.flip)
                                    {
                                        avDownDoors = drr.FlippedDownDoors();
                                    }
                                    if (createdRoom.flip)
                                    {
                                        avRightDoors = drr.FlippedRightDoors();
                                    }
                                    if (createdRoom.flip)
                                    {
                                        avLeftDoors = drr.FlippedLeftDoors();
                                    }
                                    if (createdRoom.flip)
                                    {
                                        avUpDoors = drr.FlippedUpDoors();
                                    }
                                    // The flip is toggled when the first recorded door slot on any
                                    // side is missing from that side's list. For example, if
                                    // possibleDownDoors[0] is 1 and the down list holds only 2 and
                                    // 3, the room is flipped.
                                    bool flipRoom = false;
                                    if (createdRoom.possibleDownDoors != null && createdRoom.possibleDownDoors.Count > 0 && !avDownDoors.Contains(createdRoom.possibleDownDoors[0]))
                                    {
                                        flipRoom = true;
                                    }
                                    if (createdRoom.possibleUpDoors != null && createdRoom.possibleUpDoors.Count > 0 && !avUpDoors.Contains(createdRoom.possibleUpDoors[0]))
                                    {
                                        flipRoom = true;
                                    }
                                    if (createdRoom.possibleLeftDoors != null && createdRoom.possibleLeftDoors.Count > 0 && !avLeftDoors.Contains(createdRoom.possibleLeftDoors[0]))
                                    {
                                        flipRoom = true;
                                    }
                                    if (createdRoom.possibleRightDoors != null && createdRoom.possibleRightDoors.Count > 0 && !avRightDoors.Contains(createdRoom.possibleRightDoors[0]))
                                    {
                                        flipRoom = true;
                                    }
                                    //fim verifica se espelha

                                    if (flipRoom)
                                    {
                                        createdRoom.flip = !createdRoom.flip;
                                    }
                                }
                            }
                        }
                        // Extra door tiles are offsets from the new room's anchor. The target room
                        // is looked up by node name.
                        if (node.extraDoors != null)
                        {
                            foreach (var extraDoor in node.extraDoors)
                            {
                                CreateDoorBetween(newRoom, GetAlreadyPlacedRoomByNode(extraDoor.nextRoom), newRoom.coordinates + extraDoor.tile, extraDoor.locked);
                            }
                        }
                    }
                }
            }
        }

        // Secret rooms are only added when the graph has a pool and a positive count. Candidates
        // are rooms that allow a secret door and still have a free side, meaning fewer than four
        // occupied door directions.
        if (currentAreaGraph.secretRoomsPool.Length > 0 && currentAreaGraph.secretRoomsQt > 0)
        {
            List<AlreadyPlacedRoom> possibleRooms = new List<AlreadyPlacedRoom>();
            foreach (var room in mapRoomList)
            {
                if (room.canRecieveSecretDoor)
                {
                    if (room.occupiedDoorSpaces.Count < 4)
                    {
                        possibleRooms.Add(room);
                    }
                }
            }
            possibleRooms = shuffleRoomList(possibleRooms);
            // Random entries are removed until the candidate count equals secretRoomsQt. For
            // example, 6 candidates with a quantity of 2 lose 4 entries.
            while (possibleRooms.Count > currentAreaGraph.secretRoomsQt && currentAreaGraph.secretRoomsQt > 0)
            {
                possibleRooms.RemoveAt(UnityEngine.Random.Range(0, possibleRooms.Count - 1));
            }

            int poolIndex = 0;

            // Pool entries are used round-robin: with a pool of 2 and 3 host rooms, the rooms
            // receive pool[0], pool[1] and pool[0]. A failed placement does not reload inside
            // PlaceAdjacentRoom, so the Reload here restarts the run.
            foreach (var room in possibleRooms)
            {
                AlreadyPlacedRoom newRoom = CreateNodeRoom(currentAreaGraph.secretRoomsPool[poolIndex], 150, 150);
                if (!PlaceAdjacentRoom(newRoom, room, false))
                {
                    Reload();
                    yield break;
                }
                poolIndex++;
                if (poolIndex >= currentAreaGraph.secretRoomsPool.Length)
                {
                    poolIndex = 0;
                }
            }
        }

        // Each room that allows extra doors tries one extra door per side, toward neighbours that
        // also allow them. The tile lists are passed by ref because GenerateAdditionalDoors may
        // create them.
        foreach (var room in mapRoomList)
        {
            if (room.canRecieveExtraDoors)
            {
                GenerateAdditionalDoors(room, AxisDirections.UP, ref room.tilesUp);
                GenerateAdditionalDoors(room, AxisDirections.DOWN, ref room.tilesDown);
                GenerateAdditionalDoors(room, AxisDirections.RIGHT, ref room.tilesRight);
                GenerateAdditionalDoors(room, AxisDirections.LEFT, ref room.tilesLeft);
            }
        }

        // Check for repeated doors
        foreach (var room in mapRoomList)
        {
            List<AxisDirections> directions = new List<AxisDirections>();
            foreach (var roomDoor in room.doors)
            {
                if (directions.Contains(roomDoor.doorDirection))
                {
                    Debug.Log("Recarregou pois tem porta repetida!!!!!!!!!!!!!!!!!!!");
                    Reload();
                    yield break;
                }
                else
                {
                    directions.Add(roomDoor.doorDirection);
                }
            }
            // Reached only for rooms with at most one door per direction. A duplicate direction in
            // any room restarts the whole run before the final door data is written.
            SetFinalDoorData(room);
        }
        yield return new WaitForSeconds(0.1f);
        // The finished list moves to finalMapRoomList, and the grid and free-cell list are
        // released.
        finalMapRoomList = mapRoomList;
        mapRoomList = null;
        mapCells = null;
        areaCells = null;
        foreach (var room in finalMapRoomList)
        {
            // nodeName is copied before myNode is cleared below, because afterwards the node is no
            // longer reachable from the room.
            if (room.myNode != null) { room.nodeName = room.myNode.name; }

            // Node-specific music and ambiance win over the area defaults, and an empty string
            // counts as not set.
            if (room.myNode != null && !string.IsNullOrEmpty(room.myNode.music))
            {
                room.music = room.myNode.music;
            }
            else
            {
                room.music = Helpers.GetAreaDescription(lastGeneratedArea).music;
            }

            if (room.myNode != null && !string.IsNullOrEmpty(room.myNode.ambiance))
            {
                room.ambiance = room.myNode.ambiance;
            }
            else
            {
                room.ambiance = Helpers.GetAreaDescription(lastGeneratedArea).ambiance;
            }

            room.myRoomDescription.areaName = lastGeneratedArea;

            // Clears the node reference and the four neighbour tile lists, so finished rooms no
            // longer point into the released grid.
            room.myNode = null;
            room.tilesUp = null;
            room.tilesDown = null;
            room.tilesLeft = null;
            room.tilesRight = null;
        }
        yield return new WaitForSeconds(0.1f);
        // Saves the use counts so the next run starts its list from them.
        previousRoomDescription = new List<UsedRoomDescriptions>();
        previousRoomDescription.AddRange(usedRoomDescriptions);
        Debug.Log("Map finished.");
    }
    /// <summary>
    /// Stores the final door data for a room: the first door slot recorded on each side, plus its
    /// locked directions.
    /// </summary>
    public void SetFinalDoorData(AlreadyPlacedRoom placedRoom)
    {
        placedRoom.myDoorsData = PossibleDoorMatch(placedRoom, PseudoSingleton<Helpers>.instance.GetRoomDescription(placedRoom.myRoomDescription));
    }
    /// <summary>
    /// Copies the four possible-door lists and keeps only the first slot of each. Sides without a
    /// door keep DungeonDoorsData's default value. keyDoors is shared with the room, not copied.
    /// </summary>
    public DungeonDoorsData PossibleDoorMatch(AlreadyPlacedRoom placedRoom, RoomDescription roomDescription)
    {
        DungeonDoorsData newDoorsData = new DungeonDoorsData();
        List<int> upDoors = new List<int>(placedRoom.possibleUpDoors);
        List<int> downDoors = new List<int>(placedRoom.possibleDownDoors);
        List<int> rightDoors = new List<int>(placedRoom.possibleRightDoors);
        List<int> leftDoors = new List<int>(placedRoom.possibleLeftDoors);
        if (upDoors.Count > 0) { newDoorsData.upWall = upDoors[0]; }
        if (downDoors.Count > 0) { newDoorsData.downWall = downDoors[0]; }
        if (rightDoors.Count > 0) { newDoorsData.rightWall = rightDoors[0]; }
        if (leftDoors.Count > 0) { newDoorsData.leftWall = leftDoors[0]; }
        newDoorsData.keyDoors = placedRoom.keyDoors;
        return newDoorsData;
    }
    /// <summary>
    /// Creates at most one door, on the given side of targetRoom, to the first bordering room that
    /// still has the facing side free. For a door on UP, the neighbour must have DOWN free. Returns
    /// true once a door is made.
    /// </summary>
    public bool GenerateAdditionalDoors(AlreadyPlacedRoom targetRoom, AxisDirections doorDirection, ref List<Celula> neighboorTiles, AlreadyPlacedRoom filterRoomToConnect = null)
    {
        AxisDirections concurrentDoorDirection = Helpers.Get8AxisDirection(-Helpers.AxisDirectionToVector3(doorDirection));
        if (!targetRoom.occupiedDoorSpaces.Contains(doorDirection))
        {
            // neighboorTiles refers by ref to one of targetRoom's tile list fields. When
            // GetAvailableTilesAround creates those lists here, the parameter already sees the new
            // list.
            if (neighboorTiles == null)
            {
                GetAvailableTilesAround(targetRoom);
            }
            foreach (var neighboorTile in neighboorTiles)
            {
                if (neighboorTile.myRoom != null)
                {
                    // Without a filter room, the neighbour must allow extra doors itself. With a
                    // filter, only that room qualifies, whether or not it allows extra doors.
                    if (filterRoomToConnect == null || neighboorTile.myRoom == filterRoomToConnect)
                    {
                        if (!neighboorTile.myRoom.occupiedDoorSpaces.Contains(concurrentDoorDirection))
                        {
                            if (neighboorTile.myRoom.canRecieveExtraDoors || filterRoomToConnect != null)
                            {
                                // The tile passed is the neighbour's cell bordering targetRoom, so
                                // the neighbour is the current room and targetRoom the neighbour
                                // in CreateDoorBetween.
                                CreateDoorBetween(neighboorTile.myRoom, targetRoom, neighboorTile.coordinates, false);
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Fills the shortest free path between two placed rooms with filler rooms and doors, and
    /// returns the fillers created. If the search fails, or the path is empty or longer than
    /// connection.distance, it reloads and returns null.
    /// </summary>
    public List<AlreadyPlacedRoom> LinkTwoRooms(AlreadyPlacedRoom newRoom, AlreadyPlacedRoom previousNeighboor, DungeonConnection connection = null)
    {
        List<Celula> smallestPath = new List<Celula>();
        List<AlreadyPlacedRoom> created = new List<AlreadyPlacedRoom>();
        try
        {
            smallestPath = SmallestPathBetweenRooms(previousNeighboor, newRoom);
        }
        catch (System.Exception)
        {
            Reload();
            return null;
        }
        // Reload(true) marks a path that exceeds the connection's allowed length, which Reload
        // treats specially for one area.
        if (smallestPath == null || smallestPath.Count > connection.distance || smallestPath.Count == 0)
        {
            Reload(true);
            return null;
        }

        AlreadyPlacedRoom lastPlacedRoom = previousNeighboor;
        int indexPath = 0;
        int keyIndex = 99999;
        bool keySet = false;

        // keyIndex is a path cell index in [0, Count), so the key lands in the filler covering
        // that cell. For example, with 5 cells and keyIndex 3, the pair (2, 3) becomes the key
        // room.
        if (connection.haveKeyAsReward)
        {
            keyIndex = UnityEngine.Random.Range(0, smallestPath.Count);
        }

        // Consumes path cells two at a time and turns each pair into one two-cell room. An odd
        // final cell is handled after the loop.
        while (indexPath < smallestPath.Count - 1)
        {
            Vector2 dis = smallestPath[indexPath + 1].coordinates - smallestPath[indexPath].coordinates;
            AlreadyPlacedRoom fillerRoom = null;
            // Horizontal pair: a 2×1 room anchored at the left cell. Path cells (5, 7) then (4, 7)
            // give an anchor of (4, 7), covering columns 4 and 5.
            if (Mathf.Abs(dis.x) > Mathf.Abs(dis.y))
            {
                Vector2 location = smallestPath[indexPath].coordinates;
                if (smallestPath[indexPath + 1].coordinates.x < smallestPath[indexPath].coordinates.x)
                {
                    location = smallestPath[indexPath + 1].coordinates;
                }
                // The door to the previous room is placed on the pair's first cell, which borders
                // the previous room or the previous pair.
                fillerRoom = CreateFillRoom(lastPlacedRoom, corridorIndex, GetFillRoomDescription(connection, 2, 1), (int)location.x, (int)location.y, connection);
                ApplyRoomToMatrix(fillerRoom);
                created.Add(fillerRoom);

                CreateDoorBetween(fillerRoom, lastPlacedRoom, smallestPath[indexPath].coordinates, false);
                lastPlacedRoom = fillerRoom;
            }
            else if (Mathf.Abs(dis.y) > Mathf.Abs(dis.x))
            {
                Vector2 location = smallestPath[indexPath].coordinates;
                if (smallestPath[indexPath + 1].coordinates.y > smallestPath[indexPath].coordinates.y)
                {
                    location = smallestPath[indexPath + 1].coordinates;
                }
                fillerRoom = CreateFillRoom(lastPlacedRoom, corridorIndex, GetFillRoomDescription(connection, 1, 2), (int)location.x, (int)location.y, connection);
                ApplyRoomToMatrix(fillerRoom);
                created.Add(fillerRoom);

                CreateDoorBetween(fillerRoom, lastPlacedRoom, smallestPath[indexPath].coordinates, false);
                lastPlacedRoom = fillerRoom;
            }
            // A pair takes the key if either of its cells is keyIndex. keySet stops the odd final
            // cell from getting a second key.
            if (indexPath == keyIndex || indexPath + 1 == keyIndex)
            {
                fillerRoom.roomReward = RoomReward.Key;
                keySet = true;
            }
            else
            {
                fillerRoom.roomReward = RoomReward.Cogs;
            }
            // Sides are tried in the order UP, DOWN, RIGHT, LEFT. The first side that makes a door
            // returns the fillers created so far.
            if (GenerateAdditionalDoors(fillerRoom, AxisDirections.UP, ref fillerRoom.tilesUp, lastPlacedRoom))
            {
                return created;
            }
            if (GenerateAdditionalDoors(fillerRoom, AxisDirections.DOWN, ref fillerRoom.tilesDown, lastPlacedRoom))
            {
                return created;
            }
            if (GenerateAdditionalDoors(fillerRoom, AxisDirections.RIGHT, ref fillerRoom.tilesRight, lastPlacedRoom))
            {
                return created;
            }
            if (GenerateAdditionalDoors(fillerRoom, AxisDirections.LEFT, ref fillerRoom.tilesLeft, lastPlacedRoom))
            {
                return created;
            }
            indexPath += 2;
        }
        // This holds when the path length is odd: the last unpaired cell becomes a 1x1 room. That
        // room takes the key if the connection has a key reward and no earlier room got it.
        if (indexPath < smallestPath.Count)
        {
            AlreadyPlacedRoom fillerRoom = CreateFillRoom(lastPlacedRoom, corridorIndex, GetFillRoomDescription(connection, 1, 1), (int)smallestPath[indexPath].coordinates.x, (int)smallestPath[indexPath].coordinates.y, connection);
            ApplyRoomToMatrix(fillerRoom);
            CreateDoorBetween(fillerRoom, lastPlacedRoom, smallestPath[indexPath].coordinates, false);
            lastPlacedRoom = fillerRoom;
            created.Add(fillerRoom);

            if (connection.haveKeyAsReward && !keySet)
            {
                fillerRoom.roomReward = RoomReward.Key;
                keySet = true;
            }
            else
            {
                fillerRoom.roomReward = RoomReward.Cogs;
            }
        }
        // The last path cell borders newRoom, so the closing door joins the final filler (or
        // previousNeighboor when no filler was made) to newRoom.
        CreateDoorBetween(lastPlacedRoom, newRoom, smallestPath[smallestPath.Count - 1].coordinates, false);
        return created;
    }
    // Adiciona quarto e conecta com resto
    // pega menor caminho entre quarto anterior e esse
    // MenorCaminho[menorCaminho]
    // for(a=0; a < que o proximo menor eixo x do proximo; a+=2){
    // verifica se é menor eixo y ou eixo x onde o proximo próximo está
    //     if(eixo x menor){
    //          preenche o atual até o outro - 1, (se não for o primeiro) preenche separado:
    //                  se o eixo ao lado estiver ocioso, repetir processo de colocar caminho, se não
    //                      pega o espaço ao lado do caminho permitindo e cria outra sala lá.
    //
    //      }senao tentar com o eixo y, mesma coisa
    // concluir com a sala atual.
    public List<Celula> SmallestPathBetweenRooms(AlreadyPlacedRoom room1, AlreadyPlacedRoom room2)
    {
        // Exceptions raised here, for example when either list is null, propagate to LinkTwoRooms,
        // which catches them and reloads.
        List<Vector2> positionsOfRoom1 = GetAvailableTilesAround(room1);
        List<Vector2> positionsOfRoom2 = GetAvailableTilesAround(room2);


        Vector2 nearest1 = new Vector2();
        Vector2 nearest2 = new Vector2();

        float smallestDistance = 99999;
        foreach (var p1 in positionsOfRoom1)
        {
            foreach (var p2 in positionsOfRoom2)
            {
                if (Vector2.Distance(p1, p2) < smallestDistance)
                {
                    nearest1 = p1;
                    nearest2 = p2;
                    smallestDistance = Vector2.Distance(p1, p2);
                }
            }
        }
        List<Vector2> drawnList = new List<Vector2>();
        drawnList.Add(nearest1);
        drawnList.Add(nearest2);

        ShowAvailableTiles(drawnList, drawnList);
        //custo de sair de um vértice para o outro = 1 (Matriz estilo jogos antigos)
        try
        {
            return EncontrarCaminho(mapCells[(int)nearest1.x, (int)nearest1.y], mapCells[(int)nearest2.x, (int)nearest2.y]);
        }
        catch (System.Exception)
        {
            Reload();
            return null;
        }
    }

    /// <summary>
    /// Returns the room's first door facing the given direction, or null when it has none.
    /// </summary>
    public MapRoomDoor GetDoor(AxisDirections direction, AlreadyPlacedRoom room)
    {
        foreach (var door in room.doors)
        {
            if (door.doorDirection == direction)
            {
                return door;
            }
        }
        return null;
    }
    /// <summary>
    /// Each retry runs on the next seed. Incrementing mapSeed and reseeding Unity's random
    /// generator gives the restarted run different random choices than the failed one.
    /// </summary>
    public void Reload(bool exceededProceduralPathSize = false)
    {
        PseudoSingleton<DungeonMapLoader>.instance.mapSeed++;
        UnityEngine.Random.InitState(PseudoSingleton<DungeonMapLoader>.instance.mapSeed);
        Debug.Log("Map reloaded");
        StopAllCoroutines();
        if (mapGeneratingCoroutine != null) StopCoroutine(mapGeneratingCoroutine);

        // For an overlong path in the area named GardenCaves, the stored data for that area and
        // for Garden is deleted and the loader regenerates every area instead of retrying this
        // graph alone.
        if (exceededProceduralPathSize)
        {
            Debug.Log("Excedeu tamanho do caminho");
            if (graphsDatabaseInstance.areaGraphs[graphIndex].areaName == "GardenCaves")
            {
                PseudoSingleton<Helpers>.instance.DeleteGeneratedAreaData("Garden");
                PseudoSingleton<Helpers>.instance.DeleteGeneratedAreaData("GardenCaves");
                PseudoSingleton<DungeonMapLoader>.instance.StopAllCoroutines();
                PseudoSingleton<DungeonMapLoader>.instance.StartCoroutine("GenerateEveryArea");
                return;
            }
        }
        GenerateMap(graphIndex);
    }
    /// <summary>
    /// Entries are keyed by scene name. A second database room with the same sceneName finds the
    /// first one's entry, so each name is tracked once.
    /// </summary>
    public void InitializeUsedRoomDescriptionsList()
    {
        foreach (var room in roomsDatabase.availableRooms)
        {
            bool found = false;
            foreach (var usedRoom in usedRoomDescriptions)
            {
                if (usedRoom.roomName == room.sceneName)
                {
                    found = true;
                }
            }
            if (!found)
            {
                usedRoomDescriptions.Add(new UsedRoomDescriptions(room.sceneName));
            }
        }
    }
    /// <summary>
    /// Collects rooms of the listed types that match the size filters, where 0 means any size, and
    /// shuffles each type's group separately. It then returns the candidate with the lowest use
    /// count and increments that count.
    /// </summary>
    public RoomDescription GetLeastUsedRoom(List<RoomType> possibleRoomTypes, int sizeFilterX = 0, int sizeFilterY = 0)
    {
        List<RoomDescription> sortedPossibleRooms = new List<RoomDescription>();

        foreach (var roomType in possibleRoomTypes)
        {

            List<RoomDescription> thisRoomTypePossible = new List<RoomDescription>();
            foreach (var possibleRoom in roomsDatabase.availableRooms)
            {
                if (roomType == possibleRoom.myRoomType)
                {
                    if (sizeFilterX == 0 || possibleRoom.roomSize.x == sizeFilterX)
                    {
                        if (sizeFilterY == 0 || possibleRoom.roomSize.y == sizeFilterY)
                        {
                            thisRoomTypePossible.Add(possibleRoom);
                        }
                    }
                }
            }
            List<RoomDescription> shuffled = new List<RoomDescription>();
            while (thisRoomTypePossible.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, thisRoomTypePossible.Count);
                shuffled.Add(thisRoomTypePossible[index]);
                thisRoomTypePossible.RemoveAt(index);
            }
            sortedPossibleRooms.AddRange(shuffled);
        }

        // The strict < comparison keeps the earliest candidate on ties, so earlier types in
        // possibleRoomTypes win equal counts. For types [A, B] with A's best room and B's room
        // both used once, A's room is chosen.
        UsedRoomDescriptions leastUsedRoom = null;
        RoomDescription leastUsedRoomDescription = null;
        foreach (var possibleRoom in sortedPossibleRooms)
        {
            foreach (var usedRoom in usedRoomDescriptions)
            {
                if (possibleRoom.sceneName == usedRoom.roomName)
                {
                    if (leastUsedRoom == null || usedRoom.timesUsed < leastUsedRoom.timesUsed)
                    {
                        leastUsedRoom = usedRoom;
                        leastUsedRoomDescription = possibleRoom;
                    }
                }
            }
        }
        // At least one candidate must be tracked in usedRoomDescriptions; otherwise leastUsedRoom
        // is still null here when it is dereferenced.
        Debug.Log("adding times used to " + leastUsedRoom.roomName);
        leastUsedRoom.timesUsed++;
        return leastUsedRoomDescription;
    }
    public RoomDescription GetFillRoomDescription(DungeonConnection myConnection, int sizeFilterX = 0, int sizeFilterY = 0)
    {
        return GetLeastUsedRoom(myConnection.connectionRoomType, sizeFilterX, sizeFilterY);
    }
    /// <summary>
    /// A SpecificRoom node uses the database room whose scene name equals the node name, and its
    /// use count is incremented. If no scene matches, it falls through to the least-used room of
    /// type SpecificRoom.
    /// </summary>
    public RoomDescription GetRoomDescription(DungeonNode targetNode)
    {
        if (targetNode.roomType == RoomType.SpecificRoom)
        {
            foreach (var roomDesription in roomsDatabase.availableRooms)
            {
                if (roomDesription.sceneName == targetNode.name)
                {
                    foreach (var usedDescription in usedRoomDescriptions)
                    {
                        if (usedDescription.roomName == roomDesription.sceneName)
                        {
                            Debug.Log("adding times used to " + usedDescription.roomName);
                            usedDescription.timesUsed++;
                        }
                    }
                    return roomDesription;
                }
            }
        }
        List<RoomType> roomType = new List<RoomType>();
        roomType.Add(targetNode.roomType);
        return GetLeastUsedRoom( roomType);
    }
    /// <summary>
    /// Creates a node's room, appends it to mapRoomList and fills in its description, size and node
    /// flags. Grid cells are claimed later by ApplyRoomToMatrix or PlaceAdjacentRoom.
    /// </summary>
    public AlreadyPlacedRoom CreateNodeRoom(DungeonNode targetNode, int posX, int posY, AlreadyPlacedRoom previousRoom = null, AlreadyPlacedRoom copyRoom = null)
    {
        AlreadyPlacedRoom newRoom = new AlreadyPlacedRoom();
        newRoom.index = mapRoomList.Count + 1;
        // Random.Range with int bounds gives a room seed from 0 to 9998.
        newRoom.roomSeed = UnityEngine.Random.Range(0, 9999);
        if (copyRoom != null)
        {
            newRoom.flip = copyRoom.flip;
        }
        else
        {
            // When mimicking, the flip is taken from the room of the node's first connection if
            // the node has connections, and from previousRoom otherwise.
            if (targetNode.mimicPreviousRoomFlip && previousRoom != null)
            {
                if (targetNode.nodeConnections.Length > 0)
                {
                    previousRoom = GetAlreadyPlacedRoomByNode(targetNode.nodeConnections[0].nodeName);
                }
                newRoom.flip = previousRoom.flip;
            }
            else
            {
                newRoom.flip = false;
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    newRoom.flip = true;
                }
                // alwaysFlip is checked after neverFlip, so it wins when a node sets both.
                if (targetNode.neverFlip)
                {
                    newRoom.flip = false;
                }
                if (targetNode.alwaysFlip)
                {
                    newRoom.flip = true;
                }
            }
        }
        // The name is the node name followed by the index: node "A" as the fifth room gives "A5".
        newRoom.roomName = targetNode.name + newRoom.index;
        newRoom.areaName = lastGeneratedArea;
        newRoom.myNode = targetNode;
        newRoom.nodeElevators = targetNode.nodeElevators;
        newRoom.nodeName = targetNode.name;
        newRoom.coordinates = new Vector2(posX, posY);

        RoomDescription myScene = GetRoomDescription(targetNode);
        newRoom.myRoomDescription = new RoomDescriptionReference(myScene.sceneName, myScene.areaName);

        newRoom.roomSize = myScene.roomSize;
        newRoom.areaConnections = targetNode.areaConnections;
        mapRoomList.Add(newRoom);
        newRoom.canRecieveExtraDoors = targetNode.canRecieveExtraDoors;
        newRoom.canRecieveSecretDoor = targetNode.canRecieveSecretDoor;
        newRoom.roomReward = targetNode.roomReward;
        ShowRoom(newRoom);
        return newRoom;
    }
    /// <summary>
    /// Creates a corridor filler with a random flip and no node, sized by the given description.
    /// Because myNode is null, node-name lookups never return a filler.
    /// </summary>
    public AlreadyPlacedRoom CreateFillRoom(AlreadyPlacedRoom originalRoom, int fillIndex, RoomDescription targetRoom, int posX, int posY, DungeonConnection connectionInfo)
    {
        AlreadyPlacedRoom newRoom = new AlreadyPlacedRoom();
        newRoom.index = mapRoomList.Count + 1;
        newRoom.roomSeed = UnityEngine.Random.Range(0, 9999);
        newRoom.flip = false;
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            newRoom.flip = true;
        }
        newRoom.myNode = null;
        // The name joins the source room's name, the corridor position and the index. From "A5" at
        // position 2 as room 9, it gives "A529".
        newRoom.roomName = originalRoom.roomName + fillIndex + newRoom.index;
        newRoom.coordinates = new Vector2(posX, posY);
        RoomDescription scene = targetRoom;
        newRoom.myRoomDescription = new RoomDescriptionReference(scene.sceneName, scene.areaName);

        newRoom.roomSize = scene.roomSize;
        newRoom.roomSize = scene.roomSize;
        mapRoomList.Add(newRoom);
        newRoom.canRecieveExtraDoors = connectionInfo.canRecieveExtraDoors;
        newRoom.canRecieveSecretDoor = connectionInfo.canRecieveSecretDoor;
        ShowRoom(newRoom);
        return newRoom;
    }

    // Ordenar da mais perto pra mais longe de uma sala
    public List<Vector2> shuffleVerticeListToNearest(List<Vector2> originalList, AlreadyPlacedRoom targetRoom)
    {
        List<Vector2> result = new List<Vector2>();
        Vector2 distanceFrom = targetRoom.coordinates;
        distanceFrom.x += targetRoom.roomSize.x * 0.5f;
        distanceFrom.y -= targetRoom.roomSize.y * 0.5f;
        while (originalList.Count > 0)
        {
            float smallestDistance = 99999;
            int indexToAdd = 0;
            int index = 0;
            float calculatedDistance = 0;
            foreach (var vertice in originalList)
            {
                calculatedDistance = Vector2.Distance(vertice, distanceFrom);
                if (calculatedDistance < smallestDistance)
                {
                    smallestDistance = calculatedDistance;
                    indexToAdd = index;
                }
                index++;
            }
            result.Add(originalList[indexToAdd]);
            originalList.RemoveAt(indexToAdd);
        }
        return result;
    }
    /// <summary>
    /// Returns a random permutation of the list. The input list is emptied in the process.
    /// </summary>
    public List<AlreadyPlacedRoom> shuffleRoomList(List<AlreadyPlacedRoom> originalList)
    {
        List<AlreadyPlacedRoom> result = new List<AlreadyPlacedRoom>();
        while (originalList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, originalList.Count);
            result.Add(originalList[index]);
            originalList.RemoveAt(index);
        }
        return result;
    }
    /// <summary>
    /// Returns a random permutation of the list. The input list is emptied in the process.
    /// </summary>
    public List<Vector2> shuffleVerticeList(List<Vector2> originalList)
    {
        List<Vector2> result = new List<Vector2>();
        while (originalList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, originalList.Count);
            result.Add(originalList[index]);
            originalList.RemoveAt(index);
        }
        return result;
    }
    // prioriza quartos para casas neighboor filhas
    public List<Vector2> MoveDoorTilesToLast(AlreadyPlacedRoom neighboorRoom, List<Vector2> availableTiles)
    {
        List<Vector2> doorsAround = new List<Vector2>();
        foreach (var item in neighboorRoom.doors)
        {
            doorsAround.AddRange(GetTilesAround(item.doorTile));
        }
        foreach (var door in doorsAround)
        {
            if (Vector2ListContains(availableTiles, door))
            {
                availableTiles = Vector2ListRemove(availableTiles, door);
                availableTiles.Add(door);
            }
        }
        ShowAvailableTiles(availableTiles, doorsAround);
        return availableTiles;
    }

    /// <summary>
    /// Returns the four orthogonal neighbours of a coordinate, without checking the grid bounds.
    /// </summary>
    public List<Vector2> GetTilesAround(Vector2 coordinates)
    {
        List<Vector2> toReturn = new List<Vector2>();
        toReturn.Add(coordinates + Vector2.right);
        toReturn.Add(coordinates + Vector2.left);
        toReturn.Add(coordinates + Vector2.up);
        toReturn.Add(coordinates + Vector2.down);
        return toReturn;
    }
    /// <summary>
    /// Places currentRoom so that one of its cells covers a free door tile of neighboorRoom that
    /// both rooms' door slots allow. It then claims the grid cells and creates the door. On failure
    /// it returns false, reloading first when restartIfFail is set.
    /// </summary>
    public bool PlaceAdjacentRoom(AlreadyPlacedRoom currentRoom, AlreadyPlacedRoom neighboorRoom, bool restartIfFail = true, bool locked = false, AlreadyPlacedRoom redirectToThisRoom = null)
    {
        RoomDescription currentDescription = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom);
        AxisDirections filter = AxisDirections.MIDDLE;
        if (currentRoom.myNode != null)
        {
            if (currentRoom.myNode.nodeConnections != null && currentRoom.myNode.nodeConnections.Length > 0)
            {
                // exclusiveDoorSide limits which sides of the neighbour are searched; MIDDLE
                // searches all four.
                filter = currentRoom.myNode.nodeConnections[0].exclusiveDoorSide;
            }
            // When the room mirrors a flipped neighbour that is its first connection, the room is
            // flipped too. The horizontal part of the side filter is mirrored to match: RIGHT
            // becomes LEFT and DOWN_RIGHT becomes DOWN_LEFT.
            if (currentRoom.myNode.mimicPreviousRoomFlip && neighboorRoom.flip && currentRoom.myNode.nodeConnections[0].nodeName == neighboorRoom.nodeName)
            {
                currentRoom.flip = true;
                if (filter == AxisDirections.RIGHT)
                {
                    filter = AxisDirections.LEFT;
                }
                else if (filter == AxisDirections.LEFT)
                {
                    filter = AxisDirections.RIGHT;
                }
                else if (filter == AxisDirections.DOWN_RIGHT)
                {
                    filter = AxisDirections.DOWN_LEFT;
                }
                else if (filter == AxisDirections.DOWN_LEFT)
                {
                    filter = AxisDirections.DOWN_RIGHT;
                }
            }
        }

        foreach (var item in neighboorRoom.doors)
        {
            Debug.Log(item.doorDirection);
        }
        List<Vector2> neigboorRoomAvaiable = GetAvailableTilesAround(neighboorRoom, filter);
        if (neigboorRoomAvaiable == null || neigboorRoomAvaiable.Count == 0)
        {
            if (restartIfFail)
            {
                Reload();
            }
            return false;
        }
        neigboorRoomAvaiable = shuffleVerticeList(neigboorRoomAvaiable);
        // Tiles next to existing doors are moved last only when the side is unrestricted and the
        // neighbour is larger than 1×1.
        if (filter == AxisDirections.MIDDLE)
        {
            if (neighboorRoom.roomSize.x > 1 || neighboorRoom.roomSize.y > 1)
            {
                neigboorRoomAvaiable = MoveDoorTilesToLast(neighboorRoom, neigboorRoomAvaiable);
            }
        }
        // The distance ordering fully replaces the random and door-avoiding order above.
        if (redirectToThisRoom != null)
        {
            neigboorRoomAvaiable = shuffleVerticeListToNearest(neigboorRoomAvaiable, redirectToThisRoom);
        }
        foreach (var door in neigboorRoomAvaiable)
        {
            // Each offset (-x, y) anchors the room so the candidate tile lands on column x, row y
            // of the room. For a 2×2 room and tile (10, 5), the anchors tried are (10, 5), (9, 5),
            // (10, 6) and (9, 6).
            for (int y = 0; y < currentRoom.roomSize.y; y++)
            {
                for (int x = 0; x < currentRoom.roomSize.x; x++)
                {
                    Vector2 testPosition = new Vector2(-x, y);
                    MoveRoomTo(currentRoom, (door) + testPosition);
                    if (RoomSpaceInsideMatrix(currentRoom.roomSize, (door) + testPosition, currentRoom.areaConnections))
                    {
                        currentRoom.coordinates = (door) + testPosition;
                        AxisDirections newRoomDirection = GetDoorDirection(currentRoom, neighboorRoom);
                        // With insertDoorData false, InsertDoorData only reports which slots the
                        // tile would use at this position. The check below accepts the position if
                        // any of them is allowed on that side.
                        List<int> possibleDoors = InsertDoorData(currentRoom, newRoomDirection, door, false, false);
                        bool enter = false;
                        if (newRoomDirection == AxisDirections.UP)
                        {
                            var upDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).AvUpDoors;
                            if (currentRoom.flip)
                            {
                                upDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).FlippedUpDoors();
                            }
                            foreach (var possibleDoor in possibleDoors)
                            {
                                if (upDoors.Contains(possibleDoor))
                                {
                                    enter = true;
                                }
                            }
                        }
                        else if (newRoomDirection == AxisDirections.DOWN)
                        {
                            var downDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).AvDownDoors;
                            if (currentRoom.flip)
                            {
                                downDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).FlippedDownDoors();
                            }
                            foreach (var possibleDoor in possibleDoors)
                            {
                                if (downDoors.Contains(possibleDoor))
                                {
                                    enter = true;
                                }
                            }
                        }
                        else if (newRoomDirection == AxisDirections.RIGHT)
                        {
                            var rightDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).AvRightDoors;
                            if (currentRoom.flip)
                            {
                                rightDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).FlippedRightDoors();
                            }
                            foreach (var possibleDoor in possibleDoors)
                            {
                                if (rightDoors.Contains(possibleDoor))
                                {
                                    enter = true;
                                }
                            }
                        }
                        else if (newRoomDirection == AxisDirections.LEFT)
                        {
                            var leftDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).AvLeftDoors;
                            if (currentRoom.flip)
                            {
                                leftDoors = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).FlippedLeftDoors();
                            }
                            foreach (var possibleDoor in possibleDoors)
                            {
                                if (leftDoors.Contains(possibleDoor))
                                {
                                    enter = true;
                                }
                            }
                        }
                        // The first accepted position wins: it claims the cells and creates the
                        // door, and the loop is left by returning.
                        if (enter)
                        {
                            ApplyRoomToMatrix(currentRoom);
                            CreateDoorBetween(currentRoom, neighboorRoom, door, locked);
                            return true;
                        }
                    }
                }
            }
        }
        if (restartIfFail)
        {
            Reload();
        }
        return false;
    }

    /// <summary>
    /// Creates matching doors on both rooms at a tile of currentRoom that borders neighboorRoom.
    /// Both directions are added to the rooms' occupiedDoorSpaces, and locked doors are recorded in
    /// keyDoors.
    /// </summary>
    public void CreateDoorBetween(AlreadyPlacedRoom currentRoom, AlreadyPlacedRoom neighboorRoom, Vector2 tile, bool locked = false)
    {
        #region Creating the newvRoom
        MapRoomDoor neighboorRoomDoor = new MapRoomDoor();
        neighboorRoomDoor.targetIndex = currentRoom.index;
        neighboorRoomDoor.doorDirection = GetDoorDirection(neighboorRoom, currentRoom);
        // The neighbour's door tile lies one step back from tile along the neighbour-to-current
        // direction, which is the neighbour's own cell bordering tile.
        neighboorRoomDoor.doorTile = tile - (Vector2)Helpers.AxisDirectionToVector3(neighboorRoomDoor.doorDirection);
        neighboorRoom.doors.Add(neighboorRoomDoor);
        neighboorRoom.occupiedDoorSpaces.Add(neighboorRoomDoor.doorDirection);
        neighboorRoomDoor.locked = locked;
        InsertDoorData(neighboorRoom, neighboorRoomDoor.doorDirection, neighboorRoomDoor.doorTile, neighboorRoomDoor.locked);
        ShowDoor(neighboorRoom, neighboorRoomDoor);
        #endregion
        #region Creating the new room
        MapRoomDoor newRoomDoor = new MapRoomDoor();
        newRoomDoor.targetIndex = neighboorRoom.index;
        // The current room's door faces the opposite direction and sits on tile itself.
        newRoomDoor.doorDirection = Helpers.Get8AxisDirection(-Helpers.AxisDirectionToVector3(neighboorRoomDoor.doorDirection));
        newRoomDoor.doorTile = tile;
        currentRoom.occupiedDoorSpaces.Add(newRoomDoor.doorDirection);
        newRoomDoor.locked = locked;
        currentRoom.doors.Add(newRoomDoor);
        InsertDoorData(currentRoom, newRoomDoor.doorDirection, newRoomDoor.doorTile, newRoomDoor.locked);
        ShowDoor(currentRoom, newRoomDoor);
        #endregion
    }
    /// <summary>
    /// Maps a door tile to the wall slots it occupies: 1 for the first column or row, 3 for the
    /// last, 2 for an interior cell or a one-cell-wide wall. With insertDoorData true, the slots
    /// are also stored on the room.
    /// </summary>
    public List<int> InsertDoorData(AlreadyPlacedRoom currentRoom, AxisDirections doorDirection, Vector2 doorTile, bool locked = false, bool insertDoorData = true)
    {
        List<int> possibleDoors = new List<int>();
        if (locked && insertDoorData)
        {
            if (doorDirection == AxisDirections.UP) { currentRoom.keyDoors.Add(AxisDirections.UP); }
            if (doorDirection == AxisDirections.DOWN) { currentRoom.keyDoors.Add(AxisDirections.DOWN); }
            if (doorDirection == AxisDirections.RIGHT) { currentRoom.keyDoors.Add(AxisDirections.RIGHT); }
            if (doorDirection == AxisDirections.LEFT) { currentRoom.keyDoors.Add(AxisDirections.LEFT); }
        }
        // On a 3-wide room at x = 10, tile x 10 gives [1], 11 gives [2] and 12 gives [3]. A 1-wide
        // room gives [1, 3, 2], since every test matches.
        if (doorDirection == AxisDirections.UP || doorDirection == AxisDirections.DOWN)
        {
            if (doorTile.x == currentRoom.coordinates.x)
            {
                if (insertDoorData)
                {

                    if (doorDirection == AxisDirections.UP)
                    {
                        currentRoom.possibleUpDoors.Add(1);
                    }
                    else
                    {
                        currentRoom.possibleDownDoors.Add(1);
                    }
                }
                possibleDoors.Add(1);
            }
            if (doorTile.x == currentRoom.coordinates.x + currentRoom.roomSize.x - 1)
            {
                if (insertDoorData)
                {
                    if (doorDirection == AxisDirections.UP)
                    {
                        currentRoom.possibleUpDoors.Add(3);
                    }
                    else
                    {
                        currentRoom.possibleDownDoors.Add(3);
                    }
                }
                possibleDoors.Add(3);
            }
            if ((doorTile.x > currentRoom.coordinates.x && doorTile.x < currentRoom.coordinates.x + currentRoom.roomSize.x - 1) || currentRoom.roomSize.x == 1)
            {
                if (insertDoorData)
                {
                    if (doorDirection == AxisDirections.UP)
                    {
                        currentRoom.possibleUpDoors.Add(2);
                    }
                    else
                    {
                        currentRoom.possibleDownDoors.Add(2);
                    }
                }
                possibleDoors.Add(2);
            }
        }
        else
        {
            // For side walls, slot 1 is the top row (y equal to the anchor) and slot 3 the bottom
            // row y - h + 1.
            if (doorTile.y == currentRoom.coordinates.y)
            {
                if (insertDoorData)
                {
                    if (doorDirection == AxisDirections.RIGHT)
                    {
                        currentRoom.possibleRightDoors.Add(1);
                    }
                    else
                    {
                        currentRoom.possibleLeftDoors.Add(1);
                    }
                }
                possibleDoors.Add(1);
            }
            if (doorTile.y == currentRoom.coordinates.y - currentRoom.roomSize.y + 1)
            {
                if (insertDoorData)
                {
                    if (doorDirection == AxisDirections.RIGHT)
                    {
                        currentRoom.possibleRightDoors.Add(3);
                    }
                    else
                    {
                        currentRoom.possibleLeftDoors.Add(3);
                    }
                }
                possibleDoors.Add(3);
            }
            if ((doorTile.y < currentRoom.coordinates.y && doorTile.y > currentRoom.coordinates.y - currentRoom.roomSize.y + 1) || currentRoom.roomSize.y == 1)
            {
                if (insertDoorData)
                {
                    if (doorDirection == AxisDirections.RIGHT)
                    {
                        currentRoom.possibleRightDoors.Add(2);
                    }
                    else
                    {
                        currentRoom.possibleLeftDoors.Add(2);
                    }
                }
                possibleDoors.Add(2);
            }
        }
        return possibleDoors;
    }
    /// <summary>
    /// Returns the side of currentRoom that faces targetRoom. The edge tests compare one axis only,
    /// so they run first. The cached neighbour tile lists settle the remaining cases.
    /// </summary>
    public AxisDirections GetDoorDirection(AlreadyPlacedRoom currentRoom, AlreadyPlacedRoom targetRoom)
    {
        if (currentRoom.tilesUp == null)
        {
            GetAvailableTilesAround(currentRoom);
        }
        // Touching tests: RIGHT when target.x equals current.x + current width. UP when the
        // target's bottom row is just above the current top row, so target.y equals current.y +
        // target height. DOWN and LEFT follow the same idea.
        if (targetRoom.coordinates.x == currentRoom.coordinates.x + currentRoom.roomSize.x)
        {
            return AxisDirections.RIGHT;
        }
        else if (targetRoom.coordinates.y == currentRoom.coordinates.y + targetRoom.roomSize.y)
        {
            return AxisDirections.UP;
        }
        else if (targetRoom.coordinates.y == currentRoom.coordinates.y - currentRoom.roomSize.y)
        {
            return AxisDirections.DOWN;
        }
        else if (targetRoom.coordinates.x == currentRoom.coordinates.x - targetRoom.roomSize.x)
        {
            return AxisDirections.LEFT;
        }
        foreach (var tile in currentRoom.tilesUp)
        {
            if (tile.myRoom == targetRoom)
            {
                return AxisDirections.UP;
            }
        }

        foreach (var tile in currentRoom.tilesDown)
        {
            if (tile.myRoom == targetRoom)
            {
                return AxisDirections.DOWN;
            }
        }

        foreach (var tile in currentRoom.tilesLeft)
        {
            if (tile.myRoom == targetRoom)
            {
                return AxisDirections.LEFT;
            }
        }

        foreach (var tile in currentRoom.tilesRight)
        {
            if (tile.myRoom == targetRoom)
            {
                return AxisDirections.RIGHT;
            }
        }
        // Debug.Break pauses the editor when no side matches. MIDDLE is returned in that case.
        Debug.Break();
        return AxisDirections.MIDDLE;
    }
    /// <summary>
    /// Besides the room footprint, an area connection also reserves a fixed corridor shape beyond
    /// its side: a column 4 tall with a 5-wide band at the top for UP, 3 with a band for DOWN, and
    /// 7 cells straight out for RIGHT or LEFT. These offsets must stay identical to the ones
    /// ApplyRoomToMatrix marks. Cells outside the matrix throw; PlaceAdjacentRoom counts that as
    /// no space.
    /// </summary>
    public bool PossibleRoomSpace(Vector2 roomSize, Vector2 roomPosition, AreaConnection[] areaConnection)
    {
        int roomPositionX = (int)roomPosition.x;
        int roomPositionY = (int)roomPosition.y;

        for (int y = 0; y < roomSize.y; y++)
        {
            for (int x = 0; x < roomSize.x; x++)
            {
                if (mapCells[roomPositionX + x, roomPositionY - y].myRoom != null)
                {
                    return false;
                }
            }
        }
        // The reserved cells are offsets from the anchor column x for UP and DOWN, not from the
        // room's center.
        if (areaConnection != null && areaConnection.Length > 0)
        {
            foreach (var areacon in areaConnection)
            {
                if (areacon.direction == AxisDirections.UP)
                {
                    if (mapCells[roomPositionX, roomPositionY + 1].myRoom != null) { return false; }
                    if (mapCells[roomPositionX, roomPositionY + 2].myRoom != null) { return false; }
                    if (mapCells[roomPositionX, roomPositionY + 3].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + 1, roomPositionY + 3].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 1, roomPositionY + 3].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + 2, roomPositionY + 3].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 2, roomPositionY + 3].myRoom != null) { return false; }
                    if (mapCells[roomPositionX, roomPositionY + 4].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + 1, roomPositionY + 4].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 1, roomPositionY + 4].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + 2, roomPositionY + 4].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 2, roomPositionY + 4].myRoom != null) { return false; }
                }
                if (areacon.direction == AxisDirections.DOWN)
                {
                    if (mapCells[roomPositionX, roomPositionY - (int)roomSize.y].myRoom != null) { return false; }
                    if (mapCells[roomPositionX, roomPositionY - (int)roomSize.y - 1].myRoom != null) { return false; }
                    if (mapCells[roomPositionX, roomPositionY - (int)roomSize.y - 2].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + 1, roomPositionY - (int)roomSize.y - 2].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 1, roomPositionY - (int)roomSize.y - 2].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + 2, roomPositionY - (int)roomSize.y - 2].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 2, roomPositionY - (int)roomSize.y - 2].myRoom != null) { return false; }
                }
                if (areacon.direction == AxisDirections.RIGHT)
                {
                    if (mapCells[roomPositionX + (int)roomSize.x, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + (int)roomSize.x + 1, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + (int)roomSize.x + 2, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + (int)roomSize.x + 3, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + (int)roomSize.x + 4, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + (int)roomSize.x + 5, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX + (int)roomSize.x + 6, roomPositionY].myRoom != null) { return false; }
                }
                if (areacon.direction == AxisDirections.LEFT)
                {
                    if (mapCells[roomPositionX - 1, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 2, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 3, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 4, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 5, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 6, roomPositionY].myRoom != null) { return false; }
                    if (mapCells[roomPositionX - 7, roomPositionY].myRoom != null) { return false; }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Returns free cells bordering the room on the sides chosen by the filter where the room's
    /// door slots, flipped if needed, allow a door. Sides that already have a door return nothing.
    /// On an out-of-range cell it logs, reloads and returns null.
    /// </summary>
    public List<Vector2> GetAvailableTilesAround(AlreadyPlacedRoom currentRoom, AxisDirections originalRoomFilter = AxisDirections.MIDDLE)
    {
        bool generateData = false;
        RoomDescription myDescription = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom.myRoomDescription.sceneName, currentRoom.myRoomDescription.areaName);
        try
        {
            // The four tile lists are filled only on the call that creates them, and only for the
            // sides that call scans. Later calls reuse them unchanged.
            if (currentRoom.tilesUp == null)
            {
                currentRoom.tilesUp = new List<Celula>();
                currentRoom.tilesRight = new List<Celula>();
                currentRoom.tilesDown = new List<Celula>();
                currentRoom.tilesLeft = new List<Celula>();
                generateData = true;
            }

            List<Vector2> toReturn = new List<Vector2>();
            int indexX = 0;
            int indexY = 0;
            int x = 0;
            int y = 0;

            // The filter names the side a new room would have its door on. UP therefore scans the
            // row below this room, and DOWN the row above. In these loops, indexY holds the column
            // and indexX the row.
            if (originalRoomFilter == AxisDirections.UP || originalRoomFilter == AxisDirections.MIDDLE || originalRoomFilter == AxisDirections.UP_LEFT || originalRoomFilter == AxisDirections.UP_RIGHT)
            {
                indexY = (int)currentRoom.coordinates.x;
                indexX = (int)(currentRoom.coordinates.y - currentRoom.roomSize.y);


                x = 0;
                y = 0;

                for (x = 0; x < currentRoom.roomSize.x; x++)
                {
                    if (generateData)
                    {
                        currentRoom.tilesDown.Add(mapCells[indexY + x, indexX]);
                    }
                    if (mapCells[indexY + x, indexX].myRoom == null && !currentRoom.occupiedDoorSpaces.Contains(AxisDirections.DOWN))
                    {
                        var t = myDescription.AvDownDoors;
                        if (currentRoom.flip)
                        {
                            t = PseudoSingleton<Helpers>.instance.GetRoomDescription(currentRoom).FlippedDownDoors();
                        }
                        // A cell qualifies by its position along the wall: slot 1 for the first
                        // cell, 3 for the last, 2 for any cell in between. On a 3-wide room whose
                        // down doors are [2], only the middle cell below qualifies.
                        if (((t.Contains(1) && x == 0) ||
                            (t.Contains(2) && x != 0 && x != currentRoom.roomSize.x - 1) ||
                            (t.Contains(3) && x == currentRoom.roomSize.x - 1)))
                        {
                            toReturn.Add(new Vector2(indexY + x, indexX));
                        }
                    }
                }
            }
            if (originalRoomFilter == AxisDirections.DOWN || originalRoomFilter == AxisDirections.MIDDLE || originalRoomFilter == AxisDirections.DOWN_LEFT || originalRoomFilter == AxisDirections.DOWN_RIGHT)
            {
                indexY = (int)currentRoom.coordinates.x;
                indexX = (int)currentRoom.coordinates.y + 1;
                x = 0;
                y = 0;

                for (x = 0; x < currentRoom.roomSize.x; x++)
                {
                    if (generateData)
                    {
                        currentRoom.tilesUp.Add(mapCells[indexY + x, indexX]);
                    }
                    if (mapCells[indexY + x, indexX].myRoom == null && !currentRoom.occupiedDoorSpaces.Contains(AxisDirections.UP))
                    {
                        var t = myDescription.AvUpDoors;
                        if (currentRoom.flip)
                        {
                            t = myDescription.FlippedUpDoors();
                        }
                        if (((t.Contains(1) && x == 0) ||
                            (t.Contains(2) && x != 0 && x != currentRoom.roomSize.x - 1) ||
                            (t.Contains(3) && x == currentRoom.roomSize.x - 1)))
                        {
                            toReturn.Add(new Vector2(indexY + x, indexX));
                        }
                    }
                }
            }
            // RIGHT scans the column left of the room and LEFT the column right of it, going down
            // from the anchor row.
            if (originalRoomFilter == AxisDirections.RIGHT || originalRoomFilter == AxisDirections.MIDDLE || originalRoomFilter == AxisDirections.UP_RIGHT || originalRoomFilter == AxisDirections.DOWN_RIGHT)
            {
                indexY = (int)currentRoom.coordinates.x - 1;
                indexX = (int)currentRoom.coordinates.y;
                x = 0;
                y = 0;

                for (y = 0; y < currentRoom.roomSize.y; y++)
                {
                    if (generateData)
                    {
                        currentRoom.tilesLeft.Add((mapCells[indexY, indexX - y]));
                    }
                    if (mapCells[indexY, indexX - y].myRoom == null && !currentRoom.occupiedDoorSpaces.Contains(AxisDirections.LEFT))
                    {
                        var t = myDescription.AvLeftDoors;
                        if (currentRoom.flip)
                        {
                            t = myDescription.FlippedLeftDoors();
                        }
                        if (((t.Contains(1) && y == 0) ||
                            (t.Contains(2) && y != 0 && y != currentRoom.roomSize.y - 1) ||
                            (t.Contains(3) && y == currentRoom.roomSize.y - 1)))
                        {
                            toReturn.Add(new Vector2(indexY, indexX - y));
                        }
                    }
                }
            }
            if (originalRoomFilter == AxisDirections.LEFT || originalRoomFilter == AxisDirections.MIDDLE || originalRoomFilter == AxisDirections.DOWN_LEFT || originalRoomFilter == AxisDirections.UP_LEFT)
            {
                indexY = (int)currentRoom.coordinates.x + (int)currentRoom.roomSize.x;
                indexX = (int)currentRoom.coordinates.y;
                x = 0;
                y = 0;

                for (y = 0; y < currentRoom.roomSize.y; y++)
                {
                    if (generateData)
                    {
                        currentRoom.tilesRight.Add(mapCells[indexY, indexX - y]);
                    }
                    if (mapCells[indexY, indexX - y].myRoom == null && !currentRoom.occupiedDoorSpaces.Contains(AxisDirections.RIGHT))
                    {
                        var t = myDescription.AvRightDoors;
                        if (currentRoom.flip)
                        {
                            t = myDescription.FlippedRightDoors();
                        }
                        if (((t.Contains(1) && y == 0) ||
                            (t.Contains(2) && y != 0 && y != currentRoom.roomSize.y - 1) ||
                            (t.Contains(3) && y == currentRoom.roomSize.y - 1)))
                        {
                            toReturn.Add(new Vector2(indexY, indexX - y));
                        }
                    }
                }
            }
            return toReturn;
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            Reload();
            return null;
        }
    }

    public void ShowAvailableTiles(List<Vector2> availableTiles, List<Vector2> nearDoorTiles = null)
    {
    }
    /// <summary>
    /// Converts cells to their coordinates and forwards them to the Vector2 overload.
    /// </summary>
    public void ShowAvailableTiles(List<Celula> availableTiles)
    {
        List<Vector2> lista = new List<Vector2>();
        foreach (var item in availableTiles)
        {
            lista.Add(item.coordinates);
        }
        ShowAvailableTiles(lista, null);
    }
    /// <summary>
    /// Exact component comparison. Tiles are whole-number grid coordinates, so no tolerance is
    /// needed.
    /// </summary>
    public bool Vector2ListContains(List<Vector2> list, Vector2 target)
    {
        foreach (var tile in list)
        {
            if (tile.x == target.x && tile.y == target.y)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Removes the first element equal to target and returns the same list instance. Returning
    /// right after Remove keeps the foreach from advancing over the modified list.
    /// </summary>
    public List<Vector2> Vector2ListRemove(List<Vector2> list, Vector2 target)
    {
        foreach (var tile in list)
        {
            if (System.Object.Equals(tile, target))
            {
                list.Remove(tile);
                return list;
            }
        }
        return list;
    }
    /// <summary>
    /// Any out-of-range write here, for example a margin past the matrix edge, is caught,
    /// restarts generation and is thrown again so the calling generation stops.
    /// </summary>
    public void ApplyRoomToMatrix(AlreadyPlacedRoom currentRoom)
    {
        try
        {
            // Claims every footprint cell for the room and takes it out of areaCells, so path
            // searches never route through rooms.
            MoveRoomTo(currentRoom, currentRoom.coordinates);
            int x = (int)currentRoom.coordinates.x;
            int y = (int)currentRoom.coordinates.y;
            Vector2 roomSize = currentRoom.roomSize;
            for (int i = 0; i < currentRoom.roomSize.y; i++)
            {
                for (int j = 0; j < currentRoom.roomSize.x; j++)
                {
                    mapCells[x + j, y - i].myRoom = currentRoom;
                    areaCells.Remove(mapCells[x + j, y - i]);
                }
            }
            if (currentRoom.areaConnections != null && currentRoom.areaConnections.Length > 0)
            {
                foreach (var areacon in currentRoom.areaConnections)
                {
                    if (areacon.direction == AxisDirections.UP)
                    {
                        InsertTileAtMatrix(x, y + 1, currentRoom);
                        InsertTileAtMatrix(x, y + 2, currentRoom);
                        InsertTileAtMatrix(x, y + 3, currentRoom);
                        InsertTileAtMatrix(x + 1, y + 3, currentRoom);
                        InsertTileAtMatrix(x - 1, y + 3, currentRoom);
                        InsertTileAtMatrix(x + 2, y + 3, currentRoom);
                        InsertTileAtMatrix(x - 2, y + 3, currentRoom);
                        InsertTileAtMatrix(x, y + 4, currentRoom);
                        InsertTileAtMatrix(x + 1, y + 4, currentRoom);
                        InsertTileAtMatrix(x - 1, y + 4, currentRoom);
                        InsertTileAtMatrix(x + 2, y + 4, currentRoom);
                        InsertTileAtMatrix(x - 2, y + 4, currentRoom);
                    }
                    if (areacon.direction == AxisDirections.DOWN)
                    {
                        InsertTileAtMatrix(x, y - (int)roomSize.y, currentRoom);
                        InsertTileAtMatrix(x, y - (int)roomSize.y - 1, currentRoom);
                        InsertTileAtMatrix(x, y - (int)roomSize.y - 2, currentRoom);
                        InsertTileAtMatrix(x + 1, y - (int)roomSize.y - 2, currentRoom);
                        InsertTileAtMatrix(x - 1, y - (int)roomSize.y - 2, currentRoom);
                        InsertTileAtMatrix(x + 2, y - (int)roomSize.y - 2, currentRoom);
                        InsertTileAtMatrix(x - 2, y - (int)roomSize.y - 2, currentRoom);
                    }
                    if (areacon.direction == AxisDirections.RIGHT)
                    {
                        InsertTileAtMatrix(x + (int)roomSize.x, y, currentRoom);
                        InsertTileAtMatrix(x + (int)roomSize.x + 1, y, currentRoom);
                        InsertTileAtMatrix(x + (int)roomSize.x + 2, y, currentRoom);
                        InsertTileAtMatrix(x + (int)roomSize.x + 3, y, currentRoom);
                        InsertTileAtMatrix(x + (int)roomSize.x + 4, y, currentRoom);
                        InsertTileAtMatrix(x + (int)roomSize.x + 5, y, currentRoom);
                        InsertTileAtMatrix(x + (int)roomSize.x + 6, y, currentRoom);
                    }
                    if (areacon.direction == AxisDirections.LEFT)
                    {
                        InsertTileAtMatrix(x - 1, y, currentRoom);
                        InsertTileAtMatrix(x - 2, y, currentRoom);
                        InsertTileAtMatrix(x - 3, y, currentRoom);
                        InsertTileAtMatrix(x - 4, y, currentRoom);
                        InsertTileAtMatrix(x - 5, y, currentRoom);
                        InsertTileAtMatrix(x - 6, y, currentRoom);
                        InsertTileAtMatrix(x - 7, y, currentRoom);
                    }
                }
            }
            else
            {
                // Rooms without area connections add the free cells of a two-cell margin to
                // areaCells. For a 2×1 room at (10, 20), that is columns 8 to 13 and rows 22 down
                // to 18, minus occupied cells.
                for (int i = -2; i < currentRoom.roomSize.y + 2; i++)
                {
                    for (int j = -2; j < currentRoom.roomSize.x + 2; j++)
                    {
                        if (mapCells[x + j, y - i].myRoom == null)
                        {
                            if (!areaCells.Contains(mapCells[x + j, y - i]))
                            {
                                areaCells.Add(mapCells[x + j, y - i]);
                            }
                        }
                    }
                }
            }
            ShowAvailableTiles(areaCells);
            ShowMatrix();
        }
        catch (System.Exception)
        {
            Reload();
            throw;
        }
    }
    /// <summary>
    /// Only out-of-range indexing is turned into false, which covers negative indices as well. Any
    /// other exception from PossibleRoomSpace propagates.
    /// </summary>
    private bool RoomSpaceInsideMatrix(Vector2 roomSize, Vector2 roomPosition, AreaConnection[] areaConnection)
    {
        try
        {
            return PossibleRoomSpace(roomSize, roomPosition, areaConnection);
        }
        catch (System.IndexOutOfRangeException)
        {
            return false;
        }
    }
    /// <summary>
    /// Claims a single cell for the room and removes it from the free-cell list. There is no bounds
    /// check, so an out-of-range cell throws to the caller.
    /// </summary>
    public void InsertTileAtMatrix(int x, int y, AlreadyPlacedRoom currentRoom)
    {
        mapCells[x, y].myRoom = currentRoom;
        areaCells.Remove(mapCells[x, y]);
    }
    public void ShowMatrix()
    {
    }
    public void ShowRoom(AlreadyPlacedRoom currentRoom)
    {
    }
    public void ShowDoor(AlreadyPlacedRoom room, MapRoomDoor door)
    {
    }
    public void MoveRoomTo(AlreadyPlacedRoom currentRoom, Vector2 desiredShowPosition)
    {
    }
    /// <summary>
    /// Best-first search over free cells: it repeatedly expands the queued cell with the lowest
    /// overallDistance, meaning steps taken plus DistanceTo the target. It then follows
    /// previousVertex links back from the target. The path returned runs from posInicial to
    /// posFinal, both included.
    /// </summary>
    public List<Celula> EncontrarCaminho(Celula posInicial, Celula posFinal)
    {
        // Neighbour lists are built once per cell and cached on it. They hold the four orthogonal
        // cells that were free at build time, and cells on the grid border get none. New cells
        // from GenerateCellMap start without lists on each run.
        foreach (Celula celula in areaCells)
        {
            if (celula.celulasVizinhas == null)
            {
                List<Celula> celulasVizinhas = new List<Celula>();
                if (celula.coordinates.x != 0 && celula.coordinates.y != 0 && celula.coordinates.x != matrixSize - 1 && celula.coordinates.y != matrixSize - 1)
                {
                    celulasVizinhas.Add(mapCells[(int)celula.coordinates.x - 1, (int)celula.coordinates.y]);
                    celulasVizinhas.Add(mapCells[(int)celula.coordinates.x + 1, (int)celula.coordinates.y]);
                    celulasVizinhas.Add(mapCells[(int)celula.coordinates.x, (int)celula.coordinates.y + 1]);
                    celulasVizinhas.Add(mapCells[(int)celula.coordinates.x, (int)celula.coordinates.y - 1]);
                }
                celula.celulasVizinhas = new List<Celula>();
                foreach (Celula item in celulasVizinhas)
                {
                    if (item.myRoom == null)
                    {
                        celula.celulasVizinhas.Add(item);
                    }
                }
            }
        }

        List<Celula> visited = new List<Celula>();
        List<Celula> posNextsToVistit = new List<Celula>();

        Celula currentVertex = posInicial;

        // Same cell gives a one-cell path; directly adjacent cells give a two-cell path without
        // running the search.
        if (posInicial == posFinal)
        {
            List<Celula> tr = new List<Celula>();
            tr.Add(posInicial);
            return tr;
        }
        if (posInicial.celulasVizinhas.Contains(posFinal))
        {
            List<Celula> tr = new List<Celula>();
            tr.Add(posInicial);
            tr.Add(posFinal);
            return tr;
        }
        currentVertex.distanceToTarget = currentVertex.DistanceTo(posFinal);
        currentVertex.overallDistance = currentVertex.distanceToTarget;
        visited.Add(posInicial);

        int fc = 0;
        // At most 100 expansions are made. If the queue runs empty first, vertice is null and the
        // next iteration throws; callers catch that and reload.
        while (!visited.Contains(posFinal) && fc < 100)
        {
            fc++;
            //Pegar custo "currentVertex" pra chegar até o destino pelo caminho que ele veio usando Heuristica:
            //F(n) = G(n) + H(n) (onde (n) é o nó que estamos) , sendo G(n) a distancia do nó até o starting node ,sendo H(n) a distancia do nó até o target node (onde não consideramos obstáculos).
            //então adicionar vizinho imediatos do vértice mais próximo do objetivo na lista para visitar:
            foreach (Celula cel in currentVertex.celulasVizinhas)
            {
                // A cached neighbour may have been claimed by a room since its list was built.
                // Requiring membership in areaCells skips such cells.
                if (areaCells.Contains(cel))
                {
                    if (!visited.Contains(cel))
                    {

                        // A cell already queued is re-parented only when the route through the
                        // current cell is shorter than the one it already has.
                        if (!posNextsToVistit.Contains(cel) || cel.distanceToBeginning > currentVertex.distanceToBeginning + 1)
                        {
                            if (!posNextsToVistit.Contains(cel))
                            {
                                posNextsToVistit.Add(cel);
                            }
                            cel.previousVertex = currentVertex;
                            cel.distanceToTarget = cel.DistanceTo(posFinal);
                            cel.distanceToBeginning = currentVertex.distanceToBeginning + 1;
                            cel.overallDistance = cel.distanceToBeginning + cel.distanceToTarget;
                        }
                    }
                }
            }
            Celula vertice = null;
            //Pegar o vértice mais próximo do objetivo:
            foreach (Celula celule in posNextsToVistit)
            {
                if (vertice == null || celule.overallDistance < vertice.overallDistance)
                {
                    vertice = celule;
                }
            }
            posNextsToVistit.Remove(vertice);


            if (!visited.Contains(vertice))
            {
                visited.Add(vertice);
            }

            currentVertex = vertice;
        }

        fc = 0;

        List<Celula> tracedPath = new List<Celula>();
        tracedPath.Add(posFinal);

        currentVertex = posFinal;
        // Walks back from the target for at most 100 steps, then reverses the list so it starts at
        // posInicial.
        while (!tracedPath.Contains(posInicial) && fc < 100)
        {
            fc++;
            tracedPath.Add(currentVertex.previousVertex);
            currentVertex = currentVertex.previousVertex;
        }
        tracedPath.Reverse();
        foreach (var item in tracedPath)
        {
            AnimatePath(item);
        }
        return tracedPath;
    }
    public void AnimatePath(Celula target)
    {
    }
}
