// The global scene's map and banners: the map popup (one prefab for PopupManager, Lists and MapManager), the new-quest
// banner and the quest reward popup, the villagers' notification on the global canvas, and the popups Lists names for
// a new weapon and the dust radar's tutorial. Blank art.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static partial void GlobalMap(GameObject root, GameObject canvas)
    {
        var lists = root.GetComponent<Lists>();
        var popups = canvas.GetComponentInChildren<PopupManager>();
        lists.mapPopup = popups.mapPopup = root.GetComponentInChildren<MapManager>().mapPopup = MapPopup(lists);
        // The pause menu's map button opens it too (refused outside the story and in the flashback room).
        var mapButton = popups.pausePopup.transform.Find("MapButton").gameObject.AddComponent<AddPopupButton>();
        mapButton.prefab = lists.mapPopup;
        mapButton.mapButton = mapButton.onlyOnMainStory = true;
        // The map places a pin where the pointer hits the global canvas.
        canvas.AddComponent<GraphicRaycaster>();

        // A quest's banner (its kind, name and objective, with the done/failed/complete marks) and the reward popup
        // a completed quest opens first: the quest's name, its bolts and three item slots.
        var quests = root.GetComponent<NewQuestPopupManager>();
        var banner = Prefab("NewQuestPopup").AddComponent<NewQuestPopup>();
        banner.popupTypeLabel = HudText("Type", banner.transform, true, true);
        banner.questNameLabel = HudText("Name", banner.transform, true, true);
        banner.questObjectiveLabel = HudText("Objective", banner.transform, true, true);
        banner.objectiveCompletedIcon = Hidden("ObjectiveCompleted", banner.transform);
        banner.objectiveFailedIcon = Hidden("ObjectiveFailed", banner.transform);
        banner.questCompletedIcon = Hidden("QuestCompleted", banner.transform);
        quests.newQuestPopupPrefab = banner.gameObject;
        quests.questRewardPopup = PlayPopup("QuestRewardPopup");
        var reward = quests.questRewardPopup.AddComponent<QuestRewardPopup>();
        reward.questName = HudText("QuestName", reward.transform, true, true);
        reward.boltsRewardLabel = HudText("Bolts", reward.transform, true, true);
        reward.itemSprites = new Image[3];
        reward.itemLabels = new FText[3];
        reward.countText = new FText[3];
        for (int i = 0; i < 3; i++)
        {
            reward.itemSprites[i] = HudImage("Item", reward.transform, true);
            reward.itemLabels[i] = HudText("ItemName", reward.transform, true, true);
            reward.countText[i] = HudText("Count", reward.transform, true, true);
        }
        Closes(quests.questRewardPopup, true);

        // The villager's notification: a window (hidden until it slides in) with the villager's portrait and the text.
        var note = Ui("NotificationPopup", canvas.transform).AddComponent<NotificationPopup>();
        note.notificationWindowTransform = Ui("Window", note.transform, false).GetComponent<RectTransform>();
        note.SpritePortrait = HudImage("Portrait", note.notificationWindowTransform);
        note.spriteTransform = note.SpritePortrait.rectTransform;
        note.myText = HudText("Text", note.notificationWindowTransform);

        // The dust radar's tutorial: its ping, restarted every few seconds.
        lists.radarTutorialPopup = PlayPopup("RadarTutorialPopup");
        lists.radarTutorialPopup.AddComponent<DustRadarTutorial>().pingObject = HudImage("Ping", lists.radarTutorialPopup.transform, true).gameObject;
        Closes(lists.radarTutorialPopup, true);
        lists.equipNewWeaponPopup = EquipNewWeaponPopup();
    }

    // The map: one root per floor (underground, surface, above ground) under the parent that pans, with the rooms of
    // the host's databases on the surface; the player's icon, the room cursor, the pin template, the scroll arrows,
    // the floor icons, the room name, icon, completion, pin and title labels, the prompts and the chest help. It
    // pauses the game while it shows and closes as the pause popups do.
    static GameObject MapPopup(Lists lists)
    {
        var popup = PlayPopup("MapPopup", false);
        popup.AddComponent<PausePopup>();
        var map = popup.AddComponent<MapPopupController>();
        map.mapParent = Prefab("Map", popup.transform).transform;
        map.undergroundObjects = new[] { Prefab("Underground", map.mapParent) };
        map.surfaceObjects = new[] { Prefab("Surface", map.mapParent) };
        map.abovegroundObjects = new[] { Prefab("Aboveground", map.mapParent) };
        var rooms = new System.Collections.Generic.List<GameObject>();
        foreach (var area in lists.areaDatabase.areas)
            foreach (var room in area.roomsDatabase.availableRooms)
                rooms.Add(HudImage(room.sceneName, map.surfaceObjects[0].transform, true).gameObject.AddComponent<MapPopupRoom>().gameObject);
        map.surfaceRooms = rooms.ToArray();
        map.playerIcon = HudImage("PlayerIcon", map.mapParent, true).gameObject;
        map.roomCursorObject = HudImage("RoomCursor", map.mapParent, true).gameObject;
        map.pinPrefab = HudImage("Pin", map.mapParent, true).gameObject;
        map.consoleCursor = HudImage("ConsoleCursor", popup.transform, true).gameObject;
        map.upArrow = HudImage("UpArrow", popup.transform, true);
        map.downArrow = HudImage("DownArrow", popup.transform, true);
        map.leftArrow = HudImage("LeftArrow", popup.transform, true);
        map.rightArrow = HudImage("RightArrow", popup.transform, true);
        map.abovegroundSelectionIcon = HudImage("AbovegroundIcon", popup.transform, true).gameObject;
        map.surfaceSelectionIcon = HudImage("SurfaceIcon", popup.transform, true).gameObject;
        map.currentRoomName = HudText("RoomName", popup.transform, true, true);
        map.iconText = HudText("IconText", popup.transform, true, true);
        map.completionText = HudText("Completion", popup.transform, true, true);
        map.pinInputText = HudText("PinInput", popup.transform, true, true);
        map.mapTitle = HudText("Title", popup.transform, true, true);
        map.teleportInputText = Hidden("TeleportInput", popup.transform);
        map.chestInfoPC = Hidden("ChestInfoPC", popup.transform);
        map.chestInfoJoysticks = Hidden("ChestInfoJoysticks", popup.transform);
        Closes(map.chestHelpPopup = PlayPopup("ChestHelpPopup"), true);
        map.changeFloorInput = Label("ChangeFloorInput", popup.transform, "ChangeFloors");
        map.returnButton = Label("ReturnButton", popup.transform, "Return");
        return popup;
    }

    // A new weapon's popup: the weapon's name, icon and stats, and the player's sword and gun slots (the equipment
    // screen's labels), each a button that equips it there; Return or Escape keeps the weapons as they are.
    static GameObject EquipNewWeaponPopup()
    {
        var popup = PlayPopup("EquipNewWeaponPopup");
        var equip = popup.AddComponent<EquipWeaponPopup>();
        equip.newWeaponLabel = WeaponLabel("NewWeapon", popup.transform).transform;
        var screen = equip.equipmentScreen = popup.AddComponent<PlayerEquipmentAndLevelScreen>();
        screen.weapon0 = HudText("Weapon0", popup.transform, true, true);
        screen.weapon1 = HudText("Weapon1", popup.transform, true, true);
        screen.playerText = HudText("Player", popup.transform, true, true);
        var slots = new[] { WeaponLabel("Sword", popup.transform), WeaponLabel("Gun", popup.transform) };
        screen.swordLabel = slots[0].transform;
        screen.gunLabel = slots[1].transform;
        equip.slot1Button = slots[0];
        for (int i = 0; i < 2; i++)
        {
            slots[i].AddComponent<Image>().sprite = Blank();
            slots[i].AddComponent<TButtonNavigation>();
            var click = slots[i].AddComponent<SendMessageOnClick>();
            click.target = popup;
            click.message = "EquipToSlot" + (i + 1);
        }
        slots[0].GetComponent<TButtonNavigation>().onDown = slots[1];
        slots[1].GetComponent<TButtonNavigation>().onUp = slots[0];
        equip.returnButton = Closes(popup, false);
        return popup;
    }

    // An equipment label as the game fills it: the name, the icon and the stats, in that child order.
    static GameObject WeaponLabel(string name, Transform parent)
    {
        var label = Prefab(name, parent);
        HudText("Name", label.transform, true, true);
        HudImage("Icon", label.transform, true);
        HudText("Stats", label.transform, true, true);
        return label;
    }

    // The Return button that closes an information popup as Escape does (selected when it opens, if asked).
    static GameObject Closes(GameObject popup, bool selected)
    {
        var back = OnlyButton(popup, "Return");
        back.startSelected = selected;
        back.gameObject.AddComponent<ClosePopupButton>();
        return back.gameObject;
    }

    // A blank mark or prompt inside a template, hidden until the game shows it.
    static GameObject Hidden(string name, Transform parent)
    {
        var g = HudImage(name, parent, true).gameObject;
        g.SetActive(false);
        return g;
    }
}
