/*
 * Chooses and starts one puzzle variant among the room's child containers, records the choice and
 * reports completion. Start begins polling for dead enemies and runs ActivateCorrectPuzzle. A
 * choice stored for the room index is reused; otherwise candidates are filtered by type and level,
 * then by unseen names, and picked with the room seed. The chosen container spawns a key or cog at
 * the reward point farthest from the active doors. Kill rooms finish when every enemy is dead,
 * other rooms through EveryBulbLit or EveryPlatformEnergized.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoomPuzzleContainer : MonoBehaviour {
    public string myPuzzleType = "Kill";
    public int puzzleLevel = 1;
    public Transform rewardLocationsParent;

    public void OnDisable() {
    }

    /// <summary>
    /// Activates this container and, after a 0.25-second game-time delay, spawns the reward item
    /// and its barrier.
    /// </summary>
    public void ActivatePuzzle(RoomReward reward) {
        gameObject.SetActive(true);
        StartCoroutine("DelayedRewardSpawn", reward);
    }

    IEnumerator DelayedRewardSpawn(RoomReward reward) {
        yield return gameTime.WaitForSeconds(0.25f);
        // Only Cogs or Key create an item, and a barrier is only set up when an item was created.
        if(reward != RoomReward.None && reward != RoomReward.UnlockDoors) {
            GameObject newObject = null;
            Vector3 spawnpoint = GetFarthestRewardLocation(rewardLocationsParent);
            if(reward == RoomReward.Cogs) {
                newObject = Instantiate(PseudoSingleton<RoomPuzzleController>.instance.cogPrefab, spawnpoint, Quaternion.Euler(Vector3.zero));
            }
            if(reward == RoomReward.Key) {
                newObject = Instantiate(PseudoSingleton<RoomPuzzleController>.instance.keyPrefab, spawnpoint, Quaternion.Euler(Vector3.zero));
            }

            if(newObject != null) {
                GameObject barrier = Instantiate(PseudoSingleton<RoomPuzzleController>.instance.barrierPrefab, spawnpoint, Quaternion.Euler(Vector3.zero));
                barrier.GetComponent<ItemBarrier>().myItem = newObject.GetComponent<UniqueCollectable>();
            }
        }
    }

    /// <summary>
    /// Scores each child point by the sum of its distances to the active door triggers and keeps
    /// the highest, with ties going to the earlier child. Sums 12 and 18 pick the second; with no
    /// active doors the first child wins.
    /// </summary>
    public Vector3 GetFarthestRewardLocation(Transform rewardsParent) {
        if(rewardsParent.transform.childCount == 0) {
            return rewardsParent.transform.position;
        }

        if(rewardsParent.transform.childCount == 1) {
            return rewardsParent.transform.GetChild(0).transform.position;
        }

        FarthestDistanceFromEntrances bestPoint = null;
        for(int i = 0; i < rewardsParent.childCount; i++) {
            float distances = 0f;
            Transform targetPoint = rewardsParent.GetChild(i);
            if(DungeonRoomController.instance.upDoorTrigger != null && DungeonRoomController.instance.upDoorTrigger.gameObject.activeInHierarchy) {
                distances += Vector3.Distance(targetPoint.position, DungeonRoomController.instance.upDoorTrigger.position);
            }
            if(DungeonRoomController.instance.downDoorTrigger != null && DungeonRoomController.instance.downDoorTrigger.gameObject.activeInHierarchy) {
                distances += Vector3.Distance(targetPoint.position, DungeonRoomController.instance.downDoorTrigger.position);
            }
            if(DungeonRoomController.instance.rightDoorTrigger != null && DungeonRoomController.instance.rightDoorTrigger.gameObject.activeInHierarchy) {
                distances += Vector3.Distance(targetPoint.position, DungeonRoomController.instance.rightDoorTrigger.position);
            }
            if(DungeonRoomController.instance.leftDoorTrigger != null && DungeonRoomController.instance.leftDoorTrigger.gameObject.activeInHierarchy) {
                distances += Vector3.Distance(targetPoint.position, DungeonRoomController.instance.leftDoorTrigger.position);
            }

            if(bestPoint == null || distances > bestPoint.distance) {
                bestPoint = new FarthestDistanceFromEntrances(targetPoint, distances);
            }
        }
        if(bestPoint.point.gameObject.GetComponent<ForceObjectDeactivation>() != null) {
            bestPoint.point.gameObject.SetActive(true);
            bestPoint.point.gameObject.GetComponent<ForceObjectDeactivation>().enabled = true;
        }
        return bestPoint.point.position;
    }
}

/// <summary>
/// Pairs a candidate point with its distance sum during the search.
/// </summary>
public class FarthestDistanceFromEntrances {
    public Transform point;
    public float distance;

    public FarthestDistanceFromEntrances(Transform newPoint, float newDistance) {
        distance = newDistance;
        point = newPoint;
    }
}

public class RoomPuzzleController : PseudoSingleton<RoomPuzzleController> {
    public string roomPuzzleType;
    public RoomReward reward;
    public GameObject barrierPrefab;
    public GameObject keyPrefab;
    public GameObject cogPrefab;

    public delegate void PuzzleSolvedDelegate();
    /// <summary>
    /// Invoked when the puzzle is solved; left null, the solve methods skip it.
    /// </summary>
    public PuzzleSolvedDelegate puzzleSolvedDelegate;
    /// <summary>
    /// Save-slot key built by GetDataName.
    /// </summary>
    public string dataName;

    public void Start() {
        StartCoroutine("RoomEnemiesCheck");
        ActivateCorrectPuzzle();
    }

    /// <summary>
    /// Closes the doors only while this room is not registered as solved.
    /// </summary>
    public void CloseAllDoorsExceptThePlayerOne() {
        if(!ObjectRegistred()) {
            BarrierDoor.CloseAllDoorsExceptThePlayerOne();
        }
    }

    public void ActivateCorrectPuzzle() {
        RoomPuzzleContainer targetPuzzle = null;

        // The reward comes from the player's room only when it has a name; otherwise the inspector
        // value stays.
        if(DungeonMapLoader.instance != null && DungeonMapLoader.instance.playerRoom != null && !string.IsNullOrEmpty(DungeonMapLoader.instance.playerRoom.roomName)) {
            reward = DungeonMapLoader.instance.playerRoom.roomReward;
        }

        // Any exception in the stored-choice lookup, such as a missing loader or room, is
        // swallowed and selection falls through to the filtered search.
        try {
            int currentRoomIndex = DungeonMapLoader.instance.playerRoom.index;
            if(Helpers.instance.GetGeneratedArea(DungeonMapLoader.instance.playerRoom.myRoomDescription.areaName).ChosenAPuzzleForRoom(currentRoomIndex)) {
                string puzzleName = Helpers.instance.GetGeneratedArea(DungeonMapLoader.instance.playerRoom.myRoomDescription.areaName).GetPuzzleForRoom(currentRoomIndex).puzzleName;
                for(int i = 0; i < transform.childCount; i++) {
                    RoomPuzzleContainer checkedPuzzle = transform.GetChild(i).GetComponent<RoomPuzzleContainer>();
                    if(checkedPuzzle != null && checkedPuzzle.gameObject.name == puzzleName) {
                        checkedPuzzle.ActivatePuzzle(reward);
                        return;
                    }
                }
            } else {
                // With no stored choice, roomPuzzleType becomes the least seen type among the
                // children. A stored name that matches no child also falls through.
                GetLeastUsedPuzzle();
            }
        } catch(System.Exception) {
        }


        List<RoomPuzzleContainer> possiblePuzzles = new List<RoomPuzzleContainer>();
        for(int i = 0; i < transform.childCount; i++) {
            RoomPuzzleContainer possiblePuzzle = transform.GetChild(i).GetComponent<RoomPuzzleContainer>();
            // First pass: the room's type at the level that type's counter expects next.
            if(possiblePuzzle != null && possiblePuzzle.myPuzzleType == roomPuzzleType && possiblePuzzle.puzzleLevel == GetSeenPuzzleData(roomPuzzleType).currentLevel) {
                possiblePuzzles.Add(possiblePuzzle);
            }
        }

        if(possiblePuzzles.Count == 0) {
            // Second pass: the room's type, any level, with a name not used before.
            for(int i = 0; i < transform.childCount; i++) {
                RoomPuzzleContainer possiblePuzzle = transform.GetChild(i).GetComponent<RoomPuzzleContainer>();
                if(possiblePuzzle != null && possiblePuzzle.myPuzzleType == roomPuzzleType && !GetSeenPuzzleData(possiblePuzzle.myPuzzleType).seenPuzzleNames.Contains(possiblePuzzle.gameObject.name)) {
                    possiblePuzzles.Add(possiblePuzzle);
                }
            }
        }

        if(possiblePuzzles.Count == 0) {
            // Last pass: any type with an unused name.
            for(int i = 0; i < transform.childCount; i++) {
                RoomPuzzleContainer possiblePuzzle = transform.GetChild(i).GetComponent<RoomPuzzleContainer>();
                if(possiblePuzzle != null && !GetSeenPuzzleData(possiblePuzzle.myPuzzleType).seenPuzzleNames.Contains(possiblePuzzle.gameObject.name)) {
                    possiblePuzzles.Add(possiblePuzzle);
                }
            }
        }

        targetPuzzle = null;
        if(possiblePuzzles.Count > 0) {
            // Mathf.Repeat wraps the seed into the candidate count, so seed 7 with 3 candidates
            // picks index 1 and seed -1 picks index 2.
            int seedToGet = (int)Mathf.Repeat(PseudoSingleton<DungeonRoomController>.instance.roomSeed, Mathf.Clamp(possiblePuzzles.Count, 1, 99999));
            targetPuzzle = possiblePuzzles[seedToGet];
            roomPuzzleType = targetPuzzle.myPuzzleType;
            targetPuzzle.ActivatePuzzle(reward);
            // Stored in the generated area so a later visit to this room index reuses the same
            // container.
            Helpers.instance.GetGeneratedArea(DungeonMapLoader.instance.playerRoom.myRoomDescription.areaName).chosenPuzzles.Add(new ChosenPuzzleForRoom(DungeonMapLoader.instance.playerRoom.index, roomPuzzleType, targetPuzzle.gameObject.name));

            // The counter moves to the next level, so the first pass in a later room looks for a
            // harder variant of this type.
            GetSeenPuzzleData(roomPuzzleType).currentLevel += 1;
            GetSeenPuzzleData(roomPuzzleType).timesSeen += 1;
            GetSeenPuzzleData(roomPuzzleType).seenPuzzleNames.Add(targetPuzzle.gameObject.name);
        }
    }

    /// <summary>
    /// Makes sure each child type has a counter, then picks the counter with the fewest views among
    /// those types; ties go to the earlier counter in the list.
    /// </summary>
    public void GetLeastUsedPuzzle() {
        PlayerData currentData = Helpers.instance.GetPlayerData();
        // Cache all the puzzles
        List<string> possiblePuzzles = new List<string>();
        for(int i = 0; i < transform.childCount; i++) {
            RoomPuzzleContainer possiblePuzzle = transform.GetChild(i).GetComponent<RoomPuzzleContainer>();
            if(possiblePuzzle != null) {
                if(!PuzzleTypeDataExists(possiblePuzzle.myPuzzleType)) {
                    CreatePuzzleTypeData(possiblePuzzle.myPuzzleType);
                }
                possiblePuzzles.Add(possiblePuzzle.myPuzzleType);
            }
        }

        // Then check the used puzzles and take the least used one. (If there was a non used one it will also be picked)
        SeenPuzzleCounter leastUsedPuzzle = null;
        foreach(SeenPuzzleCounter seenPuzzle in currentData.seenPuzzles) {
            if(leastUsedPuzzle == null || seenPuzzle.timesSeen < leastUsedPuzzle.timesSeen) {
                if(possiblePuzzles.Contains(seenPuzzle.puzzleType)) {
                    leastUsedPuzzle = seenPuzzle;
                }
            }
        }

        roomPuzzleType = leastUsedPuzzle.puzzleType;
    }

    public bool PuzzleTypeDataExists(string targetType) {
        PlayerData currentData = Helpers.instance.GetPlayerData();
        // Creates the list lazily, so CreatePuzzleTypeData and GetSeenPuzzleData can add to it and
        // loop over it after this call.
        if(currentData.seenPuzzles == null) {
            currentData.seenPuzzles = new List<SeenPuzzleCounter>();
        }
        foreach(SeenPuzzleCounter data in currentData.seenPuzzles) {
            if(data.puzzleType == targetType) {
                return true;
            }
        }
        return false;
    }

    public void CreatePuzzleTypeData(string targetType) {
        Helpers.instance.GetPlayerData().seenPuzzles.Add(new SeenPuzzleCounter(targetType));        
    }

    /// <summary>
    /// Returns null when no counter of that type exists.
    /// </summary>
    public SeenPuzzleCounter GetSeenPuzzleData(string targetType) {
        foreach(SeenPuzzleCounter data in Helpers.instance.GetPlayerData().seenPuzzles) {
            if(data.puzzleType == targetType) {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Polls every 0.4 seconds of scaled time; an enemy counts only when dead and inactive, and an
    /// empty list ends after the first wait.
    /// </summary>
    public IEnumerator RoomEnemiesCheck() {
        bool allDead;
        do {
            yield return new WaitForSeconds(0.4f);
            allDead = true;
            foreach(EnemyController target in LevelController.instance.roomEnemyList) {
                if(!target.dead || target.gameObject.activeInHierarchy) {
                    allDead = false;
                }
            }
        } while(!allDead);
        EveryEnemyDead();
    }

    public void EveryEnemyDead() {
        if(roomPuzzleType == "Kill") {    // The skulls decided we can dish out rewards now
            if(puzzleSolvedDelegate != null)
                puzzleSolvedDelegate(); // Skulls
            if(reward == RoomReward.UnlockDoors) {
                BarrierDoor.OpenAllDoors();
            }
        }
    }

    /// <summary>
    /// Like EveryPlatformEnergized, also saves the room as solved, which the Kill path does not do.
    /// </summary>
    public void EveryBulbLit() {
        if(puzzleSolvedDelegate != null)
            puzzleSolvedDelegate(); // Skulls
        if(reward == RoomReward.UnlockDoors) {
            BarrierDoor.OpenAllDoors();
        }
        RegisterObject();
    }

    public void EveryPlatformEnergized() {
        if(puzzleSolvedDelegate != null)
            puzzleSolvedDelegate(); // Skulls
        if(reward == RoomReward.UnlockDoors) {
            BarrierDoor.OpenAllDoors();
        }
        RegisterObject();
    }

    /// <summary>
    /// Starts from the object name and, when a loader and player room exist, extends it with the
    /// area name and room index, so each room gets its own entry.
    /// </summary>
    public virtual void GetDataName() {
        dataName = gameObject.name;
        if(DungeonMapLoader.instance != null && DungeonMapLoader.instance.playerRoom != null) {
            dataName += gameObject.name + DungeonMapLoader.instance.areaName + DungeonMapLoader.instance.playerRoom.index.ToString();
        }
    }

    public bool ObjectRegistred() {
        GetDataName();
        return GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Contains(dataName);
    }

    /// <summary>
    /// Adds the key on each call; ObjectRegistred only tests whether it is present.
    /// </summary>
    public void RegisterObject() {
        GetDataName();
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Add(dataName);
    }
}

/// <summary>
/// Per-type counter stored in player data: times seen, the next level to offer (starting at 1), and
/// names already used.
/// </summary>
[System.Serializable]
public class SeenPuzzleCounter {
    public string puzzleType;
    public int timesSeen;
    public int currentLevel;
    public List<string> seenPuzzleNames;

    public SeenPuzzleCounter(string newType) {
        puzzleType = newType;
        timesSeen = 0;
        currentLevel = 1;
        seenPuzzleNames = new List<string>();
    }
}
