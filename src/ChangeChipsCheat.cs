/*
 * Toggles a static flag that other code can read to allow changing chips at any time.
 */
using UnityEngine;

public class ChangeChipsCheat : CheatButton
{
	public static bool changeChipsAnytime = false;

	public override void OnClick()
	{
		// The popup is chosen before the toggle, so it reports the state the flag is about to
		// enter.
		if(changeChipsAnytime)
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
		changeChipsAnytime = !changeChipsAnytime;
	}
}
