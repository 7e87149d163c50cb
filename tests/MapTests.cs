// The map popup the map button opens in a level.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Build;

public class MapTests : GameTest
{
    // The map button opens the map over the paused game: it shows the seen room and hides the unseen one, and the
    // completion counts the seen rooms among the map's; Escape closes it and the game goes on. (The button's handler
    // is called as the player's input calls it: the test player's own Update would need a whole body.)
    [Fact]
    public void TheMapButtonShowsTheSeenRoomsCompletion()
    {
        var player = BossCutsceneTests.Room().myCharacter;
        var rooms = PopupManager.instance.mapPopup.GetComponent<MapPopupController>();
        var clearing = Prefab("Clearing", rooms.surfaceObjects[0].transform).AddComponent<MapPopupRoom>().gameObject;
        rooms.surfaceRooms = new[] { rooms.surfaceRooms[0], clearing };
        player.MapPressed();
        Seconds(0.5f);
        var map = Assert.Single(PopupManager.instance.currentPopups).GetComponent<MapPopupController>();
        Assert.Equal(0f, Time.timeScale);
        Assert.EndsWith(": 50%", map.completionText.text);
        Assert.True(map.surfaceRooms[1].activeSelf);
        Assert.False(map.surfaceRooms[0].activeSelf);
        Press(KeyCode.Escape);
        Seconds(0.5f);
        Assert.Empty(PopupManager.instance.currentPopups);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(StubEngine.LastException);
    }

    // The pause menu's map screen over a save whose region has two generated floors, only the first visited (the
    // screen's revealAllMap left off): its Start lists only the visited floor's area and hides the unvisited floor.
    [Fact]
    public void TheMapScreenHidesTheUnvisitedFloor()
    {
        Load("GlobalGameManagerScene");
        var areas = Helpers.instance.GetPlayerData().generatedAreas;
        areas.Add(new GeneratedArea("Lab") { visitedRooms = { 0 }, dungeonMap = new List<AlreadyPlacedRoom>() });
        areas.Add(new GeneratedArea("Basement") { dungeonMap = new List<AlreadyPlacedRoom>() });
        Lists.instance.regionDatabase.regionList = new[] { new RegionDescription { regionName = "Labs", firstSpawnArea = "Lab",
            floorAreas = new[] { "Lab", "Basement" }, floorNames = new[] { "1F", "B1" } } };
        DungeonMapLoader.instance.areaName = "Lab";
        DungeonMapLoader.instance.playerRoom = new AlreadyPlacedRoom { areaName = "Lab" };
        var screen = Ui("MapScreen", null, false);
        var map = screen.AddComponent<UIMap>();
        map.worldMapButton = Button(Ui("WorldMap", screen.transform), null).gameObject;
        map.regionButtonPrefab = Button(Prefab("Region", screen.transform), "Labs").gameObject;
        map.floorButtonsParent = Ui("Floors", screen.transform).transform;
        for (int i = 0; i < 2; i++) Obj("Here", Button(Ui("Floor", map.floorButtonsParent), null).transform);
        map.fullAreaName = FLabel(Ui("AreaName", screen.transform));
        map.materialsButton = Button(Ui("Materials", screen.transform), null);
        map.mapSpritesParent = Ui("Rooms", screen.transform).GetComponent<RectTransform>();
        map.worldMapScreen = Ui("WorldMapScreen", screen.transform);
        map.worldMapPrefab = Prefab("World");
        screen.SetActive(true);
        Frames(1);
        Assert.Equal(new[] { "Lab" }, map.seenAreas);
        Assert.True(map.floorButtonsParent.GetChild(0).gameObject.activeSelf);
        Assert.False(map.floorButtonsParent.GetChild(1).gameObject.activeSelf);
        Assert.Null(StubEngine.LastException);
    }
}
