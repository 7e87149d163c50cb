/*
 * Switches between two object sets depending on RaquelBody.escapeCutscene. During the escape in
 * CraterTowerRoom1, it waits for a player to fall below a height before moving to the explosion
 * cutscene. The move blacks out the screen, chooses the ending level from the RaquelBody carrying
 * flags and records it in the save data. It then points the map at the cutscene room and loads
 * that scene after cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EscapeCutsceneController : MonoBehaviour
{
	public void OnEnable()
	{
	}

	public void Start()
	{
		if (RaquelBody.escapeCutscene)
		{
			this.activateWhenEscaping.gameObject.SetActive(true);
			this.activateWhenNotEscaping.gameObject.SetActive(false);
			if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "CraterTowerRoom1")
			{
				base.StartCoroutine("DetectEscape");
				return;
			}
		}
		else
		{
			this.activateWhenEscaping.gameObject.SetActive(false);
			this.activateWhenNotEscaping.gameObject.SetActive(true);
		}
	}

	private IEnumerator DetectEscape()
	{
		yield return gameTime.WaitForSeconds(1.0);
		// Proceeds once no cutscene is active and either player's y drops below -57.5; both
		// players are read, so playerObjects must hold two entries.
		while (PlayerInfo.cutscene || (PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position.y >= -57.5f && PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position.y >= -57.5f))
		{
			yield return null;
		}
		if (PseudoSingleton<EscapeSequenceTimer>.instance != null)
		{
			UnityEngine.Object.Destroy(PseudoSingleton<EscapeSequenceTimer>.instance.gameObject);
		}
		PlayerInfo.cutscene = true;
		this.blackOverlay.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(2.0);
		if (RaquelBody.player1Carrying || RaquelBody.player2Carrying)
		{
			CraterTowerExplosionCutscene.myLevel = FinalCutsceneLevel.SavedRaquel;
			PseudoSingleton<GlobalGameData>.instance.currentData.lastFinalCutsceneLevel = FinalCutsceneLevel.SavedRaquel;
		}
		else
		{
			CraterTowerExplosionCutscene.myLevel = FinalCutsceneLevel.OnlyAlma;
			PseudoSingleton<GlobalGameData>.instance.currentData.lastFinalCutsceneLevel = FinalCutsceneLevel.OnlyAlma;
		}
		PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription("CraterTowerExplosionCutscene");
		PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(PseudoSingleton<MapManager>.instance.playerRoom);
		// Memory and pools are reset before LoadScene; the pool reset only runs when a pool
		// manager exists.
		PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
		if (ObjectPoolManager.instance != null)
		{
			ObjectPoolManager.instance.ResetPools();
		}
		SceneManager.LoadScene("CraterTowerExplosionCutscene");
		yield break;
	}

	public GameObject activateWhenNotEscaping;

	public GameObject activateWhenEscaping;

	public GameObject blackOverlay;
}
