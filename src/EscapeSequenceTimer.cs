/*
 * Counts down a five-minute escape timer on the global canvas and pauses the count during
 * dialogue. When the time runs out outside a cutscene, it stops the players and loads the tower
 * explosion cutscene scene. A second coroutine destroys the timer once the game leaves the tower
 * area or returns to the title screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EscapeSequenceTimer : PseudoSingleton<EscapeSequenceTimer>
{
	private IEnumerator Start()
	{
        this.transform.parent = PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform;
        this.transform.SetAsFirstSibling();
		base.StartCoroutine("CheckForLevelController");
        // Static, so other code can read the time left; 300 seconds is five minutes.
        remainingSeconds = 300f;
		int minutes = 0;
		int seconds = 0;
		string minutesText = "";
		string secondsText = "";
		string hundredthsText = "";
		float hundredths;
		for (; ; )
		{
			yield return null;
			// During dialogue, or on a frame of 0.5 seconds or more, the text is blanked and no
			// time is taken off, so long hitches do not eat into the countdown.
			if (PseudoSingleton<DialogueSystem>.instance.inDialogueMode || Time.deltaTime >= 0.5f)
			{
				this.myText.text = "";
				this.myText.ApplyText(true, true, "", true);
				yield return gameTime.WaitForSeconds(0.2f);
			}
			else
			{
				remainingSeconds -= Time.deltaTime;
				// With 125.678 seconds left: minutes 2, seconds floor(5.678) = 5, hundredths
				// floor(67.8) = 67, shown as 02:05:67; negative values clamp to 0, so an expired
				// timer reads 00:00:00.
				minutes = Mathf.Clamp(Mathf.FloorToInt(remainingSeconds / 60f), 0, 9999);
				seconds = Mathf.Clamp(Mathf.FloorToInt(remainingSeconds - minutes * 60), 0, 9999);
				hundredths = Mathf.Clamp(Mathf.FloorToInt((remainingSeconds - (seconds + minutes * 60)) * 100f), 0, 99999);
				if (minutes < 10)
				{
					minutesText = "0" + minutes.ToString();
				}
				else
				{
					minutesText = minutes.ToString();
				}
				if (seconds < 10)
				{
					secondsText = "0" + seconds.ToString();
				}
				else
				{
					secondsText = seconds.ToString();
				}
				if (hundredths < 10f)
				{
					hundredthsText = "0" + hundredths.ToString();
				}
				else
				{
					hundredthsText = hundredths.ToString();
				}
				this.myText.text = minutesText + ":" + secondsText + ":" + hundredthsText;
				this.myText.ApplyText(true, true, "", true);
				// Reaching zero during a cutscene keeps the loop running until the cutscene ends.
				if (remainingSeconds <= 0f && !PlayerInfo.cutscene)
				{
					break;
				}
			}
		}
		while (PlayerInfo.cutscene)
		{
			yield return gameTime.WaitForSeconds(0.1f);
		}
		if (PseudoSingleton<LevelController>.instance != null && !PlayerInfo.cutscene)
		{
			PlayerInfo.cutscene = true;
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
			this.myText.gameObject.SetActive(false);
			this.transform.SetAsFirstSibling();
			this.myOverlay.gameObject.SetActive(true);
			CraterTowerExplosionCutscene.myLevel = FinalCutsceneLevel.OnlyVana;
			yield return gameTime.WaitForSeconds(0.4f);
			PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription("CraterTowerExplosionCutscene");
			PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(PseudoSingleton<MapManager>.instance.playerRoom);
			PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
			if (ObjectPoolManager.instance != null)
			{
				ObjectPoolManager.instance.ResetPools();
			}
			SceneManager.LoadScene("CraterTowerExplosionCutscene");
		}
		yield break;
	}

	private IEnumerator CheckForLevelController()
	{
		for (; ; )
		{
			yield return gameTime.WaitForSeconds(0.3f);
            this.transform.SetAsFirstSibling();
			// Keeps the timer while MapManager is missing or the area is CraterTower; it is
			// destroyed on the title screen or when MapManager reports another area.
			if (!(SceneManager.GetActiveScene().name == "TitleScreen"))
			{
				if (!(PseudoSingleton<MapManager>.instance != null) || !(PseudoSingleton<MapManager>.instance.areaName != "CraterTower"))
				{
					continue;
				}
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
	
    public static float remainingSeconds;
	public FText myText;
	public GameObject myOverlay;
}
