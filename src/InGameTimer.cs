/*
 * Shows the loaded slot's gameplay time in a HUD text. While the minutes field is at most 59, a
 * two-digit sub-second counter is appended. A coroutine drives that counter by calling
 * ShowTimer(false) every 0.06 s, and each call starts the next run, forming a loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameTimer:PseudoSingleton<InGameTimer>
{
	public GameObject timeGraphic;

	public Text timeText;

	private string targetString;

	private int miliseconds;

	private Coroutine milisecondsCoroutineInstance;

	public void ShowTimer(bool resetMiliseconds = true)
	{
		if (resetMiliseconds)
			miliseconds = 0;
		if (!timeGraphic.activeInHierarchy)
			timeGraphic.SetActive(true);
		if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentGameplayTime.minutes <= 59)
		{
			targetString = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentGameplayTime.GetTimeString(true);
			// Stopping the previous run first keeps at most one counter coroutine alive.
			if (milisecondsCoroutineInstance != null)
				StopCoroutine(milisecondsCoroutineInstance);
			if (!PlayerInfo.cutscene)
				milisecondsCoroutineInstance = StartCoroutine(MilisecondsCoroutine());
			targetString += ":";
			if (miliseconds < 10)
				targetString += "0";
			targetString += miliseconds;
		}else
		{
			targetString = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentGameplayTime.GetTimeString();
		}
		timeText.text = targetString;
	}

	/// <summary>
	/// Adds 4 per tick: 0, 4, … 56, then 60 becomes 50, after which it cycles 50, 54, 58. The loop
	/// stops once ShowTimer runs during a cutscene or takes the else branch.
	/// </summary>
	private IEnumerator MilisecondsCoroutine()
	{
		yield return gameTime.WaitForSeconds(0.06f);
		miliseconds += 4;
		if (miliseconds > 59)
			miliseconds = 50;
		ShowTimer(false);
	}

	public void HideTimer()
	{
		if (timeGraphic.activeInHierarchy)
			timeGraphic.SetActive(false);
	}
}
