// Save data (GlobalGameData through Serializer), the host's save slot popup and a new game started from it.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SaveDataTests : GameTest
{
    // The first room loads empty unless a test builds it.
    public SaveDataTests()
    {
        Load("GlobalGameManagerScene");
        StubEngine.RegisterScene("LabStartingRoom", () => { });
    }

    static GlobalGameData Data { get { return GlobalGameData.instance; } }
    static PlayerData Slot(int i) { return Data.currentData.playerDataSlots[i]; }
    static void Restart() { StubEngine.Reset(); Load("GlobalGameManagerScene"); }

    [Fact]
    public void FirstStartWritesTheDefaultFile()
    {
        Assert.True(File.Exists(Path.Combine(dataDir, "GlobalGameData.dat")));
        var d = Data.currentData;
        Assert.Equal(30, d.playerDataSlots.Count);
        Assert.Equal(Languages.English, d.language);
        Assert.True(d.fullscreen && d.p1autoAim && d.p2autoAim);
        Assert.Equal(10, d.sfxVolume);
        Assert.Equal(2, d.inputData.playersInputList.Count);
        Assert.NotNull(Slot(2).currentStats);
        Assert.Null(Slot(3).currentStats);
    }

    // A new slot: player one holds IronEdge and Blaster in BlueMail, player two nothing; one Syringe, 325 hours.
    [Fact]
    public void CreateDefaultDataSlotGivesTheStartingEquipment()
    {
        Slot(1).playerItems.Add(new PlayerItemData("Key", 3));
        Slot(1).playersEquipData[0].weapons[0] = "Axe";
        Data.CreateDefaultDataSlot(1);
        var s = Slot(1);
        Assert.Equal(new[] { "IronEdge", "Blaster" }, s.playersEquipData[0].weapons);
        Assert.Equal(new[] { "Null", "Null" }, s.playersEquipData[1].weapons);
        Assert.Equal("BlueMail", s.playersEquipData[0].equippedArmor);
        Assert.Equal("BlueMail", s.playersEquipData[1].equippedArmor);
        Assert.Equal(new[] { "Null", "Blaster", "IronEdge" }, s.currentWeapons.ConvertAll(w => w.equipmentName));
        var item = Assert.Single(s.playerItems);
        Assert.Equal("Syringe", item.itemName);
        Assert.Equal(1, item.quanty);
        Assert.Equal(1, s.currentStats.playerOverallLevel);
        Assert.Equal(325, s.currentGameplayTime.remainingPlayerHours);
        Assert.Equal(new Vector3(0f, 11f, 0f), s.mechaPosition);
        Assert.Contains("Iris", s.dataStrings);
    }

    // Saved values come back on the next start (Vector3 through its surrogate); fragile items are dropped then.
    [Fact]
    public void SavedDataIsLoadedOnTheNextStart()
    {
        Data.currentData.sfxVolume = 3;
        Data.loadedSlot = 1;
        Slot(1).mechaPosition = new Vector3(1f, 2f, 3f);
        Data.AddPlayerItem("Bomb", 2);
        Slot(1).playerItems.Add(new PlayerItemData("Glass", 1, true));
        Data.SaveData();
        Restart();
        Assert.Equal(3, Data.currentData.sfxVolume);
        Assert.Equal(new Vector3(1f, 2f, 3f), Slot(1).mechaPosition);
        Assert.Equal(new[] { "Syringe", "Bomb" }, Slot(1).playerItems.ConvertAll(i => i.itemName));
    }

    [Fact]
    public void LoadLocalSaveRollsBackToTheLastSave()
    {
        Data.currentData.musicVolume = 4;
        Data.SaveData();
        Data.currentData.musicVolume = 7;
        Slot(0).playerItems.Clear();
        Data.LoadLocalSave();
        Assert.Equal(4, Data.currentData.musicVolume);
        Assert.Single(Slot(0).playerItems);
        Data.currentData.musicVolume = 9;
        Data.LoadLocalSave();
        Assert.Equal(4, Data.currentData.musicVolume);
    }

    // Adding to an item already held stacks and stays within 0..99; a new item starts its own stack (clamped too).
    [Fact]
    public void AddPlayerItemStacksWithinZeroToNinetyNine()
    {
        Data.AddPlayerItem("Syringe", 150);
        Data.AddPlayerItem("Scrap", 150);
        Data.AddPlayerItem("Gem", 5);
        Data.AddPlayerItem("Gem", 3);
        Assert.Equal(99, Slot(0).playerItems.Find(i => i.itemName == "Syringe").quanty);
        Assert.Equal(99, Slot(0).playerItems.Find(i => i.itemName == "Scrap").quanty);
        Assert.Equal(8, Slot(0).playerItems.Find(i => i.itemName == "Gem").quanty);
        Data.AddPlayerItem("Syringe", -500);
        Assert.Equal(0, Slot(0).playerItems.Find(i => i.itemName == "Syringe").quanty);
        Assert.Equal(3, Slot(0).playerItems.Count);
    }

    [Fact]
    public void SerializerLoadOfAMissingOrCorruptFileGivesNull()
    {
        var file = Path.Combine(dataDir, "other.dat");
        Assert.Null(Serializer.Load<SavedData>(file));
        File.WriteAllText(file, "not a save");
        Assert.Null(Serializer.Load<SavedData>(file));
    }

    static string Top { get { var l = PopupManager.instance.currentPopups; return l[l.Count - 1].name; } }
    static void Key(KeyCode k) { Press(k); Frames(2); }
    static void Back() { Seconds(0.5f); Key(KeyCode.Escape); }

    // The title menu (its press-any-key window already passed), then its Play button: the host's save slot popup.
    static SaveSlotPopup OpenSaveSlots()
    {
        PressAnyKeyScreen.inputPopupAlreadyAppeared = true;
        Load("TitleScreen");
        Seconds(1);
        Key(KeyCode.Return);
        Frames(2);
        return PopupManager.instance.currentPopups[1].GetComponent<SaveSlotPopup>();
    }

    // Each tab maps the three buttons onto its own slots; an empty slot's click writes the chosen mode into it and
    // opens that mode's next popup; Escape goes back. A slot with a save is listed and loads its room.
    [Fact]
    public void SaveSlotPopupStartsTheChosenKindOfGame()
    {
        Slot(1).lastCheckpoint = Slot(2).lastCheckpoint = new TemporaryCheckpointLocation(Vector3.zero, "Lab", "LabStartingRoom");
        Data.SaveData();
        var popup = OpenSaveSlots();
        var b = popup.saveSlotButtons;
        Assert.Equal(GameType.MainStory, popup.currentGameType);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { b[0].saveSlot, b[1].saveSlot, b[2].saveSlot });
        Assert.True(b[0].dontHaveSaveStuff.activeSelf && !b[0].haveSaveStuff.activeSelf);
        Assert.True(b[1].haveSaveStuff.activeSelf && b[1].myEraseButton.activeSelf);
        Assert.Same(b[0].gameObject, TEventSystem.instance.selectedObject);

        // Erase on the third slot asks; Yes erases it and says so; Return closes the message, the slot selected again.
        foreach (var k in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Return, KeyCode.Return }) Key(k);
        Assert.Equal("MessagePopup(Clone)", Top);
        Assert.True(b[2].dontHaveSaveStuff.activeSelf && Slot(2).lastCheckpoint == null);
        Key(KeyCode.Return);
        Assert.Equal("SaveSlotPopup(Clone)", Top);
        Assert.Same(b[2].gameObject, TEventSystem.instance.selectedObject);
        Key(KeyCode.UpArrow);
        Key(KeyCode.UpArrow);
        Key(KeyCode.UpArrow);
        Key(KeyCode.RightArrow);
        Key(KeyCode.Return);
        Assert.Equal(new[] { 3, 4, 5 }, new[] { b[0].saveSlot, b[1].saveSlot, b[2].saveSlot });
        Assert.Equal(Color.white, popup.dungeonButton.transform.GetChild(0).GetComponent<Image>().color);
        Assert.Equal(Color.grey * 0.5f, popup.mainStoryButton.transform.GetChild(0).GetComponent<Image>().color);
        Key(KeyCode.DownArrow);
        Key(KeyCode.Return);
        Assert.Equal("SpoilerPopup(Clone)", Top);
        Assert.Equal(GameType.Dungeon, Slot(3).gameType);
        Assert.Equal(Difficulty.Medium, Slot(3).difficulty);
        Back();
        Assert.Equal("SaveSlotPopup(Clone)", Top);
        Data.currentData.completedMainStory = true;
        Key(KeyCode.Return);
        Assert.Equal("DungeonRaidConfigPopup(Clone)", Top);
        Back();

        // A story-only button refuses while a dungeon or boss rush slot is loaded.
        int open = PopupManager.instance.currentPopups.Count;
        var storyOnly = Build.Ui("StoryOnly").AddComponent<AddPopupButton>();
        storyOnly.onlyOnMainStory = true;
        storyOnly.prefab = PopupManager.instance.currentPopups[0].GetComponentInChildren<AddPopupButton>(true).prefab;
        storyOnly.OnClick();
        Assert.Equal(open, PopupManager.instance.currentPopups.Count);

        popup.ChangeGameType(2);
        Assert.Equal(new[] { 6, 7, 8 }, new[] { b[0].saveSlot, b[1].saveSlot, b[2].saveSlot });
        b[2].OnClick();
        Assert.Equal("BossRushConfigPopup(Clone)", Top);
        Assert.Equal(GameType.BossRush, Slot(8).gameType);
        Back();

        popup.ChangeGameType(7);
        Assert.Equal(GameType.MainStory, popup.currentGameType);
        b[0].OnClick();
        Assert.Equal("SelectDifficultyPopup(Clone)", Top);
        Assert.Equal(GameType.MainStory, Slot(0).gameType);
        Back();
        b[1].OnClick();
        Seconds(3);
        Assert.Equal("LabStartingRoom", SceneManager.GetActiveScene().name);
        Assert.Null(StubEngine.LastException);
    }

    // An empty story slot, then Normal: the slot starts afresh (the syringe taken), the first room loads with its level
    // and players and plays its area's music, the file is written.
    [Fact]
    public void NormalOnAnEmptyStorySlotStartsANewGameInTheLab()
    {
        // The first room as a level holds it: the players, the level and its camera (no Iris bot in it).
        StubEngine.RegisterScene("LabStartingRoom", () => { Helpers.instance.GetPlayerData().dataStrings.Remove("Iris"); BossCutsceneTests.RoomObjects(); });
        Lists.instance.areaDatabase.areas[0].music = "event:/Music/Lab";
        OpenSaveSlots();
        Key(KeyCode.Return);
        Key(KeyCode.DownArrow);
        Key(KeyCode.Return);
        Seconds(4);
        Assert.Equal("LabStartingRoom", SceneManager.GetActiveScene().name);
        Assert.Empty(PopupManager.instance.currentPopups);
        var saved = Serializer.Load<SavedData>(Path.Combine(dataDir, "GlobalGameData.dat")).playerDataSlots[0];
        Assert.Equal(GameType.MainStory, saved.gameType);
        Assert.Equal(Difficulty.Medium, saved.difficulty);
        Assert.Empty(saved.playerItems);
        Assert.Contains(saved.seenRooms, r => r.roomDescriptionName == "LabStartingRoom");
        Assert.Equal("event:/Music/Lab", FmodMusicController.instance.currentMusicName);
        Assert.Null(StubEngine.LastException);
    }

    // A story slot exists once a terminal or checkpoint names a scene; a dungeon or boss rush slot once "GameStarted".
    [Fact]
    public void SaveExistRules()
    {
        var popup = Build.Ui("Popup").AddComponent<SaveSlotPopup>();
        var b = Build.Ui("Slot").AddComponent<SaveSlotButton>();
        b.mySaveSlotPopup = popup;
        b.saveSlot = 5;
        Assert.False(b.SaveExist());
        Slot(5).lastCheckpoint = new TemporaryCheckpointLocation(Vector3.zero, "", "");
        Slot(5).lastTerminalData = new LastTerminalData();
        Assert.False(b.SaveExist());
        Slot(5).lastCheckpoint.sceneName = "Garden";
        Assert.True(b.SaveExist());
        Assert.Equal(5, Data.loadedSlot);

        popup.currentGameType = GameType.Dungeon;
        Slot(5).dataStrings = null;
        Assert.False(b.SaveExist());
        Slot(5).dataStrings = new System.Collections.Generic.List<string> { "GameStarted" };
        Assert.True(b.SaveExist());
        popup.beganLoadingGame = true;
        b.saveSlot = 6;
        Assert.False(b.SaveExist());
        Assert.Equal(5, Data.loadedSlot);
    }
}
