/*
 * Runs a queue of quest notifications, polled every half second while a LevelController exists.
 * Entries are handled from the front. A QuestCompleted entry first opens the quest reward popup
 * and waits for it to close; after that, once no cutscene or popup is active, any entry is shown
 * as a NewQuestPopup banner. An entry is removed only after its banner is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewQuestPopupManager : PseudoSingleton<NewQuestPopupManager> 
{
	public GameObject newQuestPopupPrefab;
	public GameObject questRewardPopup;

	public List<NewQuestPopupRowItem> questPopupRow = new List<NewQuestPopupRowItem>();

	public IEnumerator Start()
	{
		while(true)
		{
			yield return gameTime.WaitForSeconds(.5f);

			if(LevelController.instance != null)
			{
				if(questPopupRow.Count > 0)
				{
					if(questPopupRow[0].popupType == QuestPopupType.QuestCompleted)
					{
						while(PlayerInfo.cutscene || PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
						{
							yield return gameTime.IndependentWaitSeconds(.3f);
						}

						PseudoSingleton<PopupManager>.instance.AddPopup(questRewardPopup, gameObject);

						// Assumes AddPopup appended the reward popup as the last entry of
						// currentPopups.
						PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<QuestRewardPopup>().ApplyQuestReward(questPopupRow[0].questName);

						while(PlayerInfo.cutscene || PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
						{
							yield return gameTime.IndependentWaitSeconds(.3f);
						}
					}
				}

				if(PlayerInfo.cutscene == false)
				{
					if(PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
					{
						if(questPopupRow.Count > 0)
						{
							GameObject prefabInstance = Instantiate(newQuestPopupPrefab, transform);
							prefabInstance.transform.localScale = Vector3.one;
							prefabInstance.transform.localPosition = Vector3.zero;

							prefabInstance.GetComponent<NewQuestPopup>().ApplyPopup(questPopupRow[0].questName, questPopupRow[0].popupType, questPopupRow[0].questPhase);

							// Waits for the banner to destroy itself; if a popup opens meanwhile,
							// the banner is destroyed early and the entry is still dropped.
							while(prefabInstance != null)
							{
								yield return gameTime.IndependentWaitSeconds(.3f);

								if(PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
								{
									Destroy(prefabInstance);
								}
							}

							questPopupRow.RemoveAt(0);
						}
					}
				}
			}
		}
	}
}
