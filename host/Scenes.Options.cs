// The options popup the title menu's Options button opens, and its sub-popups: the language list (one button for each
// language whose file ships), pixel-art font, text size, fullscreen, the resolution window, music and sound volume,
// and the controls popup with its rebinding buttons and the detect window. Built with the game's classes, no art.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static readonly int[] resolutions = { 800, 1280, 1920, 2560 };
    // ChangeInputButton's action names, in the slots PlayerInputWindowsManager links (10: the pad-only aim lock).
    static readonly string[] actions = { "up", "down", "left", "right", "interact", "sword", "gun", "dash", "heal", "reload", "aimlock", "guard", "pause", "map", "run" };

    static partial void OptionsButton(GameObject button)
    {
        button.AddComponent<AddPopupButton>().prefab = OptionsPopup();
    }

    static GameObject OptionsPopup()
    {
        var popup = Prefab("OptionsPopup");
        popup.AddComponent<PopupObject>();
        popup.AddComponent<ClosePopupWithEsc>();
        var options = popup.AddComponent<OptionsPopup>();
        options.mainWindow = Prefab("MainWindow", popup.transform);
        var main = Menu(options.mainWindow, "Language", "PixelArtFont", "TextSize", "Fullscreen", "Music", "SFX", "Controls");
        for (int i = 0; i < 3; i++) OwnLabel(main[i].gameObject);
        options.languageButton = main[0].gameObject;
        options.languageButton.AddComponent<AddPopupButton>().prefab = LanguagePopup();
        options.pixelArtFontButton = main[1].gameObject;
        Send(options.pixelArtFontButton, popup, "ClickedOnPixelArtButton");
        options.fontSizeButton = main[2].gameObject;
        Send(options.fontSizeButton, popup, "ClickedOnFontSizeButton");
        var fullscreen = main[3].gameObject.AddComponent<FullscreenButton>();
        // The checkbox's two sprites, blank, each with a word that tells which is shown.
        fullscreen.uncheckedSprite = Prefab("Unchecked", fullscreen.transform);
        fullscreen.checkedSprite = Prefab("Checked", fullscreen.transform);
        FLabel(fullscreen.uncheckedSprite).text = "Off";
        FLabel(fullscreen.checkedSprite).text = "On";
        for (int i = 0; i < 2; i++)
        {
            var volume = main[4 + i].gameObject.AddComponent<SoundVolumeButton>();
            volume.isMusic = i == 0;
            volume.myText = FLabel(Prefab("Level", volume.transform));
            volume.volumePopup = VolumePopup();
        }
        main[6].gameObject.AddComponent<AddPopupButton>().prefab = ControlsPopup();

        // The resolution window beside the main column; OptionsPopup links the font buttons to its first two.
        options.resolutionWindow = Prefab("ResolutionWindow", popup.transform);
        var res = Menu(options.resolutionWindow, Array.ConvertAll(resolutions, r => "Resolution" + r));
        res[0].startSelected = false;
        for (int i = 0; i < res.Length; i++)
        {
            var setting = res[i].gameObject.AddComponent<GraphicsSettingsButton>();
            setting.message = "SetResolution";
            setting.values = new[] { resolutions[i] };
            var mark = res[i].gameObject.AddComponent<GraphicsButtonHighlighter>();
            mark.myType = GraphicsButtonType.Resolution;
            mark.myValue = resolutions[i];
            res[i].onLeft = main[i + 1].gameObject;
            main[i + 1].onRight = res[i].gameObject;
        }
        options.resolutionButton800 = res[0];
        options.resolutionButton1280 = res[1];
        options.resolutionButton1920 = res[2];
        options.resolutionButton2560 = res[3];
        return popup;
    }

    // A label the button's own class writes (e.g. "Language - English"): the button's label (its first child) with no
    // term looked up for it.
    static FText OwnLabel(GameObject button)
    {
        var label = button.transform.GetChild(0).GetComponent<FText>();
        UnityEngine.Object.DestroyImmediate(label.GetComponent<UITranslateText>());
        return label;
    }

    static void Send(GameObject button, GameObject target, string message)
    {
        var send = button.AddComponent<SendMessageOnClick>();
        send.target = target;
        send.message = message;
    }

    static GameObject Window(string name)
    {
        var popup = Prefab(name);
        popup.AddComponent<PopupObject>();
        popup.AddComponent<ClosePopupWithEsc>();
        return popup;
    }

    // One button per language whose file ships in Resources (Languages/Final/<name in lower case>, as TranslationSystem loads it).
    static GameObject LanguagePopup()
    {
        var popup = Window("LanguagePopup");
        var shipped = new System.Collections.Generic.List<Languages>();
        foreach (Languages l in Enum.GetValues(typeof(Languages)))
            if (Resources.Load("Languages/Final/" + l.ToString().ToLower(), typeof(TextAsset)) != null) shipped.Add(l);
        var buttons = Menu(popup, shipped.ConvertAll(l => l.ToString()).ToArray());
        for (int i = 0; i < buttons.Length; i++) buttons[i].gameObject.AddComponent<ChangeLanguageButton>().thisLanguage = shipped[i];
        return popup;
    }

    // The volume window: ten bars (1..10) and a zero bar the mouse clicks; the icon slides 10 units a step.
    static GameObject VolumePopup()
    {
        var popup = Window("VolumeLevelPopup");
        var volume = popup.AddComponent<VolumeLevelPopup>();
        volume.title = FLabel(Prefab("Title", popup.transform));
        volume.volumeLevelText = FLabel(Prefab("VolumeLevel", popup.transform));
        volume.icon = Prefab("Icon", popup.transform).GetComponent<RectTransform>();
        volume.leftArrow = Prefab("LeftArrow", popup.transform);
        volume.rightArrow = Prefab("RightArrow", popup.transform);
        for (int i = 0; i <= 10; i++)
        {
            var bar = Prefab("Bar" + i, popup.transform);
            bar.AddComponent<Image>().sprite = Blank();
            var detector = bar.AddComponent<VolumeBarMouseDetector>();
            detector.myPopup = volume;
            detector.volume = i;
        }
        return popup;
    }

    // The controls popup: the PC screen's rebinding buttons for the player(s), the device and default buttons; each
    // opens the detect window, which hands the next key to the button (InputDetected).
    static GameObject ControlsPopup()
    {
        var icons = UnityEngine.Object.FindObjectsOfType<Lists>()[0].deviceIconDatabase; // also built with the global scene, before Lists wakes
        if (icons.devicesList == null)
            icons.devicesList = Array.ConvertAll((InputType[])Enum.GetValues(typeof(InputType)), t => new DeviceIconSprites { myInputType = t, deviceIcon = Blank(), joyIcons = new Sprite[0] });

        var popup = Window("ControlsPopup");
        var platforms = popup.AddComponent<ControllerPopupPlatforms>();
        platforms.switchScreen = Prefab("SwitchScreen", popup.transform);
        platforms.singleJoycon = Prefab("SingleJoycon", platforms.switchScreen.transform);
        platforms.doubleJoycon = Prefab("DoubleJoycon", platforms.switchScreen.transform);
        platforms.joyconR = Prefab("JoyconR", platforms.switchScreen.transform);
        platforms.joyconL = Prefab("JoyconL", platforms.switchScreen.transform);
        platforms.xboxScreen = Prefab("XboxScreen", popup.transform);
        platforms.ps4Screen = Prefab("Ps4Screen", popup.transform);
        platforms.switchScreen.SetActive(false);
        platforms.xboxScreen.SetActive(false);
        platforms.ps4Screen.SetActive(false);
        platforms.pcScreen = Prefab("PcScreen", popup.transform);

        var detect = Prefab("DetectInputPopup");  // not closed by Escape: it is a key to bind
        detect.AddComponent<PopupObject>();
        detect.AddComponent<DetectDeviceWindow>().myText = FLabel(Prefab("Message", detect.transform));

        var windows = platforms.pcScreen.AddComponent<PlayerInputWindowsManager>();
        var names = new string[actions.Length + 7];
        // Labelled with the terms the detect window's prompt names the actions by.
        for (int i = 0; i < actions.Length; i++) names[i] = actions[i] == "sword" ? "MainWeapon" : actions[i] == "gun" ? "SideWeapon" : char.ToUpper(actions[i][0]) + actions[i].Substring(1);
        new[] { "Device", "DefaultConfig", "AutoAim", "AnalogMovement", "Run", "Player1", "Player2" }.CopyTo(names, actions.Length);
        var b = Menu(platforms.pcScreen, names);
        for (int i = 2; i < 5; i++) OwnLabel(b[actions.Length + i].gameObject);
        var device = b[actions.Length].gameObject.AddComponent<ChangeInputDeviceButton>();
        device.detectInputPopup = detect;
        device.myDeviceIcon = Prefab("DeviceIcon", device.transform).AddComponent<DeviceIcon>();
        device.myDeviceIcon.iconRenderer = device.myDeviceIcon.gameObject.AddComponent<Image>();
        device.myDeviceIcon.joyNumberLabel = Prefab("JoyNumber", device.myDeviceIcon.transform).AddComponent<Text>();
        device.keyboardSpecifics = Prefab("KeyboardSpecifics", device.transform);
        device.ps4Specifics = Prefab("Ps4Specifics", device.transform);
        device.xboxSpecifics = Prefab("XboxSpecifics", device.transform);
        Prefab("Dpad", Prefab("DpadFrame", device.xboxSpecifics.transform).transform).AddComponent<Image>();

        windows.inputButtons = new GameObject[actions.Length];
        for (int i = 0; i < actions.Length; i++)
        {
            var input = b[i].gameObject.AddComponent<ChangeInputButton>();
            input.inputName = actions[i];
            input.buttonName = FLabel(Prefab("Key", b[i].transform));  // child 1: the key's name
            input.buttonIcon = Prefab("Icon", b[i].transform).AddComponent<Image>();
            input.detectInputPopup = detect;
            input.myDeviceButton = device;
            windows.inputButtons[i] = b[i].gameObject;
        }
        var first = windows.inputButtons[0].GetComponent<ChangeInputButton>();
        windows.deviceButton = device.gameObject;
        windows.defaultButton = b[actions.Length + 1].gameObject;
        windows.defaultButton.AddComponent<DefaultControllerSettingsButton>();
        windows.autoAimButton = b[actions.Length + 2].gameObject;
        windows.autoAimButton.AddComponent<AutoAimButton>().referenceButton = first;
        windows.analogMovementButton = b[actions.Length + 3].gameObject;
        windows.analogMovementButton.AddComponent<AnalogMovementButton>().referenceButton = first;
        windows.runToggleButton = b[actions.Length + 4].gameObject.AddComponent<RunToggleButton>();
        windows.runToggleButton.referenceButton = first;
        windows.player1Button = b[actions.Length + 5].gameObject;
        windows.player2Button = b[actions.Length + 6].gameObject;
        windows.selectionIcon = Prefab("SelectionIcon", platforms.pcScreen.transform).transform;
        return popup;
    }
}
