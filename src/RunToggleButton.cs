/*
 * Button that switches running between toggle and hold for one input profile and shows the current
 * mode on its first child's text. With console input the profile is TButtonNavigation.myPlayer and
 * the change is saved through SaveControllerBooleans; otherwise it is referenceButton.playerNum
 * and nothing is saved here.
 */
using UnityEngine;

public class RunToggleButton : MonoBehaviour
{
    public ChangeInputButton referenceButton;
    // Start is called before the first frame update
    public void Start()
    {
        UpdateLabel();
    }

    public void OnClick()
    {
        if(ConsoleInputController.consoleVersionInput)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).runIsToggle = !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).runIsToggle;
            PseudoSingleton<ConsoleInputController>.instance.SaveControllerBooleans();
        }
        else
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).runIsToggle = !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).runIsToggle;
        }

        UpdateLabel();
    }

    public void UpdateLabel()
    {
        bool inputValue = false;
        if (ConsoleInputController.consoleVersionInput)
        {
            inputValue = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).runIsToggle;
        }
        else
        {
            inputValue = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(referenceButton.playerNum).runIsToggle;
        }

        // runIsToggle true shows the RunToggle term and false shows RunHold, both looked up in the
        // Terms table.
        if (inputValue)
        {
            transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "RunToggle");
        }
        else
        {
            transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "RunHold");
        }
        // originalText is cleared and ApplyText(true, true) called after the new text is set;
        // Start runs this method once so the label matches the stored setting when it first
        // appears.
        transform.GetChild(0).GetComponent<FText>().originalText = "";
        transform.GetChild(0).GetComponent<FText>().ApplyText(true, true);
    }
}
