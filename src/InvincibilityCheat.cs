/*
 * Toggles a static invincibility flag that any code can read. Each click shows the popup matching
 * the current state, then flips the flag.
 */
using UnityEngine;

public class InvincibilityCheat : CheatButton
{
    public static bool invincibility;

    public override void OnClick()
    {
        if(invincibility)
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

        invincibility = !invincibility;
    }
}
