/*
 * Menu button that toggles auto-aim in a player's input profile and shows the matching translated
 * On or Off label. In console input mode the player comes from TButtonNavigation.myPlayer and the
 * setting is saved right away; otherwise the player comes from referenceButton.playerNum.
 */
using UnityEngine;

public class AutoAimButton : MonoBehaviour
{
	public ChangeInputButton referenceButton;

	public void Start()
	{
		UpdateLabel();
	}

	public void OnClick()
	{
		if (ConsoleInputController.consoleVersionInput)
		{
			PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).autoAim = !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).autoAim;
			PseudoSingleton<ConsoleInputController>.instance.SaveControllerBooleans();
		}
		else
			PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).autoAim = !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).autoAim;

		UpdateLabel();
	}

	public void UpdateLabel()
	{
		bool label = false;
		if (ConsoleInputController.consoleVersionInput)
			label = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).autoAim;
		else
			label = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).autoAim;

		// The first child holds the label text, which is reapplied after being set so the new term
		// shows.
		if (label)
			transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "AutoAimOn");
		else
			transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "AutoAimOff");

		transform.GetChild(0).GetComponent<FText>().originalText = "";
		transform.GetChild(0).GetComponent<FText>().ApplyText(true, true, "", true);
	}
}
