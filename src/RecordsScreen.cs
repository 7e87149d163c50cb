/*
 * Builds the local leaderboard. On start it sets the title, waits one frame, adds a fixed set of
 * dev records once per save data, sorts the record list, and fills up to seven buttons cloned from
 * a template. Three filter buttons cycle game type, difficulty and game mode. Each click changes
 * the filter fields and calls RecreateList, which destroys the clones, builds them again and
 * refreshes the labels. The difficulty and game mode filters apply only to main story and are
 * cleared whenever dungeon or boss rush is selected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordsScreen : PseudoSingleton<RecordsScreen>
{
    public GameObject recordButtonPrefab;
    public GameObject returnButton;

    public FText description;

    /// <summary>
    /// When false, records of every game mode pass and gameModeFilter is ignored.
    /// </summary>
    public bool useGameModeFilter = false;
    public GameMode gameModeFilter;

    public bool useDifficultyFilter = false;
    public Difficulty difficultyFilter;
    /// <summary>
    /// Unlike the other two filters, this one has no "all" state and is always applied.
    /// </summary>
    public GameType gameTypeFilter;

    public FText gameTypeButtonText;
    public FText difficultyButtonText;
    public FText gameModeButtonText;

    public FText title;

    IEnumerator Start()
    {
		title.text = TranslationSystem.FindTerm("Terms","Leaderboards") + " (Local)";
        title.ApplyText();

        yield return null;

        //Inserting dev records
        if (!GlobalGameData.instance.currentData.gameRecords.insertedDevRecords)
        {
            // insertedDevRecords is set after these six entries are added, so they go in once for
            // the current save data and not on every visit.
            GlobalGameData.instance.currentData.gameRecords.AddRecordData("DevTi",0,2,15,45, GameMode.Regular, Difficulty.Medium, GameType.MainStory);
            GlobalGameData.instance.currentData.gameRecords.AddRecordData("DevFe",0,0,45,12, GameMode.NGPlus, Difficulty.Medium, GameType.MainStory);
            GlobalGameData.instance.currentData.gameRecords.AddRecordData("DevFe", 0, 0, 8, 55, GameMode.Regular, Difficulty.Medium, GameType.BossRush);
            GlobalGameData.instance.currentData.gameRecords.AddRecordData("DevTi", 0, 0, 9, 35, GameMode.Regular, Difficulty.Medium, GameType.BossRush);
            GlobalGameData.instance.currentData.gameRecords.AddRecordData("DevFe", 0, 0, 18, 20, GameMode.Regular, Difficulty.Medium, GameType.Dungeon);
            GlobalGameData.instance.currentData.gameRecords.AddRecordData("DevTi", 0, 0, 16, 15, GameMode.Regular, Difficulty.Medium, GameType.Dungeon);
            GlobalGameData.instance.currentData.gameRecords.insertedDevRecords = true;
        }

        //Ordering the list
        GlobalGameData.instance.currentData.gameRecords.OrganizeList();

        // Buttons are built after OrganizeList because rank follows list order.
        GenerateRecordButtons();


        UpdateFilterButtonsText();
    }

    /// <summary>
    /// Walks the sorted list, skips records that fail the active filters, and clones the template
    /// under its own parent for each record that passes. Rank counts only shown records, so the
    /// first record that passes is rank 1 even when earlier ones were filtered out. Navigation is
    /// chained: the first button's up goes to the return button, and each later button links up to
    /// the previous one while the previous one links down to it. Every button's left goes to
    /// return, and the last one gets no onDown.
    /// </summary>
    public void GenerateRecordButtons()
    {
        GameObject lastGameObject = null;

        int rank = 1;

        int recordCount = 0;

        //Generating
        foreach(var record in GlobalGameData.instance.currentData.gameRecords.gameRecordList)
        {
            //Game mode check
            if (useGameModeFilter)
            {
                if (gameModeFilter != record.gameMode)
                {
                    continue;
                }
            }

            //Difficulty check
            if (useDifficultyFilter)
            {
                if (difficultyFilter != record.difficulty)
                {
                    continue;
                }
            }

            //Game type check
            if (record.gameType != gameTypeFilter)
            {
                continue;
            }

            var currentRecordButton = Instantiate(recordButtonPrefab, recordButtonPrefab.transform.parent);

			currentRecordButton.gameObject.name = record.playerName;
			
            currentRecordButton.GetComponent<RecordButton>().ShowRecord(record, rank);
            currentRecordButton.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
            currentRecordButton.GetComponent<Image>().enabled = true;
            currentRecordButton.GetComponent<TButtonNavigation>().enabled = true;

            // lastGameObject is null only for the first shown record, which is why it alone links
            // up to the return button.
            if (lastGameObject == null)
            {
                currentRecordButton.GetComponent<TButtonNavigation>().onUp = returnButton;
            }

            else
            {
                lastGameObject.GetComponent<TButtonNavigation>().onDown = currentRecordButton;
                currentRecordButton.GetComponent<TButtonNavigation>().onUp = lastGameObject;
            }

            currentRecordButton.GetComponent<TButtonNavigation>().onLeft = returnButton;

            currentRecordButton.gameObject.SetActive(true);

            lastGameObject = currentRecordButton;

            rank++;

            recordCount++;

            // Stops after seven shown buttons. For example, with twelve matching records only
            // ranks 1 to 7 appear.
            if (recordCount >= 7)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Destroys every child of the template's parent except the one at index 0, which must be the
    /// template itself. Unity's Destroy takes effect at the end of the frame, so childCount does
    /// not shrink while this loop runs.
    /// </summary>
    public void DestroyButtons()
    {
        //Destroying all buttons
        for (int i = 1; i < recordButtonPrefab.transform.parent.childCount; i++)
        {
            Destroy(recordButtonPrefab.transform.parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Old clones are destroyed before new ones are generated, and the labels are refreshed last.
    /// That refresh also clears the difficulty and game mode flags for non-story types.
    /// </summary>
    public void RecreateList()
    {
        DestroyButtons();
        GenerateRecordButtons();

        UpdateFilterButtonsText();
    }

    /// <summary>
    /// Cycles All, Easy, Medium, Hard, then back to All, rebuilding the list at each step. For
    /// dungeon and boss rush it only plays the negative sound. Leaving Hard turns the flag off but
    /// keeps difficultyFilter at Hard. Because the flag is checked first, the next click still goes
    /// to Easy.
    /// </summary>
    public void ClickedOnDifficultyFilter()
    {
        if (gameTypeFilter == GameType.Dungeon || gameTypeFilter == GameType.BossRush)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
            return;
        }

        //"All"
        if (!useDifficultyFilter)
        {
            useDifficultyFilter = true;
            difficultyFilter = Difficulty.Easy;

            RecreateList();
        }

        //Easy
        else if (difficultyFilter == Difficulty.Easy)
        {
            useDifficultyFilter = true;
            difficultyFilter = Difficulty.Medium;

            RecreateList();
        }

        //Medium
        else if (difficultyFilter == Difficulty.Medium)
        {
            useDifficultyFilter = true;
            difficultyFilter = Difficulty.Hard;

            RecreateList();
        }

        //Hard
        else if (difficultyFilter == Difficulty.Hard)
        {
            useDifficultyFilter = false;
            difficultyFilter = Difficulty.Hard;

            RecreateList();
        }
    }

    //When clicked on game mode button, it changes the filter 
    public void ClickedOnGameModeFilter()
    {
        // Game mode cycles All, Regular, NGExtra, NGPlus, then back to All. The dungeon and boss
        // rush guard works as it does on the difficulty button.
        if (gameTypeFilter == GameType.Dungeon || gameTypeFilter == GameType.BossRush)
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
            return;
        }

        //"All"
        if (!useGameModeFilter)
        {
            useGameModeFilter = true;
            gameModeFilter = GameMode.Regular;

            RecreateList();
        }

        //New game
        else if (gameModeFilter ==  GameMode.Regular)
        {
            useGameModeFilter = true;
            gameModeFilter = GameMode.NGExtra;

            RecreateList();
        }

        //New Game +
        else if (gameModeFilter == GameMode.NGExtra)
        {
            useGameModeFilter = true;
            gameModeFilter = GameMode.NGPlus;
            
            RecreateList();
        }

        //"All"
        else if (gameModeFilter == GameMode.NGPlus)
        {
            useGameModeFilter = false;
            gameModeFilter = GameMode.Regular;

            RecreateList();
        }
    }

    //When clicked on game type button, it changes the filter 
    public void ClickedOnGameTypeFIlter()
    {
        //Story mode ------------
        if (gameTypeFilter == GameType.MainStory)
        {
            // Moving from main story to dungeon, and from dungeon to boss rush, clears both
            // secondary filters.
            gameTypeFilter = GameType.Dungeon;
            useDifficultyFilter = false;
            useGameModeFilter = false;
            RecreateList();
        }

        //Dungeon mode ------------
        else if (gameTypeFilter == GameType.Dungeon)
        {
            gameTypeFilter = GameType.BossRush;
            useDifficultyFilter = false;
            useGameModeFilter = false;
            RecreateList();
        }

        //Boss rust mode ------------
        else if (gameTypeFilter == GameType.BossRush)
        {
            // No flags are reset here. They were already cleared on the way to boss rush, and the
            // other filter buttons reject clicks there, so main story reopens showing All.
            gameTypeFilter = GameType.MainStory;
            RecreateList();
        }
    }

    /// <summary>
    /// Rebuilds the three filter labels from the current fields. It first forces the difficulty and
    /// game mode flags off for dungeon and boss rush, so calling it also corrects the state. For
    /// those two types it prefixes "[gray]" to those two labels.
    /// </summary>
    public void UpdateFilterButtonsText()
    {
        if (gameTypeFilter == GameType.Dungeon || gameTypeFilter == GameType.BossRush)
        {
            useDifficultyFilter = false;
            useGameModeFilter = false;
        }


        //Difficulty ------------
        if (gameTypeFilter == GameType.MainStory)
        {
            difficultyButtonText.text = TranslationSystem.FindTerm("Terms","Difficulty") + " ";
        }

        else
        {
            difficultyButtonText.text = "[gray]" + TranslationSystem.FindTerm("Terms","Difficulty") + " ";
        }


        if (useDifficultyFilter)
        {
            // Medium uses the separate term "Medium2". Easy and Hard are looked up by enum name,
            // so Difficulty.Hard looks up "Hard".
            if (difficultyFilter == Difficulty.Medium)
            {
                difficultyButtonText.text += TranslationSystem.FindTerm("Terms","Medium2");
            }

            else
            {
                difficultyButtonText.text += TranslationSystem.FindTerm("Terms",difficultyFilter.ToString());
            }
        }

        else
        {
            difficultyButtonText.text += TranslationSystem.FindTerm("Terms","All");
        }






        //GAME MODE -------------
        if (gameTypeFilter == GameType.MainStory)
        {
            gameModeButtonText.text = TranslationSystem.FindTerm("Terms","GameMode") + " ";
        }

        else
        {
            gameModeButtonText.text = "[gray]" + TranslationSystem.FindTerm("Terms","GameMode") + " ";
        }


        if (useGameModeFilter)
        {
            if (gameModeFilter == GameMode.NGExtra)
            {
                gameModeButtonText.text += TranslationSystem.FindTerm("Terms","NGExtra");
            }

            else if (gameModeFilter == GameMode.NGPlus)
            {
                gameModeButtonText.text += TranslationSystem.FindTerm("Terms","NGPlus");
            }
            
            else
            {
                // Any other mode, Regular included, shows the "NewGame" term.
                gameModeButtonText.text += TranslationSystem.FindTerm("Terms","NewGame");
            }
        }

        else
        {
            gameModeButtonText.text += TranslationSystem.FindTerm("Terms","All");
        }







        //GAME TYOE ------------
        gameTypeButtonText.text = TranslationSystem.FindTerm("Terms","GameTypeGC") + " ";

        if (gameTypeFilter == GameType.MainStory)
        {
            gameTypeButtonText.text += TranslationSystem.FindTerm("Terms","MainStoryMode");
        }

        else if (gameTypeFilter == GameType.Dungeon)
        {
            gameTypeButtonText.text += TranslationSystem.FindTerm("Terms","DungeonRaidMode");
        }

        else
        {
            gameTypeButtonText.text += TranslationSystem.FindTerm("Terms","BossRush");
        }






        // Each label's originalText is emptied before ApplyText(true). ClearDescription uses the
        // same sequence.
        difficultyButtonText.originalText = "";
        difficultyButtonText.ApplyText(true);
        
        gameModeButtonText.originalText = "";
        gameModeButtonText.ApplyText(true);
        
        gameTypeButtonText.originalText = "";
        gameTypeButtonText.ApplyText(true);
    }

    /// <summary>
    /// Empties the description label with the same clear-then-apply steps as the filter labels.
    /// </summary>
    public void ClearDescription()
    {
        description.text = "";
        description.originalText = "";
        description.ApplyText(true);
    }
}
