/*
 * Shows the player's "Key" count in a text label on enable and whenever UpdateBar is called;
 * UpdateBar also activates the object, so calling it reveals a hidden counter.
 */
using UnityEngine;

public class KeyInterface : PseudoSingleton<KeyInterface> {

    public FText keyCounterLabel;

    public void OnEnable() {
        UpdateBar();
    }

    public void UpdateBar(){

		int keyAmount = PseudoSingleton<Helpers>.instance.PlayerHaveItem ("Key");

		gameObject.SetActive (true);
        keyCounterLabel.text = keyAmount.ToString();
        keyCounterLabel.originalText = "";
        keyCounterLabel.ApplyText();
        keyCounterLabel.UpdateGrid();
	}
}
