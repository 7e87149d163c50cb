/*
 * Key on an on-screen keyboard: ApplyChar names the object and sets its FText label to one
 * character before calling ApplyText, and OnClick passes that label text to the owning
 * EnterNamePopup.
 */
using UnityEngine;
using TMPro;

public class KeyboardKey : MonoBehaviour {

    public FText keyLabel;
    public EnterNamePopup currentPopup;

    public void ApplyChar(string currentChar)
    {
        gameObject.name = currentChar;
        keyLabel.text = currentChar;
        keyLabel.originalText = "";
        keyLabel.ApplyText(true, true, "", true);
    }

    public void OnClick()
    {
        currentPopup.EnterLetter(keyLabel.text);
    }

}
