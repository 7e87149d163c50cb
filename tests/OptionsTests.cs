// The title menu's Options popup as the host builds it: settings changed there are saved and back on the next start,
// and a key rebound in its controls popup is the key the game reads.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
    // Each test's engine starts its clock at zero: the options popup's save and Escape's close wait after the last ones.
    public OptionsTests() { OptionsPopup.lastOptionsSave = ClosePopupWithEsc.lastTimePopupClose = -1f; }

    static GameObject Selected { get { return TEventSystem.instance.selectedObject; } }
    static GameObject Top { get { return PopupManager.instance.currentPopups[PopupManager.instance.currentPopups.Count - 1].gameObject; } }
    static GlobalInputManagerData Data { get { return GlobalInputManager.instance.inputData; } }

    static void Key(KeyCode k, float wait = 0.1f)
    {
        Press(k);
        Seconds(wait);
    }

    // From the start, as a user: the logo, the title menu, then Options (its first button, Language, selected).
    static void OpenOptions()
    {
        Load("SplashScreenScene");
        Seconds(7);
        Key(KeyCode.Return, 6);
        Key(KeyCode.DownArrow);
        Key(KeyCode.Return, 0.5f);
        Assert.NotNull(Top.GetComponent<OptionsPopup>());
        Assert.Equal("LanguageButton", Selected.name);
    }

    // The next start reads what the last one saved (same save folder, new engine).
    static void Restart()
    {
        StubEngine.Reset();
        Load("GlobalGameManagerScene");
        Frames(2);
    }

    [Fact]
    public void SettingsChangedInOptionsAreBackOnTheNextStart()
    {
        try
        {
            OpenOptions();
            Key(KeyCode.Return, 0.5f);
            var languages = Top.GetComponentsInChildren<ChangeLanguageButton>();
            var shipped = Array.FindAll((Languages[])Enum.GetValues(typeof(Languages)), l =>
                File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", "Final", l.ToString().ToLower() + ".xml")));
            Assert.Equal(shipped, Array.ConvertAll(languages, b => b.thisLanguage));
            var language = languages[languages.Length - 1].thisLanguage;
            Key(KeyCode.UpArrow);
            Key(KeyCode.Return, 0.5f);    // the last language; its popup closes
            for (int i = 0; i < 3; i++) Key(KeyCode.DownArrow);
            Key(KeyCode.Return);          // fullscreen off (saved at once)
            Key(KeyCode.UpArrow);
            Key(KeyCode.Return);          // text size Small -> Medium
            Key(KeyCode.RightArrow);
            Assert.Equal("Resolution1280Button", Selected.name);
            Key(KeyCode.Return);
            Key(KeyCode.LeftArrow);
            Key(KeyCode.UpArrow);
            Key(KeyCode.Return);          // pixel-art font off; these two are saved when Options closes
            Key(KeyCode.Escape, 2);
            Assert.Equal("OptionsButton", Selected.name);
            Assert.Null(StubEngine.LastException);

            Restart();
            var data = GlobalGameData.instance.currentData;
            Assert.Equal(language, data.language);
            Assert.True(data.acessibilityFont);
            Assert.Equal(FontSize.Medium, data.fontSize);
            Assert.False(data.fullscreen);
            Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
            Assert.False(Screen.fullScreen);
        }
        finally { TranslationSystem.UpdateLanguage(Languages.English); Screen.SetResolution(1920, 1080, true); }
    }

    // Up rebound to K in Options > Controls: K moves the title menu up, W no longer does, and it stays so.
    [Fact]
    public void AKeyReboundInControlsIsTheKeyTheGameReads()
    {
        OpenOptions();
        Key(KeyCode.UpArrow);
        Key(KeyCode.Return, 0.5f);
        Assert.NotNull(Top.GetComponent<ControllerPopupPlatforms>());
        Assert.Equal("UpButton", Selected.name);
        Key(KeyCode.Return, 0.5f);
        Assert.NotNull(Top.GetComponent<DetectDeviceWindow>());
        Key(KeyCode.K, 0.5f);
        Assert.Equal("UpButton", Selected.name);
        Assert.Equal(KeyCode.K, Data.GetInputProfile(0).up);
        Key(KeyCode.Escape, 0.5f);
        Key(KeyCode.Escape, 0.5f);
        Assert.Equal("OptionsButton", Selected.name);
        Key(KeyCode.W);
        Assert.Equal("OptionsButton", Selected.name);
        Key(KeyCode.K);
        Assert.Equal("PlayButton", Selected.name);
        Assert.Null(StubEngine.LastException);

        Restart();
        Assert.Equal(KeyCode.K, Data.GetInputProfile(0).up);
    }

    // The detect window takes only the player's own device; the action that held the chosen key takes the old one.
    [Fact]
    public void RebindIgnoresOtherDevicesAndSwapsATakenKey()
    {
        OpenOptions();
        Key(KeyCode.UpArrow);
        Key(KeyCode.Return, 0.5f);
        var dash = Top.transform.Find("PcScreen/DashButton").gameObject;
        TEventSystem.instance.ClickOn(dash);
        Seconds(0.5f);
        Key(KeyCode.Joystick1Button0);
        Assert.NotNull(Top.GetComponent<DetectDeviceWindow>());
        Key(KeyCode.E);
        var keys = Data.GetInputProfile(0);
        Assert.Equal(KeyCode.E, keys.dash);
        Assert.Equal(KeyCode.Space, keys.interact);
        Assert.Equal(dash, Selected);
    }

    // A volume bar sets the level (music here), which reaches the mixer squared; the popup's close saves it.
    [Fact]
    public void AVolumeBarSetsTheLevelAndClosingSavesIt()
    {
        OpenOptions();
        for (int i = 0; i < 4; i++) Key(KeyCode.DownArrow);
        Assert.Equal("MusicButton", Selected.name);
        Key(KeyCode.Return, 0.5f);
        Top.transform.Find("Bar3").GetComponent<VolumeBarMouseDetector>().OnPointerClick(null);
        Assert.Equal(3, GlobalGameData.instance.currentData.musicVolume);
        FMODUnity.RuntimeManager.GetVCA("vca:/Music").getVolume(out var volume);
        Assert.Equal(0.09f, volume, 4);
        Key(KeyCode.Escape, 0.5f);
        Assert.NotNull(Top.GetComponent<OptionsPopup>());
        Assert.Null(StubEngine.LastException);

        Restart();
        Assert.Equal(3, GlobalGameData.instance.currentData.musicVolume);
    }
}
