/*
 * Runs the cogs popup. On first enable it trims and repositions the slot buttons to match the
 * maximum cog count. Start then fills the remaining buttons from the current player's buff list.
 * Later enables empty any slot whose buff is no longer in that list. The buttons call SelectedCog
 * and UpdateName to fill the shared name, description and duration texts, and
 * SelectedDestroyButton does the same for the destroy button.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CogsPopup : MonoBehaviour
{
	public List<CogButton> cogButtons;

	public FText cogName;

	public FText cogDescription;

	public FText cogDuration;

	public GameObject destroyButton;

	/// <summary>
	/// False until Start has run; OnEnable uses it to separate first-time layout from later
	/// refreshes.
	/// </summary>
	private bool alreadyStarted;

	public void Start()
	{
		// Player index 1 reads the second player's list; any other index uses the first.
		List<PlayerBuffs> list = PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs;
		if (TButtonNavigation.myPlayer == 1)
		{
			list = PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs;
		}
		// Bounded by both counts, so buffs beyond the number of buttons are not shown.
		for (int i = 0; i < list.Count && i < this.cogButtons.Count; i++)
		{
			this.cogButtons[i].ShowCog(list[i]);
		}
		this.alreadyStarted = true;
		// With no buffs there is nothing to destroy, so the destroy button is hidden.
		if (list.Count == 0)
		{
			this.destroyButton.gameObject.SetActive(false);
		}
	}

	public void OnEnable()
	{
		// Unity calls OnEnable before Start, so this trimming happens once, before Start reads
		// cogButtons.
		if (!this.alreadyStarted)
		{
			// With 4 cogs, buttons 1 and 4 are removed, and 0, 2, 3 and 5 move to x of -78 or 78
			// while keeping their height.
			if (PseudoSingleton<Helpers>.instance.GetMaxCogs() == 4)
			{
				this.cogButtons[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(-78f, this.cogButtons[0].GetComponent<RectTransform>().anchoredPosition.y);
				this.cogButtons[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(78f, this.cogButtons[2].GetComponent<RectTransform>().anchoredPosition.y);
				this.cogButtons[3].GetComponent<RectTransform>().anchoredPosition = new Vector2(-78f, this.cogButtons[3].GetComponent<RectTransform>().anchoredPosition.y);
				this.cogButtons[5].GetComponent<RectTransform>().anchoredPosition = new Vector2(78f, this.cogButtons[5].GetComponent<RectTransform>().anchoredPosition.y);
				this.cogButtons[1].gameObject.SetActive(false);
				this.cogButtons[4].gameObject.SetActive(false);
				// Removing the higher index first keeps cogButtons[1] pointing at the original
				// second button; in the other order, index 4 would hit the original sixth.
				this.cogButtons.Remove(this.cogButtons[4]);
				this.cogButtons.Remove(this.cogButtons[1]);
			}
			// With 2 cogs only buttons 3 and 5 remain, placed at (-78, 22) and (78, 22); removal
			// again runs from the highest index down.
			if (PseudoSingleton<Helpers>.instance.GetMaxCogs() == 2)
			{
				this.cogButtons[3].GetComponent<RectTransform>().anchoredPosition = new Vector2(-78f, 22f);
				this.cogButtons[5].GetComponent<RectTransform>().anchoredPosition = new Vector2(78f, 22f);
				this.cogButtons[0].gameObject.SetActive(false);
				this.cogButtons[1].gameObject.SetActive(false);
				this.cogButtons[2].gameObject.SetActive(false);
				this.cogButtons[4].gameObject.SetActive(false);
				this.cogButtons.Remove(this.cogButtons[4]);
				this.cogButtons.Remove(this.cogButtons[2]);
				this.cogButtons.Remove(this.cogButtons[1]);
				this.cogButtons.Remove(this.cogButtons[0]);
			}
		}
		if (this.alreadyStarted)
		{
			for (int i = 0; i < this.cogButtons.Count; i++)
			{
				// A slot whose buff is no longer in the current player's list is shown empty when
				// the popup opens again.
				if (TButtonNavigation.myPlayer == 0 && this.cogButtons[i].buttonActive && !PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Contains(this.cogButtons[i].currentBuff))
				{
					this.cogButtons[i].ShowCogAsInactive();
				}
				if (TButtonNavigation.myPlayer == 1 && this.cogButtons[i].buttonActive && !PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Contains(this.cogButtons[i].currentBuff))
				{
					this.cogButtons[i].ShowCogAsInactive();
				}
			}
		}
	}

	public void UpdateName(PlayerBuffs targetBuff)
	{
		this.cogName.text = TranslationSystem.FindTerm("ItemNames", PseudoSingleton<Helpers>.instance.GetCogObject(targetBuff.buffType).itemName, false);
		if (targetBuff.active)
		{
			FText fText = this.cogName;
			// Appends the translated Active or Inactive term in brackets after the cog's name.
			fText.text = fText.text + " (" + TranslationSystem.FindTerm("Terms", "Active", false) + ")";
		}
		else
		{
			FText fText2 = this.cogName;
			fText2.text = fText2.text + " (" + TranslationSystem.FindTerm("Terms", "Inactive", false) + ")";
		}
		this.cogName.originalText = string.Empty;
		this.cogName.ApplyText(true, true, string.Empty, true);
	}

	public void SelectedCog(PlayerBuffs targetBuff)
	{
		// A null buff means an empty slot: the fixed empty-slot texts are shown and the duration
		// line is hidden.
		if (targetBuff == null)
		{
			this.cogName.text = TranslationSystem.FindTerm("Terms", "EmptyCogSlot", false);
			this.cogName.originalText = string.Empty;
			this.cogName.ApplyText(true, true, string.Empty, true);
			this.cogDescription.text = TranslationSystem.FindTerm("Terms", "EmptyCogSlotDesc", false);
			this.cogDescription.originalText = string.Empty;
			this.cogDescription.ApplyText(true, true, string.Empty, true);
			this.cogDuration.gameObject.SetActive(false);
			return;
		}
		this.UpdateName(targetBuff);
		this.cogDescription.text = TranslationSystem.FindTerm("ItemDescriptions", PseudoSingleton<Helpers>.instance.GetCogObject(targetBuff.buffType).itemName, false);
		this.cogDescription.originalText = string.Empty;
		this.cogDescription.ApplyText(true, true, string.Empty, true);
		this.cogDuration.gameObject.SetActive(true);
		// The line is built from the Duration term, then the amount, then the Minutes or Uses
		// term; for example, Duration 2/3 Uses.
		this.cogDuration.text = TranslationSystem.FindTerm("Terms", "Duration", false) + " ";
		if (targetBuff.usesSeconds)
		{
			this.cogDuration.text += PseudoSingleton<Helpers>.instance.MinutesString(targetBuff.remainingSeconds);
			FText fText = this.cogDuration;
			fText.text = fText.text + " " + TranslationSystem.FindTerm("Terms", "Minutes", false);
			this.cogDuration.originalText = string.Empty;
			this.cogDuration.ApplyText(true, true, string.Empty, true);
		}
		else
		{
			FText fText2 = this.cogDuration;
			fText2.text = fText2.text + targetBuff.remainingUses.ToString() + "/" + targetBuff.totalUses.ToString();
			FText fText3 = this.cogDuration;
			fText3.text = fText3.text + " " + TranslationSystem.FindTerm("Terms", "Uses", false);
			this.cogDuration.originalText = string.Empty;
			this.cogDuration.ApplyText(true, true, string.Empty, true);
		}
	}

	public void SelectedDestroyButton()
	{
		// A single space blanks the name line.
		this.cogName.text = " ";
		this.cogName.originalText = string.Empty;
		this.cogName.ApplyText(true, true, string.Empty, true);
		this.cogDescription.text = TranslationSystem.FindTerm("Terms", "DestroyButton", false);
		this.cogDescription.originalText = string.Empty;
		this.cogDescription.ApplyText(true, true, string.Empty, true);
		this.cogDuration.gameObject.SetActive(false);
	}
}
