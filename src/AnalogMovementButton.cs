/*
 * Toggles the locked-movement setting on a player's input profile when clicked, and shows the
 * matching translated label on its first child. With console input it uses
 * TButtonNavigation.myPlayer's profile and saves the change through ConsoleInputController.
 * Otherwise it uses the player number from referenceButton.
 */
using UnityEngine;
using TMPro;

public class AnalogMovementButton : MonoBehaviour
{
	/// <summary>
	/// Only its playerNum is read, and only when console input is off.
	/// </summary>
	public ChangeInputButton referenceButton;


	// Start is called before the first frame update
	public void Start()
	{
		// Sets the label from the stored setting when the object starts.
		UpdateLabel();
	}

	public void OnClick()
	{
		if (ConsoleInputController.consoleVersionInput)
			PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).lockedMovement = !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).lockedMovement;
		else
			PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).lockedMovement = !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).lockedMovement;

		// The setting is only saved here when console input is active.
		if(ConsoleInputController.consoleVersionInput)
		{
			PseudoSingleton<ConsoleInputController>.instance.SaveControllerBooleans();
		}



		UpdateLabel();
	}

	public void UpdateLabel()
	{
        bool lockedMovement = false;
		// Reads the same profile that OnClick toggles, so the label matches it.
		if (ConsoleInputController.consoleVersionInput)
			lockedMovement = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).lockedMovement;
		else
			lockedMovement = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).lockedMovement;


        // Locked shows the "LockedMovement" term, and unlocked shows "AnalogMovement".
        if (lockedMovement)
		{
			transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "LockedMovement", false);
		}
		else
		{
			transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "AnalogMovement", false);
		}
		// Clears originalText, then ApplyText redraws the child's text with the new term.
		transform.GetChild(0).GetComponent<FText>().originalText = "";
		transform.GetChild(0).GetComponent<FText>().ApplyText(true, true, "", true);
	}
}
