/*
 * Drives the options popup's pixel-art font, text-size and language buttons from the global
 * settings data, and wires controller navigation between them and the resolution buttons.
 * VerifyCurrentFont refreshes visibility and labels, then calls UpdateButtonPaths.
 * UpdateButtonPaths reads activeInHierarchy, so it must run after any SetActive. Click handlers
 * change settings in GlobalGameData and refresh the labels. OnEnable subscribes ClosedPopup to
 * PopupManager's close event; once this popup is gone, ClosedPopup unsubscribes and, on the title
 * screen, saves at most once per second of closes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class OptionsPopup : MonoBehaviour
{
    public GameObject pixelArtFontButton;
    public GameObject fontSizeButton;
    public GameObject languageButton;

    public TButtonNavigation resolutionButton800;
    public TButtonNavigation resolutionButton1280;
    public TButtonNavigation resolutionButton1920;
    public TButtonNavigation resolutionButton2560;

    public GameObject resolutionWindow;
    public GameObject mainWindow;

    /// <summary>
    /// Static, so the save throttle is shared by every instance of this popup.
    /// </summary>
    public static float lastOptionsSave;

    public void OnEnable()
    {
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate += this.ClosedPopup;
        VerifyCurrentFont();
    }

    public void UpdateResolutionButtonColors()
    {
    }

    public void VerifyCurrentFont()
    {
        if(PseudoSingleton<Helpers>.instance.UsingAsianLanguage() == false)
        {
            this.pixelArtFontButton.gameObject.SetActive(true);
            UpdatePixelArtButtonText();
        }
        else
        {
            this.pixelArtFontButton.gameObject.SetActive(false);
        }

        // Both branches activate the text-size button and refresh its label, so it shows whatever
        // the language or font setting.
        if (PseudoSingleton<Helpers>.instance.UsingAsianLanguage() || PseudoSingleton<GlobalGameData>.instance.currentData.acessibilityFont == true)
        {
            this.fontSizeButton.gameObject.SetActive(true);

            UpdateFontSizeButtonText();
        }
        else
        {
            this.fontSizeButton.gameObject.SetActive(true);
            UpdateFontSizeButtonText();
        }

        this.UpdateLanguageButton();
        UpdateButtonPaths();
    }

    // Buttons
    public void ChangePixelArtFontText(string text)
    {
        this.pixelArtFontButton.transform.GetChild(0).GetComponent<FText>().text = text;
        // Every label update uses the same sequence on the button's first child FText: set text,
        // clear originalText, then ApplyText.
        this.pixelArtFontButton.transform.GetChild(0).GetComponent<FText>().originalText = "";
        this.pixelArtFontButton.transform.GetChild(0).GetComponent<FText>().ApplyText(true, true, "", true);
    }

    public void UpdateFontSizeButtonText()
    {
        // Translation key for each size. Medium uses MediumFont, and Small stays the default if
        // fontSize matches none of the three.
        string size = "Small";
        if(PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Medium)
        {
            size = "MediumFont";
        }
        if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large)
        {
            size = "Large";
        }

        this.fontSizeButton.transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "TextSize", false) + " - " + TranslationSystem.FindTerm("Terms", size, false);
        this.fontSizeButton.transform.GetChild(0).GetComponent<FText>().originalText = "";
        this.fontSizeButton.transform.GetChild(0).GetComponent<FText>().ApplyText(true, true, "", true);
    }

    public void UpdatePixelArtButtonText()
    {
        // The label names the pixel-art font, so turning the accessibility font on shows the
        // pixel-art font as Off.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.acessibilityFont == true)
        {
            ChangePixelArtFontText(TranslationSystem.FindTerm("Terms", "PixelArtFont", false) + " (Off)");
            return;
        }
        ChangePixelArtFontText(TranslationSystem.FindTerm("Terms", "PixelArtFont", false) + " (On)");
    }

    public void UpdateLanguageButton()
    {
        this.languageButton.transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "Language", false) + " - " + TranslationSystem.FindTerm("Terms", PseudoSingleton<GlobalGameData>.instance.currentData.language.ToString(), false);
        this.languageButton.transform.GetChild(0).GetComponent<FText>().originalText = "";
        this.languageButton.transform.GetChild(0).GetComponent<FText>().ApplyText(true, true, "", true);
    }

    // On Click
    public void ClickedOnPixelArtButton()
    {
        PseudoSingleton<GlobalGameData>.instance.currentData.acessibilityFont = !PseudoSingleton<GlobalGameData>.instance.currentData.acessibilityFont;
        // VerifyCurrentFont already refreshes the pixel-art label and the navigation paths; the
        // next two calls run them again before the language is re-applied.
        VerifyCurrentFont();
        UpdatePixelArtButtonText();
        UpdateButtonPaths();
        TranslationSystem.UpdateLanguage(PseudoSingleton<GlobalGameData>.instance.currentData.language, true);
    }

    public void ClickedOnFontSizeButton()
    {
        // Cycles Small to Medium to Large and back to Small; any other value is left unchanged.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Small)
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.fontSize = FontSize.Medium;
        }
        else if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Medium)
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.fontSize = FontSize.Large;
        }
        else if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large)
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.fontSize = FontSize.Small;
        }
        this.UpdateLanguageButton();
        this.UpdateFontSizeButtonText();
        this.UpdatePixelArtButtonText();
        this.UpdateButtonPaths();
        TranslationSystem.UpdateLanguage(PseudoSingleton<GlobalGameData>.instance.currentData.language, true);
    }

    public void UpdateButtonPaths()
    {
        // Navigation pairs depend on which left-column buttons are visible. With both shown, the
        // pixel-art button links to the 800 button and the text-size button links to 1280. With
        // the pixel-art button hidden, the text-size button takes its place: it links right to
        // 800, and both 800 and 1280 link left to it.
        if (this.pixelArtFontButton.gameObject.activeInHierarchy)
        {
            this.pixelArtFontButton.GetComponent<TButtonNavigation>().onRight = this.resolutionButton800.gameObject;
            this.resolutionButton800.onLeft = this.pixelArtFontButton;
            if (this.fontSizeButton.gameObject.activeInHierarchy)
            {
                this.fontSizeButton.GetComponent<TButtonNavigation>().onRight = this.resolutionButton1280.gameObject;
                this.resolutionButton1280.onLeft = this.fontSizeButton;
            }
            else
            {
                // With the text-size button hidden, the 1280 button links left to the pixel-art
                // button instead.
                this.resolutionButton1280.onLeft = this.pixelArtFontButton;
            }
        }
        else
        {
            this.fontSizeButton.GetComponent<TButtonNavigation>().onRight = this.resolutionButton800.gameObject;
            this.resolutionButton800.onLeft = this.fontSizeButton;
            this.resolutionButton1280.onLeft = this.fontSizeButton;
        }
    }

    public void ClosedPopup()
    {
        // A popup opened from this one closed: this one is still open and waits for its own close.
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Contains(GetComponent<PopupObject>())) return;
        // Unsubscribes only once this popup has left currentPopups, so the rest of the handler
        // runs for this popup's own close.
        PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= this.ClosedPopup;
        if (SceneManager.GetActiveScene().name == "TitleScreen")
        {
            // A close within 1 second of the previous one skips the save, and the timestamp moves
            // either way. Closes at 10.0 and 10.5 seconds save once, and a steady chain of closes
            // under a second apart never saves again.
            if (Time.unscaledTime > OptionsPopup.lastOptionsSave + 1f)
            {
                PseudoSingleton<GlobalGameData>.instance.SaveData();
            }
            OptionsPopup.lastOptionsSave = Time.unscaledTime;
        }
    }
}
