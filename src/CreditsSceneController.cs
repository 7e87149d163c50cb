/*
 * Runs the credits scene as a sequence of popups, waiting after each one until PopupManager has
 * none open. It shows the credits first and then name entry. The entered name is stored on the
 * player data, added as a record and saved. The game-end popup follows. A first main-story
 * completion then sets a flag and shows two unlock messages, while other game types set a separate
 * flag. A second save follows, then the title screen loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreditsSceneController : MonoBehaviour {
  
    public GameObject creditsPopup;
    public GameObject gameEndPopup;
    public GameObject enterNamePopup;
    
    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the yields below spread the sequence over
    /// frames.
    /// </summary>
    IEnumerator Start () {

        // Points the global canvas at this scene's main camera.
        PseudoSingleton<GlobalGameManager>.instance.globalCanvas.worldCamera = Camera.main;

        PseudoSingleton<PopupManager>.instance.AddPopup(creditsPopup, gameObject);

        // Waits until no popup at all is open, not just the credits popup.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }

        PseudoSingleton<PopupManager>.instance.AddPopup(enterNamePopup, gameObject);

        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }

        // Read from a static field on EnterNamePopup after its popup has closed.
        string name = EnterNamePopup.currentName;
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().playerName = name;

        PseudoSingleton<GlobalGameData>.instance.InsertRecordData(PseudoSingleton<Helpers>.instance.GetPlayerData());

        PseudoSingleton<GlobalGameData>.instance.SaveData();
        
        PseudoSingleton<PopupManager>.instance.AddPopup(gameEndPopup, gameObject);

        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }

        BetaTitleScreen.logoShown = false;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // Messages show only on the first main-story completion; later completions skip
            // straight to the save.
            if (!PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory)
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory = true;

                // Builds the unlock message: the heading, a newline, then the three mode names
                // joined by " / ".
                string message = TranslationSystem.FindTerm("Terms", "GameModesUnlocked");
                message += "\n";
                message += TranslationSystem.FindTerm("Terms", "NGPlus");
                message += " / ";
                message += TranslationSystem.FindTerm("Terms", "NGExtra");
                message += " / ";
                message += TranslationSystem.FindTerm("Terms", "Hard");

                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1);

                PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, message);

                while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                {
                    yield return null;
                }

                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1);

                PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "ChestInfoAdded"), true);

                while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                {
                    yield return null;
                }

                yield return gameTime.WaitForSeconds(0.2f);
            }
        }
        else
        {
            // Dungeon and Boss Rush completions share this single flag.
            PseudoSingleton<GlobalGameData>.instance.currentData.completedDungeonRaidOrBossRush = true;
        }

        // The second save persists the completion flags set above.
        PseudoSingleton<GlobalGameData>.instance.SaveData();

        yield return gameTime.WaitForSeconds(0.2f);

        PseudoSingleton<GlobalSceneManager>.instance.LoadScene("TitleScreen");
    }
}
