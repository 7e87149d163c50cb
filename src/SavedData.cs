/*
 * Serializable root of everything GlobalGameData saves and deep-clones: global settings, records,
 * completion flags, per-player control options and the save slots. Every field must itself be
 * serializable, or the BinaryFormatter clones in GlobalGameData throw.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SavedData {

    public GlobalInputManagerData inputData;
    public Languages language;
    public int sfxVolume = 10;
    public int musicVolume = 10;
    public bool acessibilityFont;
    public FontSize fontSize;
    public bool fullscreen;
    public RecordList gameRecords;
    public bool completedMainStory;
    public bool completedDungeonRaidOrBossRush;
    public bool speedrunClock;
    public FinalCutsceneLevel lastFinalCutsceneLevel;
    public int radarLevel;
    public List<PlayerData> playerDataSlots;
    public List<string> achievements;
    public bool seenGamesightInfo;
    public bool acceptedGamesight;
    public bool p1locked;
    public bool p2locked;
    public bool p1runToggle;
    public bool p2runToggle;
    public bool p1autoAim;
    public bool p2autoAim;
    
}
