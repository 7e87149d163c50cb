/*
 * Builds a text block for the loaded save slot with one line each for difficulty, NG Plus or NG
 * Extra mode when set, and play time. The work runs in a coroutine started on enable that waits
 * one frame, then reads the slot given by GlobalGameData.loadedSlot and applies the finished text.
 */
using System.Collections;
using UnityEngine;

public class PausePopupGameInfo : MonoBehaviour
{
	private FText descriptionText;

	public void OnEnable()
	{
		// The string names this class's private coroutine, which is itself called StartCoroutine;
		// it is unrelated to MonoBehaviour's method of that name.
		StartCoroutine("StartCoroutine");
	}

	private IEnumerator StartCoroutine()
	{
		yield return null;
		int loadedSlot = GlobalGameData.instance.loadedSlot;
		descriptionText = GetComponent<FText>();
		descriptionText.text = TranslationSystem.FindTerm("Terms", "Difficulty") + " ";
		// Medium is shown with the "Medium2" term; other difficulties use their enum name as the
		// term key.
		if (GlobalGameData.instance.currentData.playerDataSlots[loadedSlot].difficulty == Difficulty.Medium)
		{
			descriptionText.text += TranslationSystem.FindTerm("Terms", "Medium2");
			descriptionText.text += "\n";
		}
		else
		{
			descriptionText.text += TranslationSystem.FindTerm("Terms", GlobalGameData.instance.currentData.playerDataSlots[loadedSlot].difficulty.ToString());
			descriptionText.text += "\n";
		}
		if (GlobalGameData.instance.currentData.playerDataSlots[loadedSlot].gameMode == GameMode.NGExtra)
		{
			descriptionText.text += TranslationSystem.FindTerm("Terms", GameMode.NGExtra.ToString());
			descriptionText.text += "\n";
		}
		if (GlobalGameData.instance.currentData.playerDataSlots[loadedSlot].gameMode == GameMode.NGPlus)
		{
			descriptionText.text += TranslationSystem.FindTerm("Terms", GameMode.NGPlus.ToString());
			descriptionText.text += "\n";
		}
		descriptionText.text += TranslationSystem.FindTerm("Terms", "PlayTime") + " ";
		GameplayTime game = GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].currentGameplayTime;
		// Hours and minutes go through NumberWithZero with its default, while seconds are given an
		// extra argument of 3.
		descriptionText.text += Helpers.instance.NumberWithZero(game.hours) + "h " + Helpers.instance.NumberWithZero(game.minutes) + "m " + Helpers.instance.NumberWithZero(game.seconds, 3) + "s";
		descriptionText.originalText = "";
		descriptionText.ApplyText();
	}
}
