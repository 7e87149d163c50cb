// The popup stack (PopupManager, PopupObject, ConfirmationPopup), menu navigation (TButtonNavigation through
// TEventSystem) and the translation lookups, on the global managers as the host builds them.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Records what the tests read back from a button's object: OnClick and OnNegativeClick each count
/// up, and Positive keeps its argument, or "yes" when it is null, so a confirmation sent with no
/// parameter can be told from one sent with a parameter.
/// </summary>
public class MenuClicks : MonoBehaviour
{
    public int clicks, negatives;
    public string positive;
    public void OnClick() { clicks++; }
    public void OnNegativeClick() { negatives++; }
    public void Positive(string p) { positive = p ?? "yes"; }
}

public class MenuTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so every test starts with the global managers'
    /// scene freshly loaded.
    /// </summary>
    public MenuTests() { Load("GlobalGameManagerScene"); }

    /// <summary>
    /// The object TEventSystem holds as selected, which is what most assertions compare against.
    /// </summary>
    static GameObject Selected { get { return TEventSystem.instance.selectedObject; } }

    // A column of buttons linked up and down (not wrapping), the first selected on start, as the host's menus.
    static TButtonNavigation[] Column(Transform parent, int n, bool prefab)
    {
        var b = new TButtonNavigation[n];
        for (int i = 0; i < n; i++)
        {
            // Popup templates get prefab buttons that are copied when the popup opens; scene menus
            // get live UI objects.
            var g = prefab ? Build.Prefab("B" + i, parent) : Build.Ui("B" + i, parent);
            g.AddComponent<MenuClicks>();
            b[i] = Build.Button(g, "Play");
        }
        // The links are set in a second pass because b[i + 1] must already exist; for n = 3, B0
        // gets down to B1, B1 gets up to B0 and down to B2, and B2 gets up to B1, with no link
        // from the ends back around.
        for (int i = 0; i < n; i++)
        {
            if (i > 0) b[i].onUp = b[i - 1].gameObject;
            if (i < n - 1) b[i].onDown = b[i + 1].gameObject;
        }
        b[0].startSelected = true;
        return b;
    }

    static GameObject PopupPrefab(string name, bool deactivate = true)
    {
        var p = Build.Prefab(name);
        // When deactivate is false, the popup stays visible while another popup is open above it.
        p.AddComponent<PopupObject>().deactivateWhenInactive = deactivate;
        Column(p.transform, 2, true);
        return p;
    }

    static TButtonNavigation[] SceneMenu(int n)
    {
        var menu = Column(Build.Ui("Menu").transform, n, false);
        // The frames let the new buttons start and the first one take the selection before the
        // test presses anything.
        Frames(2);
        return menu;
    }

    [Fact]
    public void PopupsStackAndClosingReturnsToTheButtonThatOpenedThem()
    {
        var pm = PopupManager.instance;
        var caller = SceneMenu(1)[0].gameObject;
        // Opening a popup puts it under the manager, turns on the overlay and letterbox, hides the
        // in-game input manager and moves the selection to the popup's first button.
        pm.AddPopup(PopupPrefab("First"), caller);
        Frames(2);
        var first = pm.currentPopups[0];
        Assert.Equal(pm.transform, first.transform.parent);
        Assert.True(pm.popupOverlay.activeSelf && pm.popupLetterbox.activeSelf);
        Assert.False(IngameInputPopupManager.instance.gameObject.activeSelf);
        Assert.Equal("B0", Selected.name);
        Assert.Equal(first.transform, Selected.transform.parent);

        // The second popup is opened from the selected button inside the first, so closing it
        // should return the selection there.
        pm.AddPopup(PopupPrefab("Second"), Selected);
        Frames(2);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(pm.currentPopups[1].transform, Selected.transform.parent);

        pm.ClosePopup();
        Frames(1);
        Assert.Single(pm.currentPopups);
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal(first.transform, Selected.transform.parent);
        Assert.True(pm.popupOverlay.activeSelf);

        pm.ClosePopup();
        Frames(1);
        Assert.Empty(pm.currentPopups);
        // Unity's equality reports a destroyed object as null, so this shows that closing the last
        // popup destroyed it rather than only hiding it.
        Assert.True(first == null);
        Assert.Equal(caller, Selected);
        Assert.False(pm.popupOverlay.activeSelf || pm.popupLetterbox.activeSelf);
        Assert.True(IngameInputPopupManager.instance.gameObject.activeSelf);
        // Closing with no popups open must not log an exception, which the last assertion checks.
        pm.ClosePopup();
        Assert.Null(StubEngine.LastException);
    }

    [Fact]
    public void PopupRules_KeptVisibleBelowAndChoicesWithoutOverlay()
    {
        var pm = PopupManager.instance;
        pm.AddPopup(PopupPrefab("Kept", false), null);
        pm.AddPopup(PopupPrefab("Top"), null);
        Assert.True(pm.currentPopups[0].gameObject.activeSelf);
        // A popup opened with a null caller has no button to return to.
        Assert.Null(pm.currentPopups[1].lastButton);
        pm.ResetPopupList();
        Frames(1);
        Assert.Empty(pm.transform.GetComponentsInChildren<PopupObject>(true));
        Assert.False(pm.popupOverlay.activeSelf);

        // This prefab differs from the others only by its name, and with it the overlay stays off.
        pm.AddPopup(PopupPrefab("ChoicePopup"), null);
        Assert.False(pm.popupOverlay.activeSelf);
    }

    // The quit button's question: Yes closes it and sends the message to the asking object.
    [Fact]
    public void ConfirmationYesClosesAndSendsTheMessageToTheCaller()
    {
        var pm = PopupManager.instance;
        var caller = SceneMenu(1)[0].gameObject;
        // Return presses the selected positive button, which closes the popup and calls Positive
        // on the caller with no parameter, so it records "yes".
        pm.ConfirmationPopup(caller, "Positive", "Sure?", false, false);
        Frames(3);
        var popup = pm.currentPopups[0].GetComponent<ConfirmationPopup>();
        Assert.Equal("Sure?", popup.questionLabel.text);
        Assert.Equal(popup.positiveButton.gameObject, Selected);
        Press(KeyCode.Return);
        Frames(1);
        Assert.Empty(pm.currentPopups);
        Assert.Equal("yes", caller.GetComponent<MenuClicks>().positive);
        Assert.Equal(caller, Selected);
    }

    [Fact]
    public void ConfirmationRules_StayOpenParametersAndLoadSceneCaller()
    {
        var pm = PopupManager.instance;
        var caller = SceneMenu(1)[0].gameObject;
        // With the added arguments, Yes leaves the popup open and sends "Hard" as the message's
        // parameter.
        pm.ConfirmationPopup(caller, "Positive", "Sure?", false, false, null, false, "Hard");
        Frames(3);
        Press(KeyCode.Return);
        Frames(1);
        Assert.Equal("Hard", caller.GetComponent<MenuClicks>().positive);
        Assert.Single(pm.currentPopups);
        pm.ClosePopup();
        Frames(1);

        var parent = caller.transform.parent;
        // With the fifth argument true, the caller is moved under the popup and its old parent is
        // kept so it can be put back, and the positive button has no ClosePopupButton.
        pm.ConfirmationPopup(caller, "Positive", "Load?", false, true, parent);
        Frames(1);
        var popup = pm.currentPopups[0].GetComponent<ConfirmationPopup>();
        Assert.Equal(popup.transform, caller.transform.parent);
        Assert.Null(popup.positiveButton.GetComponent<ClosePopupButton>());
        Assert.Equal(parent, popup.previousLoadSceneObjectParent);
    }

    [Fact]
    public void ArrowsAndProfileKeysMoveTheSelection()
    {
        var menu = SceneMenu(3);
        var right = Build.Ui("Right", menu[0].transform.parent);
        right.AddComponent<MenuClicks>();
        menu[0].onRight = Build.Button(right, "Play").gameObject;
        Frames(1);
        Assert.Equal(menu[0].gameObject, Selected);
        // Arrow keys and W/A/S/D move alike: Down and S go down, Up and W go up, and D takes the
        // onRight link.
        Press(KeyCode.DownArrow);
        Assert.Equal(menu[1].gameObject, Selected);
        Frames(1);
        Press(KeyCode.S);
        Assert.Equal(menu[2].gameObject, Selected);
        Frames(1);
        Press(KeyCode.UpArrow);
        Assert.Equal(menu[1].gameObject, Selected);
        Frames(1);
        Press(KeyCode.W);
        Frames(1);
        Press(KeyCode.D);
        Assert.Equal(right, Selected);
        Frames(1);
        // The right-hand button has no onLeft link, yet Left goes back to menu[0], the button the
        // selection came from.
        Press(KeyCode.LeftArrow);
        Assert.Equal(menu[0].gameObject, Selected);
    }

    // A held direction moves once, then waits half a second (unscaled) before moving on.
    [Fact]
    public void HeldDirectionWaitsBeforeMovingAgain()
    {
        var menu = SceneMenu(3);
        // Held for 20 frames, the key moves the selection only once; the next step comes after
        // half a second.
        StubEngine.SetKey(KeyCode.DownArrow, true);
        Frames(20);
        Assert.Equal(menu[1].gameObject, Selected);
        Seconds(0.5f);
        Assert.Equal(menu[2].gameObject, Selected);
    }

    [Fact]
    public void NavigationRules_SkipsInactiveAndReturnsToTheButtonLeft()
    {
        var menu = SceneMenu(3);
        var side = Build.Ui("Side", menu[0].transform.parent);
        side.AddComponent<MenuClicks>();
        Build.Button(side, "Play").onLeft = menu[0].gameObject;
        menu[2].onRight = side;
        // With menu[1] inactive, Down from menu[0] skips it to reach menu[2], and selecting
        // menu[1] directly leaves the selection where it is.
        menu[1].gameObject.SetActive(false);
        Frames(1);
        Press(KeyCode.DownArrow);
        Assert.Equal(menu[2].gameObject, Selected);
        TEventSystem.instance.SelectObject(menu[1].gameObject);
        Assert.Equal(menu[2].gameObject, Selected);
        Frames(1);
        Press(KeyCode.RightArrow);
        Assert.Equal(side, Selected);
        Frames(1);
        // The side button's onLeft points to menu[0], but Left returns to menu[2], where the
        // selection came from, so that button wins over the link.
        Press(KeyCode.LeftArrow);
        Assert.Equal(menu[2].gameObject, Selected);
    }

    [Fact]
    public void ReturnAndSpaceClickEscapeIsNegativeIgnoreInputsBlocksAll()
    {
        var menu = SceneMenu(2);
        var clicks = menu[0].GetComponent<MenuClicks>();
        Press(KeyCode.Return);
        Frames(1);
        Press(KeyCode.Space);
        Frames(1);
        Press(KeyCode.Escape);
        // Return and Space each click once (2 in all) and Escape counts as a negative click (1);
        // with ignoreInputs set, none of the three keys changes the counts or the selection.
        Assert.Equal(2, clicks.clicks);
        Assert.Equal(1, clicks.negatives);

        TEventSystem.instance.ignoreInputs = true;
        Frames(1);
        Press(KeyCode.Return);
        Frames(1);
        Press(KeyCode.Escape);
        Frames(1);
        Press(KeyCode.DownArrow);
        Assert.Equal(2, clicks.clicks);
        Assert.Equal(1, clicks.negatives);
        Assert.Equal(menu[0].gameObject, Selected);
    }

    [Fact]
    public void FindTermGivesTheShippedTextOrSaysWhatIsMissing()
    {
        Assert.Equal("Play", TranslationSystem.FindTerm("Terms", "Play"));
        // Passing true upper-cases the result; a missing term gives "text not found", the file and
        // the term, upper-cased as well when true.
        Assert.Equal("QUIT THE GAME?", TranslationSystem.FindTerm("Terms", "QuitConfirm", true));
        Assert.Equal("text not found Terms element Nothing", TranslationSystem.FindTerm("Terms", "Nothing"));
        Assert.Equal("TEXT NOT FOUND MENU ELEMENT PLAY", TranslationSystem.FindTerm("Menu", "Play", true));
        Assert.Null(TranslationSystem.FindDialogue("Aycee", "Hello"));
    }

    // A language file added for the test: switching loads it by the language's name (lower case) and keeps the choice.
    [Fact]
    public void UpdateLanguageLoadsTheChosenFile()
    {
        // The file goes into the test output's Resources folder and is deleted afterwards;
        // switching back to English means later tests read the shipped texts again.
        var file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Languages", "Final", "french.xml");
        File.WriteAllText(file, "<LanguageData><Terms><Play text=\"Jouer\"/></Terms><Dialogue><Aycee><dialogueHi/>" +
            "<dialogueHello><line text=\"Salut\"/><line text=\"Oui\"/></dialogueHello></Aycee></Dialogue></LanguageData>");
        try
        {
            TranslationSystem.UpdateLanguage(Languages.French);
            Assert.Equal(Languages.French, GlobalGameData.instance.currentData.language);
            Assert.Equal("Jouer", TranslationSystem.FindTerm("Terms", "Play"));
            // "Hello" finds the dialogueHello element and returns its two line nodes; the empty
            // dialogueHi and the missing Iris both give null.
            var lines = TranslationSystem.FindDialogue("Aycee", "Hello");
            Assert.Equal(2, lines.Count);
            Assert.Equal("Salut", lines[0].Attributes["text"].Value);
            Assert.Null(TranslationSystem.FindDialogue("Aycee", "Hi"));
            Assert.Null(TranslationSystem.FindDialogue("Iris", "Hello"));
        }
        finally
        {
            File.Delete(file);
            TranslationSystem.UpdateLanguage(Languages.English);
        }
    }
}
