/*
 * Plays the death sequence as a coroutine from Start. Outside game type 0 without perma-death, it
 * shows the death counter ticking up and then closes. Before FinishedFirstPart is set, it waits
 * and closes. Otherwise it types a death quote chosen by room and may add the player's remaining
 * time. It then either shows two buttons or closes, as decided by ButtonsShallAppear, which is
 * checked several times. ReturnToVillage points the saved terminal at the village before closing,
 * and ReturnToLastTerminal just closes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class DeathPopup : MonoBehaviour
{
	public FText deathQuote;

	public GameObject button1;

	public GameObject button2;

	public IEnumerator Start()
	{
		// Both buttons stay hidden until the end of the sequence, and only the branch that passes
		// ButtonsShallAppear shows them again.
		button1.gameObject.SetActive(value: false);
		button2.gameObject.SetActive(value: false);
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != 0 && !PseudoSingleton<Helpers>.instance.GetPlayerData().permaDeath)
		{
			deathQuote.fontID = 3;
			deathQuote.timeBetweenChars = 0.03f;
			deathQuote.originalText = "";
			// The count shown first is the one before this death, e.g. totalDeaths 5 reads
			// "Deaths: 4"; the second text then shows 5, so the number visibly ticks up.
			deathQuote.text = TranslationSystem.FindTerm("Terms", "Deaths", false) + ": " + (PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths - 1);
			string previousText = deathQuote.text;
			deathQuote.ApplyText(true, true, "", true);
			yield return gameTime.IndependentWaitSeconds(1.0);
			deathQuote.originalText = "";
			deathQuote.text = TranslationSystem.FindTerm("Terms", "Deaths", false) + ": " + PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths;
			deathQuote.ApplyText(true, false, previousText, true);
			yield return gameTime.IndependentWaitSeconds(1.6f);
			PseudoSingleton<PopupManager>.instance.ClosePopup();
			yield break;
		}
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
		{
			yield return gameTime.IndependentWaitSeconds(1.5);
			PseudoSingleton<PopupManager>.instance.ClosePopup();
			yield break;
		}
		if (!ButtonsShallAppear())
		{
			// Without buttons, the camera pans up 1.5 units and the quote drops 2 units; SetUpdate
			// with independent update makes the tween ignore Time.timeScale.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.up * 1.5f, 1f).SetEase(Ease.InOutSine).SetUpdate(isIndependentUpdate: true);
			yield return gameTime.IndependentWaitSeconds(1.0);
			deathQuote.transform.position -= Vector3.up * 2f;
		}
		deathQuote.timeBetweenChars = 0.05f;
		if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FinalBossRoom")
		{
			deathQuote.text = TranslationSystem.FindTerm("DeathQuotes", "Raquel", false);
		}
		else if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FinalBoss2Room")
		{
			// Integer Random.Range excludes the upper bound, so this picks FinalBoss1 to
			// FinalBoss3, and the branch below picks Normal1 to Normal5.
			deathQuote.text = TranslationSystem.FindTerm("DeathQuotes", "FinalBoss" + Random.Range(1, 4), false);
		}
		else
		{
			deathQuote.text = TranslationSystem.FindTerm("DeathQuotes", "Normal" + Random.Range(1, 6), false);
		}
		deathQuote.ApplyText(true, true, "", true);
		yield return gameTime.IndependentWaitSeconds(1.5);
		// The player's time string is appended only when time of day passes, the area is not
		// CraterTower and time assist is off.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses && PseudoSingleton<MapManager>.instance.playerRoom.areaName != "CraterTower" && !PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist)
		{
			string text = deathQuote.text;
			deathQuote.text += "\n";
			deathQuote.text += PseudoSingleton<Helpers>.instance.GetNPCTimeString("player");
			deathQuote.ApplyText(true, false, text, true);
			yield return gameTime.IndependentWaitSeconds(1.5);
		}
		if (ButtonsShallAppear())
		{
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.up * 3.5f, 0.5f).SetEase(Ease.InOutSine).SetUpdate(isIndependentUpdate: true);
		}
		yield return gameTime.IndependentWaitSeconds(0.5);
		if (ButtonsShallAppear())
		{
			button1.gameObject.SetActive(value: true);
			button2.gameObject.SetActive(value: true);
			yield return gameTime.IndependentWaitSeconds(0.75);
			// Button1 is selected only when no active object is selected, so a selection made
			// during the wait is kept.
			if (PseudoSingleton<TEventSystem>.instance.selectedObject == null || !PseudoSingleton<TEventSystem>.instance.selectedObject.gameObject.activeInHierarchy)
			{
				PseudoSingleton<TEventSystem>.instance.SelectObject(button1);
			}
		}
		else
		{
			yield return gameTime.IndependentWaitSeconds(1.0);
			PseudoSingleton<PopupManager>.instance.ClosePopup();
		}
	}

	public bool ButtonsShallAppear()
	{
		// Buttons need game type 0, FinishedFirstPart and a saved last terminal outside
		// GardenVillage, the scene that ReturnToVillage would send the player to anyway.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != 0)
		{
			return false;
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData != null && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart") && PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData.sceneName != "GardenVillage")
		{
			return true;
		}
		return false;
	}

	public void ReturnToLastTerminal()
	{
		// Closing leaves the slot's existing lastTerminalData unchanged.
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}

	public void ReturnToVillage()
	{
		// Overwrites the loaded slot's last terminal with the Garden village entry before closing.
		LastTerminalData lastTerminalData = new LastTerminalData();
		lastTerminalData.areaName = "Garden";
		lastTerminalData.sceneName = "GardenVillage";
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = lastTerminalData;
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}
}
