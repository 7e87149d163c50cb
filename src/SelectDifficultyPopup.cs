/*
 * Drives the difficulty choice for a new game. Easy, Normal and Hard set the difficulty on player
 * data, then StartGame opens either the game-mode popup or the new-game popup. Hard is accepted
 * only after the main story is completed; before that its button is greyed and pressing it plays a
 * negative sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectDifficultyPopup : MonoBehaviour
{
    public GameObject hardButton;
    public GameObject newGamePopup;
    public GameObject gameModePopup;
    public FText easyDescription;
    public GameObject[] buttonNumbers;

    /// <summary>
    /// Runs on every enable, so the font-size check uses the current setting each time the popup is
    /// shown.
    /// </summary>
    public void OnEnable()
    {
        if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large)
            PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(buttonNumbers, false);
    }

    /// <summary>
    /// While the story is incomplete, every direct child of the hard button that has an FText or
    /// Image is tinted grey. The button itself is activated either way, so it is shown in both
    /// cases.
    /// </summary>
    public void Start()
    {
        if (!PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory)
        {
            for (int i = 0; i < hardButton.transform.childCount; i++)
            {
                if (hardButton.transform.GetChild(i).GetComponent<FText>() != null)
                {
                    hardButton.transform.GetChild(i).GetComponent<FText>().color = Color.grey;
                }

                if (hardButton.transform.GetChild(i).GetComponent<Image>() != null)
                {
                    hardButton.transform.GetChild(i).GetComponent<Image>().color = Color.grey;
                }
            }
        }

        hardButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Easy leaves the four assist flags as they are, while Normal and Hard clear all of them.
    /// </summary>
    public void Easy()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
        StartGame();
    }

    public void Normal()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist = false;
        PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = false;
        PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist = false;
        PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist = false;

        PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Medium;
        StartGame();
    }

    public void Hard()
    {
        if (PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist = false;
            PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = false;
            PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist = false;
            PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist = false;

            PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Hard;
            StartGame();
        }
        else
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
        }
    }

    /// <summary>
    /// The game-mode popup appears only when the main story is completed and player data lacks the
    /// AlmaUNSIGHTED flag. Otherwise the mode is fixed to Regular and the new-game popup opens
    /// directly.
    /// </summary>
    public void StartGame()
    {
        if(PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaUNSIGHTED"))
            PseudoSingleton<PopupManager>.instance.AddPopup(gameModePopup, this.gameObject);
        else
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode = GameMode.Regular;
            PseudoSingleton<PopupManager>.instance.AddPopup(newGamePopup, this.gameObject);
        }
            
    }
}
