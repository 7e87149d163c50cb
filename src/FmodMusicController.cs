/*
 * Keeps one FMOD music event and one ambiance event alive at a time, picks them from the player's
 * room, and swaps them only when the event path changes. On room entry, PlayRoomMusic and
 * PlayRoomAmbiance find a path from the room or its area and pass it to PlayMusic or PlayAmbiance.
 * Those stop and release the previous instance, create the new one, set its cached combat, night
 * and area parameters, and start it. The combat, lightcombat and night fields are shared state:
 * callers change them, then push them with CheckForEnemies, UpdateCombatStatus or
 * UpdateNightCycle. Start looks up the buses used for muting and the VCAs used for volume.
 */
using FMOD.Studio;
using UnityEngine;
using FMODUnity;

public class FmodMusicController : PseudoSingleton<FmodMusicController>
{
    public FmodMusicDatabase fmodMusicDatabase;
    public EventInstance currentMusicEvent;
    [HideInInspector]
    public string currentMusicName;
    public EventInstance currentAmbianceEvent;
    [HideInInspector]
    public string currentAmbianceName;

    bool _combatCutscene;
    public bool CombatCutscene
    {
        get {return _combatCutscene; }
        // Setting true forces combat to 1. Setting false recomputes combat from the level's enemy
        // list, which still returns 1 while the flag is set. Either way the result is then sent to
        // the current music event.
        set
        {
            _combatCutscene = value;
            if(_combatCutscene)
            {
                combat = 1f;
            }
            else
            {
                CheckForEnemies();       
            }
            UpdateCombatStatus();
        }
    }
    /// <summary>
    /// Cached parameter values. PlayMusic sets combat and night on each new music instance before
    /// starting it, and PlayAmbiance sets night. lightcombat reaches FMOD only through
    /// UpdateCombatStatus.
    /// </summary>
    public float combat;
    public float night;
    public float lightcombat;

    public Bus musicBus;
    public Bus ambianceBus;

    public VCA musicVCA;
    public VCA sfxVCA;

#region Initialization
    void Start()
    {
        musicBus = RuntimeManager.GetBus("bus:/Music");  
        ambianceBus = RuntimeManager.GetBus("bus:/Ambiance");
        musicVCA = RuntimeManager.GetVCA("vca:/Music");   
        sfxVCA = RuntimeManager.GetVCA("vca:/SFX");       
        // Saved volumes are applied only after the VCA handles above are fetched, because the
        // setters write straight to those handles.
        SetSFXVolume(PseudoSingleton<GlobalGameData>.instance.currentData.sfxVolume);        
        SetMusicVolume(PseudoSingleton<GlobalGameData>.instance.currentData.musicVolume);        
    }
#endregion

#region Room Music / Ambiance
    public void PlayRoomMusic()
    {
        // During the escape sequence the music is left as it is and only the ambiance follows the
        // room.
        if(RaquelBody.escapeCutscene)
        {
            PlayRoomAmbiance();
            return;
        }

        PlayMusic(GetRoomMusic(PseudoSingleton<MapManager>.instance.playerRoom));
        PlayRoomAmbiance();
        // Room parameter overrides run after PlayMusic, so they also apply when the new room
        // shares the current track and PlayMusic returned early without restarting it.
        if(PseudoSingleton<MapManager>.instance != null && PseudoSingleton<MapManager>.instance.playerRoom != null)
        {
            if(!string.IsNullOrEmpty(PseudoSingleton<MapManager>.instance.playerRoom.parameterToTurnOn))
            {
                currentMusicEvent.setParameterValue(PseudoSingleton<MapManager>.instance.playerRoom.parameterToTurnOn, 1);
            }
            if(!string.IsNullOrEmpty(PseudoSingleton<MapManager>.instance.playerRoom.parameterToTurnOff))
            {
                currentMusicEvent.setParameterValue(PseudoSingleton<MapManager>.instance.playerRoom.parameterToTurnOff, 0);
            }
            // The parameter is only ever set to 1 here, when the player's data strings contain the
            // room's musicNpcName followed by "unsighted".
            if(!string.IsNullOrEmpty(PseudoSingleton<MapManager>.instance.playerRoom.musicNpcName) && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(PseudoSingleton<MapManager>.instance.playerRoom.musicNpcName + "unsighted"))
            {
                currentMusicEvent.setParameterValue("unsighted", 1);
            }
        }
        
    }
    public void PlayRoomAmbiance()
    {
        // Only the CraterTower area gets the special escape ambiance. Its volume is raised to 1.6
        // right after the new instance is created.
        if(RaquelBody.escapeCutscene && PseudoSingleton<MapManager>.instance.currentAreaDescription.areaName == "CraterTower")
        {
            PlayAmbiance(PseudoSingleton<GlobalGameManager>.instance.gameSounds.escapeSequenceAmbiance);
            currentAmbianceEvent.setVolume(1.6f);
            return;
        }
        PlayAmbiance(GetRoomAmbiance(PseudoSingleton<MapManager>.instance.playerRoom));
    }    
    public string GetRoomMusic(RoomDescription currentRoom)
    {
        // Lookup order: the room's dungeonMusic for any game type other than MainStory, then the
        // room's own music, then the music of the room's area. For example, a MainStory room with
        // empty music and a dungeonMusic value still falls through to the area's music.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory && !string.IsNullOrEmpty(currentRoom.dungeonMusic))
        {
            return currentRoom.dungeonMusic;
        }
        if(!string.IsNullOrEmpty(currentRoom.music))
        {
            return currentRoom.music;
        }
        return Helpers.GetAreaDescription(currentRoom.areaName).music;
    }  
    public string GetRoomAmbiance(RoomDescription currentRoom)
    {
        if(!string.IsNullOrEmpty(currentRoom.ambiance))
        {
            return currentRoom.ambiance;
        }
        return Helpers.GetAreaDescription(currentRoom.areaName).ambiance;
    }  
    #endregion

#region Play Music
    public void PlayMusic(string eventName)
    {
        // Paths shorter than six characters, such as an empty room and area entry, are rejected
        // with a warning, and the current music keeps playing.
        if (eventName.Length < 6) 
        {
            Debug.LogWarning("[FE] Fmod event too short");
            return;
        }

        // Same path as now playing: the instance continues without a restart, and none of the
        // parameters below are set again.
        if(eventName == currentMusicName)
        {
            return;
        }

        currentMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        currentMusicEvent.release();

        currentMusicName = eventName;
        currentMusicEvent = RuntimeManager.CreateInstance(eventName);
        // Parameters are set before start() so the new track begins in the current combat and
        // night state.
        currentMusicEvent.setParameterValue("combat", this.combat);
        currentMusicEvent.setParameterValue("night", this.night);

        // Area names are matched by substring. In Museum areas, lightson mirrors the player's
        // museumLightsOn flag. In Factory areas, hot mirrors lavaOn.
        if(PseudoSingleton<MapManager>.instance != null && PseudoSingleton<MapManager>.instance.areaName.Contains("Museum"))
        {
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
            {
                currentMusicEvent.setParameterValue("lightson", 1f);
            }
            else
            {
                currentMusicEvent.setParameterValue("lightson", 0f);
            }
        }

        if(PseudoSingleton<MapManager>.instance != null && PseudoSingleton<MapManager>.instance.areaName.Contains("Factory"))
        {
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn)
            {
                currentMusicEvent.setParameterValue("hot", 1f);
            }
            else
            {
                currentMusicEvent.setParameterValue("hot", 0f);
            }
        }

        currentMusicEvent.start();
    }

    public void PlayMusicFromDatabase(string musicName)
    {
        // The loop does not stop at the first match. Each entry whose musicName matches is passed
        // to PlayMusic, so with several matches the last distinct event path is the one left
        // playing.
        foreach(FmodMusic fmodMusic in fmodMusicDatabase.musicList)
        {
            if(fmodMusic.musicName == musicName)
            {
                PlayMusic(fmodMusic.eventName);
            }
        }
    }
    
    public void StopMusic(bool allowfade = true)
    {
        if(allowfade)
        {
            currentMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        else
        {
            currentMusicEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
        currentMusicEvent.release();
        // Clearing the name lets a later PlayMusic with the same path start a fresh instance
        // instead of returning early.
        currentMusicName = "";
    }
#endregion
#region Set Volume
    public void SetSFXVolume(int volume)
    {
        // The 0–10 style setting is divided by ten and squared, giving a quadratic curve: 10 gives
        // 1.0, 5 gives 0.25, 0 gives silence.
        float reducedVolume = volume;
        reducedVolume/=10;
        reducedVolume = Mathf.Pow(reducedVolume, 2);
        sfxVCA.setVolume(reducedVolume);
    }
    public void SetMusicVolume(int volume)
    {
        float reducedVolume = volume;
        reducedVolume/=10;
        reducedVolume = Mathf.Pow(reducedVolume, 2);
        musicVCA.setVolume(reducedVolume);
    }

#endregion
#region Mute SFX / Music

    /// <summary>
    /// Unmuting sets the VCA back to the player's saved SFX volume.
    /// </summary>
    public void MuteSFX()
    {
        // SFX muting zeroes the VCA volume. Music and ambiance instead use the bus mute flag,
        // which leaves their VCA volume untouched.
        sfxVCA.setVolume(0);
    }
    public void UnMuteSFX()
    {
        SetSFXVolume(PseudoSingleton<GlobalGameData>.instance.currentData.sfxVolume);
    }
    public void MuteMusic()
    {
        musicBus.setMute(true);   
    }
    public void UnMuteMusic()
    {
        musicBus.setMute(false);
    }
    public void MuteAmbiance()
    {
        ambianceBus.setMute(true);
    }
    public void UnMuteAmbiance()
    {
        ambianceBus.setMute(false);
    }
#endregion
#region Set Parameter

    public void SetMusicParameter(string parameterName, float parameterValue)
    {
        if(currentMusicName != "")
        {
            currentMusicEvent.setParameterValue(parameterName, parameterValue);
        }
    }
    public void SetAmbianceParameter(string parameterName, float parameterValue)
    {
        if(currentAmbianceName != "")
        {
            currentAmbianceEvent.setParameterValue(parameterName, parameterValue);
        }
    }
#endregion
#region Play / Stop Ambiance
    public void PlayAmbiance(string eventName)
    {
        if (eventName.Length < 6) 
        {
            Debug.LogWarning("[FE] Fmod event too short");
            return;
        }
        if(eventName == currentAmbianceName)
        {
            // With the ambiance unchanged, only the indoor parameter is refreshed, so moving
            // between interior and exterior rooms that share an ambiance still updates it.
            SetInteriorAmbianceSettings();
            return;
        }

        currentAmbianceEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        currentAmbianceEvent.release();

        currentAmbianceName = eventName;
        currentAmbianceEvent = RuntimeManager.CreateInstance(eventName);
        
        currentAmbianceEvent.setParameterValue("night", this.night);
        SetInteriorAmbianceSettings();

        currentAmbianceEvent.start();
    }
    public void SetInteriorAmbianceSettings()
    {
        // indoor is 1 only when a current room exists and is marked interior. With no MapManager
        // or no room it falls back to 0.
        if(PseudoSingleton<MapManager>.instance != null && PseudoSingleton<MapManager>.instance.playerRoom != null)
        {
            if(PseudoSingleton<MapManager>.instance.playerRoom.interior)
            {
                currentAmbianceEvent.setParameterValue("indoor", 1);
            }
            else
            {
                currentAmbianceEvent.setParameterValue("indoor", 0);
            }
        }
        else
        {
            currentAmbianceEvent.setParameterValue("indoor", 0);
        }
    }
    public void StopAmbiance(bool allowfade = true)
    {
        if(allowfade)
        {
            currentAmbianceEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        else
        {
            currentAmbianceEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
        currentAmbianceEvent.release();
        currentAmbianceName = "";
    }
#endregion

#region Combat

    public void CheckForEnemies()
    {
        if(PseudoSingleton<LevelController>.instance != null)
        {
            // The enemy list is filtered before its count is read, so the count below reflects the
            // list after filtering.
            PseudoSingleton<LevelController>.instance.FilterEnemyList();
        }
        if(PseudoSingleton<LevelController>.instance != null && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
        {
            combat = 1f;
        }
        else
        {
            combat = 0f;
        }
        // An active combat cutscene overrides the enemy check, so combat stays 1 even with no
        // enemies left.
        if(_combatCutscene)
        {
            combat = 1f;
        }
        UpdateCombatStatus();
    }
    public void UpdateCombatStatus()
    {
        currentMusicEvent.setParameterValue("lightcombat", lightcombat);
        currentMusicEvent.setParameterValue("combat", combat);
    }
#endregion

#region Night
    public void UpdateNightCycle()
    {
        // Only pushes the cached night value to both events; callers assign night beforehand.
        currentMusicEvent.setParameterValue("night", night);
        currentAmbianceEvent.setParameterValue("night", night);
    }
#endregion
}
