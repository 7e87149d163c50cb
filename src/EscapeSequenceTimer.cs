using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Counts down the escape and loads the final scene when time runs out with no cutscene active.
/// </summary>
public class EscapeSequenceTimer : PseudoSingleton<EscapeSequenceTimer>
{
	private IEnumerator Start()
	{
        // Kept first among the global canvas children so other interface elements draw over it.
        this.transform.parent = PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform;
        this.transform.SetAsFirstSibling();
		base.StartCoroutine("CheckForLevelController");
        // Static, so other code can read or change the time left; set to 300 s, i.e. 05:00:00 on
        // the display.
        remainingSeconds = 300f;
		int num = 0;
		int num2 = 0;
		string text = "";
		string text2 = "";
		string text3 = "";
		float num3;
		for (; ; )
		{
			yield return null;
			// The clock hides and stops during dialogue and on frames of 0.5 s or more, so loading
			// hitches do not eat time.
			if (PseudoSingleton<DialogueSystem>.instance.inDialogueMode || Time.deltaTime >= 0.5f)
			{
				this.myText.text = "";
				this.myText.ApplyText(true, true, "", true);
				yield return gameTime.WaitForSeconds(0.2f);
			}
			else
			{
				remainingSeconds -= Time.deltaTime;
				num = Mathf.Clamp(Mathf.FloorToInt(remainingSeconds / 60f), 0, 9999);
				num2 = Mathf.Clamp(Mathf.FloorToInt(remainingSeconds - (float)(num * 60)), 0, 9999);
				// Hundredths of a second, e.g. 125.37 s left shows as 02:05:37.
				num3 = Mathf.Clamp(Mathf.FloorToInt((remainingSeconds - (float)(num2 + num * 60)) * 100f), 0, 99999);
				if (num < 10)
				{
					text = "0" + num.ToString();
				}
				else
				{
					text = num.ToString();
				}
				if (num2 < 10)
				{
					text2 = "0" + num2.ToString();
				}
				else
				{
					text2 = num2.ToString();
				}
				if (num3 < 10f)
				{
					text3 = "0" + num3.ToString();
				}
				else
				{
					text3 = num3.ToString();
				}
				this.myText.text = text + ":" + text2 + ":" + text3;
				this.myText.ApplyText(true, true, "", true);
				// At zero the count keeps running below zero until no cutscene is active, clamped
				// to show 00:00:00.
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
			// The final scene gets the OnlyVana variant on a timeout.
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
			if (!(SceneManager.GetActiveScene().name == "TitleScreen"))
			{
				// Destroyed on the title screen or once the map area is no longer CraterTower, or
				// when no map manager exists.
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
