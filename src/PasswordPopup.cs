/*
 * Runs a keypad popup. Each button calls ButtonClick with its label. Del removes the last
 * character, and Confirm compares the entry with the static currentPassword, stores the results in
 * static fields and closes the popup. Any other label appends itself. The static fields pass the
 * result back to the terminal.
 */
using UnityEngine;
using TMPro;

public class PasswordPopup : MonoBehaviour {

	public FText field;
	public static string currentPassword;
	public static bool correctPassword =false;
	public string currentString;
	public static bool pressedConfirm = false;
	public void ButtonClick (string message) {
		// Reset on every press, so only a press of Confirm leaves it true.
		pressedConfirm = false;
		if(message == "Del"){
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
			if(currentString.Length > 0){
				currentString = currentString.Remove(currentString.Length-1, 1);
			}
		}else if(message == "Confirm"){
			pressedConfirm = true;
			correctPassword = false;
			if(currentString == currentPassword){
				correctPassword = true;
			}
			PopupManager.instance.ClosePopup ();
		}else if(currentString.Length > 6){
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
		}else{
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuClick);
			currentString += message;
		}
		// The display is refreshed after every press, including Confirm and refused input.
		field.text = currentString;
		field.originalText = "";
		field.ApplyText();
	}
}
