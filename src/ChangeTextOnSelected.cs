/*
 * Sets a Text to the translated term named by nextText when selected, passing upper through to the
 * translation lookup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTextOnSelected : MonoBehaviour {

    public Text targetText;
    public string nextText;
    public bool upper;

	public void OnSelect () {

        UpdateText ();
	}

    public void UpdateText () {

        targetText.text = TranslationSystem.FindTerm("Terms", nextText, upper);
	}
}
