/*
 * Serializable records for saves and the record board. DungeonRoomInfo, FishLocation and
 * ObjectLocation store data tied to a scene, and RecordList keeps GameRecord entries sorted by
 * play time. GameplayTime counts real play time and a separate in-game clock, carries seconds into
 * minutes and hours (and, for the in-game clock, hours into days), and formats both as zero-padded
 * strings. GenerateRecordData builds a record from a PlayerData, AddRecordData appends one to the
 * global save's list, and OrganizeList sorts whichever list this instance holds.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DungeonRoomInfo
{
    public string sceneName;
    public int enemyID;
    public bool flipRoom;

    public DungeonRoomInfo(string scName, int eID, bool flip)
    {
        sceneName = scName;
        enemyID = eID;
        flipRoom = flip;
    }
}

[System.Serializable]
public class FishLocation
{
    public string sceneName;
    public string objectName;
    public float hours;
    public float minutes;

    public FishLocation(string scName, string objName, float h, float m)
    {
        sceneName = scName;
        objectName = objName;
        hours = h;
        minutes = m;
    }
}

[System.Serializable]
public class ObjectLocation
{
    public string sceneName;
    public string objectName;
    public Vector3 objectPosition;
}

[System.Serializable]
public class RecordList
{
    public List<GameRecord> gameRecordList = new List<GameRecord>();
    public bool insertedDevRecords;

    /// <summary>
    /// Selection sort by TimeInSeconds, shortest first; the strict &lt; keeps equal times in their
    /// earlier order. Example: times 300, 120, 120 come out as the first 120, then the second 120,
    /// then 300.
    /// </summary>
    public void OrganizeList()
    {
        List<GameRecord> bufferRecords = new List<GameRecord>(gameRecordList);
        List<GameRecord> finalRecords = new List<GameRecord>();

        while(bufferRecords.Count > 0)
        {
            // The first record seen is always taken, so a record is picked on every pass
            // whatever its play time.
            int currentValue = 999999;
            GameRecord currentRecord = null;
            foreach (GameRecord record in bufferRecords)
            {
                if(currentRecord == null || record.gameplayTime.TimeInSeconds() < currentValue)
                {
                    currentRecord = record;
                    currentValue = record.gameplayTime.TimeInSeconds();
                }
            }
            bufferRecords.Remove(currentRecord);
            finalRecords.Add(currentRecord);
        }

    gameRecordList = finalRecords;
    }

    /// <summary>
    /// The time is copied into a new GameplayTime, so the record does not share the save's object.
    /// That constructor starts the in-game clock at 9:00, so the in-game hour and minute are not
    /// carried over. The record is returned but not added to any list.
    /// </summary>
    public GameRecord GenerateRecordData(PlayerData targetPlayerData)
    {
        GameRecord newGameRecord = new GameRecord{
            gameplayTime = new GameplayTime(targetPlayerData.currentGameplayTime.hours, targetPlayerData.currentGameplayTime.minutes, targetPlayerData.currentGameplayTime.seconds, targetPlayerData.currentGameplayTime.inGameDays),
            deaths = targetPlayerData.totalDeaths,
            playerName = targetPlayerData.playerName,
            gameType = targetPlayerData.gameType,
            gameMode = targetPlayerData.gameMode,
            difficulty = targetPlayerData.difficulty
            };
                
        return newGameRecord;
    }

    /// <summary>
    /// The in-game day is always 1, and the record goes to
    /// GlobalGameData.instance.currentData.gameRecords.
    /// </summary>
    public void AddRecordData(string playerName, int deaths, int hours, int minutes, int seconds, GameMode gameMode, Difficulty difficulty, GameType gameType)
    {
        GameRecord newRecord = new GameRecord();
        newRecord.gameplayTime = new GameplayTime(hours, minutes, seconds, 1);
        newRecord.deaths = deaths;
        newRecord.playerName = playerName;
        newRecord.gameMode = gameMode;
        newRecord.difficulty = difficulty;
        newRecord.gameType = gameType;

        GlobalGameData.instance.currentData.gameRecords.gameRecordList.Add(newRecord);
    }
}

[System.Serializable]
public class GameRecord
{
    public string playerName;
    public GameplayTime gameplayTime;
    public int deaths;
    public GameMode gameMode;
    public Difficulty difficulty;
    public GameType gameType;
}

[System.Serializable]
public class GameplayTime
{
    public int hours;
    public int minutes;
    public float seconds;
    public int inGameDays;
    public int inGameHours;
    public int inGameMinutes;
    public int remainingPlayerHours;

    /// <summary>
    /// The in-game clock starts at hour 9, minute 0.
    /// </summary>
    public GameplayTime(int thours, int tminutes, float tseconds, int tdays)
    {
        hours = thours;
        seconds = tseconds;
        minutes = tminutes;
        inGameDays = tdays;
        inGameHours = 9;
    }

    public void ResetTime()
    {
        seconds = 0;
        minutes = 0;
        hours = 0;
    }

    /// <summary>
    /// Counts whole seconds only: 1 h 2 min 3.7 s gives 3600 + 120 + 3 = 3723.
    /// </summary>
    public int TimeInSeconds()
    {
        return (hours * 3600) + (minutes * 60) + Mathf.FloorToInt(seconds);
    }

    /// <summary>
    /// Each unit of secondsToAdd moves inGameMinutes forward by one, but only when time of day
    /// passes for this save and the level does not stop time. Each carry happens at most once per
    /// call: 23:59 plus 1 makes minute 60, which becomes minute 0 and hour 24, which becomes hour 0
    /// of the next day.
    /// </summary>
    public void AddInGameSeconds(int secondsToAdd, bool onlyAddToInGame = false)
    {
        if(Helpers.instance.GetPlayerData().timeOfDayPasses)
        {
            if(LevelController.instance == null || !LevelController.instance.dontPassTime)
                inGameMinutes += secondsToAdd;
        }
        if (inGameMinutes > 59)
        {
            inGameMinutes -= 60;
            inGameHours += 1;
            // NPC hours are reduced once for each in-game hour that rolls over.
            Helpers.instance.ReduceNPCHours();
        }
        if (inGameHours > 23)
        {
            inGameHours -= 24;
            inGameDays += 1;
        }
    }

    public void AddRealTimeSeconds(float ammountToAdd)
    {
        seconds += ammountToAdd; //adds seconds
        // Carries at most once per call: 59.5 s plus 0.7 s gives 0.2 s and one more minute.
        if (seconds >= 60)
        {
            seconds -= 60; //after 60 seconds, subtract 60
            minutes += 1; //add a minute    
        }
        if (minutes > 59)
        {
            minutes -= 60; //same deal as above
            hours += 1;
        }
    }

    public string GetInGameDayString()
    {
        // Days below 10 get a leading zero, so day 7 reads 07; both spellings of the placeholder
        // are replaced.
        string currDay = inGameDays.ToString();
        if (inGameDays < 10)
        {
            currDay = currDay.Insert(0, "0");
        }
        return TranslationSystem.FindTerm("Terms", "DayWithVariable", false).Replace("[dayNumber]", currDay).Replace("[daynumber]", currDay);
    }

    public string GetInGameTimeString()
    {
        // The prefix character depends on the day stage, and stages other than the three checked
        // keep "("; hour 9 and minute 5 give the prefix followed by 09:05.
        string bufferString = "(";
        if(Helpers.instance.GetCurrentDayStage() == DayStages.Evening)
        {
            bufferString = ")";
        }
        if (Helpers.instance.GetCurrentDayStage() == DayStages.Night)
        {
            bufferString = "@";
        }
        if (Helpers.instance.GetCurrentDayStage() == DayStages.Morning)
        {
            bufferString = ")";
        }
        string hus2 = inGameMinutes.ToString();
        if (inGameMinutes < 10)
            hus2 = hus2.Insert(0, "0");

        string hundosoconds = inGameHours.ToString();
        if (inGameHours < 10)
            hundosoconds = hundosoconds.Insert(0, "0");

        return bufferString + hundosoconds + ":" + hus2;
    }
    /// <summary>
    /// Each part below 10 gets a leading zero, so 1 h 4 min 7 s gives 01:04:07, or 04:07 with
    /// onlyShowMinutes.
    /// </summary>
    public string GetTimeString(bool onlyShowMinutes = false)
    {
        //COUNT SECONDS
        string hus2 = seconds.ToString();
        if (seconds < 10)
            hus2 = hus2.Insert(0, "0");

        //COUNT MINUTE
        string hundosoconds = minutes.ToString();
        if (minutes < 10)
            hundosoconds = hundosoconds.Insert(0, "0");

        if (onlyShowMinutes)
        {
            return hundosoconds + ":" + hus2;
        }

        //COUNT HOUE
        string thowsands = hours.ToString();
        if (hours < 10)
            thowsands = thowsands.Insert(0, "0");

        return thowsands + ":" + hundosoconds + ":" + hus2;
    }
}

[System.Serializable]
public class TemporaryCheckpointLocation
{
    public Vector3 position;
    public string areaName;
    public string sceneName;

    /// <summary>
    /// The parameter has the same name as the field, so this. is needed to select the field.
    /// </summary>
    public TemporaryCheckpointLocation(Vector3 tPos, string tArea, string sceneName)
    {
        position = tPos;
        areaName = tArea;
        this.sceneName = sceneName;
    }
}
