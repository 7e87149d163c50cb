/*
 * Drives the teleporter at the end of a dungeon-raid or boss-rush room. It decides which
 * destinations to offer, spawns them through the base spawner, and on use maps the chosen name to
 * a scene. It then updates the run counters in player data and loads that scene after a
 * transition. OnEnable builds the option list: two random unvisited areas or the final boss in
 * area-exit rooms, or a single NextRoom in boss rush. ActivateRewards adds shop and boss options
 * before SpawnItems. The Get* methods return a scene and also advance currentDungeonRoom,
 * currentDungeonArea and the visited flags that GenerateNextTwoAreas and GetNextRoom read later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DungeonTeleportController : DungeonItemSpawner
{
    /// <summary>
    /// Destinations offered by this teleporter; overwritten in OnEnable for area-exit rooms and in
    /// boss rush, otherwise used as set on the object.
    /// </summary>
    public List<string> nextTeleports;
    /// <summary>
    /// Set by Teleported and not cleared in this class, so once a teleport starts, any later enable
    /// skips offering the rewards again.
    /// </summary>
    bool duringTeleport;
    /// <summary>
    /// True when this teleporter leads out of the current area; it stops ActivateRewards from
    /// adding the per-area shop and boss-room options.
    /// </summary>
    bool nextAreaTeleport;

    public void OnEnable()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
        {
            // Area exits are boss rooms plus two named scenes; other dungeon rooms keep the list
            // set on the object.
            if (PseudoSingleton<Helpers>.instance.IsDungeonBossRoom(SceneManager.GetActiveScene().name) || 
                SceneManager.GetActiveScene().name == "DungeonRaidIntroRoom" || 
                SceneManager.GetActiveScene().name == "IndustriesCrashSiteBossRush")
            {
                nextAreaTeleport = true;
                nextTeleports = GenerateNextTwoAreas();
            }
        }
        // Boss rush always offers one NextRoom option, and ActivateRewards adds a Shop beside it.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            nextAreaTeleport = true;
            nextTeleports = new List<string>();
            nextTeleports.Add("NextRoom");
        }
        // Teleported sets this flag and then reactivates the object, which runs OnEnable again;
        // returning here keeps the prompt hidden and avoids spawning the options a second time.
        if (duringTeleport)
        {
            inGameText.gameObject.SetActive(false);
            return;
        }
        inGameText.text = TranslationSystem.FindTerm("Terms", "SelectTeleport");
        // Turning the text off before turning it on restarts it even if it was already active, so
        // its enable behaviour replays.
        inGameText.gameObject.SetActive(false);
        inGameText.gameObject.SetActive(true);
        ActivateRewards(nextTeleports);
    }

    /// <summary>
    /// Returns FinalBoss alone once currentDungeonArea reaches areasUntilBoss. Otherwise it returns
    /// two names drawn from the areas that have no VisitedArea flag, with Sewers excluded when
    /// leaving the intro room. It needs at least one valid area, because an empty list makes the
    /// indexing below go out of range.
    /// </summary>
    public List<string> GenerateNextTwoAreas()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonArea >= PseudoSingleton<Lists>.instance.dungeonAreaDatabase.areasUntilBoss)
        {
            List<string> finalBossRoom = new List<string>();
            finalBossRoom.Add("FinalBoss");
            return finalBossRoom;
        }
        List<string> validAreaNames = new List<string>();
        foreach (DungeonAreaObject myArea in PseudoSingleton<Lists>.instance.dungeonAreaDatabase.areaList)
        {
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VisitedArea" + myArea.areaName))
            {
                validAreaNames.Add(myArea.areaName);
            }
        }
        if (SceneManager.GetActiveScene().name == "DungeonRaidIntroRoom")
        {
            if (validAreaNames.Contains("Sewers"))
            {
                validAreaNames.Remove("Sewers");
            }
        }

        // The integer Random.Range excludes its upper bound, so both values are valid indices,
        // e.g. 0 to 2 for three areas.
        int myRandomValue1 = UnityEngine.Random.Range(0, validAreaNames.Count);
        int myRandomValue2 = UnityEngine.Random.Range(0, validAreaNames.Count);

        int safety = 0;

        // Rerolls the second pick until it differs. With only one valid area the values stay
        // equal, and after 100 tries the same area is offered twice instead of looping forever.
        while (myRandomValue1 == myRandomValue2 && safety < 100)
        {
            myRandomValue2 = UnityEngine.Random.Range(0, validAreaNames.Count);
            safety++;
        }

        List<string> finalList = new List<string>();
        finalList.Add(validAreaNames[myRandomValue1]);
        finalList.Add(validAreaNames[myRandomValue2]);

        return finalList;
    }

    /// <summary>
    /// Works on the caller's list: the Shop additions change nextTeleports itself, while the
    /// BossRoom case replaces only the local reference.
    /// </summary>
    public void ActivateRewards(List<string> rewards)
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            rewards.Add("Shop");
        }
        
        if (!nextAreaTeleport)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
            {
                // The per-area SpawnedShop flag limits a dungeon run to at most one shop per area.
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName + "SpawnedShop"))
                {
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom < PseudoSingleton<Lists>.instance.dungeonAreaDatabase.maxRoomsPerArea)
                    {
                        // One-in-three chance in each room before the last; the flag is written at
                        // once, so later rooms in this area skip the roll.
                        if (UnityEngine.Random.Range(0, 3) == 0)
                        {
                            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName + "SpawnedShop");
                            rewards.Add("Shop");
                        }
                    }
                    // Guarantees the shop: with maxRoomsPerArea 5, room 4 offers it if rooms 1 to
                    // 3 all missed their roll.
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom == PseudoSingleton<Lists>.instance.dungeonAreaDatabase.maxRoomsPerArea - 1 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName + "SpawnedShop"))
                    {
                        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName + "SpawnedShop");
                        rewards.Add("Shop");
                    }
                }
                // Once the room count reaches maxRoomsPerArea, all other options are dropped and
                // only the boss room is offered; neither shop check above can pass at this count.
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom >= PseudoSingleton<Lists>.instance.dungeonAreaDatabase.maxRoomsPerArea)
                {
                    rewards = new List<string>();
                    rewards.Add("BossRoom");
                }
            }
            
        }


        SpawnItems(rewards, true);
    }

    /// <summary>
    /// Maps the used option's name to a scene; any name not matched below is treated as an area
    /// name.
    /// </summary>
    public override void Teleported(string teleportName)
    {
        duringTeleport = true;

        // Unity cannot start a coroutine on an inactive object, so the teleporter is reactivated
        // before TeleportCoroutine starts.
        if(!this.gameObject.activeInHierarchy)
        {            
            this.gameObject.SetActive(true);
        }
        string nextSceneName = "";

        if (teleportName == "NextRoom")
        {
            nextSceneName = GetNextRoom();
        }
        else if (teleportName == "FinalBoss")
        {
            nextSceneName = GetFinalBossRoom();
        }
        else if (teleportName == "BossRoom")
        {
            nextSceneName = GetBossRoom();
        }
        else if (teleportName == "Shop")
        {
            nextSceneName = GetShopRoom();
        }
        else if (teleportName == "ExtraChallange")
        {
            nextSceneName = GetExtraChallangeRoom();
        }
        else
        {
            nextSceneName = GetNextAreaRoom(teleportName);
        }
        StartCoroutine(TeleportCoroutine(nextSceneName));
    }

    /// <summary>
    /// Plays the teleport sound and starts the screen transition. It then waits one second so the
    /// transition can cover the screen before memory is cleaned, pools are reset and the scene is
    /// loaded.
    /// </summary>
    IEnumerator TeleportCoroutine(string nextSceneName)
    {
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dungeonRaidTeleport);
        StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));
        yield return gameTime.IndependentWaitSeconds(1);
        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
        LevelController.playerInteractedWithScene = false;
        PseudoSingleton<PopupManager>.instance.DisableInGameTexts();
        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
        if(ObjectPoolManager.instance != null)
        {
            ObjectPoolManager.instance.ResetPools();
        }

        SceneManager.LoadScene(nextSceneName);
    }

    /// <summary>
    /// In a dungeon run, entering an area marks it visited, resets currentDungeonRoom to 1 and
    /// increments currentDungeonArea toward areasUntilBoss. It then returns a random scene from
    /// that area; an unknown name changes nothing and returns an empty string.
    /// </summary>
    public string GetNextAreaRoom(string nextArea)
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            return "BossRushHub";
        }
        foreach (DungeonAreaObject myArea in PseudoSingleton<Lists>.instance.dungeonAreaDatabase.areaList)
        {
            if (myArea.areaName == nextArea)
            {
                if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VisitedArea" + myArea.areaName))
                {
                    PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("VisitedArea" + myArea.areaName);
                }
                PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom = 1;
                PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonArea++;

                PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName = nextArea;

                return myArea.sceneNames[Random.Range(0, myArea.sceneNames.Count)];
            }
        }

        return "";
    }

    /// <summary>
    /// Starts the final leg like a new area: the room counter goes back to 1 and the area count
    /// advances.
    /// </summary>
    public string GetFinalBossRoom()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom = 1;
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonArea++;

        return "FinalBoss2Room";
    }

    /// <summary>
    /// Looks up the current area's challenge scene without touching the room or area counters;
    /// returns an empty string if the area name matches nothing.
    /// </summary>
    public string GetExtraChallangeRoom()
    {
        foreach (DungeonAreaObject myArea in PseudoSingleton<Lists>.instance.dungeonAreaDatabase.areaList)
        {
            if (myArea.areaName == PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName)
            {
                return myArea.challangeRoom;
            }
        }

        return "";
    }

    /// <summary>
    /// The room counter advances before the lookup, so it rises even if no area matches and an
    /// empty name is returned.
    /// </summary>
    public string GetBossRoom()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom++;

        foreach (DungeonAreaObject myArea in PseudoSingleton<Lists>.instance.dungeonAreaDatabase.areaList)
        {
            if (myArea.areaName == PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName)
            {
                return myArea.bossScene;
            }
        }

        return "";
    }

    public string GetShopRoom()
    {
        return "DungeonRaidShop";
    }

    /// <summary>
    /// Offers the current area's scenes that have no VisitedRoom flag. When every scene is flagged,
    /// one random scene of the area is used again so the run can continue.
    /// </summary>
    public string GetNextRoom()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            return "BossRushHub";
        }
        List<string> availableRooms = new List<string>();
        foreach (DungeonAreaObject myArea in PseudoSingleton<Lists>.instance.dungeonAreaDatabase.areaList)
        {
            if (myArea.areaName == PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonAreaName)
            {
                foreach (string myString in myArea.sceneNames)
                {
                    if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VisitedRoom" + myString))
                    {
                        availableRooms.Add(myString);
                    }
                }
                if(availableRooms.Count == 0)
                {
                    Debug.Log("empty available rooms, add anything");
                    availableRooms.Add(myArea.sceneNames[Random.Range(0, myArea.sceneNames.Count)]);
                }
            }
        }

        // The room counter advances only when a scene is returned; an unknown current area yields
        // an empty string and leaves the counter unchanged.
        if (availableRooms.Count > 0)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom++;
            return availableRooms[Random.Range(0, availableRooms.Count)];
        }

        return "";
    }
}
