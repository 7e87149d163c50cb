/*
 * Debug cheat that takes 10 hours from the player's remaining time, stops at zero, and shows the
 * new value in a popup.
 */
using UnityEngine;

public class DecreaseAlmaTimeCheat : MonoBehaviour
{
	public virtual void OnClick()
	{
		// The cheat runs first so that the popup shows the updated value.
		ActivateCheat();
		ShowConfirmationPopup();
	}

	public virtual void ActivateCheat()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours -= 10;
		// E.g. 7 hours drops to -3, which is then set to 0.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours < 0)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours = 0;
		}
	}

	public void ShowConfirmationPopup()
	{
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, "Time decreased by 10 hours\nRemaining time: " + PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours, true);
	}
}
