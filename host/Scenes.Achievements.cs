// The achievement database (Lists.achievementDatabase, which Helpers.GetAchievementObject searches by name): one
// entry for each achievement the game unlocks by name, with a blank icon; the language files hold their names and
// descriptions (AchievementNames, AchievementDescriptions).
using System;
using static Build;

public static partial class Scenes
{
    static partial void Achievements(Lists lists)
    {
        string[] names =
        {
            "BossRushDeath", "BossRushSpeed", "Chest", "CompleteGame", "CompleteGameHard", "CrabBoss", "Craft",
            "DarkMonster", "DarkMonsterEarly", "Digger", "DungeonRaidDeath", "DungeonRaidSpeed", "EagleBoss",
            "EnemiesInHole", "FinalBossNoDamage", "GardenBoss", "GiveDust", "GrimReaperBoss", "HideSins", "LoveDog",
            "LoveNPC", "Map", "MeteorShardEarly", "Minimalist", "MuseumBoss", "NoIris", "Parry", "ParryGod",
            "PerfectCatch", "PetDog", "RareDigger", "RescuePupper", "ReverseBossOrder", "SecretFinalBoss",
            "Speedrunner", "TombSmasher",
        };
        lists.achievementDatabase.achievementList = Array.ConvertAll(names, n => new AchievementObject { achievementName = n, achievementIcon = Blank() });
    }
}
