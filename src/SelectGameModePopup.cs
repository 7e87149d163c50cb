/*
 * Sets the game mode for a new game and opens the new-game popup. New Game Plus is refused with a
 * translated two-line message unless SaveExist reports a prior save position.
 */
using UnityEngine;

public class SelectGameModePopup : MonoBehaviour
{
    public GameObject newGamePopup;

    public void NewGamePlus()
    {
        if (SaveExist())
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode = GameMode.NGPlus;
            PseudoSingleton<PopupManager>.instance.AddPopup(newGamePopup, this.gameObject);
        }
        else
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "NGPlusError1", false) + "\n" + TranslationSystem.FindTerm("Terms", "NGPlusError2", false), false);
        }
        
    }

    public void NewGameExtra()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode = GameMode.NGExtra;
        PseudoSingleton<PopupManager>.instance.AddPopup(newGamePopup, this.gameObject);
    }

    public void NewGameRegular()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode = GameMode.Regular;
        PseudoSingleton<PopupManager>.instance.AddPopup(newGamePopup, this.gameObject);
    }

    /// <summary>
    /// Returns false when lastTerminalData and lastCheckpoint are both null, or when both exist
    /// with empty scene names. Any other mix returns true; for example, a null checkpoint with a
    /// terminal whose scene name is empty returns true.
    /// </summary>
    public bool SaveExist()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData == null && PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint == null)
            return false;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData != null && string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName) &&
            PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint != null && string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint.sceneName))
            return false;


        return true;
    }
}
