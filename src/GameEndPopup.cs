/*
 * Fills an end-of-run summary popup with the player's name, game type, play time, difficulty,
 * completion and deaths, after choosing the ending artwork. Start sets the art before a 0.1 second
 * wait, then writes each text and destroys the rows that do not apply outside the main story.
 * ShowLeaderboards pushes a records popup filtered to this run and starts WaitForRecords.
 * WaitForRecords waits for that popup to go, shows a thank-you message, fades the art to black and
 * closes this popup.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameEndPopup : MonoBehaviour
{
    public FText nameText;
    public FText gameTypeText;
    public FText playTimeText;
    public FText difficultyText;
    public FText extraText;
    public FText mapCompletionText;
    public FText chestCompletionText;
    public FText deathsText;
    public GameObject leaderBoardPopup;
    public GameObject overlay;

    public GameObject bestEnding0Object;
    public GameObject particlesObject;

    public GameObject bestEnding1Parent;
    public GameObject bestEnding2Parent;
    public Image backgroundComponent;

    public GameObject thankYouForPlaying;

    /// <summary>
    /// The records popup opened by ShowLeaderboards. WaitForRecords polls it to know when the
    /// player has left the leaderboard.
    /// </summary>
    private GameObject leaderBoardInstance;

    public Image art;

    public Sprite bestEnding1;
    public Sprite bestEnding2;
    public Sprite bestEnding2background;

    public IEnumerator Start()
    {
        // Runs before the wait, so the correct ending art is in place on the first frame.
        this.CheckEndingArtwork();
        
        yield return gameTime.WaitForSeconds(0.1f);
        this.nameText.text = TranslationSystem.FindTerm("Terms", "NameGC", false) + " " + PseudoSingleton<Helpers>.instance.GetPlayerData().playerName;
        // Only these three game types set gameTypeText. Any other type leaves it as authored.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            this.gameTypeText.text = TranslationSystem.FindTerm("Terms", "GameTypeGC", false) + " " + TranslationSystem.FindTerm("Terms", "MainStoryMode", false);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
        {
            this.gameTypeText.text = TranslationSystem.FindTerm("Terms", "GameTypeGC", false) + " " + TranslationSystem.FindTerm("Terms", "DungeonRaidMode", false);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            this.gameTypeText.text = TranslationSystem.FindTerm("Terms", "GameTypeGC", false) + " " + TranslationSystem.FindTerm("Terms", "BossRush", false);
        }
        // Appends with +=, so any text already in the field stays in front of the label.
        this.playTimeText.text += TranslationSystem.FindTerm("Terms", "PlayTimeGC", false) + " ";
        // Play time is read from the loaded save slot in GlobalGameData, not from GetPlayerData.
        GameplayTime currentGameplayTime = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentGameplayTime;
        this.playTimeText.text += PseudoSingleton<Helpers>.instance.NumberWithZero(currentGameplayTime.hours) + "h "
            + PseudoSingleton<Helpers>.instance.NumberWithZero(currentGameplayTime.minutes) + "m "
            + PseudoSingleton<Helpers>.instance.NumberWithZero(currentGameplayTime.seconds, 3) + "s";
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            this.difficultyText.text = TranslationSystem.FindTerm("Terms", "DifficultyGC", false) + " ";
            // Medium difficulty uses the "Medium2" term; every other difficulty is looked up by
            // its enum name.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Medium)
            {
                this.difficultyText.text += TranslationSystem.FindTerm("Terms", "Medium2", false);
            }
            else
            {
                this.difficultyText.text += TranslationSystem.FindTerm("Terms", PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty.ToString(), false);
            }
        }
        else
        {
            // Outside the main story the difficulty row is removed entirely, not just left blank.
            Destroy(this.difficultyText.gameObject);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // Only NGExtra and NGPlus write a label. Any other game mode leaves extraText as
            // authored.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode == GameMode.NGExtra)
            {
                this.extraText.text = TranslationSystem.FindTerm("Terms", "NGExtra", false);
            }
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode == GameMode.NGPlus)
            {
                this.extraText.text = TranslationSystem.FindTerm("Terms", "NGPlus", false);
            }
        }
        else
        {
            Destroy(this.extraText.gameObject);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // Without a MapManager or a map popup instance, the map text is left unchanged, while
            // the chest line below is still written.
            if (PseudoSingleton<MapManager>.instance != null && PseudoSingleton<MapManager>.instance.mapPopupInstance != null)
            {
                float mapCompletionPercentage = PseudoSingleton<MapManager>.instance.mapPopupInstance.GetComponent<MapPopupController>().GetMapCompletionPercentage();
                                
                // A full map unlocks the Map achievement each time this popup starts.
                if (mapCompletionPercentage >= 100.0f)
                {
                    PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Map");
                }
                
                // Truncates to 5 characters rather than rounding. A value printed as 87.54321
                // shows as 87.54, and 100 stays 100.
                string text = mapCompletionPercentage.ToString();
                if (text.Length > 5)
                {
                    text = text.Remove(5);
                }
                mapCompletionText.text = TranslationSystem.FindTerm("Terms", "MapCompletionGC", false) + " " + text + "%";
            }
            if (chestCompletionText != null)
            {
                // GetChestData refreshes the static collected and total counts, so it must run
                // before they are read.
                ChestHelpPopup.GetChestData();
                chestCompletionText.text = "[chest]  " + ChestHelpPopup.collected + "/" + ChestHelpPopup.total;
            }
        }
        else
        {
            // Only the map row is destroyed here. chestCompletionText stays with whatever text it
            // was authored with.
            Destroy(mapCompletionText.gameObject);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            // Moves the deaths row up by 20 in the modes where the difficulty, extra and map rows
            // were destroyed.
            deathsText.transform.GetComponent<RectTransform>().anchoredPosition += Vector2.up * 20;
        }

        deathsText.originalText = "";
        deathsText.text = TranslationSystem.FindTerm("Terms", "Deaths", false) + ": " + PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths;
    }

    public void ShowLeaderboards()
    {
        // Cleared before the records popup is pushed on top of this one.
        GetComponent<PopupObject>().deactivateWhenInactive = false;
        PseudoSingleton<PopupManager>.instance.AddPopup(this.leaderBoardPopup, base.gameObject);
        // Assumes AddPopup appends the new popup to the end of currentPopups. The last entry is
        // read as the records screen, and its filters are set to this run's difficulty, game mode
        // and game type.
        this.leaderBoardInstance = PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].gameObject;
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<RecordsScreen>().useDifficultyFilter = true;
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<RecordsScreen>().useGameModeFilter = true;
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<RecordsScreen>().difficultyFilter = PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty;
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<RecordsScreen>().gameModeFilter = PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode;
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<RecordsScreen>().gameTypeFilter = PseudoSingleton<Helpers>.instance.GetPlayerData().gameType;
        // Hides the play time's parent and moves the overlay to the last sibling, so it draws over
        // the rest of this popup.
        this.playTimeText.transform.parent.gameObject.SetActive(false);
        this.overlay.gameObject.SetActive(true);
        this.overlay.transform.SetAsLastSibling();
        StartCoroutine("WaitForRecords");
    }

    private IEnumerator WaitForRecords()
    {
        // Polls every 0.1 seconds until the records popup is destroyed or no longer active in the
        // hierarchy. A null instance ends the wait at once.
        while (this.leaderBoardInstance != null && this.leaderBoardInstance.gameObject.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }
        // Timeline from here: the thank-you appears at 0 s, and the art is raised and begins
        // fading to black at 3 s. The thank-you is hidden at 5 s, halfway through the 4 second
        // fade, and the popup closes at 7 s as the fade ends.
        this.thankYouForPlaying.gameObject.SetActive(true);
        this.overlay.gameObject.SetActive(false);

        yield return gameTime.IndependentWaitSeconds(3);

        // Moving the art to the last sibling draws the fading image over its siblings.
        this.art.transform.SetAsLastSibling();

        this.art.DOColor(Color.black, 4f);

        yield return gameTime.IndependentWaitSeconds(2);

        this.thankYouForPlaying.gameObject.SetActive(false);

        yield return gameTime.IndependentWaitSeconds(2);

        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }

    public void OnDisable()
    {
        Debug.Log("Quem me desativou");
    }

    public void CheckEndingArtwork()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // Only the SavedRaquel final cutscene changes the art; the background also changes when
            // TraveledBackInTime is set.
            if (PseudoSingleton<GlobalGameData>.instance.currentData.lastFinalCutsceneLevel == FinalCutsceneLevel.SavedRaquel)
            {
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TraveledBackInTime"))
                {
                    this.backgroundComponent.sprite = this.bestEnding2background;
                    this.bestEnding2Parent.gameObject.SetActive(true);
                    this.bestEnding0Object.gameObject.SetActive(false);
                    return;
                }
                this.bestEnding1Parent.gameObject.SetActive(true);
                // Sibling index 1 places the first ending's parent second among its siblings,
                // drawn above index 0 and below any later siblings.
                this.bestEnding1Parent.transform.SetSiblingIndex(1);
                this.bestEnding0Object.gameObject.SetActive(false);
            }            
        }
    }
}
