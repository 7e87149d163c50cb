/*
 * Toggles the finished-game state. If the player's dataStrings hold "FinishedGame", the flag is
 * removed, completedMainStory is cleared and a deconfirmation popup shows. Otherwise the flag is
 * added once, completedMainStory is set and a confirmation popup shows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UnlockNGPlusCheat : CheatButton
{
    public override void OnClick()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedGame"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("FinishedGame");
            PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory = false;
            ShowDeconfirmationPopup();
        }
        else
        {
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedGame"))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FinishedGame");
            }

            PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory = true;
            ShowConfirmationPopup();
        }
    }
}
