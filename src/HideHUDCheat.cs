/*
 * Cycles the on-screen UI through three states on repeated activation. The first press sets
 * buttonPromptsHidden, the second hides the whole HUD and both aim interfaces, and the third
 * restores everything and clears both flags. The static flags make the state shared by every
 * instance and kept between clicks.
 */
using UnityEngine;

public class HideHUDCheat : CheatButton
{
    /// <summary>
    /// The first activation only sets this flag and shows a popup; it is cleared again on restore.
    /// </summary>
    public static bool buttonPromptsHidden = false;
    public static bool hudHidden = false;
    public override void OnClick()
    {
        ActivateCheat();
    }
    public override void ActivateCheat()
    {
        if (!buttonPromptsHidden)
        {
            buttonPromptsHidden = true;
            ShowConfirmationPopup();
            return;
        }
        else
        {
            hudHidden = !hudHidden;

            if (hudHidden)
            {
                ShowConfirmationPopup();

                // The HUD is hidden by shifting it 50000 units up rather than disabling it; the
                // restore branch subtracts the same amount.
                PseudoSingleton<GlobalGameManager>.instance.inGameHUD.transform.localPosition += Vector3.up * 50000;
                // Both aim interfaces are shrunk to zero scale and later reset to one.
                PseudoSingleton<MouseController>.instance.playerAimInterface[0].transform.localScale = Vector3.zero;
                PseudoSingleton<MouseController>.instance.playerAimInterface[1].transform.localScale = Vector3.zero;
            }
            else
            {
                buttonPromptsHidden = false;
                ShowDeconfirmationPopup();

                PseudoSingleton<GlobalGameManager>.instance.inGameHUD.transform.localPosition -= Vector3.up * 50000;
                PseudoSingleton<MouseController>.instance.playerAimInterface[0].transform.localScale = Vector3.one;
                PseudoSingleton<MouseController>.instance.playerAimInterface[1].transform.localScale = Vector3.one;
            }
        }
    }
    public override void ShowConfirmationPopup()
    {
        // The two conditions are exclusive, so exactly one message shows for the prompts-only
        // state or for the full-hide state.
        if (!hudHidden && buttonPromptsHidden)
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, "Buttons hidden - Activate cheat again to hide entire UI", true);
        }

        if (hudHidden && buttonPromptsHidden)
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, "Entire game UI hidden - Click again to restore UI", true);
        }
    }

    public override void ShowDeconfirmationPopup()
    {
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, "All UI restored", true);
    }
}
