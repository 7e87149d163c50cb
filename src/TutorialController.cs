using UnityEngine;

public partial class TutorialController : PseudoSingleton<TutorialController>
{
    public FText myText;
    public GameObject tutorialOverlay;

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
