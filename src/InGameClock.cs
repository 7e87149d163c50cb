/*
 * Draws the HUD's time-of-day, day and speedrun clocks from the loaded player's data. Start caches
 * the RectTransforms and the colon separator, then renders once; UpdateSpeedrunClock runs Start
 * itself if it is called first. Layout depends on whether the second player's HUD is active. In
 * that case the day and time labels move to x -187 instead of -2, and the speedrun clock drops 17
 * units when time of day also passes. When time does not pass, the day and time labels are set to
 * empty text instead of being hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameClock:PseudoSingleton<InGameClock>
{
	public TextMeshPro speedrunClock;

	public TextMeshPro speedrunClockShadow;

	public FText clockText;

	public FText dayText;

	public GameObject player2HUD;

	private RectTransform dayTextRect;

	private RectTransform clockTextRect;

	private RectTransform speedrunClockRect;

	private string pointsString;

	public void Start()
	{
		pointsString = ":";
		dayTextRect = dayText.GetComponent<RectTransform>();
		clockTextRect = clockText.GetComponent<RectTransform>();
		speedrunClockRect = speedrunClock.GetComponent<RectTransform>();
		UpdateClock();
	}

	public void UpdateClockPosition()
	{
		if (player2HUD.activeInHierarchy)
		{
			dayTextRect.anchoredPosition = Vector2.right * -187f + Vector2.up * -5f;
			clockTextRect.anchoredPosition = Vector2.right * -187f + Vector2.up * 2f;
		}else
		{
			dayTextRect.anchoredPosition = Vector2.right * -2f + Vector2.up * -5f;
			clockTextRect.anchoredPosition = Vector2.right * -2f + Vector2.up * 2f;
		}
	}

	public void UpdateSpeedrunClock()
	{
		// Handles calls made before Start, when the cached rects are still null.
		if (speedrunClockRect == null)
			Start();
		if (PseudoSingleton<GlobalGameData>.instance.currentData.speedrunClock)
		{
			if (!speedrunClock.gameObject.activeInHierarchy)
				speedrunClock.gameObject.SetActive(true);
			// Joins the hours, minutes and seconds of the current gameplay time with the colon
			// separator; the shadow text below mirrors the same string.
			speedrunClock.text = PseudoSingleton<Helpers>.instance.NumberWithZero(PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours) + pointsString + PseudoSingleton<Helpers>.instance.NumberWithZero(PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.minutes) + pointsString + PseudoSingleton<Helpers>.instance.NumberWithZero(PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.seconds, 2);
			speedrunClockShadow.text = speedrunClock.text;
			// The clock drops 17 units only when the second HUD is active in the hierarchy, active
			// itself, and the time-of-day clock is shown; the return skips the reset to y 0.
			if (player2HUD.activeInHierarchy && PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses && player2HUD.activeSelf)
			{
				speedrunClockRect.anchoredPosition = Vector2.up * -17f;
				return;
			}
			speedrunClockRect.anchoredPosition = Vector2.up * 0f;
		}else
		{
			if (speedrunClock.gameObject.activeInHierarchy)
				speedrunClock.gameObject.SetActive(false);
		}
	}

	public void UpdateClock()
	{
		// The position is recomputed on every update, so it follows the second HUD being toggled.
		UpdateClockPosition();
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
		{
			clockText.text = PseudoSingleton<Helpers>.instance.GetCurrentTimeData().GetInGameTimeString();
			// Asian languages use the regular font at small size and drop the first character of
			// the time string; other languages keep the large non-regular font.
			if (PseudoSingleton<Helpers>.instance.UsingAsianLanguage())
			{
				clockText.dontUseRegularFont = false;
				clockText.keepSizeSmall = true;
				clockText.keepSizeLarge = false;
				clockText.text = clockText.text.Remove(0, 1);
			}else
			{
				clockText.dontUseRegularFont = true;
				clockText.keepSizeSmall = false;
				clockText.keepSizeLarge = true;
			}
			clockText.ApplyText();
			if (PseudoSingleton<Helpers>.instance.UsingAsianLanguage())
			{
				dayText.dontUseRegularFont = false;
				dayText.keepSizeSmall = true;
				dayText.keepSizeLarge = false;
			}else
			{
				dayText.dontUseRegularFont = true;
				dayText.keepSizeSmall = false;
				dayText.keepSizeLarge = true;
			}
			dayText.text = PseudoSingleton<Helpers>.instance.GetCurrentTimeData().GetInGameDayString();
			dayText.ApplyText();
		}else
		{
			clockText.text = "";
			clockText.ApplyText();
			dayText.text = "";
			dayText.ApplyText();
		}
	}
}
