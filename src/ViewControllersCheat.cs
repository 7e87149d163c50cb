/*
 * Toggles the controller debug text. The popup reflects the text's state before the flip, a
 * deconfirmation if it was visible, and then ActivateCheat inverts whether it is active.
 */
using UnityEngine;

public class ViewControllersCheat : CheatButton
{
    public override void OnClick()
    {
        if (GlobalInputManager.instance.controllerDebugText.gameObject.activeInHierarchy == true)
        {
            ShowDeconfirmationPopup();
        }
        else
        {
            ShowConfirmationPopup();
        }

        ActivateCheat();
    }

    public override void ActivateCheat()
    {
        base.ActivateCheat();

        GlobalInputManager.instance.controllerDebugText.gameObject.SetActive(!GlobalInputManager.instance.controllerDebugText.gameObject.activeInHierarchy);
    }
}
