/*
 * Runs an upgrade menu. Enabling it shows a terminal dialogue line, and a coroutine shows the
 * cog-cost object only while lifeButton is selected. UpgradeStats charges two MetalCog items and a
 * money price, then raises the overall level and one named stat in the loaded save slot. After
 * that it refills every player's life and opens a level-up popup whose text it fills in. The
 * justLeveledUp flag set there picks the dialogue the next time this popup is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class UpgradePopup : MonoBehaviour
{

    public GameObject cogsObject;
    public GameObject lifeButton;
    public GameObject lastUsedButton;

    private bool justLeveledUp;
    public GameObject levelUpPopup;

    public void OnEnable()
    {
        // The flag is read and then cleared, so the level-up line plays only on the first enable
        // after a purchase. The integer Random.Range excludes its maximum, so Random.Range(1, 1)
        // yields 1.
        if (justLeveledUp)
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisLevelUp" + Random.Range(1, 1));
        }
        else
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisUpgrade" + Random.Range(1, 1));
        }
        justLeveledUp = false;
        StartCoroutine("CogsCostShow");
    }
    IEnumerator CogsCostShow()
    {
        // Polls every 0.3 s of unscaled time rather than every frame. The object's active state is
        // changed only when it differs from the wanted state.
        while (true)
        {
            if (PseudoSingleton<TEventSystem>.instance.selectedObject == lifeButton)
            {
                if (!cogsObject.activeSelf)
                {
                    cogsObject.SetActive(true);
                }
            }
            else
            {
                if (cogsObject.activeSelf)
                {
                    cogsObject.SetActive(false);
                }
            }
            yield return gameTime.IndependentWaitSeconds(0.3f);
        }
    }
    public void OnDisable()
    {
        // The closing line plays only when two or fewer popups are open. Random.Range(1, 2) also
        // yields 1.
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count <= 2)
        {
            PseudoSingleton<TerminalPopup>.instance.Dialogue("Idle", "IrisAnythingElse" + Random.Range(1, 2));
        }
    }

    public void UpgradeStats(string statsName)
    {
        // Fewer than two MetalCog items rejects the purchase before any money is checked. The
        // negative sound replaces the click sound.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MetalCog") < 2)
        {
            AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuClick);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);

            PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoCog");
            return;
        }

        // The price is indexed by the player's overall level before it is raised. For example, at
        // level 3 the cost is levelUpCost[3], and the next purchase reads levelUpCost[4].
        int price = PseudoSingleton<LevelDatabase>.instance.levelUpCost[PseudoSingleton<PlayersManager>.instance.players[0].currentPlayerStats.playerOverallLevel];
        if (PseudoSingleton<PlayersManager>.instance.players[0].MoneyTransaction(price))
        {
            // Cogs are consumed only after MoneyTransaction reports success, so a failed payment
            // leaves the cogs in place.
            PseudoSingleton<Helpers>.instance.ConsumeItem("MetalCog", 2);
            // The overall level rises for any statsName. Only the exact names Life, Stamina,
            // Strength, Gun and Acid also raise a stat level.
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

            foreach (PlayerInfo info in PseudoSingleton<PlayersManager>.instance.players)
            {
                info.RechargeLife();
            }

            // The flag is set before the level-up popup opens, so the next OnEnable of this popup
            // picks the level-up dialogue.
            justLeveledUp = true;
            PseudoSingleton<PopupManager>.instance.AddPopup(levelUpPopup, PseudoSingleton<TEventSystem>.instance.selectedObject);

            // The popup just added is taken to be the last entry in currentPopups, and its second
            // child holds the FText. The translation key is built from the stat name, so Life
            // reads the LifeIncreased term.
            PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].gameObject.transform.GetChild(1).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "LevelUp") + "\n";
            PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].gameObject.transform.GetChild(1).GetComponent<FText>().text += TranslationSystem.FindTerm("Terms", statsName + "Increased");

            PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].gameObject.transform.GetChild(1).GetComponent<FText>().ApplyText(true, true, "");
        }
        else
        {
            AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuClick);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);

            PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoMoney");
        }
    }
}
