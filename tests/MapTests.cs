// The map popup the map button opens in a level.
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
}
