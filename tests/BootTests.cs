using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    // The start: the splash scene loads the global managers, the logo waits for a key, the title menu opens.
    [Fact]
    public void SplashLeadsThroughTheLogoToTheTitleMenu()
    {
        Load("SplashScreenScene");
        Seconds(7);
        Assert.Equal("DravaVexLogo", SceneManager.GetActiveScene().name);
        Assert.NotNull(GlobalGameManager.instance);
        Press(KeyCode.Return);
        Seconds(6);
        Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
        Assert.NotNull(TEventSystem.instance.selectedObject);
        Assert.Null(StubEngine.LastException);
    }
}
