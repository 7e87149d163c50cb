// Things a room holds: chests, terminals and the teleport map, dogs, dig holes and fish spots, in a room loaded through the map.
using System;
using UnityEngine;
using Xunit;
using static Build;

public class WorldObjectTests : GameTest
{
    // The global managers, the map with one room, and that room loaded with what build() puts in it (built anew on each
    // load). The save is one from before the companion bot joins (a level would need the bot's body otherwise).
    internal static MapManager Room(string room, Action build)
    {
        var map = LevelTests.Map(room, "Elsewhere");
        Save.dataStrings.Remove("Iris");
        StubEngine.RegisterScene(room, build);
        map.LoadRoom(room, false);
        Frames(2);
        return map;
    }

    static PlayerData Save { get { return Helpers.instance.GetPlayerData(); } }

    // A dig spot as a room holds it: a box on the dig layer, its sprite and the treasure that jumps out.
    static DigHole Hole(string name, bool rare)
    {
        var g = Obj(name);
        g.AddComponent<BoxCollider2D>();
        var hole = g.AddComponent<DigHole>();
        hole.rareHole = rare;
        hole.mySpriteRenderer = g.AddComponent<SpriteRenderer>();
        hole.mySpriteRenderer.sprite = Blank();
        hole.openSprite = Blank();
        hole.materialTransform = Obj("Treasure", g.transform, false).transform;
        return hole;
    }

    // A dug hole is saved by name and room once, however often it is dug (a rare one also counts as a rare treasure
    // once); entering the room again shows both open and no longer diggable.
    [Fact]
    public void ADugHoleIsRecordedOnce()
    {
        Room("Beach", () => { Hole("Hole", false); Hole("Rare", true); });
        var hole = GameObject.Find("Hole").GetComponent<DigHole>();
        var rare = GameObject.Find("Rare").GetComponent<DigHole>();
        Assert.True(hole.GetComponent<BoxCollider2D>().enabled);
        Assert.Null(rare.mySpriteRenderer.sprite);
        Assert.False(hole.HoleUsed());
        hole.SaveHole();
        rare.SaveHole();
        rare.SaveHole();
        Assert.True(hole.HoleUsed() && rare.HoleUsed());
        Assert.Equal(new[] { "DigHoleHoleBeach", "DigHoleRareBeach", "RareTreasureBeach" }, Save.dataStrings.FindAll(s => s.EndsWith("Beach")));
        Assert.Equal(1, Save.numberOfRareTreasuresDig);

        MapManager.instance.LoadRoom("Beach", false);
        Frames(2);
        foreach (var name in new[] { "Hole", "Rare" })
        {
            var again = GameObject.Find(name).GetComponent<DigHole>();
            Assert.False(again.GetComponent<BoxCollider2D>().enabled);
            Assert.Same(again.openSprite, again.mySpriteRenderer.sprite);
        }
        Assert.Null(StubEngine.LastException);
    }

    // A fish spot: the first catch saves the time it was fished, a second doesn't move that time; after two catches the
    // spot hides, and it comes back (with its save entry gone) once more than ten minutes have passed.
    [Fact]
    public void AFishSpotHidesAfterCatchesUntilTimePasses()
    {
        Room("Lake", () =>
        {
            var g = Obj("Spot");
            g.AddComponent<FishSpot>().particlesParent = Obj("Bubbles", g.transform).transform;
        });
        var spot = GameObject.Find("Spot").GetComponent<FishSpot>();
        Seconds(0.3f);
        Assert.False(spot.deactivated);
        Save.currentGameplayTime.minutes = 5;
        spot.AddUse();
        spot.CheckIfDisappear();
        Save.currentGameplayTime.minutes = 8;
        spot.AddUse();
        spot.CheckIfDisappear();
        var saved = Assert.Single(Save.usedFishLocations);
        Assert.Equal(5f, saved.minutes);
        Assert.True(spot.deactivated);
        Assert.False(spot.particlesParent.gameObject.activeSelf);
        Seconds(5);
        Assert.True(spot.deactivated);

        Save.currentGameplayTime.minutes = 16;
        Seconds(5);
        Assert.False(spot.deactivated);
        Assert.True(spot.particlesParent.gameObject.activeSelf);
        Assert.Empty(Save.usedFishLocations);
        Assert.Null(StubEngine.LastException);
    }

    // What a level's room has around its objects: the level, the enemy life bars (of the in-game HUD), a camera rig
    // and the players.
    internal static void Level()
    {
        LevelTests.Level();
        Obj("LifeBars").AddComponent<EnemyLifeBarPool>().bossNameText = Obj("BossName", null, false).AddComponent<FText>();
        var cam = Obj("CameraSystem", null, false).AddComponent<CameraSystem>();
        cam.cameraView = Obj("Camera", cam.transform).AddComponent<Camera>();
        cam.UICamera = Obj("UICamera", cam.transform).AddComponent<Camera>();
        cam.gameObject.SetActive(true);
        var level = GameObject.Find("Level").GetComponent<LevelController>();
        level.cameraSystem = cam;
        level.locationPopupPrefab = StubEngine.NewPrefab("LocationPopup");
        PlayerKit.World();
        PlayerKit.Players();
    }

    // A chest as a room holds it: its sorting body, the ground box on it, the animator, hologram, spotlight and dust ping.
    static ItemChest Chest(string name)
    {
        var g = Obj(name, null, false);
        var body = g.AddComponent<SortingObject>();
        body.objectSprite = Obj("Sprite", g.transform).transform;
        body.groundObject = Obj("Ground", g.transform).transform;
        var chest = g.AddComponent<ItemChest>();
        chest.myCollider = Obj("Top", g.transform).AddComponent<BoxCollider2D>();
        chest.myCollider.gameObject.AddComponent<ElevatedGround>();
        chest.myAnimator = body.objectSprite.gameObject.AddComponent<SpriteAnimator>();
        chest.myAnimator.gameObject.AddComponent<SpriteAnimations>();
        chest.myAnimator.mySpriteRenderer = body.objectSprite.gameObject.AddComponent<SpriteRenderer>();
        chest.interactionTrigger = Obj("Trigger", g.transform);
        chest.ItemHologram = Obj("Hologram", g.transform, false).AddComponent<SpriteRenderer>();
        Obj("Glow", chest.ItemHologram.transform);
        chest.spotlightObject = Obj("Spotlight", g.transform, false);
        var collected = Obj("Collected", g.transform, false);
        Obj("Glow", collected.transform);
        chest.collectedSprite = Obj("Icon", collected.transform).AddComponent<SpriteRenderer>();
        chest.dustIcon = Obj("DustIcon", g.transform, false);
        chest.dustIcon.AddComponent<SpriteRenderer>();
        chest.meteorPing = Obj("Ping", g.transform, false);
        chest.chestShadow = Obj("Shadow", g.transform);
        g.SetActive(true);
        return chest;
    }

    static void Open(ItemChest chest)
    {
        chest.Interaction(PlayersManager.instance.players[0]);
        Seconds(3);
    }

    // A chest gives its item once: the item is added, the chest saved as opened (and the save written) and shown closed
    // when the room is entered again. An item the player owns is refused: nothing is added or saved, the offer to break
    // it for bolts declined leaves the chest to be opened again.
    [Fact]
    public void AChestGivesItsItemOnceAndRefusesAnOwnedOne()
    {
        Room("Clearing", () => { Level(); Chest("NewChest"); Chest("OwnedChest"); });
        Assert.Null(StubEngine.LastException);
        Lists.instance.chestList.areas = new System.Collections.Generic.List<AreaChestList> { new AreaChestList("Forest") };
        foreach (var c in new[] { "NewChest WarAxe", "OwnedChest Blaster" })
            Lists.instance.chestList.areas[0].chestList.Add(new ChestObject { roomName = "Clearing", chestName = c.Split(' ')[0], reward = c.Split(' ')[1] });
        var chest = GameObject.Find("NewChest").GetComponent<ItemChest>();
        var owned = GameObject.Find("OwnedChest").GetComponent<ItemChest>();
        Seconds(1);

        Open(chest);
        Assert.Equal(1, Helpers.instance.PlayerHaveItem("WarAxe"));
        Assert.True(chest.ObjectRegistred());
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataDir, "GlobalGameData.dat")));
        PopupManager.instance.ClosePopup();
        Seconds(1);
        Assert.False(PlayerInfo.cutscene);
        Assert.False(chest.interactionTrigger.activeSelf);

        Open(owned);
        Assert.Single(Save.currentWeapons.FindAll(w => w.equipmentName == "Blaster"));
        PopupManager.instance.ClosePopup();
        Frames(2);
        Assert.NotNull(Assert.Single(PopupManager.instance.currentPopups).GetComponent<ConfirmationPopup>());
        PopupManager.instance.ClosePopup();
        Seconds(1);
        Assert.False(owned.ObjectRegistred());
        Assert.True(owned.interactionTrigger.activeSelf);

        MapManager.instance.LoadRoom("Clearing", false);
        Seconds(1);
        Assert.False(GameObject.Find("NewChest").GetComponent<ItemChest>().interactionTrigger.activeSelf);
        Assert.True(GameObject.Find("OwnedChest").GetComponent<ItemChest>().interactionTrigger.activeSelf);
        Assert.Null(StubEngine.LastException);
    }

    // The "press interact" balloon that NPCs ask the global prompt pool for (the host's pool has no template).
    static void Balloons()
    {
        var balloon = Prefab("InputBalloon");
        balloon.AddComponent<UIFollowTargetPosition>();
        var prompt = balloon.AddComponent<IngameInputPopup>();
        prompt.graphicsContainer = Ui("Graphics", balloon.transform).GetComponent<RectTransform>();
        prompt.backgroundRect = Ui("Background", prompt.graphicsContainer).GetComponent<RectTransform>();
        prompt.buttonName = Ui("Name", Ui("Label", prompt.graphicsContainer, false).transform).AddComponent<FText>(); // not drawn
        prompt.buttonIcon = Ui("Icon", prompt.graphicsContainer).AddComponent<UnityEngine.UI.Image>();
        IngameInputPopupManager.instance.prefab = balloon;
        IngameInputPopupManager.instance.GetDependencies();
    }

    // A terminal as a room holds it: under its stand and the stand's holder, with its animator and spotlight.
    static Terminal Terminal()
    {
        var stand = Obj("Stand", Obj("TerminalHolder").transform);
        var g = Obj("Terminal", stand.transform, false);
        var t = g.AddComponent<Terminal>();
        t.terminalActivatedPopup = Prefab("TerminalActivated");
        t.terminalAnimator = g.AddComponent<SpriteAnimator>();
        g.AddComponent<SpriteAnimations>();
        t.mySpotlight = Obj("Spotlight", g.transform, false).AddComponent<CallSpotlight>();
        t.balloonPosition = g.transform;
        g.SetActive(true);
        return t;
    }

    static void Reach(Terminal t)
    {
        t.currentPlayer = PlayersManager.instance.players[0].myCharacter;
        t.PlayersEnteredMyTrigger();
        Frames(2);
    }

    // Reaching a terminal makes it the save's last terminal and lights it; reaching another room's moves it there.
    // One touched while the player is passing between screens is not recorded.
    [Fact]
    public void ReachingATerminalRecordsItAsTheLast()
    {
        var map = Room("Clearing", () => { Level(); Terminal(); });
        StubEngine.RegisterScene("Elsewhere", () => { Level(); Terminal(); });
        Seconds(0.5f);
        Balloons();
        var first = GameObject.Find("Terminal").GetComponent<Terminal>();
        Assert.False(first.IsCurrentTerminalOn());
        Reach(first);
        Assert.Equal("Forest Clearing", Save.lastTerminalData.areaName + " " + Save.lastTerminalData.sceneName);
        Assert.True(first.IsCurrentTerminalOn());
        Assert.True(first.mySpotlight.enabled);

        map.LoadRoom("Elsewhere", false);
        Seconds(0.5f);
        var second = GameObject.Find("Terminal").GetComponent<Terminal>();
        ScreenTransition.playerTransitioningScreens = true;
        Reach(second);
        Assert.Equal("Clearing", Save.lastTerminalData.sceneName);
        Assert.False(second.IsCurrentTerminalOn());
        ScreenTransition.playerTransitioningScreens = false;
        Reach(second);
        Assert.Equal("Elsewhere", Save.lastTerminalData.sceneName);
        Assert.Null(StubEngine.LastException);
    }

    // The teleport map shows only the terminals the save has unlocked; choosing one records its region's terminal as
    // the last and takes the player to its room. A button that names no region does nothing.
    [Fact]
    public void TeleportGoesToAnUnlockedRegionOnly()
    {
        Room("Clearing", () => Level());
        StubEngine.RegisterScene("Elsewhere", () => { Level(); Terminal(); });
        Seconds(0.5f);
        Lists.instance.regionDatabase.regionList = new[] { new RegionDescription { regionName = "Woods", terminalArea = "Forest", terminalNode = "Elsewhere" },
            new RegionDescription { regionName = "Peak", terminalArea = "Forest", terminalNode = "Clearing" } };
        Save.dataStrings.Add("WoodsTerminal");
        var popup = Prefab("TeleportPopup");
        popup.AddComponent<PopupObject>();
        var teleport = popup.AddComponent<TeleportPopup>();
        teleport.worldMapPrefab = Prefab("WorldMap");
        var worldMap = teleport.worldMapPrefab.AddComponent<WorldMapScreenController>();
        worldMap.areaNames = new GameObject[0];
        teleport.worldMapParent = Ui("MapParent", popup.transform);
        teleport.terminalsParent = Ui("Terminals", popup.transform).transform;
        foreach (var name in new[] { "Woods", "Peak", "Nowhere" }) Button(Ui(name, teleport.terminalsParent), name).transform.position = Vector3.right * name.Length;
        teleport.lastTerminalButton = Button(Ui("LastTerminal", popup.transform), "LastTerminal").gameObject;
        teleport.returnButton = Button(Ui("Return", popup.transform), "Return").gameObject;
        PopupManager.instance.AddPopup(popup, GameObject.Find("Level"));
        Frames(2);
        var open = PopupManager.instance.currentPopups[0].GetComponent<TeleportPopup>();
        Assert.True(open.terminalsParent.Find("Woods").gameObject.activeSelf);
        Assert.False(open.terminalsParent.Find("Peak").gameObject.activeSelf);
        Assert.Same(open.terminalsParent.Find("Woods").gameObject, open.returnButton.GetComponent<TButtonNavigation>().onRight);

        open.ClickedOn(open.terminalsParent.Find("Nowhere").gameObject);
        Frames(2);
        Assert.Null(Save.lastTerminalData);
        Assert.Single(PopupManager.instance.currentPopups);

        // The restart then places the players at the terminal and refreshes the HUD, which the host doesn't build yet:
        // the test stops once the room is loaded.
        open.ClickedOn(open.terminalsParent.Find("Woods").gameObject);
        for (int i = 0; i < 300 && MapManager.instance.playerRoom.sceneName != "Elsewhere"; i++) Frames(1);
        Frames(1);
        LevelController.restartingPlayer = false;
        Assert.Equal("Forest Elsewhere", Save.lastTerminalData.areaName + " " + Save.lastTerminalData.sceneName);
        Assert.Equal("Elsewhere", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("Elsewhere", MapManager.instance.playerRoom.sceneName);
        Assert.Empty(PopupManager.instance.currentPopups);
        Assert.Null(StubEngine.LastException);
    }
}
