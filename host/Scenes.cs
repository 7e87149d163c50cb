// The scenes of the boot path, built in code with the game's components and the inspector references they read:
// SplashScreenScene -> GlobalGameManagerScene (additive) -> DravaVexLogo -> TitleScreen. No art: blank placeholders.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    public static void Register()
    {
        StubEngine.SetBuildScenes("SplashScreenScene", "GlobalGameManagerScene", "DravaVexLogo", "TitleScreen");
        StubEngine.RegisterScene("SplashScreenScene", Splash);
        StubEngine.RegisterScene("GlobalGameManagerScene", Global);
        StubEngine.RegisterScene("DravaVexLogo", Logo);
        StubEngine.RegisterScene("TitleScreen", Title);
    }

    // Pieces that other files of the host build (each file owns its part).
    static partial void Databases(Lists lists);
    static partial void Achievements(Lists lists);
    static partial void GlobalFonts(GameObject root, GameObject canvas);
    static partial void GlobalParts(GameObject root, GameObject canvas);
    static partial void GlobalPopups(GameObject root, GameObject canvas);
    static partial void GlobalHud(GameObject root, GameObject canvas);
    static partial void GlobalMap(GameObject root, GameObject canvas);
    static partial void GlobalWorld(GameObject root, GameObject canvas);
    static partial void PlayButton(GameObject button);
    static partial void OptionsButton(GameObject button);

    static void Splash()
    {
        var s = Obj("SplashScreenScene").AddComponent<SplashScreenScene>();
        s.loadingText = Obj("LoadingText", s.transform).AddComponent<TextMeshPro>();
        s.loadingWheel = Obj("LoadingWheel", s.transform).transform;
        s.wheelSpeed = 180f;
    }

    // The global managers; GlobalGameManager keeps its object (and so all of them) through scene loads.
    // Creation order is wake order: Helpers and GlobalInputManager before GlobalGameData, which TranslationSystem reads.
    static void Global()
    {
        var root = Obj("GlobalGameManager");
        var gm = root.AddComponent<GlobalGameManager>();
        gm.gameSounds = ScriptableObject.CreateInstance<SoundEffectDatabase>();
        foreach (var f in typeof(SoundEffectDatabase).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.FieldType == typeof(string)) f.SetValue(gm.gameSounds, "event:/" + f.Name);
        root.AddComponent<Helpers>();
        var lists = root.AddComponent<Lists>();
        foreach (var f in typeof(Lists).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (typeof(ScriptableObject).IsAssignableFrom(f.FieldType)) f.SetValue(lists, ScriptableObject.CreateInstance(f.FieldType));
        Databases(lists);
        Achievements(lists);
        root.AddComponent<gameTime>();
        root.AddComponent<GlobalInputManager>().controllerDebugText = Obj("ControllerDebugText", root.transform, false).AddComponent<Text>();
        root.AddComponent<GlobalGameData>();
        root.AddComponent<TranslationSystem>();
        root.AddComponent<TEventSystem>();
        root.AddComponent<FmodMusicController>();
        root.AddComponent<NewQuestPopupManager>();

        var canvas = Ui("GlobalCanvas", root.transform);
        gm.globalCanvas = canvas.AddComponent<Canvas>();
        gm.inGameHUD = Ui("InGameHUD", canvas.transform, false);
        gm.debugLabel = Ui("DebugLabel", canvas.transform, false).AddComponent<Text>();

        var mouse = Ui("MouseController", canvas.transform).AddComponent<MouseController>();
        mouse.globalMouse = Ui("GlobalMouse", mouse.transform).GetComponent<RectTransform>();
        Ui("Cursor", mouse.globalMouse).AddComponent<Image>();

        var dialogue = Ui("DialogueSystem", canvas.transform).AddComponent<DialogueSystem>();
        dialogue.boxTransform = Ui("DialogueBox", dialogue.transform, false).GetComponent<RectTransform>();
        dialogue.dialogueOverlay = Ui("DialogueOverlay", dialogue.transform, false);
        dialogue.dialogueOverlay.AddComponent<Image>();
        dialogue.myWriter = dialogue.boxTransform.gameObject.AddComponent<DialogueWriter>();
        dialogue.myWriter.dialogueText = Ui("DialogueText", dialogue.boxTransform).AddComponent<FText>();

        var tutorial = Ui("TutorialController", canvas.transform).AddComponent<TutorialController>();
        tutorial.myText = HudText("TutorialText", tutorial.transform, false);
        tutorial.tutorialOverlay = Ui("TutorialOverlay", tutorial.transform, false);

        Ui("IngameInputPopupManager", canvas.transform).AddComponent<IngameInputPopupManager>().prefab = InputBalloon();

        var popups = Ui("PopupManager", canvas.transform).AddComponent<PopupManager>();
        popups.popupOverlay = Ui("PopupOverlay", canvas.transform, false);
        popups.popupLetterbox = Ui("PopupLetterbox", canvas.transform, false);
        popups.pressAnyKeyPopupPrefab = PressAnyKeyPopup(Prefab("PressAnyKeyPopup")).gameObject;
        popups.confirmationPopupPrefab = ConfirmationPopup("ConfirmationPopup");

        var scenes = Ui("GlobalSceneManager", canvas.transform);
        var transition = scenes.AddComponent<TransitionManager>();
        scenes.AddComponent<GlobalSceneManager>().transitionManager = transition;
        // The room transition: a column of hexagon tiles for each direction, which show the temp camera while they
        // cover the screen.
        var hexagons = Ui("Transition", scenes.transform).AddComponent<HexagonalTransitionObject>();
        Transform Tiles(string name)
        {
            var t = Ui(name, hexagons.transform, false).transform;
            Ui("Tile", Ui("Column", t).transform).AddComponent<TweenScale>().playOnEnable = false;
            return t;
        }
        hexagons.horizontalTransition = Tiles("Horizontal");
        hexagons.verticalTransition = Tiles("Vertical");
        hexagons.middleTransition = Tiles("Middle");
        transition.transitionObject = hexagons;

        GlobalFonts(root, canvas);
        GlobalParts(root, canvas);
        GlobalPopups(root, canvas);
        GlobalHud(root, canvas);
        GlobalMap(root, canvas);
        GlobalWorld(root, canvas);
    }

    // The "press interact" balloon that NPCs and terminals ask the prompt pool for: it follows its target and shows the
    // button's icon and name.
    static GameObject InputBalloon()
    {
        var balloon = Prefab("InputBalloon");
        balloon.AddComponent<UIFollowTargetPosition>();
        var prompt = balloon.AddComponent<IngameInputPopup>();
        prompt.graphicsContainer = Prefab("Graphics", balloon.transform).GetComponent<RectTransform>();
        prompt.backgroundRect = Prefab("Background", prompt.graphicsContainer).GetComponent<RectTransform>();
        prompt.buttonName = HudText("Name", Prefab("Label", prompt.graphicsContainer).transform, true, true);
        prompt.buttonIcon = HudImage("Icon", prompt.graphicsContainer, true);
        return balloon;
    }

    // The "press any key" window: waits for the first input, shows which device it came from, then moves on.
    static PressAnyKeyScreen PressAnyKeyPopup(GameObject g)
    {
        g.AddComponent<PopupObject>().impossibleToReturn = true;
        var p = g.AddComponent<PressAnyKeyScreen>();
        p.keyboardIcon = Icon("KeyboardIcon", g.transform);
        p.xboxIcon = Icon("XboxIcon", g.transform);
        p.psIcon = Icon("PsIcon", g.transform);
        p.optionsLabel = Prefab("OptionsLabel", g.transform).GetComponent<RectTransform>();
        p.pressAnyKeyLabel = Label("PressAnyKeyLabel", g.transform, "PressAnyKey");
        p.supportedControlsLabel = Label("SupportedControlsLabel", g.transform, "SupportedControls");
        p.glowingLine = Prefab("GlowingLine", g.transform);
        g.AddComponent<DetectDeviceWindow>();
        return p;
    }

    static RectTransform Icon(string name, Transform parent)
    {
        var g = Prefab(name, parent);
        g.AddComponent<Image>().sprite = Blank();
        g.AddComponent<TweenColor>().enabled = false;
        return g.GetComponent<RectTransform>();
    }

    static GameObject Label(string name, Transform parent, string term)
    {
        var g = Prefab(name, parent);
        FLabel(g, term);
        return g;
    }

    // The studio logo scene: LogoController fades the first logo out and the Unity and FMOD logos in and out, then
    // shows the studio logo, under which a press-any-key window waits for input (initialScreen: not a popup); the
    // detected input loads TitleScreen.
    static void Logo()
    {
        var logo = Obj("LogoController").AddComponent<LogoController>();
        logo.backgroundColor = Obj("BackgroundColor", logo.transform).AddComponent<SpriteRenderer>();
        logo.humbleLogoGif = Obj("HumbleLogoGif", logo.transform).AddComponent<SpriteRenderer>();
        logo.unityLogo = Obj("UnityLogo", logo.transform).AddComponent<SpriteRenderer>();
        logo.fmodLogo = Obj("FmodLogo", logo.transform).AddComponent<SpriteRenderer>();
        logo.unityLogo.color = logo.fmodLogo.color = new Color(1, 1, 1, 0);
        logo.dravaVexLogo = Obj("DravaVexLogo", logo.transform, false);
        logo.dravaVexLogo.AddComponent<DravaVexLogo>();
        var window = Object.Instantiate(PopupManager.instance.pressAnyKeyPopupPrefab, logo.dravaVexLogo.transform);
        window.GetComponent<DetectDeviceWindow>().initialScreen = true;
        // The first logo's animation ends with an event that calls AfterHumbleLogo; with no art it ends at once.
        logo.AfterHumbleLogo();
    }

    // The title screen: TitleScreenScene opens the title popup, a menu of buttons linked up and down.
    static void Title()
    {
        var title = Obj("TitleScreenScene").AddComponent<TitleScreenScene>();
        title.thisCamera = Obj("Camera", title.transform).AddComponent<Camera>();
        title.overlay = Obj("Overlay", title.transform);
        title.overlay.AddComponent<SpriteRenderer>();
        title.inputPopup = PopupManager.instance.pressAnyKeyPopupPrefab;
        title.titleScreenPopup = TitlePopup();
    }

    static GameObject TitlePopup()
    {
        var popup = Prefab("TitleScreenPopup");
        popup.AddComponent<PopupObject>().impossibleToReturn = true;
        var buttons = Menu(popup, "Play", "Options", "Quit");
        PlayButton(buttons[0].gameObject);
        OptionsButton(buttons[1].gameObject);
        buttons[2].gameObject.AddComponent<QuitGameButton>();
        return popup;
    }

    // A column of buttons linked up and down, the first one selected when it starts.
    static TButtonNavigation[] Menu(GameObject popup, params string[] terms)
    {
        var buttons = new TButtonNavigation[terms.Length];
        for (int i = 0; i < terms.Length; i++) buttons[i] = Button(Prefab(terms[i] + "Button", popup.transform), terms[i]);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].onUp = buttons[(i + buttons.Length - 1) % buttons.Length].gameObject;
            buttons[i].onDown = buttons[(i + 1) % buttons.Length].gameObject;
        }
        buttons[0].startSelected = true;
        return buttons;
    }

    // The yes/no question PopupManager.ConfirmationPopup fills in (the quit button asks it); the red one is built alike.
    static GameObject ConfirmationPopup(string name)
    {
        var popup = Prefab(name);
        var confirm = popup.AddComponent<ConfirmationPopup>();
        confirm.questionLabel = FLabel(Prefab("QuestionLabel", popup.transform));
        var buttons = Menu(popup, "Yes", "No");
        foreach (var b in buttons) b.gameObject.AddComponent<ClosePopupButton>();
        // After the close, which makes the asking button active again to receive the message.
        confirm.positiveButton = buttons[0].gameObject.AddComponent<SendMessageOnClick>();
        return popup;
    }
}
