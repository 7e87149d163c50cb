/*
 * Shows one quest notification banner and then destroys itself. ApplyPopup stores the quest name,
 * popup type and phase, then starts NewQuestPopupAnimation. That coroutine fills the labels
 * through TranslationSystem, waits, scales the labels out, reverses the position tweens and
 * destroys the object. NewQuestPopupManager creates one of these per queued entry and waits until
 * it is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

using DG.Tweening;

public class NewQuestPopup : MonoBehaviour 
{
	public FText popupTypeLabel;
	public FText questNameLabel;
	public FText questObjectiveLabel;

	public GameObject objectiveCompletedIcon;
	public GameObject objectiveFailedIcon;
	public GameObject questCompletedIcon;

	[Space]

	public TweenPosition[] tweensToBeReversed;

	string currentQuestName;
	QuestPopupType currentPopupType;
	int currentQuestPhase;

	/// <summary>
	/// questPhase must index an entry of the quest's questPhases for every type except
	/// QuestCompleted; ObjectiveCompleted also reads the entry after it.
	/// </summary>
	public void ApplyPopup(string questName, QuestPopupType popupType, int questPhase)
	{
		currentQuestName = questName;
		currentPopupType = popupType;
		currentQuestPhase = questPhase;

		StartCoroutine("NewQuestPopupAnimation");
	}

	IEnumerator NewQuestPopupAnimation()
	{
		// Wait to show the new quest popup
		yield return gameTime.WaitForSeconds(.5f);

		QuestObject currentQuest = PseudoSingleton<Helpers>.instance.GetQuestObject(currentQuestName);

		// Spaces are stripped to form the translation key, so a quest named "Lost Cargo" looks up
		// "LostCargo" in QuestNames.
		questNameLabel.text = TranslationSystem.FindTerm("QuestNames", currentQuestName.Replace(" ", ""));
		questNameLabel.ApplyText();

		// Only one of the four type blocks below matches; each sets the header term plus its icon
		// or objective text.
		if(currentPopupType == QuestPopupType.QuestCompleted)
		{
			questCompletedIcon.gameObject.SetActive(true);
			popupTypeLabel.text = TranslationSystem.FindTerm("Terms", "QuestCompleted");
			popupTypeLabel.ApplyText();

			yield return gameTime.WaitForSeconds(1);
		}

		if(currentPopupType == QuestPopupType.ObjectiveFailed)
		{
			popupTypeLabel.text = TranslationSystem.FindTerm("Terms", "ObjectiveFailed");
			popupTypeLabel.ApplyText();

			questObjectiveLabel.text = TranslationSystem.FindTerm("QuestObjectives", currentQuest.questPhases[currentQuestPhase].objectiveName);
			questObjectiveLabel.ApplyText();

			objectiveFailedIcon.gameObject.SetActive(true);
			yield return gameTime.WaitForSeconds(1);
		}

		if(currentPopupType == QuestPopupType.NewQuest)
		{
			popupTypeLabel.text = TranslationSystem.FindTerm("Terms", "NewQuest");
			popupTypeLabel.ApplyText();

			yield return gameTime.WaitForSeconds(1);

			questObjectiveLabel.text = "-" + TranslationSystem.FindTerm("QuestObjectives", currentQuest.questPhases[currentQuestPhase].objectiveName);
			questObjectiveLabel.ApplyText();
		}

		// Shows the finished objective for 2.5 seconds, then switches to the next phase's
		// objective, prefixed with a dash as in NewQuest.
		if(currentPopupType == QuestPopupType.ObjectiveCompleted)
		{
			popupTypeLabel.text = TranslationSystem.FindTerm("Terms", "ObjectiveCompleted");
			popupTypeLabel.ApplyText();

			objectiveCompletedIcon.gameObject.SetActive(true);

			questObjectiveLabel.text = TranslationSystem.FindTerm("QuestObjectives", currentQuest.questPhases[currentQuestPhase].objectiveName);
			questObjectiveLabel.ApplyText();

			yield return gameTime.WaitForSeconds(2.5f);

			popupTypeLabel.text = TranslationSystem.FindTerm("Terms", "NewObjective");
			popupTypeLabel.ApplyText();

			questObjectiveLabel.text = "-" + TranslationSystem.FindTerm("QuestObjectives", currentQuest.questPhases[currentQuestPhase + 1].objectiveName);
			questObjectiveLabel.ApplyText();

			objectiveCompletedIcon.gameObject.SetActive(false);
		}

		// Time on screen before the fade: 0.5 + 1 + 2 seconds for NewQuest, and 0.5 + 2.5 + 2
		// seconds for ObjectiveCompleted.
		yield return gameTime.WaitForSeconds(2);

		
		// Scale out
		questObjectiveLabel.transform.DOScaleY(0, .3f);
		questNameLabel.transform.DOScaleY(0, .3f);
		popupTypeLabel.transform.DOScaleY(0, .3f);

		foreach(TweenPosition currentTween in tweensToBeReversed)
		{
			currentTween.PlayReverseTween();
		}

		objectiveCompletedIcon.gameObject.SetActive(false);
		objectiveFailedIcon.gameObject.SetActive(false);
		questCompletedIcon.gameObject.SetActive(false);

		// The 0.4 second wait outlasts the 0.3 second scale tweens, so the object is destroyed
		// after they finish.
		yield return gameTime.WaitForSeconds(.4f);

		// Erase popup
		Destroy(gameObject);

		yield break;
	}
}
