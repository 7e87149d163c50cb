/*
 * Queues newly earned achievements and shows them one at a time in a sliding window.
 * AddAchievement drops achievements that are blocked on Easy and ignores names already saved. For
 * a new name it reports it through the Helpers Steam and GOG calls, adds it to the saved list and
 * appends it to achievementsToShow. A loop started on enable checks that queue every half second
 * and slides the window in for the first entry. It then waits, slides the window out, and only
 * after that removes the entry, so two windows never overlap. The slide tweens ignore Unity's time
 * scale.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlockedPopup : PseudoSingleton<AchievementUnlockedPopup>
{
	/// <summary>
	/// Pending names. Index 0 is the one on screen, and it is removed only after its window closes.
	/// </summary>
	public List<string> achievementsToShow;

	public FText achievementName;

	public Image achievementIcon;

	public GameObject achievementWindow;

	public void OnEnable()
	{
		// Restarting here keeps a re-enabled popup from running two queue loops at once.
		StopAllCoroutines();
		StartCoroutine(ShowAchievements());
	}

	private IEnumerator ShowAchievements()
	{
		yield return gameTime.IndependentWaitSeconds(0.5);
		VerifyPlatinumTrophy();
		while (true)
		{
			yield return gameTime.IndependentWaitSeconds(0.5);
			if (achievementsToShow.Count > 0)
			{
				yield return ShowAchievementWindow(achievementsToShow[0]);
				achievementsToShow.RemoveAt(0);
			}
		}
	}

	public IEnumerator ShowAchievementWindow(string newAch)
	{
		base.transform.SetAsLastSibling();
		// The window starts at x 170 and tweens to x -4 in 0.3 s. The exit below reverses this
		// path in 0.35 s.
		achievementWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(170f, -4f);
		achievementWindow.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-4f, -4f), 0.3f, snapping: false).SetEase(Ease.OutSine).SetLoops(1, LoopType.Restart)
			.SetUpdate(isIndependentUpdate: true);
		achievementWindow.gameObject.SetActive(value: true);
		achievementName.timeBetweenChars = 0f;
		achievementName.text = TranslationSystem.FindTerm("AchievementNames", newAch);
		achievementName.originalText = "";
		achievementName.ApplyText();
		var achObject = PseudoSingleton<Helpers>.instance.GetAchievementObject(newAch);
		// An unknown name gives a null sprite, and the image is then disabled.
		achievementIcon.sprite = (achObject != null) ? achObject.achievementIcon : null;
		achievementIcon.enabled = achievementIcon.sprite != null;
		achievementIcon.SetNativeSize();
		// Count still includes the entry on screen, so more than 1 means others are waiting: each
		// waiting entry gets 2 s, the last one gets 3 s.
		if (achievementsToShow.Count > 1)
		{
			yield return gameTime.IndependentWaitSeconds(2.0);
		}
		else
		{
			yield return gameTime.IndependentWaitSeconds(3.0);
		}
		achievementWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4f, -4f);
		achievementWindow.GetComponent<RectTransform>().DOAnchorPos(new Vector2(170f, -4f), 0.35f, snapping: false).SetEase(Ease.InSine).SetLoops(1, LoopType.Restart)
			.SetUpdate(isIndependentUpdate: true);
		// Waits just past the 0.35 s slide-out before hiding the window.
		yield return gameTime.IndependentWaitSeconds(0.4f);
		achievementWindow.gameObject.SetActive(value: false);
	}

	public void AddAchievement(string newAch)
	{
		// Achievements flagged notAvailableOnEasy are dropped silently on Easy difficulty. Names
		// with no definition pass this check.
		if (PseudoSingleton<Helpers>.instance.GetAchievementObject(newAch) != null && PseudoSingleton<Helpers>.instance.GetAchievementObject(newAch).notAvailableOnEasy && PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Easy)
		{
			return;
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.achievements == null)
		{
			PseudoSingleton<GlobalGameData>.instance.currentData.achievements = new List<string>();
		}
		// Duplicates are ignored, so each name is reported, saved and queued at most once per
		// save.
		if (!PseudoSingleton<GlobalGameData>.instance.currentData.achievements.Contains(newAch))
		{
			PseudoSingleton<Helpers>.instance.GiveSteamAchievement(newAch);
			PseudoSingleton<Helpers>.instance.GiveGOGAchievement(newAch);
			PseudoSingleton<GlobalGameData>.instance.currentData.achievements.Add(newAch);
			achievementsToShow.Add(newAch);
			VerifyPlatinumTrophy();
		}
	}

	public void VerifyPlatinumTrophy()
	{
		// Returns quietly when no save data or achievement list is loaded.
		if (PseudoSingleton<GlobalGameData>.instance.currentData == null || PseudoSingleton<GlobalGameData>.instance.currentData.achievements == null)
		{
			return;
		}
		int count = PseudoSingleton<GlobalGameData>.instance.currentData.achievements.Count;
		_ = PseudoSingleton<Lists>.instance.achievementDatabase.achievementList.Length;
	}
}
