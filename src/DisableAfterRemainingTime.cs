/*
 * Shows the target only while in-game time elapsed stays within hoursPassed. Day 1 counts as zero
 * whole days, so day 2 at hour 5 gives 29 hours.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.Events;
using UnityEngine.UI;

public class DisableAfterRemainingTime : MonoBehaviour
{
	public void Start()
	{
		GameplayTime currentGameplayTime = PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime;
		// The comparison is strict, so exactly hoursPassed hours still shows the target.
		if ((currentGameplayTime.inGameDays - 1) * 24 + currentGameplayTime.inGameHours > this.hoursPassed)
		{
			this.target.gameObject.SetActive(false);
			return;
		}
		this.target.gameObject.SetActive(true);
	}

	public GameObject target;

	public int hoursPassed;
}
