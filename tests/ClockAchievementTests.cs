// The in-game clock and day/night, achievements, the local records and the launch telemetry while offline.
using UnityEngine;
using Xunit;
using static Build;

public class ClockAchievementTests : GameTest
{
    // A room of the map with its level (whose own room entry is not built: its controller stays off), the players
    // in it, the host's HUD with its clock, and the room's day/night tint.
    static (InGameClock, SpriteRenderer) Room(int hour, int minute)
    {
        var map = LevelTests.Map("Clearing");
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        Helpers.instance.GetPlayerData().currentGameplayTime.inGameHours = hour;
        Helpers.instance.GetPlayerData().currentGameplayTime.inGameMinutes = minute;
        StubEngine.RegisterScene("Clearing", () => { LevelTests.Level(); GameObject.Find("Level").GetComponent<LevelController>().enabled = false; });
        map.LoadRoom("Clearing", false);
        Frames(2);
        PlayerKit.World();
        PlayerKit.Players();
        GlobalGameManager.instance.inGameHUD.SetActive(true);
        var tint = Obj("Tint", null, false).AddComponent<SpriteRenderer>();
        var cycle = tint.gameObject.AddComponent<DayCycleColor>();
        cycle.eveningColor = Color.red;
        cycle.nightColor = Color.blue;
        tint.gameObject.SetActive(true);
        return (InGameClock.instance, tint);
    }

    // With time of day passing, each 1.25 s of play is an in-game minute: 18:58 becomes 19:00 (night: the clock's
    // symbol turns to '@') and the tint goes from evening to night; the hour leaves a met villager under 24 hours, so
    // her notification shows her portrait. Pause stops the minutes. With time of day not passing (before the story
    // starts it), no minute passes and the clock is blank.
    [Fact]
    public void InGameMinutesPassTheClockShowsThemAndNightFalls()
    {
        var (clock, tint) = Room(18, 58);
        var time = Helpers.instance.GetPlayerData().currentGameplayTime;
        var olga = Blank();
        Lists.instance.npcDatabase.npcList = new[] { new NPCObject { npcName = "OlgaNPC", showNotification = true, idleSprites = new[] { olga } } };
        Helpers.instance.GetPlayerData().npcData = new System.Collections.Generic.List<NPCData> { new NPCData("OlgaNPC", 24, null, "") { met = true } };
        Seconds(0.5f);
        Assert.Equal(Color.red, tint.color);
        Seconds(2.5f);
        Assert.Equal(19, time.inGameHours);
        Assert.Equal(0, time.inGameMinutes);
        Assert.Equal("@19:00", clock.clockText.text);
        Seconds(2);
        Assert.True(NotificationPopup.instance.notificationWindowTransform.gameObject.activeSelf);
        Assert.Same(olga, NotificationPopup.instance.SpritePortrait.sprite);
        Seconds(4);
        Assert.Equal(Color.blue, tint.color);

        int minutes = time.inGameMinutes;
        gameTime.pauseGame();
        Seconds(3);
        Assert.Equal(minutes, time.inGameMinutes);
        gameTime.unpauseGame();
        Seconds(1.5f);
        Assert.Equal(minutes + 1, time.inGameMinutes);

        Helpers.instance.GetPlayerData().timeOfDayPasses = false;
        Seconds(3);
        Assert.Equal(minutes + 1, time.inGameMinutes);
        Assert.Equal("", clock.clockText.text);
        Assert.Null(StubEngine.LastException);
    }

    // An achievement of the host's database is recorded once in the save and its banner slides in, shows its name and
    // icon and goes; Steam and GOG are not signed in here, so neither is told. One not given on Easy is refused on Easy.
    [Fact]
    public void AnAchievementIsRecordedOnceAndItsBannerShows()
    {
        Load("GlobalGameManagerScene");
        var icon = Helpers.instance.GetAchievementObject("MuseumBoss").achievementIcon;
        var popup = AchievementUnlockedPopup.instance;
        var saved = GlobalGameData.instance.currentData;

        popup.AddAchievement("MuseumBoss");
        popup.AddAchievement("MuseumBoss");
        Assert.Equal(new[] { "MuseumBoss" }, saved.achievements);
        Seconds(1.5f);
        Assert.True(popup.achievementWindow.activeSelf);
        Assert.Equal(new Vector2(-4f, -4f), popup.achievementWindow.GetComponent<RectTransform>().anchoredPosition);
        Assert.Same(icon, popup.achievementIcon.sprite);
        Assert.Equal("Museum Boss", popup.achievementName.text);
        Seconds(4);
        Assert.False(popup.achievementWindow.activeSelf);
        Assert.Empty(popup.achievementsToShow);
        Steamworks.SteamUserStats.GetAchievement("MuseumBoss", out bool steam);
        bool gog = false;
        uint when = 0;
        Galaxy.Api.GalaxyInstance.Stats().GetAchievement("MuseumBoss", ref gog, ref when);
        Assert.False(steam || gog);

        Helpers.instance.GetAchievementObject("CompleteGameHard").notAvailableOnEasy = true;
        Helpers.instance.GetPlayerData().difficulty = Difficulty.Easy;
        popup.AddAchievement("CompleteGameHard");
        Assert.Single(saved.achievements);
        Assert.Null(StubEngine.LastException);
    }

    // A name the achievement database lacks is still recorded and its banner shows, with no icon; the banner queued
    // after it still shows with its own name and icon.
    [Fact]
    public void AnAchievementMissingFromTheDatabaseLeavesLaterBannersShowing()
    {
        Load("GlobalGameManagerScene");
        var icon = Helpers.instance.GetAchievementObject("MuseumBoss").achievementIcon;
        var popup = AchievementUnlockedPopup.instance;

        popup.AddAchievement("NotInTheDatabase");
        popup.AddAchievement("MuseumBoss");
        Assert.Equal(new[] { "NotInTheDatabase", "MuseumBoss" }, GlobalGameData.instance.currentData.achievements);
        Seconds(1.5f);
        Assert.True(popup.achievementWindow.activeSelf);
        Assert.False(popup.achievementIcon.enabled);
        Seconds(3.5f);
        Assert.True(popup.achievementWindow.activeSelf);
        Assert.Equal("Museum Boss", popup.achievementName.text);
        Assert.Same(icon, popup.achievementIcon.sprite);
        Assert.True(popup.achievementIcon.enabled);
        Seconds(4);
        Assert.False(popup.achievementWindow.activeSelf);
        Assert.Empty(popup.achievementsToShow);
        Assert.Null(StubEngine.LastException);
    }

    static void Run(string name, int hours, int minutes)
    {
        var run = Helpers.instance.GetPlayerData();
        run.playerName = name;
        run.currentGameplayTime.hours = hours;
        run.currentGameplayTime.minutes = minutes;
        GlobalGameData.instance.InsertRecordData(run);
    }

    static string[] Ranks(Transform list)
    {
        var ranks = new System.Collections.Generic.List<string>();
        for (int i = 1; i < list.childCount; i++) ranks.Add(list.GetChild(i).GetComponent<RecordButton>().playerName.text);
        return ranks.ToArray();
    }

    // The records screen ranks the finished runs of the chosen game type by play time, the studio's sample records
    // among them; the game type button switches to the dungeon runs, where the difficulty
    // filter is refused.
    [Fact]
    public void RecordsAreRankedByTime()
    {
        Load("GlobalGameManagerScene");
        Run("Ana", 1, 10);
        Run("Bo", 0, 50);
        var screen = Ui("Records", null, false).AddComponent<RecordsScreen>();
        foreach (var f in new[] { "title", "description", "gameTypeButtonText", "difficultyButtonText", "gameModeButtonText" })
            typeof(RecordsScreen).GetField(f).SetValue(screen, Ui(f, screen.transform, false).AddComponent<FText>());
        screen.returnButton = Ui("Return", screen.transform);
        var list = Ui("List", screen.transform).transform;
        var row = Ui("Row", list, false);
        var button = row.AddComponent<RecordButton>();
        button.playerName = Ui("Name", row.transform, false).AddComponent<FText>();
        button.deaths = Ui("Deaths", row.transform, false).AddComponent<FText>();
        button.time = Ui("Time", row.transform, false).AddComponent<FText>();
        Button(row, "Record");
        screen.recordButtonPrefab = row;
        screen.gameObject.SetActive(true);
        Frames(2);
        Assert.Equal(new[] { "1 - DevFe", "2 - Bo", "3 - Ana", "4 - DevTi" }, Ranks(list));

        screen.ClickedOnGameTypeFIlter();
        Frames(1);
        Assert.Equal(new[] { "1 - DevTi", "2 - DevFe" }, Ranks(list));
        screen.ClickedOnDifficultyFilter();
        Assert.False(screen.useDifficultyFilter);
        Assert.Null(StubEngine.LastException);
    }

    static ContractPopup OpenContract()
    {
        var prefab = Prefab("ContractPopup");
        prefab.AddComponent<PopupObject>();
        var c = prefab.AddComponent<ContractPopup>();
        c.maskRect = Prefab("Mask", prefab.transform).GetComponent<RectTransform>();
        c.contractRect = Prefab("Contract", c.maskRect).GetComponent<RectTransform>();
        c.contractImage = c.contractRect.gameObject.AddComponent<UnityEngine.UI.Image>();
        c.topArrow = Prefab("Up", prefab.transform).AddComponent<UnityEngine.UI.Image>();
        c.bottomArrow = Prefab("Down", prefab.transform).AddComponent<UnityEngine.UI.Image>();
        PopupManager.instance.AddPopup(prefab, GlobalGameManager.instance.gameObject);
        Frames(2);
        return Object.FindObjectsOfType<ContractPopup>()[0];
    }

    static void Restart() { StubEngine.Reset(); Load("GlobalGameManagerScene"); }

    // Offline (the network stand-in is unreachable) the title screen neither asks for consent nor sends the launch
    // event, and a send asked for anyway fails and is not marked done. The consent popup's choice is saved from the
    // title screen (Disagree) and in the story (Agree); outside both, in a boss rush, it is not written.
    [Fact]
    public void NoLaunchTelemetryOfflineAndTheConsentChoiceIsSaved()
    {
        Load("SplashScreenScene");
        Seconds(7);
        Press(KeyCode.Return);
        Seconds(6);
        Assert.Equal("TitleScreen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("internet not reached", Helpers.instance.debugText);
        Assert.Empty(Object.FindObjectsOfType<ContractPopup>());
        Helpers.instance.SendGamesightInfo();
        Frames(2);
        Assert.False(Helpers.alreadySentDuringThisSession);
        Assert.Contains("error:", Helpers.instance.debugText);

        OpenContract().Disagree();
        Restart();
        Assert.True(GlobalGameData.instance.currentData.seenGamesightInfo);
        Assert.False(GlobalGameData.instance.currentData.acceptedGamesight);
        OpenContract().Agree();
        Restart();
        Assert.True(GlobalGameData.instance.currentData.acceptedGamesight);

        Helpers.instance.GetPlayerData().gameType = GameType.BossRush;
        OpenContract().Disagree();
        Assert.Empty(PopupManager.instance.currentPopups);
        Restart();
        Assert.True(GlobalGameData.instance.currentData.acceptedGamesight);
        Assert.Null(StubEngine.LastException);
    }
}
