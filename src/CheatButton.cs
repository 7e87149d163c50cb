/*
 * Base class for cheat menu buttons. By default a click activates the cheat and then shows a
 * translated "activated" popup. Subclasses override ActivateCheat and may override OnClick to
 * change the popup or the order.
 */
using UnityEngine;

public class CheatButton : MonoBehaviour
{
	public virtual void OnClick()
	{
		ActivateCheat();
		ShowConfirmationPopup();
	}

	public virtual void ActivateCheat()
	{
		//Virtual
	}

	public virtual void ShowConfirmationPopup()
	{
		// The popup is opened from this button's game object and uses the CheatMenu translation
		// terms.
		PseudoSingleton<PopupManager>.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("CheatMenu", "CheatActivated", upper:false), true);
	}

	public virtual void ShowDeconfirmationPopup()
	{
		PseudoSingleton<PopupManager>.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("CheatMenu", "CheatDeactivated", upper:false), true);
	}
}
