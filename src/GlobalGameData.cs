/*
 * Holds all persistent settings and save slots in currentData and moves them between memory and a
 * single file under the persistent data path. OnEnable either loads that file or builds defaults:
 * language from the system, 30 slots with the first 3 filled, and default input. It then writes
 * them out. SaveData and LoadData both keep a deep-cloned snapshot in lastLocalSave that
 * LoadLocalSave can restore. The slot helpers act on the slot chosen by loadedSlot.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class GlobalGameData : PseudoSingleton<GlobalGameData>
{
	public SavedData currentData;

	public int loadedSlot;

	public NintendoSwitchDataManager switchDataManager;

	public static string dataPath;

	private SavedData lastLocalSave;

	public void OnEnable()
	{
		// Goes on only when no instance is registered or this is the registered one; any other
		// copy returns before touching the file or clearing items.
		if (PseudoSingleton<GlobalGameData>.instance != null && PseudoSingleton<GlobalGameData>.instance != this)
		{
			return;
		}
		dataPath = Application.persistentDataPath + "/GlobalGameData.dat";
		if (File.Exists(dataPath))
		{
			LoadData();
		}
		else
		{
			CreateDefaultDataFile();
		}
		PseudoSingleton<Helpers>.instance.ClearFragileItems();
	}

	public void GetSystemLanguage()
	{
		// Matches by substring of the SystemLanguage name, so ChineseSimplified and
		// ChineseTraditional both map to Chinese. An unlisted language leaves currentData.language
		// unchanged, which is English when called from CreateDefaultDataFile.
		string text = Application.systemLanguage.ToString();
		if (text.Contains("English"))
		{
			currentData.language = Languages.English;
		}
		else if (text.Contains("French"))
		{
			currentData.language = Languages.French;
		}
		else if (text.Contains("German"))
		{
			currentData.language = Languages.German;
		}
		else if (text.Contains("Chinese"))
		{
			currentData.language = Languages.Chinese;
		}
		else if (text.Contains("Portuguese"))
		{
			currentData.language = Languages.Portuguese;
		}
		else if (text.Contains("Spanish"))
		{
			currentData.language = Languages.Spanish;
		}
		else if (text.Contains("Korean"))
		{
			currentData.language = Languages.Korean;
		}
		else if (text.Contains("Japanese"))
		{
			currentData.language = Languages.Japanese;
		}
	}

	public void CreateDefaultDataFile()
	{
		currentData = new SavedData
		{
			gameRecords = new RecordList(),
			language = Languages.English
		};
		GetSystemLanguage();
		currentData.fullscreen = true;
		currentData.playerDataSlots = new System.Collections.Generic.List<PlayerData>();
		// All 30 slots get a bare PlayerData first, so the indexed assignments in
		// CreateDefaultDataSlot for slots 0 to 2 are in range; the other 27 keep only what the
		// constructor sets.
		for (int i = 0; i < 30; i++)
		{
			currentData.playerDataSlots.Add(new PlayerData());
		}
		currentData.acessibilityFont = false;
		currentData.fontSize = FontSize.Small;
		currentData.sfxVolume = 10;
		currentData.musicVolume = 10;
		currentData.radarLevel = 0;
		PseudoSingleton<GlobalInputManager>.instance.GenerateDefaultInputData();
		for (int j = 0; j < 3; j++)
		{
			CreateDefaultDataSlot(j);
		}
		currentData.p1autoAim = true;
		currentData.p2autoAim = true;
		currentData.p1runToggle = false;
		currentData.p2runToggle = false;
		currentData.p1locked = false;
		currentData.p2locked = false;
		// Writes the new defaults to disk and takes the first snapshot for LoadLocalSave.
		SaveData();
	}

	public void InsertRecordData(PlayerData targetPlayerData)
	{
		// Goes through the static instance rather than this; the new record reaches disk only on
		// the next SaveData.
		instance.currentData.gameRecords.gameRecordList.Add(instance.currentData.gameRecords.GenerateRecordData(targetPlayerData));
	}

	public void LoadLocalSave()
	{
		// Rolls currentData back to the last SaveData or LoadData, dropping changes made since
		// then. A clone is restored so that later edits cannot alter the snapshot. Does nothing
		// before the first save or load.
		if (lastLocalSave != null)
		{
			currentData = DeepCloneSave(lastLocalSave);
		}
	}

	public void SaveData()
	{
		// Cloned before writing so that later changes to currentData cannot reach the snapshot
		// through shared references.
		lastLocalSave = DeepCloneSave(currentData);
		Debug.Log("Saved game");
		Serializer.Save(dataPath, currentData);
	}

	public void LoadData()
	{
		currentData = Serializer.Load<SavedData>(dataPath);
		lastLocalSave = DeepCloneSave(currentData);
	}

	/// <summary>
	/// The type parameter is named PlayerData, so inside this method it hides the class of that
	/// name and any serializable type works. The copy is a BinaryFormatter round trip through a
	/// MemoryStream. Surrogates handle Vector3 and Vector2 because BinaryFormatter rejects those
	/// Unity structs; any other non-serializable type in the graph makes Serialize throw.
	/// </summary>
	public PlayerData DeepCloneDataSlot<PlayerData>(PlayerData obj)
	{
		using (MemoryStream memoryStream = new MemoryStream())
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			SurrogateSelector surrogateSelector = new SurrogateSelector();
			Vector3SerializationSurrogate surrogate = new Vector3SerializationSurrogate();
			surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), surrogate);
			Vector2SerializationSurrogate surrogate2 = new Vector2SerializationSurrogate();
			surrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), surrogate2);
			binaryFormatter.SurrogateSelector = surrogateSelector;
			binaryFormatter.Serialize(memoryStream, obj);
			// Rewinds the stream so that Deserialize reads from the first byte written.
			memoryStream.Position = 0L;
			return (PlayerData)binaryFormatter.Deserialize(memoryStream);
		}
	}

	/// <summary>
	/// Same round trip as DeepCloneDataSlot; its type parameter likewise hides the SavedData class.
	/// </summary>
	public SavedData DeepCloneSave<SavedData>(SavedData obj)
	{
		using (MemoryStream memoryStream = new MemoryStream())
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			SurrogateSelector surrogateSelector = new SurrogateSelector();
			Vector3SerializationSurrogate surrogate = new Vector3SerializationSurrogate();
			surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), surrogate);
			Vector2SerializationSurrogate surrogate2 = new Vector2SerializationSurrogate();
			surrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), surrogate2);
			binaryFormatter.SurrogateSelector = surrogateSelector;
			binaryFormatter.Serialize(memoryStream, obj);
			memoryStream.Position = 0L;
			return (SavedData)binaryFormatter.Deserialize(memoryStream);
		}
	}

	public void CreateDefaultDataSlot(int slotNumber)
	{
		// Replaces the slot outright, so slotNumber must already be a valid index and earlier
		// contents are lost.
		currentData.playerDataSlots[slotNumber] = new PlayerData();
		currentData.playerDataSlots[slotNumber].playerName = "";
		currentData.playerDataSlots[slotNumber].currentStats = new PlayerStats();
		currentData.playerDataSlots[slotNumber].currentStats.playerOverallLevel = 1;
		currentData.playerDataSlots[slotNumber].currentStats.currentLife = new int[2];
		currentData.playerDataSlots[slotNumber].currentStats.currentSyringe = new float[2];
		currentData.playerDataSlots[slotNumber].museumLightsOn = false;
		currentData.playerDataSlots[slotNumber].currentStats.maxJumps = 1;
		currentData.playerDataSlots[slotNumber].currentStats.playerMoney = 0;
		currentData.playerDataSlots[slotNumber].currentGameplayTime = new GameplayTime(0, 0, 0f, 1);
		currentData.playerDataSlots[slotNumber].currentGameplayTime.remainingPlayerHours = 325;
		currentData.playerDataSlots[slotNumber].playerItems = new System.Collections.Generic.List<PlayerItemData>();
		currentData.playerDataSlots[slotNumber].playerChips = new System.Collections.Generic.List<PlayerChipData>();
		currentData.playerDataSlots[slotNumber].chipSlots = 3;
		GenerateDogData();
		currentData.playerDataSlots[slotNumber].playerItems.Add(new PlayerItemData("Syringe", 1, false));
		currentData.playerDataSlots[slotNumber].currentArmors = new System.Collections.Generic.List<EquipmentData>();
		currentData.playerDataSlots[slotNumber].currentArmors.Add(new EquipmentData("BlueMail"));
		currentData.playerDataSlots[slotNumber].currentWeapons = new System.Collections.Generic.List<EquipmentData>();
		currentData.playerDataSlots[slotNumber].currentWeapons.Add(new EquipmentData("Null"));
		currentData.playerDataSlots[slotNumber].currentWeapons.Add(new EquipmentData("Blaster"));
		currentData.playerDataSlots[slotNumber].currentWeapons.Add(new EquipmentData("IronEdge"));
		// The equip entries refer by name to items added to currentWeapons and currentArmors
		// above. Both wear BlueMail; entry 0 uses IronEdge and Blaster, and entry 1 uses Null
		// twice.
		currentData.playerDataSlots[slotNumber].playersEquipData = new System.Collections.Generic.List<PlayerEquipData>();
		currentData.playerDataSlots[slotNumber].playersEquipData.Add(new PlayerEquipData());
		currentData.playerDataSlots[slotNumber].playersEquipData[0].chips = new System.Collections.Generic.List<string>();
		currentData.playerDataSlots[slotNumber].playersEquipData[0].weapons = new string[2];
		currentData.playerDataSlots[slotNumber].playersEquipData[0].weapons[0] = "IronEdge";
		currentData.playerDataSlots[slotNumber].playersEquipData[0].weapons[1] = "Blaster";
		currentData.playerDataSlots[slotNumber].playersEquipData[0].equippedArmor = "BlueMail";
		currentData.playerDataSlots[slotNumber].playersEquipData.Add(new PlayerEquipData());
		currentData.playerDataSlots[slotNumber].playersEquipData[1].chips = new System.Collections.Generic.List<string>();
		currentData.playerDataSlots[slotNumber].playersEquipData[1].weapons = new string[2];
		currentData.playerDataSlots[slotNumber].playersEquipData[1].weapons[0] = "Null";
		currentData.playerDataSlots[slotNumber].playersEquipData[1].weapons[1] = "Null";
		currentData.playerDataSlots[slotNumber].playersEquipData[1].equippedArmor = "BlueMail";
		currentData.playerDataSlots[slotNumber].playerQuestData = new System.Collections.Generic.List<PlayerQuestData>();
		currentData.playerDataSlots[slotNumber].npcData = new System.Collections.Generic.List<NPCData>();
		currentData.playerDataSlots[slotNumber].generatedAreas = new System.Collections.Generic.List<GeneratedArea>();
		currentData.playerDataSlots[slotNumber].dataStrings = new System.Collections.Generic.List<string>();
		currentData.playerDataSlots[slotNumber].dataStrings.Add("Iris");
		currentData.playerDataSlots[slotNumber].mechaRoom = "FactoryMechaRoom";
		currentData.playerDataSlots[slotNumber].mechaPosition = new Vector3(0f, 11f, 0f);
	}

	public GeneratedArea GetCurrentAreaData(string areaName)
	{
		// Linear search of the loaded slot: returns the first area with a matching name, or null
		// when the list is null or nothing matches.
		if (currentData.playerDataSlots[loadedSlot].generatedAreas != null)
		{
			foreach (GeneratedArea generatedArea in currentData.playerDataSlots[loadedSlot].generatedAreas)
			{
				if (generatedArea.areaName == areaName)
				{
					return generatedArea;
				}
			}
		}
		return null;
	}

	public void GenerateDogData()
	{
		// Keeps existing dogs and pads the list up to 5, each new one given its index. With 2
		// stored, dogs 2, 3 and 4 are added; with 5 or more, nothing changes.
		if (currentData.playerDataSlots[loadedSlot].playerDogs == null)
		{
			currentData.playerDataSlots[loadedSlot].playerDogs = new System.Collections.Generic.List<PlayerDogData>();
		}
		for (int count = currentData.playerDataSlots[loadedSlot].playerDogs.Count; count < 5; count++)
		{
			currentData.playerDataSlots[loadedSlot].playerDogs.Add(new PlayerDogData(count));
		}
	}

	public void AddPlayerItem(string newItemName, int addedQuanty)
	{
		// An existing entry is increased and clamped to 0..99: 95 plus 10 stores 99, and 3 minus 5
		// stores 0. Only the first match changes; an unknown name is appended with addedQuanty as
		// given.
		foreach (PlayerItemData playerItem in currentData.playerDataSlots[loadedSlot].playerItems)
		{
			if (playerItem.itemName == newItemName)
			{
				playerItem.quanty += addedQuanty;
				playerItem.quanty = Mathf.Clamp(playerItem.quanty, 0, 99);
				return;
			}
		}
		currentData.playerDataSlots[loadedSlot].playerItems.Add(new PlayerItemData(newItemName, addedQuanty, false));
	}
}
