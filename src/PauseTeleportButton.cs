/*
 * A pause-menu button that either opens a teleport popup or asks for confirmation. If the player
 * confirms, Positive clears every popup and sends the first living player to the last terminal.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseTeleportButton : MonoBehaviour {

	public bool mightOpenTheTeleportPopup = false;
	public GameObject teleportPopup;

	void OnClick(){
        // The popup opens only when both the flag is set and the saved data strings contain
        // "TerminalUnlocked"; otherwise control falls through to the confirmation.
        if (mightOpenTheTeleportPopup && Helpers.instance.GetPlayerData().dataStrings.Contains("TerminalUnlocked")) {
            PopupManager.instance.AddPopup(teleportPopup, gameObject);
			return;
		}

		if (GlobalGameData.instance.currentData.playerDataSlots [GlobalGameData.instance.loadedSlot].lastTerminalData != null) {
            // "Positive" names the method on this object that the popup calls when the player
            // accepts.
            PopupManager.instance.ConfirmationPopup(gameObject, "Positive", TranslationSystem.FindTerm("Terms", "TeleportConfirm1"));
        }
		else {
            PopupManager.instance.ConfirmationPopup(gameObject, "Positive", TranslationSystem.FindTerm("Terms", "TeleportConfirm2"));
		}
	}

	public void Positive(){
		PopupManager.instance.ResetPopupList();
		PlayersManager.instance.GetFirstAlivePlayer ().myCharacter.TeleportToLastTerminal ();
	}
}
