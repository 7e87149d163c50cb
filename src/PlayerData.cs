/*
 * Serializable root of one save. It holds stats, play time, equipment, generated dungeon areas,
 * visited rooms, items, quests, NPCs, chips, dogs, checkpoints, pins, per-player buffs, assists,
 * dungeon progress and counters. Lists with an initializer start empty; the others stay null until
 * assigned. RecordList.GenerateRecordData copies the name, time, deaths and modes from it, and
 * GameplayTime.AddInGameSeconds reads timeOfDayPasses.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public List<PlayerEquipData> playersEquipData = new List<PlayerEquipData>();
    public string playerName;
    public PlayerStats currentStats;
    public GameplayTime currentGameplayTime;
    public bool timeOfDayPasses;
    public List<EquipmentData> currentWeapons;
    public List<EquipmentData> currentArmors;
    /// <summary>
    /// Each GeneratedArea carries its own visited rooms, puzzle choices, cogs and opened doors.
    /// </summary>
    public List<GeneratedArea> generatedAreas = new List<GeneratedArea>();
    public List<VisitedRoomDescription> seenRooms = new List<VisitedRoomDescription>();
    public List<PlayerItemData> playerItems;
    public List<PlayerQuestData> playerQuestData;
    public List<NPCData> npcData;
    public List<PlayerChipData> playerChips;
    public List<PlayerDogData> playerDogs;
    public int chipSlots;
    public LastTerminalData lastTerminalData;
    public TemporaryCheckpointLocation lastCheckpoint;
    public List<PinData> pinData = new List<PinData>();
    public List<SeenPuzzleCounter> seenPuzzles = new List<SeenPuzzleCounter>();
    public List<CountableData> countableData = new List<CountableData>();
    public List<ObjectLocation> objectLocations = new List<ObjectLocation>();
    /// <summary>
    /// Buffs are kept separately for each player, and each PlayerBuffs is scaled by its receiving
    /// player's CogChip.
    /// </summary>
    public List<PlayerBuffs> p1Buffs = new List<PlayerBuffs>();
    public List<PlayerBuffs> p2Buffs = new List<PlayerBuffs>();
    public bool museumLightsOn;
    public bool lavaOn;
    public List<string> dataStrings;
    public List<string> notificationStrings;
    public string mechaRoom;
    public Vector3 mechaPosition;
    public int totalDeaths;
    public int parryChallengeRecord;
    public Difficulty difficulty;
    public GameMode gameMode;
    public GameType gameType;
    public bool invencibilityAssist;
    public bool staminaAssist;
    public bool timeAssist;
    public bool combatAssist;
    public int currentDungeonRoom;
    public int currentDungeonArea;
    public int bossRushProgress;
    public bool permaDeath;
    public string currentDungeonAreaName;
    public string currentDungeonScene;
    public bool equipItemsAutomatically;
    public List<int> dungeonRaidEnemyTypesUsed;
    public List<DungeonRoomInfo> dungeonRaidRooms;
    public int numberOfPerfectCatches;
    public int numberOfTreasureDig;
    public int numberOfRareTreasuresDig;
    public int amountGivenToGrimReaper;
    public int meteorDustBought;
    public int keysBought;
    public List<FishLocation> usedFishLocations = new List<FishLocation>();
}
