/*
 * Holds shared game helpers on one PseudoSingleton component. Much of it works on the currently
 * loaded save slot, which GetPlayerData reads from GlobalGameData on every call. Lookups match
 * names against the Lists databases for items, weapons, chips, cogs, quests, rooms and NPCs.
 * Inventory, chip, cog, quest and NPC-time methods change that slot in place. Platform code syncs
 * achievements with Steam and GOG Galaxy and posts a launch event until one succeeds in a session.
 * Presets fill a slot with a ready kit for a chosen area, building on the starting state
 * ResetPlayersEquipment leaves. The ground and raycast queries share one collider buffer and
 * several scratch fields, so each call overwrites the state left by the one before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Galaxy.Api;

/// <summary>
/// UTILITY CLASS. It's a normalization class, filled with methods that help random scripts somehow
/// </summary>
public class Helpers : PseudoSingleton<Helpers>
{
    //========================================================================== STATIC VARIABLES ====================================================================================
    
    public static bool alreadySentDuringThisSession;

    /// <summary>
    /// Collects progress and result text from the launch-info sender and its upload coroutine. This
    /// class only appends to it and never clears it, so it grows with every attempt.
    /// </summary>
    public string debugText;
    
    //========================================================================== NON STATIC VARIABLES ====================================================================================

    private string minutesString = "";
    /// <summary>
    /// Scratch strings shared by MinutesString and NumberWithZero(float). Each call overwrites
    /// them. A string already returned to a caller stays as it was, because strings are immutable.
    /// </summary>
    private string secondsString = "";
    /// <summary>
    /// zeroString pads single digits. commaString and dotString are used to swap a culture's comma
    /// separator for a dot.
    /// </summary>
    private string zeroString = "0";
    private string dotString = ".";
    private string commaString = ",";
    /// <summary>
    /// Split results of MinutesString, kept as fields and overwritten on each call.
    /// </summary>
    private int minutes, seconds;

    /// <summary>
    /// Result of the latest ground query. HighestGround returns this field, so the next query
    /// replaces what the field holds, though not the reference a caller already got.
    /// </summary>
    private ElevatedGround highestGround;
    
    /// <summary>
    /// Reused hit buffer for the NonAlloc physics queries. ResetColliders gives it 20 slots, so a
    /// query touching more ground colliders than that only sees the first 20 that Unity writes.
    /// </summary>
    private Collider2D[] overlapCollidersNonAlloc;
    private Collider2D overlapCollider;
    /// <summary>
    /// Cache of blueprint ItemObjects that GenerateBlueprintObject builds on demand and
    /// GetBlueprintObject searches. Each blueprint name is built once for the life of this
    /// component.
    /// </summary>
    public List<ItemObject> temporaryBlueprintItemList = new List<ItemObject>();

    /// <summary>
    /// Loop index shared by ResetColliders and the ground queries. Each method sets it to 0 before
    /// use.
    /// </summary>
    private int overlapGroundsIndex;
    /// <summary>
    /// Starting height for the highest-ground search. Any real ground height above -99999 replaces
    /// it.
    /// </summary>
    private float biggestHeight  = -99999f;

    /// <summary>
    /// JSON payload for the launch event. JsonUtility serializes public fields by name, so these
    /// field names are the keys the receiving service sees, and renaming one changes the request.
    /// </summary>
    [Serializable]
    public class GamesightForm
    {
        public string user_id;
        public string type;
        /// <summary>
        /// Serialized as a nested "identifiers" object inside the payload.
        /// </summary>
        public GamesightIdentifiers identifiers;
    }

    /// <summary>
    /// Filled in by Upload with the resolution as width x height, the platform from the Steam
    /// check, the operating system text, the system language enum name and the local time zone
    /// display name.
    /// </summary>
    [Serializable]
    public class GamesightIdentifiers
    {
        public string resolution;
        public string platform;
        public string os;
        public string language;
        public string timezone;
    }

    /// <summary>
    /// Sets the same color on every renderer in the array. A null array or a null element throws.
    /// </summary>
    public static void ChangeColor(SpriteRenderer[] renderers, Color newColor)
    {
        for(int j=0;j<renderers.Length;j++)
        {
            renderers[j].color = newColor;
        }
    }

    /// <summary>
    /// Collects OS, user id, monitor resolution, time zone and language, logs them and starts the
    /// Upload coroutine. Only Upload sets the static flag, after a successful response, so until
    /// then each call builds and sends a new request.
    /// </summary>
    public void SendGamesightInfo()
    {
        if (alreadySentDuringThisSession) return;
       
        debugText += "getting info \n";
        
        string os = GetOS();
        string userId = GetUniqueUserID();
        // Screen.currentResolution is the monitor's current mode, not the game window size, e.g.
        // "1920x1080".
        string resolution = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
        string timeZone = TimeZoneInfo.Local.DisplayName;
        string systemLanguage = Application.systemLanguage.ToString();

        debugText += os + "\n" + userId + "\n" + resolution + 
                     "\n" + timeZone + "\n" + systemLanguage + "\n";
        
        Debug.Log(os + "\n" + userId + "\n" + resolution + 
                  "\n" + timeZone + "\n" + systemLanguage);
        
        // StartCoroutine needs this component's GameObject to be active, or Unity will not start
        // the upload.
        StartCoroutine(Upload(os, userId, timeZone, resolution, systemLanguage));
    }

    /// <summary>
    /// Gives the cog capacity per player, which AddPlayerItem uses to cap p1Buffs and p2Buffs.
    /// Combat assist is checked first, so an assisted Hard game still gets 6. Otherwise Hard gives
    /// 2 and every other difficulty gives 4.
    /// </summary>
    public int GetMaxCogs()
    {
        if (GetPlayerData().combatAssist)
            return 6;
        
        if (GetPlayerData().difficulty == Difficulty.Hard)
            return 2;

        return 4;
    }
    
    /// <summary>
    /// Builds the JSON launch event and posts it as a raw UTF-8 body with JSON headers, then waits
    /// for it to finish. Only an empty error string marks the session as sent. On an error it logs
    /// the message and response text and leaves the flag clear, so a later call tries again.
    /// </summary>
    IEnumerator Upload(string os, string userId, string timeZone, string resolution, string systemLanguage)
    {
        debugText += "uploading" ;
        var form = new GamesightForm();

        form.user_id = userId;
        // Fixed event type; every request from this coroutine reports a launch.
        form.type = "game_launch";
        
        form.identifiers = new GamesightIdentifiers();
        form.identifiers.resolution = resolution;
        form.identifiers.os = os;
        form.identifiers.language = systemLanguage;
        form.identifiers.timezone = timeZone;

        // Platform is "steam" only when the Steam API is running at send time. Any other launch
        // reports "drm_free".
        if (SteamManager.Initialized)
            form.identifiers.platform = "steam";
        else
            form.identifiers.platform = "drm_free";

        // The ?? guard makes sure formString is not null before it is encoded.
        var formString = JsonUtility.ToJson(form) ?? "" ;
       
        Debug.Log(formString.ToString());

        // The request body is the JSON text itself, not form fields.
        byte[] postData = Encoding.UTF8.GetBytes(formString);
        
        WWWForm www = new WWWForm();

        www.AddField("Authorization", "YOUR_GAMESIGHT_API_KEY");
        www.AddField("X-Api-Version", "1.1.0");
        www.AddField("Content-Type", "application/json");
        
        // The headers dictionary passed to the request below is taken from the WWWForm. The three
        // entries are set on it so the POST carries them.
        var headers = www.headers;

        headers["Authorization"] = "YOUR_GAMESIGHT_API_KEY";
        headers["X-Api-Version"] = "1.1.0";
        headers["Content-Type"] = "application/json";
        
        Debug.Log(JsonUtility.ToJson(postData).ToString());
        
        // Giving WWW a byte array body makes it a POST, and the request starts as soon as the
        // object is constructed.
        var www2 = new WWW("http://telemetry.publisher.example/events", postData, headers);	

        // Yielding a WWW suspends the coroutine until the request finishes. The loop below then
        // re-checks isDone once per frame.
        yield return www2;
       
        while (!www2.isDone)
        {
            debugText += "Waiting www + \n";
            Debug.Log("Waiting www");
            yield return null;
        }
        
        // A non-empty error ends the coroutine before the flag is set, so the next send attempt
        // runs the whole upload again.
        if(!string.IsNullOrEmpty(www2.error))
        {
            debugText += "error: " + www2.error;
            Debug.Log(www2.error);
            Debug.Log(www2.text);
            yield break;
        }
        // The flag is static, so it holds for every Helpers instance until the process ends.
        alreadySentDuringThisSession = true;
        Debug.Log(www2.text);
        Debug.Log("POST successful!");
        debugText += "post!";
    }

    /// <summary>
    /// Free-form operating system description from Unity, sent as-is in the payload.
    /// </summary>
    public string GetOS()
    {
        return SystemInfo.operatingSystem;
    }
    
    /// <summary>
    /// Picks a stable user id in this order: a Steam ID already saved in PlayerPrefs; otherwise,
    /// with Steam running, the current SteamID64, saved and then returned; otherwise the device
    /// identifier. Once saved, later launches without Steam still report the Steam ID.
    /// </summary>
    public string GetUniqueUserID()
    {
        // No Steam and nothing saved, so it falls back to Unity's device identifier.
        if (!SteamManager.Initialized && string.IsNullOrEmpty(PlayerPrefs.GetString("SteamID")))
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
        
        // A saved Steam ID wins even when Steam is running with a different account.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("SteamID"))) return PlayerPrefs.GetString("SteamID");

        if (SteamManager.Initialized)
        {
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("SteamID")))
            {
                // Stored as the decimal text of the 64-bit id so later launches can read it
                // without Steam.
                PlayerPrefs.SetString("SteamID", SteamUser.GetSteamID().m_SteamID.ToString());
            }

            return PlayerPrefs.GetString("SteamID");
        }
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Pushes every achievement recorded in the save file to GOG Galaxy. Each one Galaxy does not
    /// report as unlocked is set without storing. If anything was set, a single
    /// StoreStatsAndAchievements runs at the end. It needs the Galaxy manager initialized and the
    /// user signed in, and a null list does nothing.
    /// </summary>
    public void VerifyAllGOGAchievements()
    {
        if (!GogGalaxyManager.IsInitialized())
        {
            return;
        }

        if (!GogGalaxyManager.Instance.IsSignedIn(false))
        {
            Debug.Log("GOG User not signed in");
            return;
        }

        if (GlobalGameData.instance.currentData.achievements == null)
        {
            return;
        }

        bool needsToStore = false;
        
        foreach (var ach in GlobalGameData.instance.currentData.achievements)
        {
            bool achieved = false;
            
            try
            {
                uint achUnlocTime = 0;
                
                // If this call throws, achieved keeps its false value, so the achievement is still
                // set below.
                GalaxyInstance.Stats().GetAchievement(ach, ref achieved, ref achUnlocTime);
            } 
            catch (GalaxyInstance.Error e)
            {
                Debug.LogWarning("Could not get status of achievement "+ach+" for reason: "+ e);
            }

            if (!achieved)
            {
                needsToStore = true;
                // Passing false defers the store to the single call after the loop.
                GiveGOGAchievement(ach, false);
            }
        }

        if (needsToStore)
        {
            try
            {
                GalaxyInstance.Stats().StoreStatsAndAchievements();
            }
            catch (GalaxyInstance.Error e)
            {
                Debug.LogWarning("Could not store achievements for reason " + e);
            }
        }
    }
    
    /// <summary>
    /// Sets one achievement in Galaxy and, when sendAch is true, stores stats straight away. Errors
    /// from either Galaxy call are caught and dropped without logging, so the caller cannot tell
    /// whether the call succeeded.
    /// </summary>
    public void GiveGOGAchievement(string achName, bool sendAch = true)
    {
        Debug.Log("Trying to send achievement to gog...");
        if (!GogGalaxyManager.IsInitialized())
        {
            return;
        }

        if (!GogGalaxyManager.Instance.IsSignedIn(false))
        {
            Debug.Log("GOG User not signed in");
            return;
        }
		
        try
        {
            GalaxyInstance.Stats().SetAchievement(achName);
        }
        catch (GalaxyInstance.Error)
        {
        }
        
        if (sendAch)
        {
            try
            {
                GalaxyInstance.Stats().StoreStatsAndAchievements();
            }
            catch (GalaxyInstance.Error)
            {
            }
        }

        return;
    }
    
    /// <summary>
    /// Same sync as the GOG version, for Steam. It reads the save's achievement list and sets
    /// missing ones with one StoreStats at the end.
    /// </summary>
    public void VerifyAllSteamAchievements()
    {
        // Without an initialized Steam API nothing runs, including the persona and id logging
        // below.
        if (!SteamManager.Initialized) return;

        Debug.Log(SteamFriends.GetPersonaName());
        Debug.Log(SteamUser.GetSteamID().m_SteamID);
        
        // An empty list has nothing to sync. The list must not be null here, since Count is read
        // directly.
        if (GlobalGameData.instance.currentData.achievements.Count == 0)
        {
            return;
        }

        bool needsToStore = false;
        
        foreach (var ach in GlobalGameData.instance.currentData.achievements)
        {
            bool achieved = false;
            
            // The bool that GetAchievement returns is not checked. A name Steam does not know
            // leaves achieved false and goes on to SetAchievement.
            SteamUserStats.GetAchievement(ach, out achieved);

            if (!achieved)
            {
                needsToStore = true;
                GiveSteamAchievement(ach, false);
            }
        }

        if (needsToStore)
        {
            Debug.Log("Saving steam status");
            // One StoreStats uploads every achievement set in the loop.
            SteamUserStats.StoreStats();
        }
    }
    
    /// <summary>
    /// Sets the achievement in the local Steam client. Steamworks sends it to the servers only when
    /// StoreStats runs, which happens here when sendAch is true or later in a batch.
    /// </summary>
    public void GiveSteamAchievement(string achName, bool sendAch = true)
    {
        if (!SteamManager.Initialized) return;
		
        SteamUserStats.SetAchievement(achName);

        if (sendAch)
            SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Price grows linearly with the dust already bought: 0 bought costs 2000, 1 costs 4000 and 3
    /// costs 8000.
    /// </summary>
    public int GetMeteorDustPrice()
    {
        return (Helpers.instance.GetPlayerData().meteorDustBought + 1) * 2000;
    }
    
    /// <summary>
    /// Returns the save's own EquipmentData objects for owned weapons below level 5. It leaves out
    /// the "Null" entry, both hookshots, Spinner, MeteorBlade and MeteorAxe. Changing an entry in
    /// the result changes the save.
    /// </summary>
    public List<EquipmentData> GetPlayerUpgradableWeapons()
    {
        var listToReturn = new List<EquipmentData>();
        
        foreach (EquipmentData weapon in Helpers.instance.GetPlayerData().currentWeapons)
        {
            if (weapon.equipmentName == "Null") continue;
            if (weapon.equipmentName == "Hookshot1") continue;
            if (weapon.equipmentName == "Hookshot2") continue;
            if (weapon.equipmentName == "Spinner") continue;
            if (weapon.equipmentName == "MeteorBlade") continue;
            if (weapon.equipmentName == "MeteorAxe") continue;
            // Any weapon at level 5 or above is skipped.
            if (weapon.currentLevel >= 5) continue;
            
            listToReturn.Add(weapon);
        }

        return listToReturn;
    }

    /// <summary>
    /// Equips a newly obtained item when the save's auto-equip option is on. Weapons and guns open
    /// an EquipWeaponPopup and return true. Cogs switch on the last cog slot of the current player
    /// and return false. A chip is equipped and the player refreshed when HaveChipSlotFor allows
    /// it; otherwise a not-enough-space message opens and true is returned. So true means a popup
    /// was opened for the item.
    /// </summary>
    public bool AutoEquipItem(string itemName)
    {
        // The name must exist in a database, since item is dereferenced without a null check.
        var item = Helpers.instance.GetItemObject(itemName);
        
        if (GetPlayerData().equipItemsAutomatically)
        {
            if (item.itemType == ItemType.gun || item.itemType == ItemType.weapon)
            {
                PopupManager.instance.AddPopup(Lists.instance.equipNewWeaponPopup, this.gameObject);
                // Reads the popup just added from the end of currentPopups, which depends on
                // AddPopup appending to that list.
                PopupManager.instance.currentPopups[PopupManager.instance.currentPopups.Count - 1].GetComponent<EquipWeaponPopup>().ShowWeapon(itemName);
                return true;
            }

            if (item.itemType == ItemType.cog)
            {
                if (TButtonNavigation.myPlayer == 0)
                { // equipa a cog no último slot de cog do player 1
                    // Activates the last entry of p1Buffs, which is where AddPlayerItem appends a
                    // newly received cog. An empty list throws here.
                    GetPlayerData().p1Buffs[GetPlayerData().p1Buffs.Count-1].active = true;
                }
                else
                { // equipa a cog no último slot de cog do player 2
                    GetPlayerData().p2Buffs[GetPlayerData().p2Buffs.Count-1].active = true;
                }
            }
            
            if (item.itemType == ItemType.chip)
            {
                if (HaveChipSlotFor(itemName, TButtonNavigation.myPlayer))
                {
                    // Chips are equipped by name, and the same name can be equipped more than
                    // once; NumberOfChipsEquipped counts the copies.
                    GetPlayerData().playersEquipData[TButtonNavigation.myPlayer].chips.Add(itemName);
            
                    // A CogChip raises the durability of the player's current cogs by half
                    // straight away.
                    if (itemName == "CogChip") IncreasesCogsDurability(TButtonNavigation.myPlayer);

                    // Palette, stats and interface are refreshed after the chip list changes, so
                    // they read the new list.
                    PlayersManager.instance.UpdatePlayerPalette(TButtonNavigation.myPlayer);
                    PlayersManager.instance.playerObjects[TButtonNavigation.myPlayer].LoadPlayerStats();
                    PlayersManager.instance.playerObjects[TButtonNavigation.myPlayer].UpdatePlayerInterface();
                }
                else
                {
                    PopupManager.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "NotEnoughChipSpace"));
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Adds the chipSize of each chip the player has equipped, plus the new chip, and compares the
    /// total with the save's single chipSlots value, which serves as the capacity for either
    /// player. Equal is allowed: with 5 slots and equipped sizes 2 and 2, a size-1 chip fits (5)
    /// and a size-2 chip does not (6). Every equipped name must exist in the chip database.
    /// </summary>
    public bool HaveChipSlotFor(string chipName, int playerNum)
    {
        var listOfChips = new List<string>();
        
        foreach (var chipStr in Helpers.instance.GetPlayerData().playersEquipData[playerNum].chips)
        {
            listOfChips.Add(chipStr);
        }
        
        var newChipSize = Helpers.instance.GetChipObject(chipName).chipSize;
        
        var totalChipsSize = 0;

        for (int i = 0; i < listOfChips.Count; i++)
        {
            totalChipsSize += Helpers.instance.GetChipObject(listOfChips[i]).chipSize;
        }        
                
        if ((totalChipsSize + newChipSize) > (Helpers.instance.GetPlayerData().chipSlots))
            return false;

        return true;
    }

    /// <summary>
    /// Moves an owned weapon to index 1 of currentWeapons, just after the "Null" entry that
    /// ResetPlayersEquipment puts at index 0. Empty and "Null" names are ignored. The name must
    /// match an owned entry, because GetEquipmentData returns null otherwise.
    /// </summary>
    public void PutWeaponAtTopOfTheList(string weaponName)
    {
        if (string.IsNullOrEmpty(weaponName))
            return;

        if (weaponName == "Null")
            return;
        
        var weaponData = GetEquipmentData(weaponName);
        
        // Remove followed by Insert keeps a single copy. Insert at 1 needs at least one entry left
        // in the list.
        Helpers.instance.GetPlayerData().currentWeapons.Remove(weaponData);
        Helpers.instance.GetPlayerData().currentWeapons.Insert(1, weaponData);
    }

    /// <summary>
    /// Writes the weapon name into a player's slot and makes that slot current, then updates
    /// visuals. A gun is shown in the player's hand only if the character can fire and is not
    /// attacking; other weapons go to the HUD. The HUD and close-up updates are skipped when their
    /// singletons are absent.
    /// </summary>
    public void EquipWeapon(string weaponName, int playerNum, int weaponSlot)
    {
        // Same slot that GetPlayerData returns. weaponSlot must be within the player's weapons
        // array, which the reset and the presets size to 2.
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum].weapons[weaponSlot] = weaponName;
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum].currentEquippedWeaponIndex = weaponSlot;

        // GetWeaponObject returns null for names missing from the weapon database, so weaponName
        // must be a weapon.
        if (Helpers.instance.GetWeaponObject(weaponName).weaponClass == EquipmentClass.Gun)
        {
            // equipar png da arma no jogador
            if (PlayersManager.instance.playerObjects[playerNum].myCharacter.CanFire())
                if (!PlayersManager.instance.playerObjects[playerNum].myCharacter.attacking)
                    PlayersManager.instance.playerObjects[playerNum].HoldWeaponAt(weaponSlot);
        }
        else
        {
            if (LifeBarsManager.instance != null)
                LifeBarsManager.instance.weaponHUDList[playerNum].UpdatePlayerWeapon(Helpers.instance.GetWeaponObject(weaponName));
        }

        if (LifeBarsManager.instance != null)
            LifeBarsManager.instance.weaponHUDList[playerNum].VerifyBarExistance();

        if (CharacterCloseupEquipments.instance != null)
            CharacterCloseupEquipments.instance.UpdateEquipment();
    }
    
    /// <summary>
    /// Checks the achievement list of the whole save file, not of one slot. A null list counts as
    /// no achievements.
    /// </summary>
    public bool PlayerHaveAchievement(string achievementName)
    {
        if (GlobalGameData.instance.currentData.achievements == null) return false;
        if (!GlobalGameData.instance.currentData.achievements.Contains(achievementName)) return false;

        return true;
    }

    /// <summary>
    /// A scene is a boss room if it is one of three fixed scenes or the bossScene of any dungeon
    /// area in the database. Names must match exactly.
    /// </summary>
    public bool IsDungeonBossRoom(string sceneName)
    {
        if (sceneName == "SuburbsRailsBoss")
        {
            return true;
        }

        if (sceneName == "CraterTowerExplosionCutscene")
        {
            return true;
        }
        
        if (sceneName == "BossRushHub")
        {
            return true;
        }
        
        foreach(var dungeon in Lists.instance.dungeonAreaDatabase.areaList)
        {
            if (sceneName == dungeon.bossScene)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Turns every "Hookshot1" into "Hookshot2", both in each player's equipped slots and in the
    /// owned weapon list. Owned entries are renamed in place, so their level and other data carry
    /// over.
    /// </summary>
    public void GotDoubleHookshot()
    {
        foreach (var equipData in GetPlayerData().playersEquipData)
        {
            for (int i = 0; i < equipData.weapons.Length; i++)
            {
                if (equipData.weapons[i] == "Hookshot1")
                {
                    equipData.weapons[i] = "Hookshot2";
                }
            }
        }
        
        foreach (var equipData in GetPlayerData().currentWeapons)
        {
            if (equipData.equipmentName == "Hookshot1")
            {
                equipData.equipmentName = "Hookshot2";
            }
        }
    }

    /// <summary>
    /// Looks up a saved position by scene and object name and returns the stored object itself, or
    /// null. The list is created on first use.
    /// </summary>
    public ObjectLocation GetObjectLocation(string sceneName, string objectName)
    {
        if (GetPlayerData().objectLocations == null)
            GetPlayerData().objectLocations = new List<ObjectLocation>();

        foreach (var objLoc in GetPlayerData().objectLocations)
        {
            if (objLoc.sceneName == sceneName && objLoc.objectName == objectName)
            {
                return objLoc;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Returns the saved position, or (0, 99999, 0) when none exists, as a not-found marker callers
    /// can compare against.
    /// </summary>
    public Vector3 GetObjectLocationPosition(string sceneName, string objectName)
    {
        if (GetPlayerData().objectLocations == null)
            GetPlayerData().objectLocations = new List<ObjectLocation>();
        
        if(GetObjectLocation(sceneName,objectName) != null)
            return GetObjectLocation(sceneName,objectName).objectPosition;

        return Vector3.up * 99999f;
    }
    
    // converts remaining seconds to minutes and seconds string
    public string MinutesString(int remainingSeconds)
    {
        // Integer division gives whole minutes: 125 seconds is 2 minutes and 5 seconds, shown as
        // "02:05". C# division truncates, so -30 gives 0 minutes, and the clamp turns -30 seconds
        // into 0, shown as "00:00".
        minutes = Mathf.Clamp(Mathf.FloorToInt(remainingSeconds / 60), 0, 9999);
        seconds = Mathf.Clamp(Mathf.FloorToInt(remainingSeconds - (minutes * 60)), 0, 9999);

        // Only values below 10 are padded, so 6000 seconds gives "100:00".
        if(minutes < 10)
            minutesString = zeroString + minutes.ToString();
        else
            minutesString = minutes.ToString();

        if(seconds < 10)
            secondsString = zeroString + seconds.ToString();
        else
            secondsString = seconds.ToString();

        return (minutesString + ":" + secondsString);
    }

    /// <summary>
    /// Pads values below 10 with a leading zero, so 7 gives "07" and 12 gives "12". Negative values
    /// also get the zero.
    /// </summary>
    public string NumberWithZero(int number)
    {
        if(number < 10)
            return zeroString + number.ToString();
        else
            return number.ToString();
    }

    /// <summary>
    /// Formats a time value with a two-digit whole part. Without the speedrun clock option the
    /// value is first floored. It is then converted to text, zero-padded, given a dot as separator
    /// and cut to 3 + extraDigits characters. With the option on, 7.456 and extraDigits 2 becomes
    /// "07.456" and is cut to "07.45"; cutting truncates and does not round.
    /// </summary>
    public string NumberWithZero(float number, int extraDigits)
    {
        if (!PseudoSingleton<GlobalGameData>.instance.currentData.speedrunClock)
        {
            number = Mathf.FloorToInt(number);
        }
        
        // ToString uses the current culture, which is why a comma separator is swapped for a dot
        // below.
        secondsString = number.ToString();

        if (number < 10)
        {
            secondsString = zeroString + secondsString;
        }

        // issue: se estiver usando um idioma que usa virgula, ele vai escrever errado, então troco ela pelo idioma atual
        secondsString = secondsString.Replace(commaString, dotString);
  
        //dont show too much numbers
        if (secondsString.Length > 3 + extraDigits)
        {
            // The 3 covers two whole digits plus the dot. A value of 100 or more loses characters
            // from the end: 123.4 with extraDigits 0 gives "123".
            secondsString = secondsString.Substring(0, 3 + extraDigits);
        }

        return secondsString;
    }

    /// <summary>
    /// Registra nova posição de um objeto em uma cena. Este método é o que deve ser usado para chamar.
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="objectName"></param>
    /// <param name="objectPosition"></param>
    public void InsertObjectLocation(string sceneName, string objectName, Vector3 objectPosition)
    {
        // Creates the list for saves that have none yet.
        if (GetPlayerData().objectLocations == null)
            GetPlayerData().objectLocations = new List<ObjectLocation>();

        // A new scene/object pair gets an entry. GetObjectLocation returns the first match, so
        // each pair is meant to keep one entry.
        if (GetObjectLocation(sceneName, objectName) == null)
        {
            var objLoc = new ObjectLocation();
            objLoc.sceneName = sceneName;
            objLoc.objectName = objectName;
            objLoc.objectPosition = objectPosition;

            GetPlayerData().objectLocations.Add(objLoc);
        }

        // Writes the position through the stored entry, which updates a pair that already existed.
        GetObjectLocation(sceneName, objectName).objectPosition = objectPosition;

    }
    
    /// <summary>
    /// Retorna o dogData do dog que o player 1 pegou
    /// </summary>
    /// <returns></returns>
    public PlayerDogData GetCurrentDog()
    {
        // GlobalGameData.GenerateDogData runs before each search. The first dog marked taken is
        // returned, and null when none is.
        PseudoSingleton<GlobalGameData>.instance.GenerateDogData();
        foreach (var dog in GetPlayerData().playerDogs)
        {
            if (dog.taken == true)
                return dog;
        }

        return null;
    }

    /// <summary>
    /// Clears taken on every dog. Unlike the getters it does not call GenerateDogData first, so the
    /// dog list must already exist.
    /// </summary>
    public void RemoveAllDogs()
    {
        foreach (var dog in GetPlayerData().playerDogs)
        {
            dog.taken = false;
        }
    }

    /// <summary>
    /// Retorna o dogData o dog selecionado
    /// </summary>
    /// <param name="dogID"></param>
    /// <returns></returns>
    public PlayerDogData GetDogData(int dogID)
    {
        // Searches by id after GenerateDogData and returns null when no dog has that id.
        PseudoSingleton<GlobalGameData>.instance.GenerateDogData();
        foreach (var dog in GetPlayerData().playerDogs)
        {
            if (dog.dogID == dogID)
                return dog;
        }

        return null;
    }
    
    /// <summary>
    /// Matches roomDescriptionName, which CreateVisitedRoomDescriptionData fills with the room's
    /// scene name.
    /// </summary>
    public bool SeenRoom(string roomName)
    {
        foreach (var room in Helpers.instance.GetPlayerData().seenRooms)
        {
            if (room.roomDescriptionName == roomName)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Finds the scene's area with GetArea, then looks in that area's chest list for this chest
    /// name in this scene and returns its reward name. No match gives an empty string.
    /// </summary>
    public string GetChestReward(string chestName, string sceneName)
    {
        string areaName = GetArea(sceneName);

        foreach (var list in Lists.instance.chestList.areas)
        {
            if (list.areaName == areaName)
            {
                foreach (var chest in list.chestList)
                {
                    if (chest.chestName == chestName && chest.roomName == sceneName)
                    {
                        return chest.reward;
                    }
                }
            }
        }

        return "";
    }

    /// <summary>
    /// Sets the item's menu icon. Chips and cogs are also tinted with their database color; other
    /// items keep whatever color the renderer already had.
    /// </summary>
    public void ApplyItemSprite(SpriteRenderer spriteRenderer, string itemName)
    {
        var item = Helpers.instance.GetItemObject(itemName);

        spriteRenderer.sprite = item.itemMenuIcon;
        
        if(item.itemType == ItemType.chip)
        {
            spriteRenderer.color = GetChipObject(item.itemName).chipColor;
        }

        if(item.itemType == ItemType.cog)
        {
            spriteRenderer.color = GetCogObject(item.itemName).cogColor;
        }
    }

    /// <summary>
    /// Builds the text shown when an item is obtained: the translated "YouGot" term and item name,
    /// then one newline-separated line for each matching rule. Rules are independent, so one name
    /// can gain several lines. The key rule also refreshes KeyInterface as a side effect.
    /// </summary>
    public string GetNewItemText(string itemName, bool tellToEquipChipsInATerminal = true)
    {
        string postNameText = TranslationSystem.FindTerm("Terms", "YouGot") + " " +  Helpers.instance.GetCorrectItemName(itemName);

        if (itemName == "ChipBoard")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("ItemDescriptions", "ChipBoard");
        }

        if (itemName == "PortableBlacksmith")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("ItemDescriptions", "PortableBlacksmith");
        }
        
        if (itemName == "PortableCrafting")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("ItemDescriptions", "PortableCrafting");
        }

        if (itemName == "MeteorDust")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "DustDescription");
        }

        if (itemName == "TreasurePhotos")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "TreasurePhotosItemGet");
        }
        
        if (itemName == "FishingRod")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "FishingTutorial2");
        }
        
        if (itemName == "Shovel")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "DigTutorial");
        }

        // DisposableSyringe gets its description here, and the material hint below skips it.
        if (itemName == "DisposableSyringe")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("ItemDescriptions", itemName);
        }

        // Any name containing "Chip", except blueprints and the board itself, is treated as a
        // chip. It must exist in the chip database, or GetChipObject returns null and this line
        // throws.
        if (itemName.Contains("Chip") && !itemName.Contains("Blueprint") && itemName != "ChipBoard")
        {
            postNameText += "\n";

            postNameText += TranslationSystem.FindTerm("ItemDescriptions", itemName) + " " + GetChipObject(itemName).addedDescription;

            // The terminal hint is added only while the player owns no ChipBoard and the caller
            // allows it.
            if(PlayerHaveItem("ChipBoard") == 0 && tellToEquipChipsInATerminal)
            {
                postNameText += "\n";
                postNameText += TranslationSystem.FindTerm("Terms", "EquipChipsAtTerminal");
            }
        }

        // Cogs are matched against the cog database by exact name.
        foreach (var cog in Lists.instance.cogsDatabase.cogList)
        {
            if(itemName == cog.itemName)
            {
                postNameText += "\n";
                postNameText += TranslationSystem.FindTerm("ItemDescriptions", itemName);
            }
        }


        // Substring test on the lowercased name, so any name containing "key" matches and
        // refreshes the key bar.
        if (itemName.ToLower().Contains("key"))
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "KeyDescription");
            KeyInterface.instance.UpdateBar();
        }

        if (itemName.ToLower() == "jumpboots")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "JumpBootsDescription");
        }
        
        if (itemName.ToLower().Contains("freezemail"))
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "FreezeMailDescription");
        }
        
        if (itemName.ToLower().Contains("icegranade"))
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("Terms", "IceGranadeDescription");
        }

        // Every weapon ends with exactly one line, either the Spinner tutorial or the equip
        // tutorial. It comes after any shuriken or grenade launcher line.
        if (Helpers.instance.GetWeaponObject(itemName) != null)
        {
            if(Helpers.instance.GetWeaponObject(itemName).meleeWeaponClass == MeleeWeaponClass.Shuriken)
            {
                postNameText += "\n";
                postNameText += TranslationSystem.FindTerm("Terms", "ShurikenDescription");
            }

            if (itemName.ToLower() == "granadelauncher")
            {
                postNameText += "\n";
                postNameText += TranslationSystem.FindTerm("Terms", "GranadeDescription");
            }

            if (itemName.ToLower() == "spinner")
            {
                postNameText += "\n";
                postNameText += TranslationSystem.FindTerm("Terms", "SpinnerTutorial");
            }
            else
            {
                postNameText += "\n";
                postNameText += TranslationSystem.FindTerm("Terms", "EquipTutorial");
            }
        }

        // Materials get the crafting hint. DisposableSyringe is left out because its description
        // was already added above.
        if (Helpers.instance.GetItemObject(itemName) != null)
        {
            if (Helpers.instance.GetItemObject(itemName).itemType == ItemType.material)
            {
                if (itemName != "DisposableSyringe")
                {
                    postNameText += "\n";
                    postNameText += TranslationSystem.FindTerm("Terms", "UseItToCraft");
                }
            }
        }

        // Bolt pickups, which AddPlayerItem turns into coin drops, get their own description line.
        if (itemName == "Bolts1" || itemName == "Bolts2" || itemName == "Bolts3" || itemName == "Bolts4")
        {
            postNameText += "\n";
            postNameText += TranslationSystem.FindTerm("ItemDescriptions", itemName);
        }
        
        return postNameText;
    }
  
    /// <summary>
    /// Player 0 reads p1Buffs and player 1 reads p2Buffs; any other number returns false. True
    /// needs a buff of that type that is also active.
    /// </summary>
    public bool PlayerHaveBuff(PlayerBuffTypes buffType, int playerNum)
    {
        if (playerNum == 0)
        {
            foreach (var buff in Helpers.instance.GetPlayerData().p1Buffs)
            {
                if (buff.buffType == buffType)
                {
                    if (buff.active)
                        return true;
                }
            }
        }

        if (playerNum == 1)
        {
            foreach (var buff in Helpers.instance.GetPlayerData().p2Buffs)
            {
                if (buff.buffType == buffType)
                {
                    if (buff.active)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// this method tells the total life based on the player chips (health chip, vigor chip, big heart chip etc)
    /// </summary>
    /// <returns></returns>
    public int CalculateTotalLife(int saveSlot, int playerNum)
    {
        // Life starts at 7 and adds 1 per HealthChip, 4 once for any VigorChip and 5 once for any
        // BigHeartChip. It then halves, rounding down, for each VirusChip, and never goes below 1.
        // Example: 2 HealthChips, a VigorChip and a VirusChip give 7 + 2 + 4 = 13, halved to 6.
        // Three VirusChips alone take 7 to 3, 1 and 0, which is clamped to 1. The given saveSlot
        // is read, not the loaded one.
        var chipQuanty = 7; // original cada player
        chipQuanty += NumberOfChipsEquipped(saveSlot, "HealthChip", playerNum);
        // Extra Vigor or BigHeart chips add nothing more; only their presence counts.
        if (NumberOfChipsEquipped(saveSlot, "VigorChip", playerNum) > 0) chipQuanty += 4;
        if (NumberOfChipsEquipped(saveSlot, "BigHeartChip", playerNum) > 0) chipQuanty += 5;

        if (NumberOfChipsEquipped(saveSlot, "VirusChip", playerNum) > 0)
        {
            // The count is recomputed at each loop test, and each pass halves once.
            for (int i = 0; i < NumberOfChipsEquipped(saveSlot, "VirusChip", playerNum); i++)
            {
                chipQuanty = Mathf.FloorToInt(chipQuanty * 0.5f); // dividi por 2 para cada
            }
        }
        
        if(chipQuanty < 1) // nao deixa o jogador ficar com vida 0 nunca
            chipQuanty = 1;

        return chipQuanty;
    }

    /// <summary>
    /// Counts exact-name entries in the equipped chip list of the given save slot, which may differ
    /// from the loaded slot.
    /// </summary>
    public int NumberOfChipsEquipped(int saveSlot, string chipName, int playerNum)
    {
        int chipCount = 0; //Checks how many chips of the same name are equipped

        foreach (string chips in GlobalGameData.instance.currentData.playerDataSlots[saveSlot].playersEquipData[playerNum].chips)
        {
            if (chips == chipName)
                chipCount++;
        }

        return chipCount;
    }
    
    /// <summary>
    /// How many of the equipped weapons have this name.
    /// </summary>
    public int PlayerEquipeedItem(string itemName)
    {
        // Counts entries in currentWeapons, the owned weapon list, not the two equipped slots in
        // playersEquipData.
        int count = 0;
        foreach (EquipmentData equipmentData in GetPlayerData().currentWeapons)
        {
            if (equipmentData.equipmentName == itemName)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Same count for the loaded slot. playerNum defaults to the first player.
    /// </summary>
    public int NumberOfChipsEquipped(string chipName, int playerNum = 0)
    {
        int chipCount = 0; //Checks how many chips of the same name are equipped

        foreach (string chips in GetPlayerData().playersEquipData[playerNum].chips)
        {
            if (chips == chipName)
                chipCount++;
        }

        return chipCount;
    }

    /// <summary>
    /// Counts seen rooms whose terminal is unlocked.
    /// </summary>
    public int NumberOfUnlockedTeleports()
    {
        int quanty = 0;

        foreach (var room in GetPlayerData().seenRooms)
        {
            if (room.unlockedTerminal) quanty++;
        }

        return quanty;
    }

    /// <summary>
    /// Unlocks the terminal of the first seen room with that name. A room never added to seenRooms
    /// is left unchanged, since no entry is created here.
    /// </summary>
    public void InsertTeleportTo(string roomName)
    {
        foreach (var room in GetPlayerData().seenRooms)
        {
            if(room.roomDescriptionName == roomName)
            {
                room.unlockedTerminal = true;
                break;
            }
        }
    }

    /// <summary>
    /// True only when the room has been seen and its terminal is unlocked.
    /// </summary>
    public bool PlayerHaveTeleportTo(string roomName)
    {
        foreach (var room in GetPlayerData().seenRooms)
        {
            if(room.roomDescriptionName == roomName && room.unlockedTerminal)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Strips the loaded slot back to starting gear. The owned weapon list is replaced by one
    /// holding only "Null" at index 0, and owned chips are cleared. Both players' two slots are set
    /// to "Null", the "Iris" flag is removed, up to 99 syringes are consumed and the syringe array
    /// is replaced with two entries. The presets below index currentWeapons[1] as the first weapon
    /// they add, which holds when this reset has run first.
    /// </summary>
    public void ResetPlayersEquipment()
    {
        var data = PseudoSingleton<GlobalGameData>.instance.currentData;
        var saveFile = PseudoSingleton<GlobalGameData>.instance.loadedSlot;

        data.playerDataSlots[saveFile].currentWeapons = new List<EquipmentData>();
        //Null weapon (this weapon cant be removed from inventory)
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Null"));

        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        //Starter weapons that will be used for all playerData
        data.playerDataSlots[saveFile].playersEquipData[0].weapons = new string[2];
        data.playerDataSlots[saveFile].playersEquipData[0].weapons[0] = "Null";
        data.playerDataSlots[saveFile].playersEquipData[0].weapons[1] = "Null";

        data.playerDataSlots[saveFile].playersEquipData[1].weapons = new string[2];
        data.playerDataSlots[saveFile].playersEquipData[1].weapons[0] = "Null";
        data.playerDataSlots[saveFile].playersEquipData[1].weapons[1] = "Null";
        
        GetPlayerData().dataStrings.Remove("Iris");
        // Takes from the first Syringe stack. Consuming 99 removes the whole stack, since
        // ConsumeItem drops stacks that reach zero or less.
        Helpers.instance.ConsumeItem("Syringe", 99);
        // One entry per player; the presets index it by player number.
        Helpers.instance.GetPlayerData().currentStats.currentSyringe = new float[2];
    }

    /// <summary>
    /// Preset that fills the loaded slot as if the player had reached the Museum. It adds weapons,
    /// owned chips and items, sets 5 chip slots, replaces the story flag list and equips both
    /// players. Weapons and each player's equipped chips are appended rather than replaced, so it
    /// expects a freshly reset slot.
    /// </summary>
    public void SetPlayerEquipmentToMuseum()
    {
        SavedData data = GlobalGameData.instance.currentData;
        
        int saveFile = GlobalGameData.instance.loadedSlot;
        
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronEdge"));
        // Index 1 is IronEdge only when the list held just the "Null" entry before.
        data.playerDataSlots[saveFile].currentWeapons[1].currentLevel = 1;
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Blaster"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("WarAxe"));
        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        // Turns on the passing of time, which ReduceNPCHours and GetNPCTimeString check.
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));

        // AddPlayerItem applies its type rules and quest checks. The syringe below is instead
        // appended directly as its own non-fragile stack of 1.
        Helpers.instance.AddPlayerItem("MeteorDust", 4);
        Helpers.instance.AddPlayerItem("JumpBoots");
        data.playerDataSlots[saveFile].playerItems.Add(new PlayerItemData("Syringe", 1, false));

        // Capacity used by HaveChipSlotFor; this preset equips four chips per player.
        data.playerDataSlots[saveFile].chipSlots = 5;

        // Replaces the flag list, dropping any earlier flags, with the story flags that match this
        // point in the game.
        data.playerDataSlots[saveFile].dataStrings = new List<string>();
        data.playerDataSlots[saveFile].dataStrings.Add("Iris");
        data.playerDataSlots[saveFile].dataStrings.Add("GardenVillageIntro");
        data.playerDataSlots[saveFile].dataStrings.Add("FinishedFirstPart");
        data.playerDataSlots[saveFile].dataStrings.Add("BlacksmithCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("HeadquartersCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("TerminalChipCongrats");
        data.playerDataSlots[saveFile].dataStrings.Add("MuseumPinIconActivated");
        data.playerDataSlots[saveFile].dataStrings.Add("MetElisa");
        data.playerDataSlots[saveFile].dataStrings.Add("VanaAdvice");
        data.playerDataSlots[saveFile].dataStrings.Add("AnimaTutorial");
        
        // loop reempilhamento de itens 
        for (var l = 0; l < 2; l++)
        {
            // Each player gets a new two-slot weapon array, and the equipped chips are appended to
            // the player's existing chip list.
            data.playerDataSlots[saveFile].playersEquipData[l].weapons = new string[2];
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[0] = "IronEdge";
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[1] = "Blaster";

            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");

            // Needs the two-entry currentSyringe array that ResetPlayersEquipment creates.
            Helpers.instance.GetPlayerData().currentStats.currentSyringe[l] = 1;
        }
        
        // Sets the respawn checkpoint to a fixed spot in the Museum area's street scene.
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(new Vector3(-27,-16,0), "Museum", "MuseumStreet");
    }
    
    /// <summary>
    /// Lighter preset for the village: two weapons at base level, two chips, 4 chip slots and three
    /// story flags. Unlike the later presets it gives no dog, no upgrade level, no JumpBoots or
    /// MeteorDust, and leaves time-of-day and the last terminal as they were.
    /// </summary>
    public void SetPlayerEquipmentToVillage()
    {
        SavedData data = GlobalGameData.instance.currentData;
        
        int saveFile = GlobalGameData.instance.loadedSlot;
        
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronEdge"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Blaster"));
        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));

        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));
        data.playerDataSlots[saveFile].playerItems.Add(new PlayerItemData("Syringe", 1, false));

        data.playerDataSlots[saveFile].chipSlots = 4;

        data.playerDataSlots[saveFile].dataStrings = new List<string>();
        data.playerDataSlots[saveFile].dataStrings.Add("Iris");
        data.playerDataSlots[saveFile].dataStrings.Add("FinishedFirstPart");
        data.playerDataSlots[saveFile].dataStrings.Add("TerminalChipCongrats");

        // loop reempilhamento de itens 
        for (var l = 0; l < 2; l++)
        {
            data.playerDataSlots[saveFile].playersEquipData[l].weapons = new string[2];
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[0] = "IronEdge";
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[1] = "Blaster";

            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");

            Helpers.instance.GetPlayerData().currentStats.currentSyringe[l] = 1;
        }
    }
    
    /// <summary>
    /// Caves preset: the same kit as the Museum one plus a dog. The last terminal is set to the
    /// caves entrance instead of a checkpoint.
    /// </summary>
    public void SetPlayerEquipmentToCaves()
    {
        SavedData data = GlobalGameData.instance.currentData;
        
        int saveFile = GlobalGameData.instance.loadedSlot;
        
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronEdge"));
        data.playerDataSlots[saveFile].currentWeapons[1].currentLevel = 1;
        // Gives the dog only if none is taken yet, and spawns it when a LevelController exists.
        GivePlayerDogCheat();
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Blaster"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("WarAxe"));
        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));

        Helpers.instance.AddPlayerItem("MeteorDust", 4);
        Helpers.instance.AddPlayerItem("JumpBoots");
        data.playerDataSlots[saveFile].playerItems.Add(new PlayerItemData("Syringe", 1, false));

        data.playerDataSlots[saveFile].chipSlots = 5;

        data.playerDataSlots[saveFile].dataStrings = new List<string>();
        data.playerDataSlots[saveFile].dataStrings.Add("Iris");
        data.playerDataSlots[saveFile].dataStrings.Add("GardenVillageIntro");
        data.playerDataSlots[saveFile].dataStrings.Add("FinishedFirstPart");
        data.playerDataSlots[saveFile].dataStrings.Add("BlacksmithCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("HeadquartersCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("TerminalChipCongrats");
        data.playerDataSlots[saveFile].dataStrings.Add("CavePinIconActivated");
        data.playerDataSlots[saveFile].dataStrings.Add("MetElisa");
        data.playerDataSlots[saveFile].dataStrings.Add("VanaAdvice");
        data.playerDataSlots[saveFile].dataStrings.Add("AnimaTutorial");
        
        // loop reempilhamento de itens 
        for (var l = 0; l < 2; l++)
        {
            data.playerDataSlots[saveFile].playersEquipData[l].weapons = new string[2];
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[0] = "IronEdge";
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[1] = "Blaster";

            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");

            Helpers.instance.GetPlayerData().currentStats.currentSyringe[l] = 1;
        }
        
        // The last terminal record is replaced with a new one naming the area and scene.
        LastTerminalData newLastTerminal = new LastTerminalData();
        newLastTerminal.areaName = "GardenCaves";
        newLastTerminal.sceneName = "CavesEntrance";
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].lastTerminalData = newLastTerminal;
    }

    /// <summary>
    /// Aquarium preset: IronEdge at level 2, a dog and a larger weapon set including IronStar,
    /// GranadeLauncher and Spinner. It also sets 5 chip slots, the IrisToldBackstory flag and the
    /// last terminal at the aquarium entrance.
    /// </summary>
    public void SetPlayerEquipmentToAquarium()
    {
        SavedData data = GlobalGameData.instance.currentData;
        
        int saveFile = GlobalGameData.instance.loadedSlot;
        
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronEdge"));
        data.playerDataSlots[saveFile].currentWeapons[1].currentLevel = 2;
        GivePlayerDogCheat();
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Blaster"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronStar"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("GranadeLauncher"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("WarAxe"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Spinner"));
        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));

        Helpers.instance.AddPlayerItem("MeteorDust", 4);
        Helpers.instance.AddPlayerItem("JumpBoots");
        data.playerDataSlots[saveFile].playerItems.Add(new PlayerItemData("Syringe", 1, false));

        data.playerDataSlots[saveFile].chipSlots = 5;

        data.playerDataSlots[saveFile].dataStrings = new List<string>();
        data.playerDataSlots[saveFile].dataStrings.Add("Iris");
        data.playerDataSlots[saveFile].dataStrings.Add("GardenVillageIntro");
        data.playerDataSlots[saveFile].dataStrings.Add("FinishedFirstPart");
        data.playerDataSlots[saveFile].dataStrings.Add("BlacksmithCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("HeadquartersCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("TerminalChipCongrats");
        data.playerDataSlots[saveFile].dataStrings.Add("AquariumPinIconActivated");
        data.playerDataSlots[saveFile].dataStrings.Add("MetElisa");
        data.playerDataSlots[saveFile].dataStrings.Add("VanaAdvice");
        data.playerDataSlots[saveFile].dataStrings.Add("AnimaTutorial");
        data.playerDataSlots[saveFile].dataStrings.Add("IrisToldBackstory");
        
        // loop reempilhamento de itens 
        for (var l = 0; l < 2; l++)
        {
            data.playerDataSlots[saveFile].playersEquipData[l].weapons = new string[2];
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[0] = "IronEdge";
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[1] = "Blaster";

            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");

            Helpers.instance.GetPlayerData().currentStats.currentSyringe[l] = 1;
        }
        
        LastTerminalData newLastTerminal = new LastTerminalData();
        newLastTerminal.areaName = "Aquarium";
        newLastTerminal.sceneName = "AquariumEntrance";
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].lastTerminalData = newLastTerminal;
    }
    
    /// <summary>
    /// Highways preset: adds IceGranade, a third HealthChip and 6 chip slots. Each player's second
    /// slot holds IceGranade instead of Blaster, and the last terminal is in the suburbs.
    /// </summary>
    public void SetPlayerEquipmentToHighways()
    {
        SavedData data = GlobalGameData.instance.currentData;
        
        int saveFile = GlobalGameData.instance.loadedSlot;
        
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronEdge"));
        data.playerDataSlots[saveFile].currentWeapons[1].currentLevel = 2;
        GivePlayerDogCheat();
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Blaster"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronStar"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("GranadeLauncher"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("WarAxe"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IceGranade"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Spinner"));
        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));

        Helpers.instance.AddPlayerItem("MeteorDust", 4);
        Helpers.instance.AddPlayerItem("JumpBoots");
        data.playerDataSlots[saveFile].playerItems.Add(new PlayerItemData("Syringe", 1, false));

        data.playerDataSlots[saveFile].chipSlots = 6;

        data.playerDataSlots[saveFile].dataStrings = new List<string>();
        data.playerDataSlots[saveFile].dataStrings.Add("Iris");
        data.playerDataSlots[saveFile].dataStrings.Add("GardenVillageIntro");
        data.playerDataSlots[saveFile].dataStrings.Add("FinishedFirstPart");
        data.playerDataSlots[saveFile].dataStrings.Add("BlacksmithCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("HeadquartersCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("TerminalChipCongrats");
        data.playerDataSlots[saveFile].dataStrings.Add("HighwaysPinIconActivated");
        data.playerDataSlots[saveFile].dataStrings.Add("MetElisa");
        data.playerDataSlots[saveFile].dataStrings.Add("VanaAdvice");
        data.playerDataSlots[saveFile].dataStrings.Add("AnimaTutorial");
        data.playerDataSlots[saveFile].dataStrings.Add("IrisToldBackstory");
        
        // loop reempilhamento de itens 
        for (var l = 0; l < 2; l++)
        {
            data.playerDataSlots[saveFile].playersEquipData[l].weapons = new string[2];
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[0] = "IronEdge";
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[1] = "IceGranade";

            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");

            Helpers.instance.GetPlayerData().currentStats.currentSyringe[l] = 1;
        }
        
        LastTerminalData newLastTerminal = new LastTerminalData();
        newLastTerminal.areaName = "Suburbs";
        newLastTerminal.sceneName = "SuburbsTerminal";
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].lastTerminalData = newLastTerminal;
    }
    
    /// <summary>
    /// Factory preset: IronEdge at level 3, AutomaticBlaster and Hookshot1, eight owned chips and
    /// 10 chip slots. The factory terminal becomes the last terminal.
    /// </summary>
    public void SetPlayerEquipmentToFactory()
    {
        SavedData data = GlobalGameData.instance.currentData;
        
        int saveFile = GlobalGameData.instance.loadedSlot;
        
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronEdge"));
        data.playerDataSlots[saveFile].currentWeapons[1].currentLevel = 3;
        GivePlayerDogCheat();
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("AutomaticBlaster"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Hookshot1"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IceGranade"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("WarAxe"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Spinner"));
        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));

        Helpers.instance.AddPlayerItem("MeteorDust", 4);
        Helpers.instance.AddPlayerItem("JumpBoots");
        data.playerDataSlots[saveFile].playerItems.Add(new PlayerItemData("Syringe", 1, false));

        data.playerDataSlots[saveFile].chipSlots = 10;

        data.playerDataSlots[saveFile].dataStrings = new List<string>();
        data.playerDataSlots[saveFile].dataStrings.Add("Iris");
        data.playerDataSlots[saveFile].dataStrings.Add("GardenVillageIntro");
        data.playerDataSlots[saveFile].dataStrings.Add("FactoryNewGame");
        data.playerDataSlots[saveFile].dataStrings.Add("FinishedFirstPart");
        data.playerDataSlots[saveFile].dataStrings.Add("BlacksmithCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("HeadquartersCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("TerminalChipCongrats");
        data.playerDataSlots[saveFile].dataStrings.Add("FactoryPinIconActivated");
        data.playerDataSlots[saveFile].dataStrings.Add("MetElisa");
        data.playerDataSlots[saveFile].dataStrings.Add("VanaAdvice");
        data.playerDataSlots[saveFile].dataStrings.Add("AnimaTutorial");
        data.playerDataSlots[saveFile].dataStrings.Add("IrisToldBackstory");
        
        // loop reempilhamento de itens 
        for (var l = 0; l < 2; l++)
        {
            data.playerDataSlots[saveFile].playersEquipData[l].weapons = new string[2];
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[0] = "IronEdge";
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[1] = "Hookshot1";
            // Each player's chip list is replaced here rather than appended to, so chips equipped
            // earlier are dropped.
            data.playerDataSlots[saveFile].playersEquipData[l].chips = new List<string>();
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");

            Helpers.instance.GetPlayerData().currentStats.currentSyringe[l] = 1;
        }
        
        LastTerminalData newLastTerminal = new LastTerminalData();
        newLastTerminal.areaName = "Factory";
        newLastTerminal.sceneName = "FactoryTerminal";
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].lastTerminalData = newLastTerminal;
    }

    /// <summary>
    /// Crater tower preset: IronEdge at level 4, Hookshot2, nine chips with 13 slots, five
    /// MeteorShards and a two-syringe stack. It adds a flag for every boss crystal and sets the
    /// last terminal back in the garden village.
    /// </summary>
    public void SetPlayerEquipmentToCraterTower()
    {
        SavedData data = GlobalGameData.instance.currentData;
        
        int saveFile = GlobalGameData.instance.loadedSlot;

        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IronEdge"));
        data.playerDataSlots[saveFile].currentWeapons[1].currentLevel = 4;
        GivePlayerDogCheat();
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("AutomaticBlaster"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Hookshot2"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("IceGranade"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("WarAxe"));
        data.playerDataSlots[saveFile].currentWeapons.Add(new EquipmentData("Spinner"));
        data.playerDataSlots[saveFile].playerChips = new List<PlayerChipData>();
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("HealthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StrengthChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));
        data.playerDataSlots[saveFile].playerChips.Add(new PlayerChipData("StaminaChip"));

        Helpers.instance.AddPlayerItem("MeteorDust", 4);
        Helpers.instance.AddPlayerItem("JumpBoots");
        Helpers.instance.AddPlayerItem("MeteorShard", 5);
        data.playerDataSlots[saveFile].playerItems.Add(new PlayerItemData("Syringe", 2, false));

        data.playerDataSlots[saveFile].chipSlots = 13;

        data.playerDataSlots[saveFile].dataStrings = new List<string>();
        data.playerDataSlots[saveFile].dataStrings.Add("Iris");
        data.playerDataSlots[saveFile].dataStrings.Add("GardenVillageIntro");
        data.playerDataSlots[saveFile].dataStrings.Add("FinishedFirstPart");
        data.playerDataSlots[saveFile].dataStrings.Add("BlacksmithCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("HeadquartersCutscene");
        data.playerDataSlots[saveFile].dataStrings.Add("TerminalChipCongrats");
        data.playerDataSlots[saveFile].dataStrings.Add("MetElisa");
        data.playerDataSlots[saveFile].dataStrings.Add("VanaAdvice");
        data.playerDataSlots[saveFile].dataStrings.Add("AnimaTutorial");
        data.playerDataSlots[saveFile].dataStrings.Add("IrisToldBackstory");
        data.playerDataSlots[saveFile].dataStrings.Add("GardenBossCrystalCollected");
        data.playerDataSlots[saveFile].dataStrings.Add("MuseumBossCrystalCollected");
        data.playerDataSlots[saveFile].dataStrings.Add("AquariumBossCrystalCollected");
        data.playerDataSlots[saveFile].dataStrings.Add("FactoryBossCrystalCollected");
        data.playerDataSlots[saveFile].dataStrings.Add("HighwayBossCrystalCollected");
        data.playerDataSlots[saveFile].dataStrings.Add("EagleBossCrystalCollected");
        
        // Static map flag, so it is held outside the save slot.
        MapPopupController.revealEveryRoom = true;
        
        // loop reempilhamento de itens 
        for (var l = 0; l < 2; l++)
        {
            data.playerDataSlots[saveFile].playersEquipData[l].weapons = new string[2];
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[0] = "IronEdge";
            data.playerDataSlots[saveFile].playersEquipData[l].weapons[1] = "AutomaticBlaster";
            data.playerDataSlots[saveFile].playersEquipData[l].chips = new List<string>();
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("HealthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StrengthChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");
            data.playerDataSlots[saveFile].playersEquipData[l].chips.Add("StaminaChip");

            Helpers.instance.GetPlayerData().currentStats.currentSyringe[l] = 1;
        }
        
        LastTerminalData newLastTerminal = new LastTerminalData();
        newLastTerminal.areaName = "Garden";
        newLastTerminal.sceneName = "GardenVillage";
        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].lastTerminalData = newLastTerminal;
    }

    /// <summary>
    /// Gives the dog with id 0 to the player when no dog is taken: it names the dog, sets its
    /// starting stats, marks it rescued and taken, and adds 5 PetBerry. Each GetDogData(0) call
    /// runs GenerateDogData and searches again. Dog 0 must exist, or the first assignment throws.
    /// </summary>
    public void GivePlayerDogCheat()
    {
        if (GetCurrentDog() == null)
        {
            Helpers.instance.GetDogData(0).dogName = "Puppy";
            Helpers.instance.GetDogData(0).love = 1;
            Helpers.instance.GetDogData(0).hunger = 50;
            Helpers.instance.GetDogData(0).sleep = 1300;
            Helpers.instance.GetDogData(0).rescued = true;
            Helpers.instance.GetDogData(0).taken = true;
            
            Helpers.instance.AddPlayerItem("PetBerry", 5);
            
            if (LevelController.instance != null)
            {
                // Spawns the dogs in the current level and nudges the first one a unit to the
                // right of its spawn spot.
                LevelController.instance.SpawnDogs();

                if (LevelController.instance.currentDogs != null && LevelController.instance.currentDogs.Count > 0)
                {
                    LevelController.instance.currentDogs[0].transform.position += Vector3.right;
                }
            }
            
        }
    }

    /// <summary>
    /// Checks both weapon slots of both players. Each player's weapons array must hold at least two
    /// entries.
    /// </summary>
    public bool PlayerHaveWeaponEquipped(string targetWeapon)
    {
        if (Helpers.instance.GetPlayerData().playersEquipData[0].weapons[0] == targetWeapon)
        {
            return true;
        }
        
        if (Helpers.instance.GetPlayerData().playersEquipData[0].weapons[1] == targetWeapon)
        {
            return true;
        }
        
        if (Helpers.instance.GetPlayerData().playersEquipData[1].weapons[0] == targetWeapon)
        {
            return true;
        }
        
        if (Helpers.instance.GetPlayerData().playersEquipData[1].weapons[1] == targetWeapon)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    // Gets the angle between two points (Angle from pos1 to pos2)
    /// Everything transortmas to -90 so you dont see negative movements (means after 90 degree goes to -180)
    /// </summary>
    /// <param name="pos1"></param>
    /// <param name="pos2"></param>
    public int GetAngle(Vector3 pos1, Vector3 pos2)
    {
        // The vector points from pos2 toward pos1.
        Vector2 dir = new Vector2(pos1.x - pos2.x, pos1.y - pos2.y).normalized;

        // Atan2 gives -180 to 180 with 0 pointing right. The branches add 90, or 450 at -90 and
        // below, which gives 0 to 360 measured counter-clockwise from straight down. If pos1 is
        // right of pos2 the result is 90; above gives 180, left gives 270, directly below gives
        // 360, and just right of below gives about 1.
        float rot_z = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        //50 -130 40 140 
        if (rot_z <= -90)
        {
            //cima
            rot_z = 180 + rot_z + 270;
        }
        else if (rot_z >= -90)
        {
            //baixo
            rot_z = 90 + rot_z;
        }
        // Floored, so 89.9 gives 89.
        return Mathf.FloorToInt(rot_z);
    }
    
    /// <summary>
    /// Makes sure the shared buffer has at least 18 slots, creating a new 20-slot array otherwise,
    /// and clears every slot. The NonAlloc queries write only as many entries as they find, so
    /// without clearing, colliders from the previous query would be read again.
    /// </summary>
    public void ResetColliders()
    {
        if (overlapCollidersNonAlloc == null || overlapCollidersNonAlloc.Length < 18)
        {
            overlapCollidersNonAlloc = new Collider2D[20];
        }

        overlapGroundsIndex = 0;

        while (overlapGroundsIndex < overlapCollidersNonAlloc.Length)
        {
            overlapCollidersNonAlloc[overlapGroundsIndex] = null;
            overlapGroundsIndex++;
        }
    }
    /// <summary>
    /// Tells whether the ground at a point is a hole or deep water. It gathers ground-layer
    /// colliders in a circle and keeps the highest ElevatedGround, skipping those marked
    /// ignoredByLargeMonsters when largeCreature is set. It then returns whether that one is a hole
    /// or deep water. With checkOnlyTheHighest false, any hole or deep water found returns true at
    /// once, even under higher ground. No ground gives false.
    /// </summary>
    public bool OverlapHoleOrWater(Vector3 point, float radius = 0.1f, bool checkOnlyTheHighest = true, bool largeCreature = false)
    {
        ResetColliders();
        // Layer mask with only the ground layer bit set.
        Physics2D.OverlapCircleNonAlloc(point, radius, overlapCollidersNonAlloc, 1 << (int)Layers.ground);
        // The scratch fields are reset before each query because the other ground queries share
        // them.
        highestGround = null;
        biggestHeight = -99999f;
        
        overlapGroundsIndex = 0;
        
        while (overlapGroundsIndex < overlapCollidersNonAlloc.Length)
        {
            overlapCollider = overlapCollidersNonAlloc[overlapGroundsIndex];

            if (overlapCollider != null)
            {
                if (overlapCollider.GetComponent<ElevatedGround>() != null)
                {
                    if (!largeCreature || !overlapCollider.GetComponent<ElevatedGround>().ignoredByLargeMonsters)
                    {
                        // Strict greater-than keeps the first collider found when two heights tie.
                        if (overlapCollider.GetComponent<ElevatedGround>().GetGlobalGroundPosition() > biggestHeight)
                        {
                            biggestHeight = overlapCollider.GetComponent<ElevatedGround>().GetGlobalGroundPosition();
                            highestGround = overlapCollider.GetComponent<ElevatedGround>();
                        }

                        if (overlapCollider.GetComponent<ElevatedGround>().hole || overlapCollider.GetComponent<ElevatedGround>().deepWater)
                        {
                            if (checkOnlyTheHighest == false)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            overlapGroundsIndex++;
        }


        if(highestGround != null)
        {
            if(highestGround.GetComponent<ElevatedGround>().hole || highestGround.GetComponent<ElevatedGround>().deepWater)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// OverlapCircleAll allocates a new array on each call, unlike the buffered ground queries.
    /// </summary>
    public bool OverlapPlayer(Vector3 point, float radius = 0.1f)
    {
        if (Physics2D.OverlapCircleAll(point, radius, 1 << (int)Layers.Player).Length > 0)
        {            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Height of the highest ground under a point, or 0 when there is none. So no ground and ground
    /// at height 0 give the same result.
    /// </summary>
    public float HighestGroundHeight(Vector3 point, bool largeCreature = false)
    {
        ElevatedGround ground = HighestGround(point, largeCreature);
        if (ground == null)
            return 0f;
        else
            return ground.GetGlobalGroundPosition();
    }
    
    /// <summary>
    /// Same as above over a circle of the given radius.
    /// </summary>
    public float HighestGroundHeight(Vector3 point, float radius, bool largeCreature = false)
    {
        ElevatedGround ground = HighestGround(point,radius,largeCreature);
        if (ground == null)
            return 0f;
        else
            return ground.GetGlobalGroundPosition();
    }

    /// <summary>
    /// Finds the highest ElevatedGround among ground-layer colliders overlapping a circle. With
    /// detectCrate false, colliders that have a HoldableCratePlatform are skipped. With
    /// largeCreature set, ground marked ignoredByLargeMonsters is skipped. Returns null when
    /// nothing qualifies.
    /// </summary>
    public ElevatedGround HighestGround(Vector3 point, float radius, bool largeCreature = false, bool detectCrate = true)
    {
        ResetColliders();
        Physics2D.OverlapCircleNonAlloc(point, radius, overlapCollidersNonAlloc, 1 << (int)Layers.ground);
        highestGround = null;
        biggestHeight = -99999f;
        
        overlapGroundsIndex = 0;
        
        while (overlapGroundsIndex < overlapCollidersNonAlloc.Length)
        {
            overlapCollider = overlapCollidersNonAlloc[overlapGroundsIndex];

            if (overlapCollider != null)
            {
                if (detectCrate || overlapCollider.GetComponent<HoldableCratePlatform>() == null)
                {
                    if (overlapCollider.GetComponent<ElevatedGround>() != null)
                    {
                        if (!largeCreature || !overlapCollider.GetComponent<ElevatedGround>().ignoredByLargeMonsters)
                        {
                            if (overlapCollider.GetComponent<ElevatedGround>().GetGlobalGroundPosition() > biggestHeight)
                            {
                                biggestHeight = overlapCollider.GetComponent<ElevatedGround>().GetGlobalGroundPosition();
                                highestGround = overlapCollider.GetComponent<ElevatedGround>();
                            }
                        }
                    }
                }
            }

            overlapGroundsIndex++;
        }

        return highestGround;
    }
    
    /// <summary>
    /// Point version of the query above, using OverlapPointNonAlloc with the same filters and tie
    /// rule.
    /// </summary>
    public ElevatedGround HighestGround(Vector3 point, bool largeCreature = false, bool detectCrate = true)
    {
        ResetColliders();
        Physics2D.OverlapPointNonAlloc(point, overlapCollidersNonAlloc, 1 << (int)Layers.ground);
        highestGround = null;
        biggestHeight = -99999f;
        
        overlapGroundsIndex = 0;
        
        while (overlapGroundsIndex < overlapCollidersNonAlloc.Length)
        {
            overlapCollider = overlapCollidersNonAlloc[overlapGroundsIndex];

            if (overlapCollider != null)
            {
                if (detectCrate || overlapCollider.GetComponent<HoldableCratePlatform>() == null)
                {
                    if (overlapCollider.GetComponent<ElevatedGround>() != null)
                    {
                        if (!largeCreature || !overlapCollider.GetComponent<ElevatedGround>().ignoredByLargeMonsters)
                        {
                            if (overlapCollider.GetComponent<ElevatedGround>().GetGlobalGroundPosition() > biggestHeight)
                            {
                                biggestHeight = overlapCollider.GetComponent<ElevatedGround>().GetGlobalGroundPosition();
                                highestGround = overlapCollider.GetComponent<ElevatedGround>();
                            }
                        }
                    }
                }
            }

            overlapGroundsIndex++;
        }

        return highestGround;
    }

    // reduces the remaining hours of time for all npcs
    public void ReduceNPCHours()
    {
        // When time does not pass for this save, no hours are taken from the player or from any
        // NPC.
        if (!GetPlayerData().timeOfDayPasses)
            return;
        
        // The player loses an hour per call, except in the CraterTower area or with time assist
        // on. The value is then kept at 0 or more.
        if(MapManager.instance.playerRoom.areaName != "CraterTower" && !Helpers.instance.GetPlayerData().timeAssist)
            Helpers.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours--;
        
        if(Helpers.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours < 0)
            Helpers.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours = 0;
        
        // Each NPC loses an hour unless time assist is on. IrisNPC's hours stay unchanged while
        // the player is in the CraterTower area.
        foreach (var npc in Helpers.instance.GetPlayerData().npcData)
        {
            if (npc.npcName == "IrisNPC" && MapManager.instance.playerRoom.areaName == "CraterTower")
            {
                
            }
            else if(!Helpers.instance.GetPlayerData().timeAssist) npc.remainingHours--;
            
            if (npc.remainingHours < 0)
                npc.remainingHours = 0;

            // While the save has the "Iris" flag, IrisNPC ends this method with at least 1 hour: a
            // value that drops from 1 to 0 is put back to 1.
            if (npc.npcName == "IrisNPC")
            {
                if (npc.remainingHours < 1)
                {
                    if (Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
                    {
                        npc.remainingHours = 1;
                    }
                }
            }
        }
    }

    // retorna quanto tempo o npc tem restando, usa esse método para mostrar na tela o tempo que o npc tem restando
    public int GetRemainingNPCTime(string npcName)
    {
        // Adds entries for database NPCs missing from the save before reading.
        GenerateAllNPCData();

        int numberOfHours = 0;

        // "player" and "alma", in any casing, read the player's own remaining hours.
        if (npcName.ToLower() == "player" || npcName.ToLower() == "alma")
        {
            numberOfHours = Helpers.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours;
        }
        else
        {
            // There is no break, so if a name appears twice the last entry wins. An unknown name
            // gives 0.
            foreach (var npcData in Helpers.instance.GetPlayerData().npcData)
            {
                if (npcData.npcName == npcName)
                {
                    numberOfHours = npcData.remainingHours;
                }
            }
        }

        return numberOfHours;
    }

    /// <summary>
    /// Makes sure the save has an NPCData entry for every NPC in the database. Each missing NPC is
    /// added with its total hours minus the hours already played, from
    /// GetRemainingTimeInHoursFromAStartingNPCTime. Existing entries are left as they are.
    /// </summary>
    public void GenerateAllNPCData()
    {
        if (Helpers.instance.GetPlayerData().npcData == null)
        {
            Helpers.instance.GetPlayerData().npcData = new List<NPCData>();
        }

        // cria dados com o tempo de cada npc
        foreach (var npc in Lists.instance.npcDatabase.npcList)
        {
            bool haveData = false;
            foreach (var npcData in Helpers.instance.GetPlayerData().npcData)
            {
                if (npcData.npcName == npc.npcName)
                    haveData = true;
            }
            if (haveData == false)
                Helpers.instance.GetPlayerData().npcData.Add(new NPCData(npc.npcName, Helpers.instance.GetRemainingTimeInHoursFromAStartingNPCTime(npc.totalHours), npc.itemsOnSale, npc.startingLocation));
        }
    }

    // retorna em string quanto tempo o npc tem restando, usa esse métoto para mostrar na tela o tempo que o npc tem restando
    public string GetNPCTimeString(string npcName)
    {
        // Builds the remaining-time text shown on screen. It is empty when time does not pass, and
        // "???" plus the plural term for GrimReaperNPC. Exactly 1 hour uses the singular term and
        // any other count the plural, so 5 gives "5 " followed by the plural term. With time
        // assist on, the "[gray]" tag goes in front.
        GenerateAllNPCData();

        string finalString = "";
        
        if (!GetPlayerData().timeOfDayPasses)
            return finalString;

        int numberOfHours = 0;

        if (npcName.ToLower() == "player" || npcName.ToLower() == "alma")
        {
            numberOfHours = Helpers.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours;
        }
        else
        {
            foreach (var npcData in Helpers.instance.GetPlayerData().npcData)
            {
                if (npcData.npcName == npcName)
                {
                    numberOfHours = npcData.remainingHours;
                }
            }
        }
        if (npcName == "GrimReaperNPC")
        {
            finalString = "??? " + TranslationSystem.FindTerm("Terms", "HoursRemaining");
        }
        else if(numberOfHours == 1)
        {
            finalString += numberOfHours + " " + TranslationSystem.FindTerm("Terms", "HourRemaining");
        }
        else
        {
            finalString += numberOfHours + " " + TranslationSystem.FindTerm("Terms", "HoursRemaining");
        }

        if (Helpers.instance.GetPlayerData().timeAssist)
        {
            finalString = finalString.Insert(0,"[gray]");
        }

        return finalString;
    }

    /// <summary>
    /// Elapsed hours count day 1 as zero: day 2 at hour 6 is 24 + 6 = 30 hours, so an NPC starting
    /// with 72 has 42 left. The result is negative when more time has passed than the NPC started
    /// with.
    /// </summary>
    public int GetRemainingTimeInHoursFromAStartingNPCTime(int startingRemaningHoursForThisNPC)
    {
        GameplayTime gameTime = Helpers.instance.GetPlayerData().currentGameplayTime;

        int hoursPassed = (((gameTime.inGameDays - 1) * 24) + gameTime.inGameHours);

        return startingRemaningHoursForThisNPC - hoursPassed;
    }

    /// <summary>
    /// Looks in the weapon database first, then the armor database, logging each lookup. An unknown
    /// name falls back to Gun instead of failing.
    /// </summary>
    public EquipmentClass GetEquipmentClass(string equipmentName)
    {
        Debug.Log("pegando classe do = " + equipmentName);
        foreach (var weapon in PseudoSingleton<Lists>.instance.weaponDatabase.weaponList)
        {
            if(weapon.itemName == equipmentName)
            {
                Debug.Log("é " + weapon.weaponClass);
                return weapon.weaponClass;
            }
        }

        foreach (var armor in PseudoSingleton<Lists>.instance.armorDatabase.armorList)
        {
            if (armor.itemName == equipmentName)
            {
                Debug.Log("é " + EquipmentClass.Armor);
                return EquipmentClass.Armor;
            }
        }

        Debug.Log("Nao encontrou o equipamento de nome = " + equipmentName);
        return EquipmentClass.Gun;// para dar nenhum erro
    }
    
    /// <summary>
    /// Bullet count at the given level, taken from the weapon's own data. Unknown weapons get 10.
    /// </summary>
    public int GetTotalBullets(string equipmentName, int level = 0)
    {
        foreach (var weapon in PseudoSingleton<Lists>.instance.weaponDatabase.weaponList)
        {
            if(weapon.itemName == equipmentName)
            {
                return weapon.GetBulletsAtLevel(level);
            }
        }
        
        return 10;
    }

    public GameplayTime GetCurrentTimeData()
    {
        // The loaded slot's time record, the same object that GetPlayerData().currentGameplayTime
        // gives.
        return PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentGameplayTime;
    }

    /// <summary>
    /// Maps the in-game hour to a stage: 19 and later is Night, 17-18 Evening, 7-16 Day, 5-6
    /// Morning, and 4 or earlier Night again.
    /// </summary>
    public DayStages GetCurrentDayStage()
    {
        if (GetCurrentTimeData().inGameHours > 18)
        {
            return DayStages.Night;
        }

        if (GetCurrentTimeData().inGameHours > 16)
        {
            return DayStages.Evening;
        }

        if (GetCurrentTimeData().inGameHours > 6)
        {
            return DayStages.Day;
        }

        if (GetCurrentTimeData().inGameHours > 4)
        {
            return DayStages.Morning;
        }
        
        return DayStages.Night;
    }

    /// <summary>
    /// Metodo importante para teleportar todos os jogadores. Ele te diz se algum jogador estava longe ou nao do lugar
    /// </summary>
    /// <param name="targetPos"></param>
    public bool TeleportAllPlayersTo(Vector3 targetPos, float height, float tolerableDistance = 0f)
    {
        // pra saber se algum jogador estava longe da posição e por isso ele foi teleportado
        var anyPlayerTeleported = false;

        // Only active, living players farther than tolerableDistance from the target are moved.
        // With the default 0, any player not exactly on the target is teleported. The return value
        // tells whether at least one player was moved.
        foreach(var player in PlayersManager.instance.playerObjects)
        {

            if (player.gameObject.activeInHierarchy && player.myCharacter.dead == false && Vector3.Distance(player.transform.position, targetPos) > tolerableDistance)
            {
                player.myCharacter.TeleportTo(targetPos, height);
                anyPlayerTeleported = true;
            }
        }

        return anyPlayerTeleported;
    }

    /// <summary>
    /// Cycles Digital to Right and Right to Left. Any other value, Left included, becomes Digital.
    /// </summary>
    public PortraitType FlipPortraitOrientation(PortraitType currentP)
    {
        if (currentP == PortraitType.DigitalPortrait)
        {   return PortraitType.RightPortrait; }
        else if (currentP == PortraitType.RightPortrait)
        {   return PortraitType.LeftPortrait;}
        else
        {   return PortraitType.DigitalPortrait; }
    }

    /// <summary>
    /// Sets the RectTransform pivot to the sprite's pivot by dividing the sprite pivot, in pixels,
    /// by the rect size. A pivot of (16, 8) on a 32 by 32 rect gives (0.5, 0.25). This matches only
    /// when the rect size is in the sprite's pixel units.
    /// </summary>
    public void SetRectPivotToSprite(Image imageComponent)
    {
        // the size of the image
        var size = imageComponent.GetComponent<RectTransform>().sizeDelta;
        // the pivot of the sprite in pixels, using the old sprite pivot XY which ranges from 0 to 1
        var pivot = imageComponent.sprite.pivot;
        // the new pivot for the RectTransform
        var newPivot = new Vector2(pivot.x / size.x, pivot.y / size.y);

        imageComponent.GetComponent<RectTransform>().pivot = newPivot;
    }

    /// <summary>
    /// Removes fragile items from every save slot, not only the loaded one. It builds a new list of
    /// the non-fragile entries and swaps it in. Slots or item lists that are null are skipped.
    /// </summary>
    public void ClearFragileItems()
    {
        // itera todos os slots de save
        foreach(var dataSlot in PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots)
        {
            if(dataSlot != null && dataSlot.playerItems != null)
            {
                List<PlayerItemData> newItemsList = new List<PlayerItemData>();
                // itera todos os itens do player e adiciona pra lista apenas os nao frageis
                foreach (var itemData in dataSlot.playerItems)
                {
                    if (!itemData.fragile)
                    {
                        newItemsList.Add(itemData);
                    }
                }

                // substitui a lista
                dataSlot.playerItems = newItemsList;

            }
        }

    }

    /// <summary>
    /// Finds the dungeon raid record for the active scene by name and returns null when none
    /// matches. The list is created if the save has none.
    /// </summary>
    public DungeonRoomInfo GetDungeonRaidRoomData()
    {
        if (GetPlayerData().dungeonRaidRooms == null)
        {
            GetPlayerData().dungeonRaidRooms = new List<DungeonRoomInfo>();
        }

        foreach (var dungeonRoom in GetPlayerData().dungeonRaidRooms)
        {
            if (dungeonRoom.sceneName == SceneManager.GetActiveScene().name)
            {
                return dungeonRoom;
            }
        }


        return null;
    }
    
    /// <summary>
    /// Central accessor for the loaded save slot. It re-reads loadedSlot on each call, so changing
    /// the slot redirects every helper that goes through it.
    /// </summary>
    public PlayerData GetPlayerData()
    {
        return PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot];
    }

    /// <summary>
    /// Picks the item from the list that the player has fewest of, checking only backpack items, so
    /// weapons and chips count as missing. Owned items compete with &lt;=, so a later tie wins. An
    /// item the player lacks sets the count to 0 and wins over anything owned. Holding A x3 and B
    /// x1 with no C, [A, B, C] gives C and [A, B] gives B. An empty list gives "".
    /// </summary>
    public string GetItemPlayerLacks(List<string> listOfItems)
    {
        string itemPlayerLacks = "";
        int currentPlayerCountOfThatItem = 99999;
        
        // para cada item dentro da lista...
        foreach (var item in listOfItems)
        {
            Debug.Log("Analisando item = " + item);

            int itemQuantyPlayerHas = 0;
            foreach (var playerItem in GetPlayerData().playerItems)
            {
                if (playerItem.itemName == item)
                {
                    if (playerItem.quanty <= currentPlayerCountOfThatItem)
                    {
                        Debug.Log("Escolheu ele");
                        itemPlayerLacks = playerItem.itemName;
                        currentPlayerCountOfThatItem = playerItem.quanty;
                    }

                    itemQuantyPlayerHas = playerItem.quanty;
                }
            }

            if (itemQuantyPlayerHas == 0)
            {
                itemPlayerLacks = item;
                currentPlayerCountOfThatItem = 0;
            }
        }

        return itemPlayerLacks;
    }

    /// <summary>
    /// True when money is at least the amount; an equal amount is enough.
    /// </summary>
    public bool PlayerHaveMoney(int moneyQuanty)
    {
        if (Helpers.instance.GetPlayerData().currentStats.playerMoney < moneyQuanty)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fragile flag of the first backpack stack with that name, or false when there is none.
    /// </summary>
    public bool CheckIfPlayerHaveFragileItem(string itemName)
    {
        foreach (var itemData in GetPlayerData().playerItems)
        {
            if (itemData.itemName == itemName)
            {
                return itemData.fragile;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns how many of an item the player has, checking in order. First comes the quantity of
    /// the first backpack stack with that name, then 1 for an owned weapon or armor. After that
    /// comes the number of owned chip entries, and 0 if nothing matches.
    /// </summary>
    public int PlayerHaveItem(string itemName)
    {
        foreach(var item in GetPlayerData().playerItems)
        {
            if(item.itemName == itemName)
            {
                return item.quanty;
            }
        }

        foreach (var weapon in GetPlayerData().currentWeapons)
        {
            if (weapon.equipmentName == itemName)
                return 1;
        }

        foreach (var armor in GetPlayerData().currentArmors)
        {
            if (armor.equipmentName == itemName)
                return 1;
        }

        int chipQuanty = 0;
        foreach (var chip in GetPlayerData().playerChips)
        {
            if (chip.chipName == itemName)
            {
                chipQuanty++;
            }
        }

        if(chipQuanty != 0)
            return chipQuanty;

        return 0;
    }

    /// <summary>
    /// Returns true if the player has a gun that is not a grenade launcher
    /// </summary>
    /// <returns></returns>
    public bool PlayerHaveGunThatIsNotGrenade()
    {
        foreach (var weapon in GetPlayerData().currentWeapons)
        {
            // Substring test on "Granade", so every weapon with that in its name, IceGranade
            // included, is skipped along with the launcher.
            if (weapon.equipmentName.Contains("Granade")) continue;
            
            if (weapon.equipmentClass == EquipmentClass.Gun)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Returns true if the player has any gun
    /// </summary>
    /// <returns></returns>
    public bool PlayerHaveGun()
    {
        // True if any owned weapon's class is Gun.
        foreach (var weapon in GetPlayerData().currentWeapons)
        {
            if(weapon.equipmentClass == EquipmentClass.Gun)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Takes quanty from the first backpack stack with that name and removes the stack when it
    /// reaches zero or less. A missing item does nothing. Every item name is logged along the way.
    /// </summary>
    public void ConsumeItem(string itemName, int quanty = 1)
    {
		Debug.Log("Player items = ");
        foreach(var item in GetPlayerData().playerItems)
        {
            Debug.Log(item.itemName);
            if(item.itemName == itemName)
            {
                Debug.Log("Consuming item...");
                item.quanty -= quanty;

                if (item.quanty <= 0)
                    GetPlayerData().playerItems.Remove(item);

                // Leaving at once is needed after a Remove, because continuing a foreach over a
                // changed List throws.
                break;
            }
        }
    }

    /// <summary>
    /// Removes the saved generated-area entry with that name. Returning right after Remove leaves
    /// the loop before the changed list is enumerated again. The timesUsed reset below runs only
    /// when no entry matched, and it then needs a DungeonMapGenerator instance.
    /// </summary>
    public void DeleteGeneratedAreaData(string areaName) // em pedaços, vejo ali no metodo do generator
    {
        foreach(var area in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].generatedAreas)
        {
            if(area.areaName == areaName)
            {
            	Debug.Log("Deleted data for area " + areaName);
                GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].generatedAreas.Remove(area);
                return;
            }
        }

        foreach(var room in DungeonMapGenerator.instance.previousRoomDescription)
        {
            room.timesUsed = 0;
        }
    }

    /// <summary>
    /// Adds a generated-area entry for the room's area unless one with that name already exists.
    /// </summary>
    public void CreateGeneratedAreaData(AlreadyPlacedRoom newRoom)
    {
        foreach(var area in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].generatedAreas)
        {
            if(area.areaName == newRoom.myRoomDescription.areaName)
            {
                return;
            }
        }

        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].generatedAreas.Add(new GeneratedArea(newRoom.myRoomDescription.areaName));
        
        return;
    }

    /// <summary>
    /// Records a room as seen by scene name, once per name. A null room is ignored.
    /// </summary>
    public void CreateVisitedRoomDescriptionData(RoomDescription newRoom)
    {
        if (newRoom == null)
            return;

        foreach(var rD in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].seenRooms)
        {
            if(rD.roomDescriptionName == newRoom.sceneName)
            {
                return;
            }
        }

        GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].seenRooms.Add(new VisitedRoomDescription(newRoom.sceneName));
        
        return;
    }

    /// <summary>
    /// Get-or-create: when no seen-room entry exists, it adds one and looks again, and the second
    /// search finds it. newRoom must not be null.
    /// </summary>
    public VisitedRoomDescription GetVisitedRoomDescription(RoomDescription newRoom)
    {
        foreach(var rD in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].seenRooms)
        {
            if(rD.roomDescriptionName == newRoom.sceneName)
            {
                return rD;
            }
        }

        CreateVisitedRoomDescriptionData(newRoom);
        return GetVisitedRoomDescription(newRoom);
    }

    /// <summary>
    /// Saved generated-area entry with that name, or null.
    /// </summary>
    public GeneratedArea GetGeneratedArea(string areaName)
    {
        foreach(var area in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].generatedAreas)
        {
            if(area.areaName == areaName)
            {
                return area;
            }
        }

        return null;
    }
    /// <summary>
    /// Uses Get8AxisDirection's thresholds, so (1, 1) counts as diagonal and (1, 0.3) does not.
    /// </summary>
    public bool isDiagonal(Vector3 axisDirection)
    {
        AxisDirections dir = Get8AxisDirection(axisDirection.normalized);
        if (dir == AxisDirections.UP_RIGHT || dir == AxisDirections.UP_LEFT || dir == AxisDirections.DOWN_RIGHT || dir == AxisDirections.DOWN_LEFT)
            return true;
        return false;
    }
    
    /// <summary>
    /// Collider bounds are only meaningful while the collider is enabled, so it is switched on just
    /// long enough to read them and then restored. The point is uniform over the bounds rectangle,
    /// with z set to 0.
    /// </summary>
    public Vector3 RandomPointInsideCollider(BoxCollider2D collider)
    {
        bool wasEnabled = collider.enabled;
        collider.enabled = true;
        float randomX = collider.bounds.min.x + collider.bounds.size.x * UnityEngine.Random.value;
        float randomY = collider.bounds.min.y + collider.bounds.size.y * UnityEngine.Random.value;

        collider.enabled = wasEnabled;        
        return new Vector3(randomX, randomY, 0f);
    }

    /// <summary>
    /// State for exclusiveRandom. previousRandom persists between calls from any caller and starts
    /// at 0.
    /// </summary>
    private int previousRandom;
    private int nextRandom;
    private int tries;
    
    /// <summary>
    /// retorna um numero entre o valor mínimo e o máximo, evitando que a proxima vez que chame esse método volte o mesmo numero que o anterior
    /// </summary>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public int exclusiveRandom(int min, int max)
    {
        // Draws an int from min to max inclusive and redraws, up to 10 times, while it equals the
        // previous result. When min equals max, or the draws keep repeating, the repeat is
        // returned after 10 tries.
        nextRandom = 0;
        tries = 0;
        
        do
        {
            // Random.Range with ints excludes its upper bound, hence max + 1.
            nextRandom = UnityEngine.Random.Range(min, max + 1); 
            tries++;
        }
        while(nextRandom == previousRandom && tries < 10);

        previousRandom = nextRandom;
        return nextRandom;
    }

    /// <summary>
    /// Running angle for GetSemiRandomVector3, shared across calls.
    /// </summary>
    private int angle = 0;

    /// <summary>
    /// funciona bem, mas o resultado é um vetor diferente de (0,1) ou (1,0) ou qualquer vetor unitario. É altamente impróprio. Se for usar isso é importante fazer normalized no resultado final.
    /// </summary>
    /// <returns></returns>
    public Vector3 GetSemiRandomVector3(int spread)
    {
        // Each call advances the angle by spread degrees and returns its (cos, sin), a vector of
        // length 1 up to float rounding. With spread 90 starting from 0, calls give (0,1), (-1,0),
        // (0,-1), then (1,0). Only values above 360 wrap, and a negative spread is never wrapped.
        angle += spread;

        if (angle > 360)
            angle -= 360;
                    
        return (Vector3.right * Mathf.Cos(angle * Mathf.Deg2Rad) + Vector3.up * Mathf.Sin(angle * Mathf.Deg2Rad));
    }
    
    /// <summary>
    /// Scratch vector for GetDirection.
    /// </summary>
    private Vector3 tempVector3;
    
    /// <summary>
    /// Returns a unit vector at right angles to the line from currentPosition to targetPosition in
    /// the XY plane. Direction 1 turns counter-clockwise and -1 clockwise. Going from (0,0) toward
    /// (1,0) gives (0,1) or (0,-1).
    /// </summary>
    public Vector3 PerpendicularVector(Vector3 currentPosition, Vector3 targetPosition, int direction = 1)
    {
        // z is copied first so depth does not affect the direction.
        targetPosition.z = currentPosition.z;
        targetPosition -= currentPosition;
        targetPosition = targetPosition.normalized;

        float angle = Mathf.Atan2(targetPosition.y, targetPosition.x) * Mathf.Rad2Deg + (90 * direction);
        angle *= Mathf.Deg2Rad;

        targetPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));

        return targetPosition.normalized;
    }

    /// <summary>
    /// Decides which way to circle around rotationPosition. It steps one unit along each
    /// perpendicular and returns 1 if the counter-clockwise step lands nearer desiredTarget,
    /// otherwise -1, ties included. From (0,0), with rotationPosition (1,0) and target (0,5), the
    /// (0,1) step is nearer, so the result is 1.
    /// </summary>
    public int ClockWiseOrCounterClockWise(Vector3 currentPosition, Vector3 rotationPosition, Vector3 desiredTarget)
    {
        // ve qual vetor perpendicular aponta pro lado desejado
        Vector3 perp1 = this.PerpendicularVector(currentPosition, rotationPosition);
        Vector3 perp2 = this.PerpendicularVector(currentPosition, rotationPosition, -1);

        if (Vector3.Distance(currentPosition + perp1, desiredTarget) < Vector3.Distance(currentPosition + perp2, desiredTarget))
        {
            return 1;
        }

        return -1;
    }

    /// <summary>
    /// Signed: positive when object1 sits higher.
    /// </summary>
    public float HeightDistance(SortingObject object1, SortingObject object2)
    {
        return object1.globalHeight - object2.globalHeight;
    }

    /// <summary>
    /// Two objects intersect in height when either one's base lies within the other's span, from
    /// its base to base plus Zsize. If either carries a GranadeController or ExplosionController,
    /// the span grows by 1.5. With object1 at 0 and Zsize 1, object2 at 1.2 misses normally but
    /// hits when an explosion is involved.
    /// </summary>
    public bool HeightIntersect(SortingObject object1, SortingObject object2)
    {
        if(object2.globalHeight <= object1.globalHeight + object1.Zsize & object2.globalHeight >= object1.globalHeight)
        {
            return true;
        }
        if(object1.globalHeight <= object2.globalHeight + object2.Zsize & object1.globalHeight >= object2.globalHeight)
        {
            return true;
        }

        if(object1.GetComponent<GranadeController>() != null || object2.GetComponent<GranadeController>() || object1.GetComponent<ExplosionController>() != null || object2.GetComponent<ExplosionController>())
        {
            if (object2.globalHeight <= object1.globalHeight + object1.Zsize + 1.5f & object2.globalHeight >= object1.globalHeight)
            {
                return true;
            }
            if (object1.globalHeight <= object2.globalHeight + object2.Zsize + 1.5f & object1.globalHeight >= object2.globalHeight)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Returns the nearest transform from a transform list
    /// </summary>
    /// <param name="objList"></param>
    /// <param name="targetPosition"></param>
    /// <returns></returns>
    public virtual Transform GetNearestObject(Transform[] objList, Vector3 targetPosition)
    {
        // The starting distance is 999999, so only objects nearer than that are picked. An empty
        // array gives null.
        float dist = 0;
        float nearestDist = 999999f;
        Transform foundthing = null;

        foreach (var t in objList)
        {
            dist = Vector3.Distance(t.position, targetPosition);
            if(dist < nearestDist)
            {
                nearestDist = dist;
                foundthing = t;
            }
        }

        return foundthing;
    }


    /// <summary>
    /// Returns the position of the point farthest from position, among points more than 6 units
    /// from exclude. If none qualifies it returns points[0], so the array must not be empty.
    /// </summary>
    public Vector3 GetFarthestPointFrom(Transform[] points, Vector3 position, Vector3 exclude)
    {
        List<Transform> forbidden = new List<Transform>();

        float hightestDistance = 0f;
        Transform farthestPoint = points[0];
        foreach (var point in points)
        {
            if (Vector3.Distance(point.transform.position, position) > hightestDistance)
            {
                if (forbidden != null && !forbidden.Contains(point))
                {
                    if (Vector3.Distance(point.position, exclude) > 6f)
                    {
                        hightestDistance = Vector3.Distance(point.transform.position, position);
                        farthestPoint = point;
                    }
                }
            }
        }

        if (forbidden == null)
        {
            forbidden = new List<Transform>();
        }

        return farthestPoint.position;

    }

    /// <summary>
    /// Returns the nearest player from a list, but it never returns a diying or dead player
    /// </summary>
    /// <param name="targetPosition"></param>
    /// <returns></returns>
    public virtual PlayerInfo GetNearestPlayer(Vector3 targetPosition)
    {
        // Nearest living, active player by distance to the target. A missing transform is fetched
        // through GetDependencies first. When no player qualifies it returns playerObjects[0],
        // even if that player is dead.
        float dist = 0;
        float nearestDist = 999999f;
        PlayerInfo foundthing = null;
        
        foreach (var t in PlayersManager.instance.players)
        {
            if(t.myCharacter != null && t.gameObject.activeSelf)
            {
                if (t.myCharacter.dead)
                {
                    continue;
                }

                if (t.myCharacter.myTransform == null)
                {
                    t.myCharacter.GetDependencies();
                }
            
                dist = Vector3.Distance(t.myCharacter.myTransform.position, targetPosition);
                if(dist < nearestDist && !t.myCharacter.dead)
                {
                    nearestDist = dist;
                    foundthing = t;
                }
            }
        }

        if (foundthing == null)
        {
            return PlayersManager.instance.playerObjects[0];
        }

        return foundthing;
    }

	/// <summary>
	/// Also treats the literal text "Null", which the equipment code stores in empty weapon slots,
	/// as empty.
	/// </summary>
	public static bool IsNullOrEmpty(string myString)
	{
		if (string.IsNullOrEmpty(myString))
			return true;
		if (myString == "" || myString == "Null")
			return true;
		if (myString == null)
			return true;
		return false;
	}

	/// <summary>
	/// Uses sharedMaterial so no per-renderer copy of the material is created, and skips renderers
	/// already using it.
	/// </summary>
	public static void ChangeMaterial(SpriteRenderer[] renderers, Material newMaterial)
	{
		for(int j=0;j<renderers.Length;j++)
		{
			if(renderers[j].sharedMaterial != newMaterial)
				renderers[j].sharedMaterial = newMaterial;
		}
	}

    /// <summary>
    /// Returns true if the two floats are almost the same number
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
	public static bool proximityCheck(float a, float b)
	{
		// The two values must be strictly less than 0.1 apart; exactly 0.1 is not close.
		if(Mathf.Abs(a-b) < 0.1f)
			return true;

		return false;
	}
	
	public static bool proximityCheck(Vector3 a, Vector3 b)
	{
		// Distance over all three axes, which must be strictly under 0.1.
		if(Vector3.Distance(a,b) < 0.1f)
			return true;

		return false;
	}
	
	/// <summary>
	/// Returns the direction from one spot to the other (0-1 or 1-0)
	/// </summary>
	/// <returns></returns>
	public Vector3 GetDirection(Vector3 currentPos, Vector3 targetPos)
	{
		// Picks the dominant axis of the normalized direction, and ties go horizontal, so (3, 3)
		// gives right. Equal positions give a zero vector and return Vector3.zero. The direction
		// is also logged on each call.
		tempVector3 = (targetPos - currentPos).normalized;
        Debug.Log(tempVector3);
        if(tempVector3.x > 0 && Mathf.Abs(tempVector3.x) >= Mathf.Abs(tempVector3.y))
			return Vector3.right;
  		else if( tempVector3.x < 0 && Mathf.Abs(tempVector3.x) >= Mathf.Abs(tempVector3.y))
			return Vector3.left;
        else if (tempVector3.y > 0 && Mathf.Abs(tempVector3.y) > Mathf.Abs(tempVector3.x))
			return Vector3.up;
        else if (tempVector3.y < 0 && Mathf.Abs(tempVector3.y) > Mathf.Abs(tempVector3.x))
            return Vector3.down;
		else
			return Vector3.zero;

	}

	public bool RandomBool()
	{
		// Integer Range excludes the top, so the draw is 0 or 1 with even odds.
		if (UnityEngine.Random.Range(0,2) == 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Returns a random direction (1 or -1)
	/// </summary>
	/// <returns></returns>
	public int RandomDirection ()
	{
		if (UnityEngine.Random.Range(0,2) == 0)
			return 1;
		else
			return -1;
	}

	/// <summary>
	/// Turns a KeyCode name into a short uppercase label. Return gives "ENTER", Alpha5 gives "5"
	/// and Backspace gives "B.SPACE". Joystick1Button3 loses its first 15 characters, leaving "3",
	/// and becomes "JOY 03". Later rules act on the result of earlier ones, and a matched direction
	/// word replaces the whole name.
	/// </summary>
	public static string keyName(KeyCode tecla)
	{
		string nomeTecla = tecla.ToString();

		if(nomeTecla == "Return")
			nomeTecla = "Enter";

		if(nomeTecla.Contains("Alpha"))
			nomeTecla = nomeTecla.Remove(0,5);

		if(nomeTecla == "CapsLock")
			nomeTecla = "C.LOCK";

		if(nomeTecla == "Semicolon")
			nomeTecla = "Semi-C";

		if (nomeTecla.Contains("Joystick"))
		{
			// The text left after the first 15 characters must be a number, since
			// DecimalNumberString parses it.
			nomeTecla = nomeTecla.Remove(0, 15);
			nomeTecla = "JOY " + DecimalNumberString(nomeTecla, 2);
		}

		if(nomeTecla.Contains("Down"))
			nomeTecla = "down";
		if(nomeTecla.Contains("Up"))
			nomeTecla = "up";
		if(nomeTecla.Contains("Right"))
			nomeTecla = "right";
		if(nomeTecla.Contains("Left"))
			nomeTecla = "left";

		if (nomeTecla.Contains("Back"))
		{
			nomeTecla = nomeTecla.Remove(1, 3);
			nomeTecla = nomeTecla.Insert(1, ".");
		}

		if(nomeTecla.Contains("Control"))
			nomeTecla = nomeTecla.Replace("Control", "CTRL");

		return nomeTecla.ToUpper();
	}   

	/// <summary>
	/// Builds a short label from an input axis name: "Joy ", then + for "++" or - for "--", then Y
	/// or X. For example "Horizontal--" gives "JOY -X".
	/// </summary>
	public static string axisName(string axis)
	{
		string axisName = "Joy ";

		if(axis.Contains("++"))
			axisName += "+";
		
		if(axis.Contains("--"))
			axisName += "-";

		if(axis.Contains("Vertical"))
			axisName += "Y";

		if(axis.Contains("Horizontal"))
			axisName += "X";

		return axisName.ToUpper();
	}

	/// <summary>
	/// Cuts the string to its first size characters, so "Backpack" with size 4 gives "Back".
	/// </summary>
	public static string clampString(string myString, int size)
	{
		if(size >= myString.Length)
			return myString;

		return myString.Remove(size);
	}

	/// <summary>
	/// int.Parse throws on text that is not an integer.
	/// </summary>
	public static string DecimalNumberString(string myNumber, int digits = 2)
	{
		return DecimalNumberString(int.Parse(myNumber), digits);
	}


    /// <summary>
    /// Keeps the last digits characters of the number, left-padded with zeros: 7 with 2 digits
    /// gives "07", and 123 gives "23". It collects characters from the right, adds "0" once it runs
    /// past the start, then reverses the result with FlipString.
    /// </summary>
    public static string DecimalNumberString(int myNumber, int digits = 2)
	{
		string myString = "";
		string numberString = myNumber.ToString();

		for (int i = 0; i < digits; i++)
		{
			if (i < numberString.Length)
			{
				myString += numberString[numberString.Length - 1 - i];
			}
			else
			{
				myString += "0";
			}
		}

		return FlipString(myString);
	}

	/// <summary>
	/// Reverses the string. Each position is overwritten with the mirrored character from the
	/// unchanged original, so "abc" becomes "cba".
	/// </summary>
	public static string FlipString(string targetString)
	{
		int halfStringSize;
		halfStringSize = 0;

		string myString = targetString;

		while(halfStringSize < targetString.Length)
		{
			myString = myString.Remove(halfStringSize,1);
			myString = myString.Insert(halfStringSize, targetString[targetString.Length-1-halfStringSize].ToString());

			halfStringSize++;
		}

		return myString;	
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so children keep their indices during the loop
	/// and a forward pass reaches all of them.
	/// </summary>
	public static void DestroyAllChild(Transform myTransform)
	{
		for (int i = 0; i < myTransform.childCount; i++)
		{
			GameObject.Destroy(myTransform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// DestroyImmediate removes children at once, so the loop indexes from the last child down.
	/// </summary>
	public static void DestroyAllChildEditor(Transform myTransform)
	{
		for(int i=myTransform.childCount-1;i>=0;i--)
		{
			GameObject.DestroyImmediate(myTransform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Disables all child from a transform.
	/// </summary>
	/// <param name="myTransform">My transform.</param>
	public static void DisableAllChild(Transform myTransform)
	{
		// Deactivates direct children only; grandchildren keep their own active flag.
		for(int i=0;i<myTransform.childCount;i++)
		{
			myTransform.GetChild(i).gameObject.SetActive(false);
		}
	}
	
	public static void EnableAllChild(Transform myTransform)
	{
		for(int i=0;i<myTransform.childCount;i++)
		{
			myTransform.GetChild(i).gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Disables or enables all SpriteRenderers listed
	/// </summary>
	/// <param name="rendererList"></param>
	/// <param name="status"></param>
	public void EnableOrDisableRenderer(SpriteRenderer[] rendererList, bool status)
	{
		// A null array or a null entry throws.
		foreach (var renderer in rendererList)
		{
			renderer.enabled = status;
		}
	}
	
	/// <summary>
	/// Disables or enables all GameObjects listed
	/// </summary>
	/// <param name="objectList"></param>
	/// <param name="status"></param>
	public void EnableOrDisableObjects(GameObject[] objectList, bool status)
	{
		for (int i = 0; i < objectList.Length; i++)
		{
			objectList[i].SetActive(status);
		}
	}

	/// <summary>
	/// Disables or enables all BoxColliders2D listed
	/// </summary>
	/// <param name="colList"></param>
	/// <param name="status"></param>
	public void EnableOrDisableColliders(BoxCollider2D[] colList, bool status)
	{
		for (int i = 0; i < colList.Length; i++)
		{
			colList[i].enabled = status;
		}
	}

    /// <summary>
    /// Disables or enables the GameObjects of all Transforms listed
    /// </summary>
    /// <param name="objectList"></param>
    /// <param name="status"></param>
    public void EnableOrDisableObjects(Transform[] objectList, bool status)
    {
        for (int i = 0; i < objectList.Length; i++)
        {
            objectList[i].gameObject.SetActive(status);
        }
    }
    
    public void SetSpriteListColor(SpriteRenderer[] spriteList, Color targetColor)
    {
        for (int i = 0; i < spriteList.Length; i++)
        {
            spriteList[i].color = targetColor;
        }
    }
    
    /// <summary>
    /// Null entries are skipped, unlike in EnableOrDisableObjects.
    /// </summary>
    public static void ObjectManager(GameObject[] list, bool state)
	{
		for(int i=0;i<list.Length;i++)
		{
			if(list[i] != null)
				list[i].SetActive(state);
		}
	}

	/// <summary>
	/// Compares using the element's Equals, so a null element throws. An empty array gives false.
	/// </summary>
	public static bool ArrayContains<T>(T[] genericArray, T genericObject)
	{
		for(int i=0;i<genericArray.Length;i++)
		{
			if(genericArray[i].Equals(genericObject))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Casts each enum value to its int, which is a layer index, not a bit mask.
	/// </summary>
	public static int[] LayerArrayToInt(Layers[] layersArray)
	{
		int[] finalResult = new int[layersArray.Length];

		for(int i=0;i<layersArray.Length;i++)
		{
			finalResult[i] = (int)layersArray[i];
		}

		return finalResult;
	}

    public static void ManageColliders(BoxCollider2D[] colliderArray, bool isTrigger)
    {
        for (int i = 0; i < colliderArray.Length; i++)
        {
            colliderArray[i].isTrigger = isTrigger;
        }
    }

 

	/// <summary>
	/// A width-to-height ratio of at least 1.4 counts as wide: 1920x1080 (1.78) is wide and
	/// 1024x768 (1.33) is not.
	/// </summary>
	public static bool isWidescreen()
	{
		if((float)Screen.width/Screen.height <1.4)
			return false;
		else
			return true;
	}

    //setinha de 8
    public static AxisDirections Get8AxisDirection(Vector3 axis)
    {
        // Snaps a vector to one of eight directions after normalizing. A straight direction needs
        // the main component beyond 0.8 sideways, or beyond 0.92 vertically, with the other under
        // 0.38. Diagonals need both components beyond 0.38. A zero vector gives MIDDLE, and
        // anything else, such as a component exactly at 0.38, falls back to DOWN. (1, 1)
        // normalizes to about (0.71, 0.71), giving UP_RIGHT.
        axis = axis.normalized;

        if (axis.x > 0.8f && Mathf.Abs(axis.y) < 0.38f)
            return AxisDirections.RIGHT;
        else if (axis.x < -0.8f && Mathf.Abs(axis.y) < 0.38f)
            return AxisDirections.LEFT;
        else if(Mathf.Abs(axis.x) < 0.38f && axis.y > 0.92f)
            return AxisDirections.UP;
        else if (Mathf.Abs(axis.x) < 0.38f && axis.y < -0.92f)
            return AxisDirections.DOWN;
        else if (axis.x > 0.38f && axis.y > 0.38f)
            return AxisDirections.UP_RIGHT;
        else if (axis.x < -0.38f && axis.y > 0.38f)
            return AxisDirections.UP_LEFT;
        else if (axis.x < -0.38f && axis.y < -0.38f)
            return AxisDirections.DOWN_LEFT;
        else if (axis.x > 0.38f && axis.y < -0.38f)
            return AxisDirections.DOWN_RIGHT;
        else if (axis.x == 0f && axis.y == 0f)
            return AxisDirections.MIDDLE;

        return AxisDirections.DOWN;
    }

    //Setas de 4
    public AxisDirections Get4AxisDirection(Vector3 axis)
    {
        // The vector is not normalized and x is tested first, so (0.5, 0.9) gives RIGHT. A vector
        // with both parts small, such as (0.1, 0.1), gives DOWN.
        if (axis.x >= 0.5f)
            return AxisDirections.RIGHT;
        else if (axis.x <= -0.5f)
            return AxisDirections.LEFT;
        else if (axis.y > 0.5f)
            return AxisDirections.UP;
        else if (axis.y < -0.5f)
            return AxisDirections.DOWN;

        return AxisDirections.DOWN;
    }
    
    /// <summary>
    /// Tests the four corners of the collider's size, scaled by sizeMultiplier and centered on
    /// position. It returns true only if every corner overlaps something. The collider's offset is
    /// not applied. layer is passed as the layer mask argument, so it is a bit mask.
    /// </summary>
    public bool AllPointsOverlap(Vector3 position, BoxCollider2D currentCollider, int layer, float sizeMultiplier = 1f)
	{
		if(Physics2D.OverlapPoint((Vector2)new Vector2(position.x + (currentCollider.size.x * -0.5f * sizeMultiplier), position.y + (currentCollider.size.y * 0.5f * sizeMultiplier)), layer) == null)
			return false;
		if(Physics2D.OverlapPoint((Vector2)new Vector2(position.x + (currentCollider.size.x * 0.5f * sizeMultiplier), position.y + (currentCollider.size.y * 0.5f * sizeMultiplier)), layer) == null)
			return false;
		if(Physics2D.OverlapPoint((Vector2)new Vector2(position.x + (currentCollider.size.x * -0.5f * sizeMultiplier), position.y + (currentCollider.size.y * -0.5f * sizeMultiplier)), layer) == null)
			return false;
		if(Physics2D.OverlapPoint((Vector2)new Vector2(position.x + (currentCollider.size.x * 0.5f * sizeMultiplier), position.y + (currentCollider.size.y * -0.5f * sizeMultiplier)), layer) == null)
			return false;

		return true;
	}

	public string Get4AxisString(Vector3 axis)
	{
		// Horizontal unless |y| is at least 0.75. An x of exactly 0 counts as Left.
		if(Mathf.Abs(axis.y) < 0.75f)
		{
			if(axis.x > 0)
				return "Right";
			else
				return "Left";
		}
		else
		{
			if(axis.y > 0)
				return "Up";
			else
				return "Down";
		}
	}

    /// <summary>
    /// Retorn tem todos, equipados ou não e que seja arma ou armadura
    /// </summary>
    /// <param name="equipmentName"></param>
    /// <returns></returns>
	public EquipmentData GetEquipmentData(string equipmentName)
    {
        // Weapons are searched before armors, and the object returned is the save's own entry.
        foreach(var equipment in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].currentWeapons)
        {
            if(equipment.equipmentName == equipmentName)
            {
                return equipment;
            }
        }

        foreach(var equipment in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].currentArmors)
        {
            if(equipment.equipmentName == equipmentName)
            {
                return equipment;
            }
        }
        
        return null;

	}

    public int AxisDirectionToInt(AxisDirections desiredAxis)
    {
        // Numbers the directions in 45-degree steps counter-clockwise from RIGHT = 0, so UP_LEFT
        // is 3, or 135 degrees. Anything else, MIDDLE included, gives 0.
        if (desiredAxis == AxisDirections.RIGHT) { return 0; }
        else if (desiredAxis == AxisDirections.UP_RIGHT) { return 1; }
        else if (desiredAxis == AxisDirections.UP) { return 2; }
        else if (desiredAxis == AxisDirections.UP_LEFT) { return 3; }
        else if (desiredAxis == AxisDirections.LEFT) { return 4; }
        else if (desiredAxis == AxisDirections.DOWN_LEFT) { return 5; }
        else if (desiredAxis == AxisDirections.DOWN) { return 6; }
        else if (desiredAxis == AxisDirections.DOWN_RIGHT) { return 7; }

        return 0;
    }

    /// <summary>
    /// Converts left axis to right axis. ie: UP_LEFT to UP_RIGHT
    /// </summary>
    /// <param name="axis"></param>
    /// <returns></returns>
    public AxisDirections LeftToRightAxisDirection(AxisDirections axis)
    {
        if (axis == AxisDirections.LEFT)
            return AxisDirections.RIGHT;
        else if (axis == AxisDirections.UP_LEFT)
            return AxisDirections.UP_RIGHT;
        else if (axis == AxisDirections.DOWN_LEFT)
            return AxisDirections.DOWN_RIGHT;

        // Right-facing and vertical directions come back unchanged.
        return axis;
    }

    public static Vector3 AxisDirectionToVector3(AxisDirections desiredAxis)
    {
        // Diagonals are the sum of two unit vectors, with length about 1.41, and are not
        // normalized. Other values give zero.
        if (desiredAxis == AxisDirections.RIGHT) { return Vector3.right; }
        else if (desiredAxis == AxisDirections.UP_RIGHT) { return Vector3.right + Vector3.up; }
        else if (desiredAxis == AxisDirections.UP) { return Vector3.up; }
        else if (desiredAxis == AxisDirections.UP_LEFT) { return Vector3.left + Vector3.up; }
        else if (desiredAxis == AxisDirections.LEFT) { return Vector3.left; }
        else if (desiredAxis == AxisDirections.DOWN_LEFT) { return Vector3.down + Vector3.left; }
        else if (desiredAxis == AxisDirections.DOWN) { return Vector3.down; }
        else if (desiredAxis == AxisDirections.DOWN_RIGHT) { return Vector3.right + Vector3.down; }

        return Vector3.zero;
    }
    
    public static Vector2 AxisDirectionToVector2(AxisDirections desiredAxis)
    {
        if (desiredAxis == AxisDirections.RIGHT) { return Vector2.right; }
        else if (desiredAxis == AxisDirections.UP_RIGHT) { return Vector2.right + Vector2.up; }
        else if (desiredAxis == AxisDirections.UP) { return Vector2.up; }
        else if (desiredAxis == AxisDirections.UP_LEFT) { return Vector2.left + Vector2.up; }
        else if (desiredAxis == AxisDirections.LEFT) { return Vector2.left; }
        else if (desiredAxis == AxisDirections.DOWN_LEFT) { return Vector2.down + Vector2.left; }
        else if (desiredAxis == AxisDirections.DOWN) { return Vector2.down; }
        else if (desiredAxis == AxisDirections.DOWN_RIGHT) { return Vector2.right + Vector2.down; }

        return Vector2.zero;
    }
    
    /// <summary>
    /// First armor with that name, or null.
    /// </summary>
    public ArmorObject GetArmorObject(string armorName)
    {
        foreach(var armor in Lists.instance.armorDatabase.armorList)
		{
			if(armor.itemName == armorName)
			{
				return armor;
			}
		}

		return null;
	}

	public AchievementObject GetAchievementObject(string achName)
	{
		foreach(var ach in Lists.instance.achievementDatabase.achievementList)
		{
			if(ach.achievementName == achName)
			{
				return ach;
			}
		}

		return null;
	}

	/// <summary>
	/// First weapon with that name, or null; several methods here dereference the result without
	/// checking.
	/// </summary>
	public WeaponObject GetWeaponObject(string wName)
	{
		foreach (var weapon in Lists.instance.weaponDatabase.weaponList)
		{
			if (weapon.itemName == wName)
			{
				return weapon;
			}
		}

		return null;
	}

	/// <summary>
	/// This verifies if the player is in a quest that requires this item, and advances the quest if neccessary
	/// </summary>
	/// <param name="itemName"></param>
	public void VerifyQuestItem(string itemName, int quanty)
    {
        // Advances two quests based on item names. CraftingTutorial: with exactly one step done,
        // any blueprint except WarAxeBlueprint completes the second step and queues a popup for
        // objective 1. ShurikenMaster: a name containing "PoposTreasure" fills progress to 3 steps
        // and queues objective 2. Otherwise, with no step done, any name containing "Star"
        // completes the first step.
        if (Helpers.instance.GetQuestData("CraftingTutorial") != null)
        {
            if (Helpers.instance.GetQuestData("CraftingTutorial").playerProgress.Count == 1)
            {
                if (itemName.Contains("Blueprint") && itemName != "WarAxeBlueprint")
                {
                    Helpers.instance.GetQuestData("CraftingTutorial").playerProgress.Add(true);
                    NewQuestPopupManager.instance.questPopupRow.Add(new NewQuestPopupRowItem("CraftingTutorial", QuestPopupType.ObjectiveCompleted, 1));
                }
            }
        }

        if(Helpers.instance.GetQuestData("ShurikenMaster") != null)
        {
            if (itemName.Contains("PoposTreasure"))
            {
                // Pads progress up to three entries whatever was done before, so earlier steps
                // count as done too.
                while (Helpers.instance.GetQuestData("ShurikenMaster").playerProgress.Count < 3)
                    Helpers.instance.GetQuestData("ShurikenMaster").playerProgress.Add(true);

                NewQuestPopupManager.instance.questPopupRow.Add(new NewQuestPopupRowItem("ShurikenMaster", QuestPopupType.ObjectiveCompleted, 2));

                return;
            }

            if (Helpers.instance.GetQuestData("ShurikenMaster").playerProgress.Count == 0)
            {
                if (itemName.Contains("Star"))
                {
                    Helpers.instance.GetQuestData("ShurikenMaster").playerProgress.Add(true);
                    NewQuestPopupManager.instance.questPopupRow.Add(new NewQuestPopupRowItem("ShurikenMaster", QuestPopupType.ObjectiveCompleted, 0));
                }
            }
        }
    }

    /// <summary>
    /// Dropa dinheiro no lugar dos jogadores. Usado quando o jogador da item no troco pois o backpack ta cheio.
    /// </summary>
    /// <param name="amount"></param>
    public void DropCoins(int amount)
    {
        // Spawns pooled coin pickups at the first living player, together worth amount. Each coin
        // is worth a fifth of amount, at least 1, and the last coin is cut so the total matches.
        // 25 gives five coins of 5, and 13 gives six coins of 2 and one of 1. At most 1000 coins
        // are spawned, and nothing drops when no player is alive.
        if (PlayersManager.instance.GetFirstAlivePlayer() == null)
        {
            return;
        }

        float sum = 0f;
        for (int j = 0; sum < amount && j < 1000; j++)
        {
            ParafusoCollectable atualCollectible = ParafusoCollectable.parafusoPool.activateObject().GetComponent<ParafusoCollectable>();

            atualCollectible.transform.position = PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myAnimations.myAnimator.transform.position;
            
            atualCollectible.gameObject.SetActive(true);

            float valueBefore = sum;

            // Clamped to at least 1 so small amounts still end the loop.
            float coinValue = Mathf.Clamp(Mathf.FloorToInt(amount * 0.2f), 1, 99999999);
            atualCollectible.value = coinValue;
            
            sum += atualCollectible.value;

            // The coin that overshoots gets the remainder, so the total equals amount.
            if (sum > amount)
            {
                atualCollectible.value = amount - valueBefore;
            }
        }
    }

    /// <summary>
    /// Adds an item according to its database type. It returns false only when the player already
    /// owns that piece of equipment. Bolts become coin drops instead of items. Chips add one entry
    /// per unit unless the chip is unique and owned, or seven or more are owned. Cogs go into the
    /// buff lists up to GetMaxCogs, materials, blueprints and quest items stack, and weapons and
    /// armor are added once.
    /// </summary>
    public bool AddPlayerItem(string itemName, int quanty = 1, bool fragile = false, bool giveToAllPlayers = false)
    {
        // Quest progress is checked once, first, whatever the quantity.
        VerifyQuestItem(itemName, 1);

        // Bolts1 to Bolts4 drop 25, 100, 500 or 1500 worth of coins and are not stored.
        if (itemName == "Bolts1" || itemName == "Bolts2" || itemName == "Bolts3" || itemName == "Bolts4")
        {
            if (itemName == "Bolts1")
            {
                DropCoins(25);
            }
            else if (itemName == "Bolts2")
            {
                DropCoins(100);
            }
            else if (itemName == "Bolts3")
            {
                DropCoins(500);
            }
            else if (itemName == "Bolts4")
            {
                DropCoins(1500);
            }
            
            return true;
        }

        // The name must exist in a database, since the item is dereferenced without a null check.
        ItemType targetType = Helpers.instance.GetItemObject(itemName).itemType;

		if(targetType == ItemType.chip)
		{
			if(Helpers.instance.GetChipObject(itemName).canOnlyHaveOne == true && Helpers.instance.PlayerHaveItem(itemName) > 0)
				return true; //não pode ter + de um desse tipo

			// PlayerHaveItem counts owned chip entries, so owning 7 blocks more. Owning 6 still
			// adds the whole quantity, so 6 + 3 gives 9.
			if(Helpers.instance.PlayerHaveItem(itemName) > 6)
				return true; // nao pode ter + de um desse tipo

			for (int i = 0; i < quanty; i++)
			{
				Helpers.instance.GetPlayerData().playerChips.Add(new PlayerChipData(itemName));
			}
			
			return true;
		}
		
		if (targetType == ItemType.cog)
		{
			for (int i = 0; i < quanty; i++)
			{
				// With giveToAllPlayers, each player's list gets a copy while below the cap, the
				// second only when more than one player is playing. Otherwise the cog goes to the
				// current menu player, and any number other than 0 is treated as player 2.
				if (giveToAllPlayers)
				{
					if (GetPlayerData().p1Buffs.Count < Helpers.instance.GetMaxCogs())
					{
						Helpers.instance.GetPlayerData().p1Buffs.Add(new PlayerBuffs(itemName, 0));
					}

					if (GetPlayerData().p2Buffs.Count < Helpers.instance.GetMaxCogs() && GlobalInputManager.instance.inputData.numberOfPlayers > 1)
					{
						Helpers.instance.GetPlayerData().p2Buffs.Add(new PlayerBuffs(itemName, 1));
					}
				}
				else if (TButtonNavigation.myPlayer == 0)
				{
					if (GetPlayerData().p1Buffs.Count < Helpers.instance.GetMaxCogs())
						Helpers.instance.GetPlayerData().p1Buffs.Add(new PlayerBuffs(itemName, 0));
				}
				else if (GetPlayerData().p2Buffs.Count < Helpers.instance.GetMaxCogs())
				{
					Helpers.instance.GetPlayerData().p2Buffs.Add(new PlayerBuffs(itemName, 1));
				}
			}

			return true;
		}

		if (targetType == ItemType.material || targetType == ItemType.blueprint || targetType == ItemType.questItem)
		{
            // verifica se ele ja tem aquele item na mochila e aumenta a quantidade
            foreach (var playerItemsInBackpack in GetPlayerData().playerItems)
            {
                if (playerItemsInBackpack.itemName == itemName)
                {
                    playerItemsInBackpack.quanty += quanty;
                    // Stacks are clamped to 0-99 when merged, so 97 held plus 5 gives 99.
                    playerItemsInBackpack.quanty = Mathf.Clamp(playerItemsInBackpack.quanty, 0, 99);

                    return true;
                }
            }

            // A new stack carries the fragile flag, which ClearFragileItems later uses to drop it.
            GetPlayerData().playerItems.Add(new PlayerItemData(itemName, quanty, fragile));
		    
			return true;
		}

		// se chegou aqui, é um equipamento que não permite mais de um (nao pode ter mais de um do mesmo, salva recycles)
		if (Helpers.instance.PlayerHaveItem(itemName) > 0)
			return false; //não pode ter + de um desse tipo

        // Reached only for the remaining types. Owning one already returned false above, so this
        // path adds at most one of each equipment name.
        if(targetType == ItemType.gun || targetType == ItemType.weapon)
			GetPlayerData().currentWeapons.Add(new EquipmentData(itemName));
        
        if(targetType == ItemType.armor)
			GetPlayerData().currentArmors.Add(new EquipmentData(itemName));

        return true;
	}

    public string GetQuestLocation(string questName)
    {
        // The phase index is the number of progress entries, each entry being a finished phase.
        // The quest must be in the save and not past its last phase, since neither is checked
        // here.
        var questData = GetQuestData(questName);
        // veja que ela fica com o texto daquele progresso do quest ate concluir aquele quest
        return GetQuestObject(questData.questName).questPhases[questData.playerProgress.Count].location;
    }
    
    public string GetQuestLocationString(string questName)
    {
        // With 3 phases and 3 progress entries, the clamp picks phase 2, the last. The location
        // key is then translated from the MapTerms table.
        var questData = GetQuestData(questName);
        // veja que ela fica com o texto daquele progresso do quest ate concluir aquele quest (clamp so pra nao dar erro nunca, pois no ultimo progresso ele vai salvar msm sem o terminar)
        return TranslationSystem.FindTerm("MapTerms", GetQuestObject(questData.questName).questPhases[Mathf.Clamp(questData.playerProgress.Count, 0, GetQuestObject(questData.questName).questPhases.Count-1)].location);
    }

    /// <summary>
    /// Raises each not-yet-boosted cog of a player by half, rounding up, and marks it, so a second
    /// call does nothing; 5 uses become 8. Player 1 uses p2Buffs and any other number uses p1Buffs.
    /// </summary>
    public void IncreasesCogsDurability(int playerNum)
    {
        List<PlayerBuffs> playerCogs = GetPlayerData().p1Buffs;

        if (playerNum == 1)
        {
            playerCogs = GetPlayerData().p2Buffs;
        }
        
        foreach (var cog in playerCogs)
        {
            if (!cog.doubledValues)
            {
                cog.remainingSeconds = Mathf.CeilToInt(cog.remainingSeconds * 1.5f);
                cog.remainingUses = Mathf.CeilToInt(cog.remainingUses * 1.5f);
                cog.totalUses = Mathf.CeilToInt(cog.totalUses * 1.5f);
                cog.doubledValues = true;
            }
        }
    }

    /// <summary>
    /// Undoes the boost with a factor of 0.67, rounding down and keeping at least 1, so 8 uses go
    /// back to 5 and 15 seconds to 10. Only boosted cogs change.
    /// </summary>
    public void RestoreCogsDurability(int playerNum)
    {
        List<PlayerBuffs> playerCogs = GetPlayerData().p1Buffs;

        if (playerNum == 1)
        {
            playerCogs = GetPlayerData().p2Buffs;
        }
        
        foreach (var cog in playerCogs)
        {
            if (cog.doubledValues)
            {
                cog.remainingSeconds = Mathf.Clamp(Mathf.FloorToInt(cog.remainingSeconds * 0.67f), 1, 99999);
                cog.remainingUses = Mathf.Clamp(Mathf.FloorToInt(cog.remainingUses * 0.67f), 1, 999999);
                cog.totalUses = Mathf.Clamp(Mathf.FloorToInt(cog.totalUses * 0.67f), 1, 999999);
                cog.doubledValues = false;
            }
        }
    }
    
    /// <summary>
    /// The loaded slot's progress record for the quest, or null if the quest was never added.
    /// </summary>
    public PlayerQuestData GetQuestData(string questName)
    {
        foreach (var quest in GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].playerQuestData)
        {
            if (quest.questName == questName) return quest;
        }

        return null;
    }

    /// <summary>
    /// Quest definition from the database by name, or null.
    /// </summary>
    public QuestObject GetQuestObject(string questName)
    {
        foreach (var quest in Lists.instance.questDatabase.questList)
        {
            if (quest.questName == questName) return quest;
        }

        return null;
    }

    public bool UsingAsianLanguage()
    {
        // True for Korean, Japanese or Chinese.
        if(GlobalGameData.instance.currentData.language == Languages.Korean || GlobalGameData.instance.currentData.language == Languages.Japanese || GlobalGameData.instance.currentData.language == Languages.Chinese)
        {
            return true;
        }

        return false;
    }

    public bool IsALatinCharacter(string text)
    {
        // String.Contains on the allowed-character list, so a single character returns true when
        // it is listed. Longer text returns true only if it appears as one unbroken run inside the
        // list.
        if("abcdefghijklmnopqrstuvxwyzABCDEFGHIJKLMNOPQRSTUVXWYZ!%$'()@+,-./0123456789:;<=>?àáãèéìíòóõùúçâêôûÀÁÃÈÉÌÍÒÓÕÙÚÇ_ÂÊÔÛ *".Contains(text))
        {
            return true;
        }

        return false;
    }

    public bool ContainsUnusualCharacter(string text)
    {
        // Returns true as soon as a character is not found in FontLoader.instance.characterOrder.
        // Empty text gives false.
        for(int i=0;i<text.Length;i++)
        {
            if(!FontLoader.instance.characterOrder.Contains(text[i].ToString()))
            {
                return true;
            }
        }

        return false;
    }

    public bool UsingRegularFont(FText targetText = null)
    {
        // Per-text overrides come first, with dontUseRegularFont checked before
        // alwaysUseRegularFont. Then come the Korean, Japanese and Chinese languages, then the
        // accessibility font option.
        if (targetText != null)
        {
            if (targetText.dontUseRegularFont) return false;
            if (targetText.alwaysUseRegularFont) return true;
        }

        if(GlobalGameData.instance.currentData.language == Languages.Korean || GlobalGameData.instance.currentData.language == Languages.Japanese || GlobalGameData.instance.currentData.language == Languages.Chinese)
        {
            return true;
        }

        if(GlobalGameData.instance.currentData.acessibilityFont)
        {
            return true;
        }

        return false;
    }

    public string GetCorrectItemDescription(string itemName)
    {
        // In English, a blueprint joins the translated "Blueprint" description term with the base
        // item's name, adding n to the description when that name starts with a vowel letter. The
        // translated name must not be empty. Other languages join the two terms without that step.
        if (itemName.Contains("Blueprint"))
        {
            if (GlobalGameData.instance.currentData.language == Languages.English)
            {
                string name = TranslationSystem.FindTerm("ItemNames", itemName.Replace("Blueprint", ""));
                string desc = TranslationSystem.FindTerm("ItemDescriptions", "Blueprint");

                if ("aeiou".Contains(name[0].ToString().ToLower()))
                {
                    desc += "n";
                }

                return desc + " " + name;
            }
            else
            {
                return TranslationSystem.FindTerm("ItemDescriptions", "Blueprint") + " " + TranslationSystem.FindTerm("ItemNames", itemName.Replace("Blueprint", ""));
            }
        }
        else if (itemName.Length > 13 && itemName.Contains("AncientClock"))
        {
            // Names longer than 13 characters that contain AncientClock share one description.
            // "AncientClock" itself has 12 characters and uses its own term.
            return TranslationSystem.FindTerm("ItemDescriptions", "AncientClockPiece");
        }
        else
        {
            // Spaces are removed from the name to form the term key.
            return TranslationSystem.FindTerm("ItemDescriptions", itemName.Replace(" ", ""));
        }
    }

	public string GetCorrectItemName(string itemName)
	{
		// English places the Blueprint term before the item name; other languages put it after.
		if(itemName.Contains("Blueprint"))
		{
			if(GlobalGameData.instance.currentData.language == Languages.English)
			{
				return TranslationSystem.FindTerm("ItemNames", "Blueprint") + " " + TranslationSystem.FindTerm("ItemNames", itemName.Replace("Blueprint", ""));
			}
			else
			{
				return TranslationSystem.FindTerm("ItemNames", itemName.Replace("Blueprint", "")) + " " + TranslationSystem.FindTerm("ItemNames", "Blueprint");
			}
		}
		else
		{
			return TranslationSystem.FindTerm("ItemNames", itemName.Replace(" ", ""));
		}
	}

	/// <summary>
	/// The save's counter with this name; the first call for a name adds it at zero.
	/// </summary>
	public CountableData FindCountableData(string countableName)
	{
		if (GetPlayerData().countableData == null)
		{
			GetPlayerData().countableData = new List<CountableData>();
		}
		foreach (CountableData data in GetPlayerData().countableData)
		{
			if (data.countableName == countableName)
			{
				return data;
			}
		}
		// A new counter keeps the type's default values, with only its name set.
		CountableData newData = new CountableData();
		newData.countableName = countableName;
		GetPlayerData().countableData.Add(newData);
		return newData;
	}

	public NPCData GetNPCData(string npcName)
	{
		// Missing NPC entries are generated first, so any NPC in the database is found.
		GenerateAllNPCData();

		foreach(var npc in Helpers.instance.GetPlayerData().npcData)
		{
			if(npc.npcName == npcName)
			{
				return npc;
			}
		}

		return null;
	}

	/// <summary>
	/// Adds the hours to every NPC entry, including ones just generated. There is no clamp, so
	/// negative hours can push values below 0.
	/// </summary>
	public void AddTimeToAllNPCs(int hours)
	{
		GenerateAllNPCData();

		foreach(var npc in Helpers.instance.GetPlayerData().npcData)
		{
			npc.remainingHours += hours;
		}
    }
    

	public NPCObject GetNPCObject(string npcName)
	{
		foreach(var npc in Lists.instance.npcDatabase.npcList)
		{
			if(npc.npcName == npcName)
			{
				return npc;
			}
		}

		return null;
	}

	public int GetMaterialIndex(string materialName)
	{
		// Returns the item's position in the item database, so the result depends on the list's
		// order. A missing name returns the list's count, one past the last index GetMaterial can
		// read.
		int index = 0;

		foreach(var material in Lists.instance.itemDatabase.itemList)
		{
			if(material.itemName == materialName)
			{
				return index;//necessidade de não estar sorteado
            }

            index++;
		}

		return index;
	}

    public ItemObject GetMaterial(int index)
    {
        return Lists.instance.itemDatabase.itemList[index];
	}

	/// <summary>
	/// Blueprint names come from the generated cache and are built on first request. Other names
	/// are searched in items, weapons, armors, chips and cogs, in that order, so a name present in
	/// two databases resolves to the earlier one. Returns null when none has it.
	/// </summary>
	public ItemObject GetItemObject(string itemName)
	{
		if(itemName.Contains("Blueprint"))
		{
            if(GetBlueprintObject(itemName) == null)
            {
                return GenerateBlueprintObject(itemName);
            }
            else
            {
                return GetBlueprintObject(itemName);
            }
        }

		foreach(var item in Lists.instance.itemDatabase.itemList)
		{
            // SE MEXER AQUI TEM QUE MEXER NO ORDEM DO LIST QUE CONTEM OS ITENS (MESMA COISA ABAIXO NOS CHIPS E COGS)
			if(item.itemName == itemName)
			{
				return item;
			}
		}

		foreach(var item in Lists.instance.weaponDatabase.weaponList)
		{
			if(item.itemName == itemName)
			{
				return item;
			}
		}

        foreach (var item in Lists.instance.armorDatabase.armorList)
        {
            if (item.itemName == itemName)
            {
                return item;
            }
        }
        
        foreach (var item in Lists.instance.chipDatabase.chipList)
        {
            if (item.itemName == itemName)
            {
                return item;
            }
        }

        foreach (var item in Lists.instance.cogsDatabase.cogList)
        {
            if (item.itemName == itemName)
            {
                return item;
            }
        }
		
		return null;
	}

    /// <summary>
    /// First cog with that item name, or null.
    /// </summary>
    public CogObject GetCogObject(string buffName)
    {
        foreach(var buff in Lists.instance.cogsDatabase.cogList)
        {
            if(buff.itemName == buffName)
            {
                return buff;
            }
        }

        return null;
    }

    /// <summary>
    /// First cog whose buff has that type, or null.
    /// </summary>
    public CogObject GetCogObject(PlayerBuffTypes buffType)
    {
        foreach (var buff in Lists.instance.cogsDatabase.cogList)
        {
            if (buff.myBuff.buffType == buffType)
            {
                return buff;
            }
        }

        return null;
    }

    /// <summary>
    /// First chip with that item name, or null.
    /// </summary>
    public ChipObject GetChipObject(string chipName)
    {
        foreach (var chip in Lists.instance.chipDatabase.chipList)
        {
            if (chip.itemName == chipName)
            {
                return chip;
            }
        }

        return null;
    }

    public ItemObject GetBlueprintObject(string itemName)
    {
        foreach (var bp in temporaryBlueprintItemList)
        {
            if (bp.itemName == itemName)
            {
                return bp;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds a blueprint item worth a third of its base item's value, rounded down, and caches it.
    /// The base is looked up as a weapon, then an armor, then a chip when the name contains "chip",
    /// else any item. A weapon worth 300 gives 99. The base item must exist, or reading its value
    /// throws.
    /// </summary>
    public ItemObject GenerateBlueprintObject(string itemName)
    {
        float itemValue = 0f;
        if (Helpers.instance.GetWeaponObject(itemName.Replace("Blueprint", "")) != null)
        {
            itemValue = Helpers.instance.GetWeaponObject(itemName.Replace("Blueprint", "")).itemValue * 0.33f;
        }
        else if (Helpers.instance.GetArmorObject(itemName.Replace("Blueprint", "")) != null)
        {
            itemValue = Helpers.instance.GetArmorObject(itemName.Replace("Blueprint", "")).itemValue * 0.33f;
        }
        else if (itemName.ToLower().Contains("chip"))
        {
            itemValue = Helpers.instance.GetChipObject(itemName.Replace("Blueprint", "")).itemValue * 0.33f;
        }
        else
        {
            itemValue = Helpers.instance.GetItemObject(itemName.Replace("Blueprint", "")).itemValue * 0.33f;
        }

        itemValue = Mathf.FloorToInt(itemValue);
        ItemObject newBp = new ItemObject(itemName, ItemType.blueprint, itemValue);
        
        newBp.itemMenuIcon = Lists.instance.itemDatabase.blueprintIcon;

        temporaryBlueprintItemList.Add(newBp);

        return newBp;
    }

	public RoomDescription GetRoomDescription(AlreadyPlacedRoom targetRoom)
	{
		// Searches the rooms of the area named in the placed room's own description for a matching
		// scene, and returns the database entry.
		foreach(var room in GetAreaDescription(targetRoom.myRoomDescription.areaName).roomsDatabase.availableRooms)
		{
			if(room.sceneName == targetRoom.myRoomDescription.sceneName)
			{
				return room;
			}
		}

		return null;
	}

	/// <summary>
	/// this method is the same as GetRoomDescription(string sceneName, string areaName) BUT I DIDNT NEED THE AREA NAME HERE, so i made another method with less parameters to make it easier to call
	/// </summary>
	/// <param name="sceneName"></param>
	/// <returns></returns>
	public RoomDescription GetRoomDescription(string sceneName)
	{
		// Searches every area; the first room with that scene name wins.
		foreach(var area in Lists.instance.areaDatabase.areas)
        {
            foreach(var room in area.roomsDatabase.availableRooms)
            {
                if(room.sceneName == sceneName)
                {
                    return room;
                }
            }
        }

		return null;
	}

    // Sempre que for reiniciar um save, usar esse método vai salvar certas coisas (tipo inventário de configurações) e resetar o restante
    public void ResetPermadeathFile()
    {
        // guarda as configurações antes de edita-las
        var gameMode = Helpers.instance.GetPlayerData().gameMode;
        // Settings are copied before CreateDefaultDataSlot replaces the slot, then written into
        // the fresh slot. This works because GetPlayerData re-reads the slot after the reset.
        var difficulty = Helpers.instance.GetPlayerData().difficulty;
        var gameType = Helpers.instance.GetPlayerData().gameType;
        var autoEquip = Helpers.instance.GetPlayerData().equipItemsAutomatically;
        var permaDeath = Helpers.instance.GetPlayerData().permaDeath;

        // reseta o arquivo de save
        GlobalGameData.instance.CreateDefaultDataSlot(PseudoSingleton<GlobalGameData>.instance.loadedSlot);// eu não to substituindo o slot atual ja pelo novo dataslot, então posso chamar essa funcao pra resetar o save que to jogando agora, beleza? beleza!

        // reseta todo o equipamento do player
        Helpers.instance.ResetPlayersEquipment();
        // Static flag on the player manager; it is not part of the save.
        PlayersManager.refillPlayerLife = true;

        // volta com as configurações pro valor antigo
        Helpers.instance.GetPlayerData().gameMode = gameMode;
        Helpers.instance.GetPlayerData().difficulty = difficulty;
        Helpers.instance.GetPlayerData().gameType = gameType;
        // After the restore, the new file starts with JumpBoots, the GameStarted flag and 14 chip
        // slots. The permadeath and auto-equip choices carry over too.
        Helpers.instance.AddPlayerItem("JumpBoots");
        Helpers.instance.GetPlayerData().dataStrings.Add("GameStarted");
        Helpers.instance.GetPlayerData().chipSlots = 14;
        Helpers.instance.GetPlayerData().equipItemsAutomatically = autoEquip;
        Helpers.instance.GetPlayerData().permaDeath = permaDeath;
    }

    

	public RoomDescription GetRoomDescription(RoomDescriptionReference targetRoom)
	{
		// Looks up by the reference's area and scene names. An unknown area makes
		// GetAreaDescription return null, and this line then throws.
		foreach(var room in GetAreaDescription(targetRoom.areaName).roomsDatabase.availableRooms)
		{
			if(room.sceneName == targetRoom.sceneName)
			{
				return room;
			}
		}

		return null;
	}

	/// <summary>
	/// <para>Get the RoomDescription object containing the info about that scene..</para>
	/// </summary>
	/// <param name="sceneName">Name of the scene</param>
	/// <param name="areaName">Name of the area</param>
	/// <returns></returns>
	public RoomDescription GetRoomDescription(string sceneName,string areaName)
	{
		// Same search using the area name; the area must exist for the same reason.
		foreach(var room in GetAreaDescription(areaName).roomsDatabase.availableRooms)
		{
			if(room.sceneName == sceneName)
			{
				return room;
			}
		}

		return null;
	}

	public RoomDescription GetRoomDescription(string sceneName, RoomsDatabase areaRooms)
	{
		// Same search inside a rooms database the caller already has.
		foreach (var room in areaRooms.availableRooms)
		{
			if (room.sceneName == sceneName)
			{
				return room;
			}
		}

		return null;
	}

    public string GetArea(string roomName)
    {
        // Returns the area name stored on the room description, or null when no area lists the
        // scene.
        foreach(var area in Lists.instance.areaDatabase.areas)
        {
            foreach(var room in area.roomsDatabase.availableRooms)
            {
                if(room.sceneName == roomName)
                {
                    return room.areaName;
                }
            }
        }

        return null;
    }

	public RegionDescription GetAreaRegion(string areaName)
	{
		// Region whose floorAreas list includes the area name, or null.
		foreach(var region in Lists.instance.regionDatabase.regionList)
		{
			foreach(var area in region.floorAreas)
			{
				if(area == areaName)
				{
					return region;
				}
			}
		}

		return null;
	}

	public static AreaDescription GetAreaDescription(string areaName)
	{
		// Static, so it works without a Helpers instance. Returns null for an unknown name.
		foreach(var area in Lists.instance.areaDatabase.areas)
		{
			if(area.areaName == areaName)
				return area;
		}

		return null;
	}

    public Color GetColor(ColorNames currentColor)
    {
        // Orange is built as (1, 0.5, 0). Unlisted names give white.
        if(currentColor == ColorNames.White) { return Color.white; }
        else if (currentColor == ColorNames.Red) { return Color.red; }
        else if (currentColor == ColorNames.Orange) { return new Color(1, .5f, 0); }
        else if (currentColor == ColorNames.Blue) { return Color.blue; }
        else if (currentColor == ColorNames.Green) { return Color.green; }
        else if (currentColor == ColorNames.Yellow) { return Color.yellow; }
        else if (currentColor == ColorNames.Black) { return Color.black; }

        return Color.white;
    }

	public DirectionalSpriteAnimation GetDirectionalAnimation(DirectionalSpriteAnimation[] animationList, AxisDirections direction)
	{
		// Falls back to the first animation when none matches. An empty array throws.
		foreach(var animation in animationList)
		{
			if(animation.direction == direction)
			{
				return animation;
			}
		}

        return animationList[0];
		
	}

	public DirectionalSpriteAnimation GetUpOrDownAnimation(DirectionalSpriteAnimation[] animationList, AxisDirections direction)
	{
		// LEFT, RIGHT and MIDDLE count as DOWN.
		AxisDirections upOrDown = AxisDirections.DOWN;

		if(direction == AxisDirections.DOWN || direction == AxisDirections.DOWN_LEFT || direction == AxisDirections.DOWN_RIGHT)
		{
			upOrDown = AxisDirections.DOWN;
		}

		if(direction == AxisDirections.UP || direction == AxisDirections.UP_RIGHT || direction == AxisDirections.UP_LEFT)
		{
			upOrDown = AxisDirections.UP;
		}
		return GetDirectionalAnimation(animationList, upOrDown);
		
	}

	public static float SnapToGrid(float currentFloat)
	{
		// Fractions between 0.2 and 0.8 snap to the half; others round to the nearest whole
		// number. 2.3 gives 2.5, 2.85 gives 3, 2.1 gives 2, and -1.3 gives -1.5 because Floor is
		// -2.
		if(Mathf.Abs(currentFloat - Mathf.Floor(currentFloat) - 0.5f) < 0.3f)
			return Mathf.Floor(currentFloat) + 0.5f;
		else
			return Mathf.Round(currentFloat);
	}

    /// <summary>
    /// Coloca o z do vetor em 0
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
	public Vector3 NullifyZVector3(Vector3 target)
	{
		target.z = 0;
		return target;
	}

	/// <summary>
	/// Checks if the AxisDirection is a diagonal  diagonal.
	/// </summary>
	/// <returns><c>true</c>, if diagonal was used, <c>false</c> otherwise.</returns>
	public static bool isDiagonal(AxisDirections targetDirection)
	{
		return (targetDirection == AxisDirections.UP_LEFT || targetDirection == AxisDirections.UP_RIGHT || targetDirection == AxisDirections.DOWN_LEFT || targetDirection == AxisDirections.DOWN_RIGHT);
	}

    /// <summary>
    /// Scratch state for WorldRaycast, shared across calls.
    /// </summary>
    private float nearestHitDistance;
    /// <summary>
    /// Left at its default value, whose collider is null. WorldRaycast returns it to mean no
    /// relevant hit.
    /// </summary>
    private RaycastHit2D emptyRaycast;
    private RaycastHit2D[] hitList;
    private ElevatedGround groundWithBiggestHeightThisFrame;
    /// <summary>
    /// Hit of the ground picked in the hole search, kept so it can be returned without casting
    /// again.
    /// </summary>
    private RaycastHit2D biggestHit;
    /// <summary>
    /// Extra height given to slopes facing the ray when stairsHack is set.
    /// </summary>
    private float addedStairsHeight;

    /// <summary>
    /// Casts a ray in the XY plane and returns the first hit that blocks at rayHeight. Ground
    /// blocks when its base is at or below rayHeight and its surface at the ray origin is above it.
    /// With detectEnemies, an enemy whose vertical span covers rayHeight also blocks. With
    /// detectHole it also tracks generated ground, keeping the nearer candidates that rise above
    /// the one picked so far. If nothing blocked, it returns that pick when it is a hole, deep
    /// water or spikes. Otherwise the empty hit comes back.
    /// </summary>
    public RaycastHit2D WorldRaycast(Vector3 rayOrigin, Vector3 rayDirection, float rayHeight, float rayLength, bool detectHole = false, ElevatedGround currentGround = null, bool amDarkMonster = false, bool detectEnemies = false, bool amRaycastRay = false, bool stairsHack = false)
    {
        int myLayer = 1 << (int)Layers.ground;

        // A fixed mask replaces the ground-only mask when enemies are wanted.
        if (detectEnemies)
        {
            myLayer = 20480;
        }

        // RaycastAll returns every hit along the ray. Hits are examined in the order returned, and
        // the first that qualifies is returned.
        hitList = Physics2D.RaycastAll(rayOrigin, rayDirection, rayLength, myLayer);
        groundWithBiggestHeightThisFrame = null;
        nearestHitDistance = 99999;
                
        foreach (RaycastHit2D hit in hitList)
        {
            ElevatedGround currentElevatedGround = hit.transform.GetComponent<ElevatedGround>();
            EnemyHitBox enemyHit = hit.transform.GetComponent<EnemyHitBox>();

            // Crate platforms and bushes are not treated as ground by this ray.
            if (currentElevatedGround != null && currentElevatedGround.GetComponent<HoldableCratePlatform>() == null && currentElevatedGround.GetComponent<BushController>() == null)
            {
                if (amDarkMonster == false || currentElevatedGround.ignoredByLargeMonsters == false)//nao acho q isso seja verdade
                {
                    if (detectHole)
                    {
                        // A candidate must rise above the top of the ground picked so far, meaning
                        // its height plus Zsize, measured at the hit point.
                        if (groundWithBiggestHeightThisFrame == null || currentElevatedGround.GetMyHeightAt(hit.point) > groundWithBiggestHeightThisFrame.height + groundWithBiggestHeightThisFrame.Zsize)
                        {
                            // Only generated ground that is not the current ground, and is nearer
                            // than the previous pick, is taken.
                            if (currentElevatedGround.myGroundGenerator != null && currentElevatedGround != currentGround && Vector3.Distance(hit.point, rayOrigin) < nearestHitDistance)// esse myground generator != null nao sei se pode atrapalhar em algo
                            {
                                nearestHitDistance = Vector3.Distance(hit.point, rayOrigin);
                                groundWithBiggestHeightThisFrame = currentElevatedGround;
                                biggestHit = hit;//to pegando isso para nao ter q raycastar dnv no caso de precisar
                            }
                        }
                    }

                    // Ground marked ignoreWhenCheckingGround still blocks when amRaycastRay is
                    // set. The ground passed as currentGround does not block in this method.
                    if (currentElevatedGround != null && (currentElevatedGround.ignoreWhenCheckingGround == false || amRaycastRay == true) && currentElevatedGround != currentGround)// Esse rayone ignora bushes
                    {
                        if (stairsHack)
                        {
                            if (currentElevatedGround.slope)
                            {
                                addedStairsHeight = 0f;

                                // A slope facing the ray's horizontal direction counts 1.75
                                // higher. With rayHeight 2, a slope of height 1 reaching 1.5 at
                                // the origin blocks as 3.25, but would not block without the extra
                                // height.
                                if ((rayDirection.x < 0 && currentElevatedGround.slopeDirection == AxisDirections.LEFT)
                                    || (rayDirection.x > 0 && currentElevatedGround.slopeDirection == AxisDirections.RIGHT))
                                {
                                    addedStairsHeight = 1.75f;
                                }

                                if (currentElevatedGround.height <= rayHeight && (currentElevatedGround.GetMyHeightAt(rayOrigin) + addedStairsHeight) > rayHeight)
                                {
                                    return hit;
                                }
                            }
                            else
                            {
                                if (currentElevatedGround.height <= rayHeight && currentElevatedGround.GetMyHeightAt(rayOrigin) > rayHeight)
                                {
                                    return hit;
                                }
                            }
                        }
                        else
                        {
                            // Blocks when the ground starts at or below the ray and rises above it
                            // at the ray origin, so height 1 reaching 3 blocks a ray at 2.
                            if (currentElevatedGround.height <= rayHeight && currentElevatedGround.GetMyHeightAt(rayOrigin) > rayHeight)
                            {
                                return hit;
                            }
                        }
                    }
                }
            }
            else if (detectEnemies && enemyHit != null && !enemyHit.ignoreHookshot)
            {
                if (enemyHit.myAtributes != null && enemyHit.myAtributes.myOwner != null)
                {
                    SortingObject enemySort = enemyHit.myAtributes.myOwner;

                    // The enemy's span is widened by 0.5 each way, so at globalHeight 1 with Zsize
                    // 2 it catches rays from 0.5 to 3.5.
                    if (enemySort.globalHeight - 0.5f <= rayHeight && enemySort.globalHeight + (enemySort.Zsize + 0.5f) >= rayHeight)
                    {
                        return hit;
                    }
                }
            }
        }

        // Reached only when nothing blocked. A hole-type pick is returned only to detectHole
        // calls.
        if(groundWithBiggestHeightThisFrame != null)
        {
            if(groundWithBiggestHeightThisFrame.hole || groundWithBiggestHeightThisFrame.deepWater || groundWithBiggestHeightThisFrame.spikes)
            {
                if(detectHole)
                    return biggestHit; // a ideia é só retornar algo aqui quando for detectHole pq quem chamar pra detectar buraco não ta interessado em outra coisa (por enquanto)
            }
        }

        // A default hit with a null collider means nothing relevant was hit.
        return emptyRaycast;
    }
}
