/*
 * Advances currentDayStage from Day to Evening to Night on a timer, after restoring the default
 * time scale, with dayTime and eveningTime giving how long Day and Evening each last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BadEndingController : PseudoSingleton<BadEndingController>
{
	public int dayTime;

	public int eveningTime;

	public DayStages currentDayStage;

	private IEnumerator Start()
	{
		this.currentDayStage = DayStages.Day;
		yield return gameTime.IndependentWaitSeconds(0.1f);
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(this.dayTime);
		this.currentDayStage = DayStages.Evening;
		yield return gameTime.WaitForSeconds(this.eveningTime);
		this.currentDayStage = DayStages.Night;
		yield break;
	}
}
