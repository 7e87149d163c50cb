using UnityEngine;

public partial class TutorialController : PseudoSingleton<TutorialController>
{
    public FText myText;
    public GameObject tutorialOverlay;
    [HideInInspector]
    public bool shown;

    /// <summary>
    /// Hard difficulty suppresses the hint unless showOnHard is set; customY defaults to 12.
    /// </summary>
    public void ShowTutorial(string tutorialTerm, float customY = 12, bool showOnHard = false)
    {
        if (!showOnHard)
        {
            // Don't show tutorials on Hard. Seems good for the idea of the game
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
            {
                return;
            }
        }
        ShowTutorial("Terms", tutorialTerm, customY, showOnHard);
    }

    /// <summary>
    /// Shows the term of the given language section as the hint, with the text customY units up.
    /// </summary>
    public void ShowTutorial(string keyElement, string tutorialTerm, float customY, bool showOnHard = false)
    {
        shown = true;
        myText.text = TranslationSystem.FindTerm(keyElement, tutorialTerm);
        myText.transform.localPosition = new Vector3(myText.transform.localPosition.x, customY, myText.transform.localPosition.z);
        tutorialOverlay.gameObject.SetActive(true);
        ShowText();
    }

    /// <summary>
    /// Hides the hint and its overlay at once, whatever force says.
    /// </summary>
    public void HideTutorial(bool force = false)
    {
        shown = false;
        HideText();
        DeactivateOverlay();
    }

    public void ShowText()
    {
        // Toggling off then on re-runs the text's OnEnable, restarting its display.
        myText.gameObject.SetActive(false);
        myText.gameObject.SetActive(true);
    }

    public void DeactivateOverlay()
    {
        tutorialOverlay.gameObject.SetActive(false);
    }

    void HideText()
    {
        myText.gameObject.SetActive(false);
    }
}
