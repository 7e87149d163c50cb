/*
 * Save-slot screen with three slot buttons and one tab for each game type. ChangeGameType points
 * the three buttons at data slots 0–2, 3–5 or 6–8 and refreshes them, and the other methods then
 * work through each button's saveSlot. ShowDescription writes a localized summary of one slot, and
 * CopyFile duplicates a slot into the first empty one and saves. Start selects the main story so
 * the buttons are mapped before they are first used.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveSlotPopup : MonoBehaviour
{
    public SaveSlotButton[] saveSlotButtons;

    public bool beganLoadingGame;
    public FText descriptionText;

    public GameType currentGameType = GameType.MainStory;
    public GameObject mainStoryButton;
    public GameObject dungeonButton;
    public GameObject bossRushButton;

    public void Start()
    {
        PopupManager.instance.DisableAyceeFace();
        ChangeGameType(0);
    }

    /// <summary>
    /// Only the three slots currently mapped to buttons are checked, and the method returns true at
    /// the first one with no save.
    /// </summary>
    public bool HasEmptyFile()
	{
		foreach(SaveSlotButton saveSlotButton in saveSlotButtons)
		{
			if (saveSlotButton.SaveExist() == false)
			{
				return true;
			}
		}

		return false;
	}

	public void CopyFile(int originalSlotNumber)
	{
		// 99 means no empty slot was found; otherwise the first empty button in array order is
		// used.
		int emptySlotNumber = 99;
		SaveSlotButton button = null;

		foreach(SaveSlotButton loopSaveButton in saveSlotButtons)
		{
			if (loopSaveButton.SaveExist() == false)
			{
				emptySlotNumber = loopSaveButton.saveSlot;
				button = loopSaveButton;
				break;
			}
		}

		// When no slot is empty, nothing is copied, but the data is still saved below.
		if (emptySlotNumber != 99 && button != null)
		{
			// originalSlotNumber indexes playerDataSlots directly, so it has to be a data slot
			// number like saveSlot, not a button index.
			GlobalGameData.instance.currentData.playerDataSlots[emptySlotNumber] = GlobalGameData.instance.DeepCloneDataSlot<PlayerData>(GlobalGameData.instance.currentData.playerDataSlots[originalSlotNumber]);
			button.UpdateInfo();
		}

		GlobalGameData.instance.SaveData();
	}

	/// <summary>
	/// slotNum is a button index, and the button's saveSlot gives the data slot to describe; a
	/// button with no save clears the text.
	/// </summary>
	public void ShowDescription(int slotNum)
	{
        if (saveSlotButtons[slotNum].SaveExist())
        {
            int saveSlot = saveSlotButtons[slotNum].saveSlot;
            PlayerData data = GlobalGameData.instance.currentData.playerDataSlots[saveSlot];

            // Main story shows difficulty plus any new game mode, for example "Difficulty Medium" in
            // Regular mode or "Medium / NGPlus".
            if (data.gameType == GameType.MainStory)
            {
                if (data.gameMode == GameMode.Regular)
                {
                    descriptionText.text = TranslationSystem.FindTerm("Terms", "Difficulty", false) + " ";
                }
                else
                {
                    descriptionText.text = "";
                }

                if (data.difficulty == Difficulty.Medium)
                {
                    descriptionText.text += TranslationSystem.FindTerm("Terms", "Medium2", false);
                }
                else
                {
                    // Every other difficulty uses its enum name as the translation key.
                    descriptionText.text += TranslationSystem.FindTerm("Terms", GlobalGameData.instance.currentData.playerDataSlots[saveSlot].difficulty.ToString(), false);
                }

                if (data.gameMode == GameMode.NGExtra)
                {
                    descriptionText.text += " / " + TranslationSystem.FindTerm("Terms", "NGExtra", false);
                }
                else if (data.gameMode == GameMode.NGPlus)
                {
                    descriptionText.text += " / " + TranslationSystem.FindTerm("Terms", "NGPlus", false);
                }
            }
            else
            {
                // Dungeon and boss rush slots show only permadeath, for example "Permadeath: On",
                // with the term translated and On/Off left in English.
                if (data.permaDeath)
                {
                    descriptionText.text = TranslationSystem.FindTerm("Terms", "Permadeath", false) + ": On";
                }
                else
                {
                    descriptionText.text = TranslationSystem.FindTerm("Terms", "Permadeath", false) + ": Off";
                }
            }

            descriptionText.originalText = "";
            descriptionText.ApplyText();
        }
        else
        {
            ClearDescription();
        }
	}

	public void ClearDescription()
	{
		descriptionText.text = "";
		descriptionText.originalText = "";
        descriptionText.ApplyText();
    }

    /// <summary>
    /// Id 1 selects dungeon, id 2 selects boss rush, and any other value falls back to the main
    /// story.
    /// </summary>
    public void ChangeGameType(int targetTypeId)
    {
        GameType targetType = GameType.MainStory;
        if (targetTypeId == 1)
        {
            targetType = GameType.Dungeon;
        }
        if (targetTypeId == 2)
        {
            targetType = GameType.BossRush;
        }
        currentGameType = targetType;

        // All three tabs are dimmed first and the chosen one is then set to white; Color.grey *
        // 0.5f gives (0.25, 0.25, 0.25, 0.5), so the alpha is halved as well.
        mainStoryButton.transform.GetChild(0).GetComponent<Image>().color = Color.grey * 0.5f;
        dungeonButton.transform.GetChild(0).GetComponent<Image>().color = Color.grey * 0.5f;
        bossRushButton.transform.GetChild(0).GetComponent<Image>().color = Color.grey * 0.5f;

        // Each game type owns three consecutive data slots: 0–2 for main story, 3–5 for dungeon
        // and 6–8 for boss rush.
        if (targetType == GameType.MainStory)
        {
            mainStoryButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            saveSlotButtons[0].saveSlot = 0;
            saveSlotButtons[1].saveSlot = 1;
            saveSlotButtons[2].saveSlot = 2;
        }
        if (targetType == GameType.Dungeon)
        {
            dungeonButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            saveSlotButtons[0].saveSlot = 3;
            saveSlotButtons[1].saveSlot = 4;
            saveSlotButtons[2].saveSlot = 5;
        }
        if (targetType == GameType.BossRush)
        {
            bossRushButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
            saveSlotButtons[0].saveSlot = 6;
            saveSlotButtons[1].saveSlot = 7;
            saveSlotButtons[2].saveSlot = 8;
        }

        // The refresh has to follow the remapping so each button shows its new slot's data.
        saveSlotButtons[0].UpdateInfo();
        saveSlotButtons[1].UpdateInfo();
        saveSlotButtons[2].UpdateInfo();
    }
}
