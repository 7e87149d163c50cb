/*
 * Shows a one-time dialogue the first time the museum lights go from on to off. Start first exits
 * if "Iris" is missing or the tutorial was already seen. It then polls every 0.3 s until the
 * lights are on, then checks each frame until they turn off. After recording the tutorial flag, it
 * locks the players, pans the camera to cameraPos and shows the dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MuseumLightTutorial : MonoBehaviour
{
	public Transform cameraPos;
	public GameObject portraitPrefab;
	
	private IEnumerator Start()
	{
		
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumLightTutorial"))
		{
			yield break;
		}
		
		while (!PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
		{
			yield return gameTime.WaitForSeconds(0.3f);
		}

		// Only the on-to-off change triggers the scene; lights that start off must come on first.
		while (PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
		{
			yield return null;
		}


		// Added before any yield, so the dialogue is not replayed even if the scene is cut short.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumLightTutorial");
		
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(0.5f);
		
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Goes to cameraPos 15 units back on z over 0.6 s; the 1 s wait lets it settle before the
		// dialogue.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 0.6f).SetEase(Ease.InOutSine);
        
		yield return gameTime.WaitForSeconds(1f);
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "MuseumLight", gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle"));
            
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		
		
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
	}
}
