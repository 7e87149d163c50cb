// The pause menu a level's player opens with the pause key.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PauseMenuTests : GameTest
{
    // The pause key (Escape on the keyboard) opens the menu and stops time until it is pressed again; the menu's
    // return-to-title button asks, and Yes loads the title screen. The player's menu input is read as its Update does
    // (the rest of its Update needs more of a level than the room holds).
    [Fact]
    public void PauseStopsTimeUntilResumedAndReturnsToTheTitle()
    {
        PressAnyKeyScreen.inputPopupAlreadyAppeared = true; // as after the logo
        var player = BossCutsceneTests.Room().myCharacter;
        var popups = PopupManager.instance.currentPopups;
        StubEngine.PressKey(KeyCode.Escape);
        player.GetMenuInputs();
        Frames(1);
        Assert.NotNull(Assert.Single(popups).GetComponent<PauseMenuPopup>());
        Assert.Equal(0f, Time.timeScale);
        Seconds(0.5f);
        Press(KeyCode.Escape);
        Seconds(0.5f);
        Assert.Empty(popups);
        Assert.Equal(1f, Time.timeScale);

        StubEngine.PressKey(KeyCode.Escape);
        player.GetMenuInputs();
        Seconds(0.5f);
        foreach (var k in new[] { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.Return, KeyCode.Return }) { Press(k); Frames(2); }
        Seconds(3);
        Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
        Assert.Equal("TitleScreenPopup(Clone)", Assert.Single(PopupManager.instance.currentPopups).name);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(StubEngine.LastException);
    }
}
