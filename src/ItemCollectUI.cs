/*
 * Shows collected-item notices and moves the notice panel to make room for buff icons. A loop that
 * runs every half second sets the panel's anchored height from whether any p2Buffs icon is active.
 * CollectItem fills the first hidden child text with a translated name and count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemCollectUI : PseudoSingleton<ItemCollectUI>
{
	public GameObject[] p2Buffs;

	public void OnEnable()
	{
		StartCoroutine("CheckPosition");
	}

	private IEnumerator CheckPosition()
	{
		while (true)
		{
			yield return gameTime.IndependentWaitSeconds(0.5);
			bool anyBuffShown = false;
			foreach (GameObject buffIcon in p2Buffs)
			{
				if (buffIcon.activeInHierarchy)
				{
					anyBuffShown = true;
				}
			}
			if (anyBuffShown)
			{
				GetComponent<RectTransform>().anchoredPosition = Vector3.up * 103f;
			}
			else
			{
				GetComponent<RectTransform>().anchoredPosition = Vector3.up * 24f;
			}
		}
	}

	public void CollectItem(string itemName, int quanty)
	{
		// Uses the first inactive child as a free slot; if every child is already active, the
		// pickup is not shown.
		for (int i = 0; i < transform.childCount; i++)
		{
			if (!transform.GetChild(i).gameObject.activeInHierarchy)
			{
				if (!PseudoSingleton<Helpers>.instance.UsingAsianLanguage())
				{
					transform.GetChild(i).GetComponent<FText>().dontUseRegularFont = true;
					transform.GetChild(i).GetComponent<FText>().keepSizeLarge = true;
					transform.GetChild(i).GetComponent<FText>().fontID = 3;
				}
				else
				{
					transform.GetChild(i).GetComponent<FText>().dontUseRegularFont = false;
					transform.GetChild(i).GetComponent<FText>().keepSizeLarge = false;
					transform.GetChild(i).GetComponent<FText>().fontID = 0;
				}
				transform.GetChild(i).GetComponent<FText>().text = TranslationSystem.FindTerm("ItemNames", itemName, upper: false) + " x" + quanty;
				transform.GetChild(i).GetComponent<FText>().originalText = "";
				transform.GetChild(i).gameObject.SetActive(value: true);
				// Turning the grid off and on again forces it to lay out the newly shown child.
				GetComponent<GridLayoutGroup>().enabled = false;
				GetComponent<GridLayoutGroup>().enabled = true;
				break;
			}
		}
	}
}
