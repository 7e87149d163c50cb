// The popups the global PopupManager opens with what each reads: the message popup, the pause menu a level's pause key
// opens, the choice popup of a dialogue's question and the red confirmation popup. The game's classes, blank art.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static partial void GlobalPopups(GameObject root, GameObject canvas)
    {
        var popups = canvas.GetComponentInChildren<PopupManager>();
        popups.messagePopupPrefab = MessagePopup();
        popups.pausePopup = PauseMenu();
        popups.choicePopupPrefab = ChoicePopup();
        popups.redConfirmationPopupPrefab = ConfirmationPopup("RedConfirmationPopup");
    }

    // A message and its OK button (Continue), selected when it opens; OK or Escape closes it, the caller is selected again.
    static GameObject MessagePopup()
    {
        var p = PlayPopup("MessagePopup");
        p.AddComponent<MessagePopup>().questionLabel = HudText("QuestionLabel", p.transform, true, true);
        OnlyButton(p, "Continue").gameObject.AddComponent<ClosePopupButton>();
        return p;
    }

    // A popup's one button, selected when it opens (linked to no other: a selected button links its neighbours back).
    static TButtonNavigation OnlyButton(GameObject popup, string term)
    {
        var b = Button(Prefab(term + "Button", popup.transform), term);
        b.startSelected = true;
        return b;
    }

    // The pause menu: PauseMenuPopup stops time and plays the pause snapshot until the pause key or Escape. It opens on
    // the equip column (sword, gun, meteor dust; Iris beside them); to its left the menu column (continue, options,
    // contacts, the explorer buttons the difficulty shows, return to the title), to its right the map button.
    static GameObject PauseMenu()
    {
        var p = Prefab("PausePopup");
        p.AddComponent<PopupObject>();
        var pause = p.AddComponent<PauseMenuPopup>();
        pause.inputDetectionDelay = 0.3f;

        var menu = Menu(Prefab("Menu", p.transform), "Continue", "Options", "Contacts", "Explorer", "Quit");
        menu[0].gameObject.AddComponent<ClosePopupButton>();
        menu[1].gameObject.AddComponent<AddPopupButton>().prefab = OptionsPopup();
        var contacts = menu[2].gameObject.AddComponent<ContactsButton>();
        contacts.myText = OwnLabel(contacts.gameObject);
        contacts.contactsPopup = ContactsPopup();
        pause.explorerButton = menu[3].gameObject;
        OwnLabel(pause.explorerButton);
        var explorerOptions = Button(Prefab("ExplorerOptionsButton", menu[3].transform.parent), null);
        explorerOptions.onUp = menu[2].gameObject;
        explorerOptions.onDown = menu[4].gameObject;
        pause.explorerOptionsButton = explorerOptions.gameObject;
        menu[4].gameObject.AddComponent<ReturnToTitleButton>();
        menu[0].startSelected = false;
        pause.startingMenuPosition = menu[0].gameObject;

        var equips = Menu(Prefab("Equips", p.transform), "Sword", "Gun", "Dust");
        foreach (var b in equips) OwnLabel(b.gameObject);
        equips[0].startSelected = false;
        pause.startingEquipPosition = equips[0].gameObject;
        pause.swordButton = equips[0];
        pause.gunButton = equips[1];
        pause.meteorDustButton = equips[2].gameObject;
        pause.meteorDustText = FLabel(Prefab("Count", pause.meteorDustButton.transform));
        pause.irisButton = Button(Prefab("IrisButton", equips[0].transform.parent), null);
        pause.characterMask = Prefab("CharacterMask", p.transform);

        var map = Button(Prefab("MapButton", p.transform), "Map");
        pause.startingMapPosition = map.gameObject;
        pause.mapButtonImage = map.GetComponent<Image>();
        pause.mapButtonIcon = HudImage("Icon", map.transform, true);
        pause.mapButtonText = map.transform.GetChild(0).GetComponent<FText>();
        equips[0].onLeft = menu[0].gameObject;
        equips[0].onRight = map.gameObject;
        map.onLeft = equips[0].gameObject;
        foreach (var b in menu) b.onRight = equips[0].gameObject;
        explorerOptions.onRight = equips[0].gameObject;

        pause.menuArrows = Prefab("MenuArrows", p.transform);
        pause.equipArrows = Prefab("EquipArrows", p.transform);
        pause.mapArrows = Prefab("MapArrows", p.transform);
        return p;
    }

    // The met NPCs' list the contacts button opens: a row for each (its name, time left, place, hearts and picture)
    // cloned from a hidden template, and the return button; Escape closes it too.
    static GameObject ContactsPopup()
    {
        var p = PlayPopup("ContactsPopup");
        var c = p.AddComponent<ContactsPopup>();
        c.heartFullSprite = c.heartEmptySprite = Blank();
        c.killTitle = Prefab("KillTitle", p.transform);
        c.killTitle.SetActive(false);
        c.returnButton = Closes(p, true);

        var row = Prefab("Contact", p.transform);
        var b = row.AddComponent<ContactButton>();
        b.myContactsPopup = c;
        b.myImage = HudImage("Picture", row.transform, true);
        HudImage("Frame", row.transform, true);
        b.myAnimations = IdleAnimation(b.myImage.gameObject);
        b.npcName = FLabel(Prefab("Name", row.transform));
        b.remainingTime = FLabel(Prefab("Time", row.transform));
        b.location = FLabel(Prefab("Location", row.transform));
        b.heartsParent = Prefab("Hearts", row.transform).transform;
        for (int i = 0; i < 4; i++) HudImage("Heart", b.heartsParent, true);
        row.AddComponent<Image>().sprite = Blank();
        row.AddComponent<TButtonNavigation>();
        row.SetActive(false);
        c.npcButtonPrefab = row;
        return p;
    }

    // PopupManager shows no overlay for a popup named ChoicePopup. ChoicePopup clones the left or the right template
    // (the side the speaking portrait is on) for each choice.
    static GameObject ChoicePopup()
    {
        var p = Prefab("ChoicePopup");
        var choice = p.AddComponent<ChoicePopup>();
        var list = Prefab("Choices", p.transform).transform;
        choice.leftButtonPrefab = Choice("LeftChoice", list);
        choice.rightButtonPrefab = Choice("RightChoice", list);
        return p;
    }

    // A choice's hidden template: an arrow, then the label Initiate writes (the second child); a click closes the popup,
    // then sends the choice's message to the caller (SendMessageOnClick, set by Initiate).
    static GameObject Choice(string name, Transform parent)
    {
        var g = Prefab(name, parent);
        HudImage("Arrow", g.transform, true);
        Button(g, null);
        g.AddComponent<ClosePopupButton>();
        g.AddComponent<SendMessageOnClick>();
        g.SetActive(false);
        return g;
    }
}
