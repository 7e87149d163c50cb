/*
 * Fills a quest reward popup from a quest looked up by name, showing the localized quest title,
 * the bolts amount, and an icon, name and count for each reward item. It first hides every slot,
 * then shows and fills one slot per reward item in order. The three slot arrays are indexed
 * together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardPopup : MonoBehaviour
{
	public FText questName;

	public FText boltsRewardLabel;

	public Image[] itemSprites;

	public FText[] itemLabels;

	public FText[] countText;

	public void ApplyQuestReward(string targetQuest)
	{
		QuestObject questObject = PseudoSingleton<Helpers>.instance.GetQuestObject(targetQuest);
		// Spaces are stripped from the quest name to form the translation key, so "Lost Cat" is
		// looked up as "LostCat" under QuestNames.
		questName.text = TranslationSystem.FindTerm("QuestNames", questObject.questName.Replace(" ", string.Empty), false);
		questName.originalText = string.Empty;
		questName.ApplyText(true, true, string.Empty, true);
		boltsRewardLabel.fontID = 3;
		boltsRewardLabel.originalText = string.Empty;
		boltsRewardLabel.text = "$" + questObject.questReward.bolts;
		boltsRewardLabel.ApplyText(true, true, string.Empty, true);
		// Hiding all slots first keeps any slot past this quest's item count hidden.
		for (int i = 0; i < itemSprites.Length; i++)
		{
			itemSprites[i].gameObject.SetActive(false);
			itemLabels[i].gameObject.SetActive(false);
			countText[i].gameObject.SetActive(false);
		}
		// Reward item j fills slot j. With two items, slots 0 and 1 are shown and the rest stay
		// hidden.
		for (int j = 0; j < questObject.questReward.items.Count; j++)
		{
			Debug.Log(questObject.questReward.items[j].itemName);
			ItemObject itemObject = PseudoSingleton<Helpers>.instance.GetItemObject(questObject.questReward.items[j].itemName);
			itemSprites[j].gameObject.SetActive(true);
			itemSprites[j].sprite = itemObject.itemMenuIcon;
			itemSprites[j].SetNativeSize();
			itemLabels[j].fontID = 3;
			itemLabels[j].originalText = string.Empty;
			itemLabels[j].text = PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemObject.itemName);
			itemLabels[j].gameObject.SetActive(true);
			countText[j].fontID = 3;
			countText[j].originalText = string.Empty;
			countText[j].text = "x" + questObject.questReward.items[j].quanty;
			countText[j].gameObject.SetActive(true);
		}
	}
}
