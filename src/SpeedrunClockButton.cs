/*
 * Toggles the speedrunClock flag in the global save data on click and shows the on or off child to
 * match; Start syncs the display with the stored value.
 */
using UnityEngine;

public class SpeedrunClockButton : MonoBehaviour
{
	public GameObject off;

	public GameObject on;

	public void Start()
	{
		UpdateButtonSprite();
	}

	public void OnClick()
	{
		PseudoSingleton<GlobalGameData>.instance.currentData.speedrunClock = !PseudoSingleton<GlobalGameData>.instance.currentData.speedrunClock;
		UpdateButtonSprite();
	}

	public void UpdateButtonSprite()
	{
		if (PseudoSingleton<GlobalGameData>.instance.currentData.speedrunClock)
		{
			on.gameObject.SetActive(true);
			off.gameObject.SetActive(false);
		}
		else
		{
			on.gameObject.SetActive(false);
			off.gameObject.SetActive(true);
		}
	}
}
