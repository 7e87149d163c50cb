/*
 * Resets one player's control bindings to their defaults once the player confirms. OnClick opens a
 * confirmation popup that calls back "Positive" on this GameObject. Positive writes the default
 * keyboard, PS4 and Xbox One profiles into slots 0 to 2 and then notifies controllersChanged
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DefaultControllerSettingsButton : MonoBehaviour {
	public int myPlayer;

	public void OnClick () {
		PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "Positive", TranslationSystem.FindTerm("Terms", "DefaultConfigQuestion", false));
	}

	public void Positive () {
		InputType currentInput = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myPlayer).myInputType;
		// The joystick number is read before the defaults are written, so SetControllerId can
		// restore the player's joystick assignment afterwards.
		int joyId = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myPlayer).myContainer.joystickNumber;
		PseudoSingleton<GlobalInputManager>.instance.SetDefaultKeyboardInput(myPlayer, 0);
		PseudoSingleton<GlobalInputManager>.instance.SetDefaultPs4Input(myPlayer, 1);
		PseudoSingleton<GlobalInputManager>.instance.SetDefaultXboxOneInput(myPlayer, 2);
		PseudoSingleton<GlobalInputManager>.instance.SetControllerId(myPlayer, joyId);
		// Invoking a delegate with no subscribers would throw, so it is only called when at least
		// one listener exists.
		if (PseudoSingleton<GlobalInputManager>.instance.controllersChanged != null) {
			PseudoSingleton<GlobalInputManager>.instance.controllersChanged();
		}
	}
}
