using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class NewTerminalPopup : MonoBehaviour 
{
	public GameObject worldMapPrefab;
	public GameObject worldMapScreen;

	IEnumerator Start()
	{
		// A fresh world map copy is built inside this popup for the unlock animation.
		GameObject worldMapInstance = Instantiate(worldMapPrefab, worldMapScreen.transform);
		worldMapInstance.transform.localPosition = Vector3.zero;

		// Fill up the terminal-related circles and activate only on the circles fulfilled
		worldMapInstance.GetComponent<WorldMapScreenController>().ActivateCurrentTerminals();

		// Current terminals are shown first, then after 1.5 s the new one is revealed, and the
		// popup closes 2 s after that.
		yield return gameTime.IndependentWaitSeconds(1.5f);

		worldMapInstance.GetComponent<WorldMapScreenController>().ActivateNewTerminal();

		yield return gameTime.IndependentWaitSeconds(2);

		// Erasing the archive popup and allow selection again
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}
}
