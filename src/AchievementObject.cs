/*
 * Serializable definition of one achievement: its name key, its icon, and flags for visibility and
 * difficulty.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementObject
{
	public string achievementName;

	public Sprite achievementIcon;

	public bool onlyShowDescriptionIfGameBeaten;

	public bool onlyShowIfYouGet;

	public bool notAvailableOnEasy;
}
