/*
 * Drives the terminal menu shown over a paused game. On enable it opens the dialogue box, picks an
 * Iris line from currentStatus, prices the level-up and shadows buttons that cannot be used.
 * Button handlers set currentStatus, open confirmation or message popups, and do the purchase in a
 * separate confirm method. Recharge is handed back to Terminal.currentTerminal. UpdateIrisDialogue
 * reads the status when the menu is enabled again, including through CloseUpgradePopup. Disabling
 * the menu closes the dialogue and unpauses only when at most one popup remains.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TerminalPopup : PseudoSingleton<TerminalPopup>
{
    /// <summary>
    /// Static and not saved, so the first-terminal greeting plays once per run of the game rather
    /// than once per save.
    /// </summary>
    public static bool firstTime;
    public SpriteAnimator characterAnimator;
    public FText levelUpText;
    public FText unlockTeleportText;
    /// <summary>
    /// Set by Terminal.AddTerminalPopup right after the popup is added.
    /// </summary>
    public int teleportCost;
    public GameObject mainScreen;
    public GameObject upgradeScreen;
    public GameObject newTerminalPopup;
    /// <summary>
    /// Selects which Iris line UpdateIrisDialogue shows. Each action sets it before the menu is
    /// enabled again.
    /// </summary>
    public TerminalStatus currentStatus;
    /// <summary>
    /// An active shadow marks its button as unavailable. LevelUpButton tests levelUpButtonShadow to
    /// refuse the purchase.
    /// </summary>
    public GameObject levelUpButtonShadow, rechargeButtonShadow, unlockTeleportButtonShadow;
    public GameObject closeSkillPopupButton;

    /// <summary>
    /// Also called directly by CloseUpgradePopup, which pauses again and restarts the enable
    /// coroutine.
    /// </summary>
    public void OnEnable()
    {
        gameTime.pauseGame();
        AudioController.PausePausableSounds();
        StartCoroutine("OnEnableCoroutine");
    }

    /// <summary>
    /// Waits one frame before opening the dialogue box.
    /// </summary>
    public IEnumerator OnEnableCoroutine()
    {
        yield return null;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        UpdateIrisDialogue();

        // The price is indexed by the current chip slot count. For example, with 3 slots the cost
        // is levelUpCost[3], and the label becomes "[red]$" plus that cost when money is short.
        int levelUpCost = PseudoSingleton<LevelDatabase>.instance.levelUpCost[PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots];
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney < levelUpCost)
        {
            levelUpText.text = "[red]";
        }
        else
        {
            levelUpText.text = "[white]";
        }
        levelUpText.text += "$" + levelUpCost.ToString();
        levelUpText.ApplyText(false, true);

        // Uses the same condition ClickedOnTeleportButton checks: the teleport menu needs
        // "FinishedFirstPart" and at least two unlocked teleports.
        if ((!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
            || PseudoSingleton<Helpers>.instance.NumberOfUnlockedTeleports() < 2)
        {
            unlockTeleportButtonShadow.gameObject.SetActive(true);
        }
        else
        {
            unlockTeleportButtonShadow.gameObject.SetActive(false);
        }

        // This method only ever switches the shadow on, either when Iris is missing or when 14 or
        // more chip slots are reached.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            levelUpButtonShadow.gameObject.SetActive(true);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots >= 14)
        {
            levelUpButtonShadow.gameObject.SetActive(true);
        }
        // Hides the price whenever level-up is unavailable.
        if (levelUpButtonShadow.gameObject.activeInHierarchy)
        {
            levelUpText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Without Iris, a fixed line plays and the status is ignored. Otherwise the first enum value
    /// greets the player, using the first-terminal line once and then a random numbered hello.
    /// </summary>
    public void UpdateIrisDialogue()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "WithoutIrisIntro");
            return;
        }

        if ((int)currentStatus == 0)
        {
            if (!firstTime)
            {
                firstTime = true;
                PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisFirstTerminal");
            }
            else
            {
                PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisHello" + PseudoSingleton<Helpers>.instance.exclusiveRandom(1, 3));
            }
        }
        if (currentStatus == TerminalStatus.ChooseSkill)
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisUpgrade1");
        }
        if (currentStatus == TerminalStatus.AnythingElse)
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisAnythingElse" + PseudoSingleton<Helpers>.instance.exclusiveRandom(1, 2));
        }
        if (currentStatus == TerminalStatus.TeleportUnlocked)
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisTeleportUnlocked");
        }
        if (currentStatus == TerminalStatus.LeveledUp)
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("VeryHappy", "IrisLevelUp" + PseudoSingleton<Helpers>.instance.exclusiveRandom(1, 2));
        }
    }

    public void RechargeButton()
    {
        Terminal.currentTerminal.Recharge();
    }

    /// <summary>
    /// Checks run in order: Iris, the shadow, then funds. Only then does a confirmation popup
    /// appear, passing the name "LevelUpConfirm".
    /// </summary>
    public void LevelUpButton()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "NeedFairyBot");
            return;
        }

        if (levelUpButtonShadow.gameObject.activeInHierarchy)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
            return;
        }

        currentStatus = TerminalStatus.AnythingElse;
        int levelUpCost = PseudoSingleton<LevelDatabase>.instance.levelUpCost[PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots];
        if (PseudoSingleton<Helpers>.instance.PlayerHaveMoney(levelUpCost))
        {
            PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "LevelUpConfirm", TranslationSystem.FindTerm("Terms", "UpgradeLevelQuestion", false) + " $" + levelUpCost.ToString() + "?", false, false, transform.parent);
        }
        else
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoMoney");
        }
    }

    /// <summary>
    /// The cost is recomputed from chipSlots at confirm time. Incrementing chipSlots moves the next
    /// purchase to the following cost entry. The status becomes LeveledUp before the transaction
    /// result is known.
    /// </summary>
    public void LevelUpConfirm()
    {
        currentStatus = TerminalStatus.LeveledUp;
        int levelUpCost = PseudoSingleton<LevelDatabase>.instance.levelUpCost[PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots];
        if (PseudoSingleton<PlayersManager>.instance.players[0].MoneyTransaction(levelUpCost))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots++;
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "LevelUp", false));
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
            {
                // Set only when the player owns at least one "JumpBoots".
                LevelController.extendedChipsInThisPlaythrough = true;
            }
            PseudoSingleton<GlobalGameData>.instance.SaveData();
        }
    }

    /// <summary>
    /// Refuses without Iris and reports a teleport that is already unlocked. Otherwise it checks
    /// funds before offering confirmation, passing the name "UnlockTeleportButtonConfirm".
    /// </summary>
    public void UnlockTeleportButton()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "NeedFairyBot");
            return;
        }

        currentStatus = TerminalStatus.AnythingElse;
        if (PseudoSingleton<Helpers>.instance.PlayerHaveTeleportTo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "TeleportAlreadyUnlocked", false));
        }
        else
        {
            if (!PseudoSingleton<Helpers>.instance.PlayerHaveMoney(teleportCost))
            {
                PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoMoney");
            }
            else
            {
                PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "UnlockTeleportButtonConfirm", TranslationSystem.FindTerm("Terms", "UnlockTeleportQuestion", false) + " $" + teleportCost.ToString() + "?", false, false, transform.parent);
            }
        }
    }

    /// <summary>
    /// Opens the map popup and enables teleporting on it, again taking the last popup as the one
    /// just added.
    /// </summary>
    public void ClickedOnTeleportButton()
    {
        if ((!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
            || PseudoSingleton<Helpers>.instance.NumberOfUnlockedTeleports() < 2)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
            return;
        }
        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().canTeleport = true;
    }

    /// <summary>
    /// Funds were checked in UnlockTeleportButton before this confirmation appeared. The teleport
    /// is inserted and then the cost is charged to player object 0.
    /// </summary>
    public void UnlockTeleportButtonConfirm()
    {
        PseudoSingleton<Helpers>.instance.InsertTeleportTo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
        PseudoSingleton<PlayersManager>.instance.playerObjects[0].MoneyTransaction(teleportCost);
        currentStatus = TerminalStatus.TeleportUnlocked;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "TeleportUnlocked", false));
    }

    public void ClickedOnEquipChips()
    {
        currentStatus = TerminalStatus.AnythingElse;
    }

    /// <summary>
    /// Sets the status before calling OnEnable, so the re-run dialogue picks an "IrisAnythingElse"
    /// line.
    /// </summary>
    public void CloseUpgradePopup()
    {
        currentStatus = TerminalStatus.AnythingElse;
        OnEnable();
        mainScreen.gameObject.SetActive(true);
        upgradeScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// The cost is indexed by player 0's overall level. A statsName matching none of the five names
    /// still charges the cost and raises the overall level without raising any stat. The message
    /// key is statsName followed by "Increased".
    /// </summary>
    public void UpgradeStats(string statsName)
    {
        int upgradeCost = PseudoSingleton<LevelDatabase>.instance.levelUpCost[PseudoSingleton<PlayersManager>.instance.players[0].currentPlayerStats.playerOverallLevel];
        if (PseudoSingleton<PlayersManager>.instance.players[0].MoneyTransaction(upgradeCost))
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.playerOverallLevel++;

            if (statsName == "Life")
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.lifeLevel++;
            }
            if (statsName == "Stamina")
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.staminaLevel++;
            }
            if (statsName == "Strength")
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.strengthLevel++;
            }
            if (statsName == "Gun")
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.gunLevel++;
            }
            if (statsName == "Acid")
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.acidVesselLevel++;
            }
            foreach (PlayerInfo playerObject in PseudoSingleton<PlayersManager>.instance.players)
            {
                playerObject.RechargeLife();
            }
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "LevelUp", false) + "\n" + TranslationSystem.FindTerm("Terms", statsName + "Increased", false), false);
            currentStatus = TerminalStatus.LeveledUp;

            mainScreen.gameObject.SetActive(true);
            upgradeScreen.gameObject.SetActive(false);
        }
        else
        {
            // On failure, the click sound is stopped so that only the negative sound is heard.
            AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuClick);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoMoney");
        }
    }

    /// <summary>
    /// Stops the dialogue coroutines and clears the terminal-dialogue flag. Time and sounds resume
    /// only when this popup is the last one counted, for example when at most one popup remains.
    /// </summary>
    public void OnDisable()
    {
        PseudoSingleton<DialogueSystem>.instance.StopAllCoroutines();
        PseudoSingleton<DialogueSystem>.instance.myWriter.StopAllCoroutines();
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        PseudoSingleton<DialogueSystem>.instance.myWriter.terminalDialogue = false;
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count <= 1)
        {
            gameTime.unpauseGame();
            AudioController.UnpausePausableSounds();
        }
    }

    /// <summary>
    /// The portrait and expression animation are set only when the save has "Iris". Running
    /// dialogue coroutines are stopped first so the new line replaces any line still being written.
    /// The line is drawn from the "Terminal" dialogue set and runs as a coroutine on this popup.
    /// </summary>
    public void Dialogue(string irisExpression, string dialogueText)
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = PseudoSingleton<Lists>.instance.irisPortrait;
            characterAnimator.PlayAnimationLoop(irisExpression);
        }
        PseudoSingleton<DialogueSystem>.instance.StopAllCoroutines();
        PseudoSingleton<DialogueSystem>.instance.myWriter.StopAllCoroutines();
        StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Terminal", dialogueText, gameObject, PortraitType.LeftPortrait, null, "", false, false, true, "", 0));
    }
}
