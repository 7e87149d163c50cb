/*
 * Closes the current popup through PopupManager when the button is clicked.
 */
using UnityEngine;

public class ClosePopupButton : MonoBehaviour{
	public void OnClick()
	{
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}
}
