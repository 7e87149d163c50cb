/*
 * Shows an Iris line about lacking the "Spinner" item; something outside this class must call
 * CheckTutorial to trigger it. The line plays only if the save contains "Iris",
 * enemiesActivatingMusic is empty and the player owns no Spinner. Tutorial pans the camera to this
 * object, plays "NoSpinner" and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class IrisNoWireTutorial : MonoBehaviour 
{
	public GameObject portraitPrefab;

	/// <summary>
	/// This flag is set when Tutorial runs on non-Hard difficulty and is never reset, so later
	/// CheckTutorial calls are ignored.
	/// </summary>
	bool playingTutorial = false;

	public void CheckTutorial()
	{
		if(playingTutorial)
			return;

		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count == 0 && 
			PseudoSingleton<Helpers>.instance.PlayerHaveItem("Spinner") == 0)
			StartCoroutine("Tutorial");
	}

	IEnumerator Tutorial()
	{
		// On Hard difficulty the object disables itself before playingTutorial is set.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			gameObject.SetActive(false);
			yield break;
		}

		playingTutorial = true;

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;
		yield return gameTime.WaitForSeconds(.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 pos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// The camera target is this object's own position, moved 15 units back on z.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(transform.position + Vector3.forward * -15, .5f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(.5f);

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "NoSpinner", 
			gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle", true));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(.5f);
		// Unlike the other scenes, no tween back to pos is started before scriptedMovement is
		// cleared.
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		gameObject.SetActive(false);
	}
}
