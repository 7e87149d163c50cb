/*
 * Plays a one-time tutorial cutscene when the player picks up the Spinner, provided the data
 * strings contain "Iris". After pickup it waits for any cutscene and popups to finish, turns the
 * museum lights on if needed, then shows three dialogue lines. Between them it pans the camera to
 * rockCamera and grindCamera, and it ends by showing the SpinnerTutorial hint.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SpinnerTutorial : MonoBehaviour
{
	public Transform rockCamera;

	public Transform grindCamera;

	public GameObject portraitPrefab;

	private IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}
		// Owning the Spinner already when this starts skips everything, so the cutscene runs only
		// when the item is picked up while this object is active.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Spinner") > 0)
		{
			yield break;
		}
		while (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Spinner") == 0)
		{
			yield return gameTime.WaitForSeconds(0.4f);
		}
		while (PlayerInfo.cutscene || PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return gameTime.WaitForSeconds(0.4f);
		}
		// Sets the music's lightson parameter and the saved flag together; the light color tween
		// is skipped for rooms that define their own light colors.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
		{
			PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("lightson", 1f);
			PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn = true;
			if (!PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 49), 2f);
			}
		}
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(0.5);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "Spinner", base.gameObject, PortraitType.RightPortrait, portraitPrefab));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// Each 1 s camera tween is followed by a 1.5 s wait, leaving half a second of rest before
		// the next dialogue box opens.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(rockCamera.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.5);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "SpinnerRocks", base.gameObject, PortraitType.RightPortrait, portraitPrefab));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(grindCamera.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.5);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "SpinnerGrind", base.gameObject, PortraitType.RightPortrait, portraitPrefab));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5);
		// Cutscene mode and the scripted camera are released before the hint is shown.
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<TutorialController>.instance.ShowTutorial("Terms", "SpinnerTutorial", 12f);
	}
}
