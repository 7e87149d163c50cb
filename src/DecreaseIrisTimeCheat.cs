/*
 * Debug cheat that takes 10 hours from IrisNPC's remaining time and shows the new value in a
 * popup.
 */
using UnityEngine;

public class DecreaseIrisTimeCheat : MonoBehaviour
{
	public virtual void OnClick()
	{
		ActivateCheat();
		ShowConfirmationPopup();
	}

	public virtual void ActivateCheat()
	{
		PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours -= 10;
		// The floor of 1 holds only while the Iris flag is set, e.g. 5 drops to -5 and is then set
		// to 1; without the flag, the value can fall below 1.
		if (PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours < 1 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours = 1;
		}
	}

	public void ShowConfirmationPopup()
	{
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, "Iris Time decreased by 10 hours\nRemaining Iris time: " + PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours, true);
	}
}
