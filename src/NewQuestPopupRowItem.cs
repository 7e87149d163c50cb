/*
 * One queued quest notification: quest name, popup type, and the phase whose objective the banner
 * shows.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

[Serializable]
public class NewQuestPopupRowItem
{
	public string questName;
	public QuestPopupType popupType;
	public int questPhase;

	public NewQuestPopupRowItem(string newName, QuestPopupType newType, int currentPhase)
	{
		questName = newName;
		popupType = newType;
		questPhase = currentPhase;
	}
}
