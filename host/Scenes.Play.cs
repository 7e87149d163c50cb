// The title menu's Play: the save slot popup and every popup a slot opens, built as their prefabs would be with the
// game's classes and blank art; and the databases' entries that the start and a new game name.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static partial void PlayButton(GameObject button)
    {
        button.AddComponent<AddPopupButton>().prefab = SaveSlotPopup();
    }

    // In their plainest form: the equipment GlobalGameData's default slot names, the items a new game gives or takes
    // (a dungeon or boss rush run's JumpBoots, the blueprints of a new game extra: the values of what they make),
    // and the first room a new story game loads with its area.
    static partial void Databases(Lists lists)
    {
        lists.weaponDatabase.weaponList = new[]
        {
            new WeaponObject { itemName = "Null", itemType = ItemType.weapon, weaponClass = EquipmentClass.Melee },
            new WeaponObject { itemName = "IronEdge", itemType = ItemType.weapon, weaponClass = EquipmentClass.Melee, meleeWeaponClass = MeleeWeaponClass.Sword },
            new WeaponObject { itemName = "Blaster", itemType = ItemType.gun, weaponClass = EquipmentClass.Gun },
            new WeaponObject { itemName = "WarAxe", itemType = ItemType.weapon, weaponClass = EquipmentClass.Melee, meleeWeaponClass = MeleeWeaponClass.Axe },
            new WeaponObject { itemName = "IronStar", itemType = ItemType.weapon, weaponClass = EquipmentClass.Melee, meleeWeaponClass = MeleeWeaponClass.Shuriken },
            new WeaponObject { itemName = "Spinner", itemType = ItemType.gun, weaponClass = EquipmentClass.Gun },
            new WeaponObject { itemName = "Hookshot1", itemType = ItemType.gun, weaponClass = EquipmentClass.Gun },
            new WeaponObject { itemName = "IceGranade", itemType = ItemType.gun, weaponClass = EquipmentClass.Gun },
        };
        lists.armorDatabase.armorList = new[] { new ArmorObject { itemName = "BlueMail", itemType = ItemType.armor } };
        lists.itemDatabase.itemList = new[]
        {
            new ItemObject("Syringe", ItemType.material, 0f),
            new ItemObject("DisposableSyringe", ItemType.material, 0f),
            new ItemObject("JumpBoots", ItemType.questItem, 0f),
        };
        // Serialized data gets no constructor call (RoomDescription has only a copying one).
        var room = (RoomDescription)RuntimeHelpers.GetUninitializedObject(typeof(RoomDescription));
        room.sceneName = "LabStartingRoom";
        room.areaName = "Lab";
        var rooms = ScriptableObject.CreateInstance<RoomsDatabase>();
        rooms.availableRooms = new[] { room };
        lists.areaDatabase.areas = new[] { new AreaDescription { areaName = "Lab", roomsDatabase = rooms } };
        // The skip-cutscene hint the explorer mode's options hide.
        lists.skipCutsceneInputText = Obj("SkipCutsceneInputText", lists.transform, false);
    }

    // The save slot popup: the mode tabs in a row above three slot buttons (each with its erase and copy buttons);
    // the first slot is selected, Up reaches the tabs.
    static GameObject SaveSlotPopup()
    {
        var newGame = NewGamePopup();
        var gameMode = GameModePopup(newGame);
        var difficulty = DifficultyPopup(newGame, gameMode);
        var tryPlus = TryNewGamePlusPopup(difficulty);
        var dungeonOptions = RunOptionsPopup("DungeonRaidConfigPopup", newGame);
        var bossRushOptions = RunOptionsPopup("BossRushConfigPopup", newGame);
        var spoiler = SpoilerPopup(dungeonOptions, bossRushOptions);

        var p = PlayPopup("SaveSlotPopup");
        var popup = p.AddComponent<SaveSlotPopup>();
        popup.descriptionText = PlayLabel("Description", p.transform);
        var tabs = new TButtonNavigation[3];
        string[] tabTerms = { "MainStory", "DungeonRaidMode", "BossRush" };
        for (int i = 0; i < 3; i++)
        {
            var t = Prefab(tabTerms[i] + "Tab", p.transform);
            Prefab("Icon", t.transform).AddComponent<Image>().sprite = Blank();
            tabs[i] = Button(t, tabTerms[i]);
        }
        for (int i = 0; i < 3; i++)
        {
            tabs[i].onLeft = tabs[(i + 2) % 3].gameObject;
            tabs[i].onRight = tabs[(i + 1) % 3].gameObject;
        }
        Persistent(tabs[0].gameObject.AddComponent<SendMessageOnClick>().onClick, popup, x => x.ChangeGameType(0));
        Persistent(tabs[1].gameObject.AddComponent<SendMessageOnClick>().onClick, popup, x => x.ChangeGameType(1));
        Persistent(tabs[2].gameObject.AddComponent<SendMessageOnClick>().onClick, popup, x => x.ChangeGameType(2));
        popup.mainStoryButton = tabs[0].gameObject;
        popup.dungeonButton = tabs[1].gameObject;
        popup.bossRushButton = tabs[2].gameObject;

        popup.saveSlotButtons = new SaveSlotButton[3];
        for (int i = 0; i < 3; i++)
        {
            var b = popup.saveSlotButtons[i] = SaveSlot("SaveSlot" + (i + 1), p.transform, popup);
            b.saveSlot = i;
            b.difficultyPopup = difficulty;
            b.newGamePopup = newGame;
            b.tryNewGamePlusPopup = tryPlus;
            b.spoilerPopup = spoiler;
            b.dungeonRaidOptionsPopup = dungeonOptions;
            b.bossRushOptionsPopup = bossRushOptions;
        }
        Persistent(popup.saveSlotButtons[0].gameObject.AddComponent<SendMessageOnSelect>().onSelectEvent, popup, x => x.ShowDescription(0));
        Persistent(popup.saveSlotButtons[1].gameObject.AddComponent<SendMessageOnSelect>().onSelectEvent, popup, x => x.ShowDescription(1));
        Persistent(popup.saveSlotButtons[2].gameObject.AddComponent<SendMessageOnSelect>().onSelectEvent, popup, x => x.ShowDescription(2));
        var slots = Array.ConvertAll(popup.saveSlotButtons, b => b.GetComponent<TButtonNavigation>());
        for (int i = 0; i < 3; i++)
        {
            slots[i].onUp = i == 0 ? tabs[0].gameObject : slots[i - 1].gameObject;
            if (i < 2) slots[i].onDown = slots[i + 1].gameObject;
            tabs[i].onDown = slots[0].gameObject;
        }
        slots[0].startSelected = true;
        return p;
    }

    // A slot button: what it shows with a save (time, money, place, life bar, the player's sprite and palette, the
    // fairy, crystals, finished icon) or without one; its erase and copy buttons to the right.
    static SaveSlotButton SaveSlot(string name, Transform parent, SaveSlotPopup popup)
    {
        var g = Prefab(name, parent);
        g.AddComponent<Image>().sprite = Blank();
        var nav = g.AddComponent<TButtonNavigation>();
        var b = g.AddComponent<SaveSlotButton>();
        b.mySaveSlotPopup = popup;
        b.dontHaveSaveStuff = Prefab("NoSave", g.transform);
        Label("NewGameLabel", b.dontHaveSaveStuff.transform, "NewGame");
        var have = b.haveSaveStuff = Prefab("Save", g.transform);
        b.playTime = PlayLabel("PlayTime", have.transform);
        b.hoursRemain = PlayLabel("HoursRemain", have.transform);
        b.playerMoney = PlayLabel("Money", have.transform);
        b.playerLocation = PlayLabel("Location", have.transform);
        b.lifeBar = Prefab("LifeBar", have.transform).GetComponent<RectTransform>();
        b.lifeBar.gameObject.AddComponent<Image>().sprite = Blank();
        b.playerSpritePos = Prefab("PlayerSpritePos", have.transform).transform;
        b.noneSprite = b.axeSprite = b.swordSprite = b.shurikenSprite = new[] { Blank() };
        var player = Prefab("Player", have.transform);
        b.targetImage = player.AddComponent<Image>();
        b.myAnimations = IdleAnimation(player);
        b.fairySprite = IdleAnimation(Prefab("Fairy", have.transform)).gameObject.AddComponent<SpriteAnimator>();
        b.fairySprite.gameObject.AddComponent<Image>().sprite = Blank();
        b.paletteMaterial = b.fontMaterial = new Material((Shader)null) { name = "blank" };
        b.originalPlayerPalette = new Texture2D(1, 1);
        b.gardenShard = Crystal("GardenShard", have.transform);
        b.museumShard = Crystal("MuseumShard", have.transform);
        b.aquariumShard = Crystal("AquariumShard", have.transform);
        b.highwayShard = Crystal("HighwayShard", have.transform);
        b.factoryShard = Crystal("FactoryShard", have.transform);
        b.finishedGameIcon = Crystal("FinishedGameIcon", have.transform).gameObject;

        var erase = Button(Prefab("EraseButton", g.transform), "Erase");
        Sends(erase, g, "EraseClicked");
        var copy = Button(Prefab("CopyButton", g.transform), "Copy");
        Sends(copy, g, "CopyClicked");
        b.myEraseButton = erase.gameObject;
        b.copyButton = copy.gameObject;
        nav.onRight = erase.gameObject;
        erase.onLeft = copy.onLeft = g;
        erase.onDown = copy.gameObject;
        copy.onUp = erase.gameObject;
        return b;
    }

    static SpriteAnimations IdleAnimation(GameObject g)
    {
        var a = g.AddComponent<SpriteAnimations>();
        a.animationList = new[] { new SpriteAnimations.SpriteAnimationObject { animationName = "Idle", sprites = new[] { Blank() }, frameTimes = new[] { 0.1f } } };
        g.AddComponent<SpriteAnimator>();
        return a;
    }

    static Image Crystal(string name, Transform parent)
    {
        var i = Prefab(name, parent).AddComponent<Image>();
        i.sprite = Blank();
        return i;
    }

    // Easy, Normal or Hard for a new story game; then the game mode (after the story is completed) or the new game.
    static GameObject DifficultyPopup(GameObject newGame, GameObject gameMode)
    {
        var p = PlayPopup("SelectDifficultyPopup");
        var d = p.AddComponent<SelectDifficultyPopup>();
        var b = Menu(p, "Easy", "Normal", "Hard");
        Sends(b[0], p, "Easy");
        Sends(b[1], p, "Normal");
        Sends(b[2], p, "Hard");
        d.hardButton = b[2].gameObject;
        d.easyDescription = PlayLabel("EasyDescription", p.transform);
        d.newGamePopup = newGame;
        d.gameModePopup = gameMode;
        return p;
    }

    static GameObject GameModePopup(GameObject newGame)
    {
        var p = PlayPopup("SelectGameModePopup");
        p.AddComponent<SelectGameModePopup>().newGamePopup = newGame;
        var b = Menu(p, "NewGame", "NGPlus", "NGExtra");
        Sends(b[0], p, "NewGameRegular");
        Sends(b[1], p, "NewGamePlus");
        Sends(b[2], p, "NewGameExtra");
        return p;
    }

    // Starts the new game when it opens (NewGamePopup.OnEnable); Easy first asks the explorer mode's assists.
    static GameObject NewGamePopup()
    {
        var p = PlayPopup("NewGamePopup", false);
        p.GetComponent<PopupObject>().impossibleToReturn = true;
        p.AddComponent<NewGamePopup>().explorerModePopup = ExplorerModePopup();
        return p;
    }

    // The four assists (each button's label is its child, the buttons' parent is the window's list), confirm, return.
    static GameObject ExplorerModePopup()
    {
        var p = PlayPopup("ExplorerModeOptionsPopup");
        var e = p.AddComponent<ExplorerModeOptions>();
        e.window = Prefab("Window", p.transform).GetComponent<RectTransform>();
        e.title = PlayLabel("Title", e.window);
        e.warningMessage1 = PlayLabel("Warning1", e.window);
        e.warningMessage2 = PlayLabel("Warning2", e.window);
        e.warningMessage3 = PlayLabel("Warning3", e.window);
        e.warningMessage4 = PlayLabel("Warning4", e.window);
        var b = Menu(Prefab("Options", e.window), "SlowTime", "EasierCombat", "Invincibility", "MoreStamina", "Confirm", "Return");
        e.slowTimeButtonText = PlayLabel("Label", b[0].transform);
        e.easierCombatButtonText = PlayLabel("Label", b[1].transform);
        e.invincibilityButtonText = PlayLabel("Label", b[2].transform);
        e.staminaButtonText = PlayLabel("Label", b[3].transform);
        Sends(b[0], p, "ClickedOnTime");
        Sends(b[1], p, "ClickedOnCombat");
        Sends(b[2], p, "ClickedOnInvincibility");
        Sends(b[3], p, "ClickedOnStamina");
        Sends(b[4], p, "ClickedOnConfirm");
        b[5].gameObject.AddComponent<ClosePopupButton>();
        e.confirmButton = b[4].gameObject;
        e.returnButton = b[5];
        return p;
    }

    // A story slot that holds a finished game: continue it or start a new game plus.
    static GameObject TryNewGamePlusPopup(GameObject difficulty)
    {
        var p = PlayPopup("TryNewGamePlusPopup");
        var t = p.AddComponent<TryNewGamePlusPopup>();
        t.difficultyPopup = difficulty;
        t.defaultPopupStyle = Prefab("DefaultStyle", p.transform);
        t.defaultPopupStyle.SetActive(false);
        t.unsightedPopupStyle = Prefab("UnsightedStyle", p.transform);
        t.unsightedPopupStyle.SetActive(false);
        var b = Menu(p, "Continue", "NGPlus");
        Sends(b[0], p, "LoadGame");
        Sends(b[1], p, "NewGamePlus");
        return p;
    }

    // Before the story is completed, a dungeon or boss rush slot warns first; Continue goes on to its options.
    static GameObject SpoilerPopup(GameObject dungeonOptions, GameObject bossRushOptions)
    {
        var p = PlayPopup("SpoilerPopup");
        var s = p.AddComponent<SpoilerPopup>();
        s.gameName = PlayLabel("GameName", p.transform);
        s.dungeonRaidOptions = dungeonOptions;
        s.bossRushOptions = bossRushOptions;
        var b = Menu(p, "Continue", "Return");
        Sends(b[0], p, "Continue");
        b[1].gameObject.AddComponent<ClosePopupButton>();
        return p;
    }

    // A dungeon raid's or boss rush's options (auto-equip, permadeath), then the new game.
    static GameObject RunOptionsPopup(string name, GameObject newGame)
    {
        var p = PlayPopup(name);
        var c = p.AddComponent<DungeonRaidConfigPopup>();
        c.newGamePopup = newGame;
        var b = Menu(p, "DungeonRaidEquipOption", "DungeonRaidPermadeathOption", "Continue");
        c.autoEquipButton = PlayLabel("Label", b[0].transform);
        c.permaDeathButton = PlayLabel("Label", b[1].transform);
        Sends(b[0], p, "ClickedOnAutoequip");
        Sends(b[1], p, "ClickedOnPermadeath");
        Sends(b[2], p, "Continue");
        return p;
    }

    // A popup prefab; Escape closes it (the game's ClosePopupWithEsc) unless told otherwise.
    static GameObject PlayPopup(string name, bool escapeCloses = true)
    {
        var p = Prefab(name);
        p.AddComponent<PopupObject>();
        if (escapeCloses) p.AddComponent<ClosePopupWithEsc>();
        return p;
    }

    // A click that sends a message to the popup (the game's SendMessageOnClick).
    static void Sends(TButtonNavigation button, GameObject target, string message)
    {
        var s = button.gameObject.AddComponent<SendMessageOnClick>();
        s.target = target;
        s.message = message;
    }

    // A call wired as in the inspector, with its argument; in a clone it calls the clone of the target.
    static void Persistent<T>(UnityEvent e, T target, Action<T> call) where T : UnityEngine.Object
    {
        e.AddPersistentListener(() => call(target));
    }

    // A label the popup writes into.
    static FText PlayLabel(string name, Transform parent)
    {
        return FLabel(Prefab(name, parent));
    }
}
