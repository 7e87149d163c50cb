/*
 * Asset holding the array of achievement definitions that other code reads.
 */
using UnityEngine;

public class AchievementDatabase : ScriptableObject
{
	public AchievementObject[] achievementList;
}
