/*
 * Plays a one-time hint for a player who has the "Iris" flag but no gun. StartCutscene checks the
 * save-data flags and starts the Tutorial coroutine. Tutorial records its own flag, freezes
 * players in cutscene mode and shows one dialogue line. It then pans the camera to cameraPos and
 * back, ends cutscene mode and deactivates this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisGardenVillageNoBlasterTutorial : MonoBehaviour
{
	public GameObject portraitPrefab;
	public GameObject trigger;
	public Transform cameraPos;

	public void StartCutscene()
	{
		// The flag is added at the very start of Tutorial, so any later call returns here even if
		// the cutscene never finished.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisGardenVillageNoBlasterTutorial"))
		{
			return;
		}

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			if (!PseudoSingleton<Helpers>.instance.PlayerHaveGun())
			{
				StartCoroutine("Tutorial");
			}
		}
	}

	IEnumerator Tutorial()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisGardenVillageNoBlasterTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

		Time.timeScale = 1;

		yield return gameTime.WaitForSeconds(0.5f);

		//Abrir dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		//Mostra dialogo
		yield return StartCoroutine(
			PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "BlasterGarden", gameObject,
				PortraitType.RightPortrait, portraitPrefab, "Idle", true)); 

		//Fecha dialogue box
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 oldPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

		// The 2-second tween plus the 3-second wait leaves the camera resting at cameraPos for
		// about 1 second before it heads back. Its z sits at -15 relative to cameraPos.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 2).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(3);

		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldPos + Vector3.forward * -15, 1.5f).SetEase(Ease.InOutQuad);

		yield return gameTime.WaitForSeconds(1.5f);

		//Sai do modo cutscene
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		gameObject.SetActive(false);
	}
}
