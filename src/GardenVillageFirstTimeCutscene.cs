/*
 * Runs the village's first-visit cutscene unless a saved key marks it disabled. Start freezes
 * every player, enters cutscene mode, stops the music, starts the skip listener, shows the
 * letterbox and overlay and places the camera at the first shot, then calls EndCutscene.
 * EndCutscene undoes that setup, hands the camera back and, half a second later, moves the Iris
 * bot beside the first living player.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class GardenVillageFirstTimeCutscene : PseudoSingleton<GardenVillageFirstTimeCutscene>
{
	public Transform cameraPos1;
	public Transform cameraPos2;
	public Transform cameraPos3;
	public Transform cameraPos4;
	public Transform cameraPos5;
	private Transform cameraPos6;
	public Transform cameraPosBlacksmith;
	public Transform cameraPosHeadquarters;

	public SpriteRenderer darkOverlay;
	public Transform letterBox;
	private int numberOfPresses;
	public GameObject[] screenTransitions;
	public bool playedCutscene;

	IEnumerator Start ()
	{
		if (ES3.KeyExists ("DisableIntroCutscene", "GardenVillageCutscene")) {
			this.gameObject.SetActive (false);
			yield break;
		}

		//disables the player and enables the cutscene mode
		for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.playerObjects.Count; i++) {
			// Clearing input axis and physics delta halts any movement already under way before
			// the cutscene flag takes over.
			PseudoSingleton<PlayersManager>.instance.playerObjects [i].myCharacter.axis = Vector3.zero;
			PseudoSingleton<PlayersManager>.instance.playerObjects [i].myCharacter.myPhysics.delta = Vector3.zero;
		}

		PlayerInfo.cutscene = true;
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode ();

		//stops the music
		PseudoSingleton<FmodMusicController>.instance.StopMusic (true);


		StartCoroutine (SkipCutsceneInput ());

		//takes off the black screen and shows the letterboxes
		for (int i = 0; i < letterBox.childCount; i++) {
			letterBox.GetChild (i).GetComponent<TweenColor> ().enabled = true;
		}

		darkOverlay.enabled = true;
		PseudoSingleton<Helpers>.instance.EnableOrDisableObjects (screenTransitions, false);

		//positions the camera and sets it to stationary
		Vector3 desiredPos = cameraPos1.position + (Vector3.forward * -15);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;


		PseudoSingleton<CameraSystem>.instance.myTransform.position = desiredPos;

		EndCutscene ();
	}

	private IEnumerator SkipCutsceneInput ()
	{
		yield return gameTime.WaitForSeconds (0.3f);
		while (true) {
			yield return null;

			if (PressedButton ()) {
				numberOfPresses++;

				// The first press shows the skip prompt and the third ends the cutscene; the count
				// is never reset.
				if (numberOfPresses >= 1) {
					PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive (true);
				} 

				if (numberOfPresses >= 3) {
					EndCutscene ();
				}
			}
		}
	}

	public void EndCutscene ()
	{
		// Stopping coroutines first ends the skip listener, and RepositionIris is started only
		// afterwards, so it isn't stopped too.
		StopAllCoroutines ();

		darkOverlay.enabled = false;
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive (false);
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller ();
		PseudoSingleton<Helpers>.instance.EnableOrDisableObjects (screenTransitions, true);

		for (int i = 0; i < letterBox.childCount; i++) {
			letterBox.GetChild (i).GetComponent<TweenColor> ().enabled = true;
		}

		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode ();

		DOTween.Kill (PseudoSingleton<CameraSystem>.instance.myTransform);
		PseudoSingleton<CameraSystem>.instance.myTransform.position = cameraPos6.position;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PlayerInfo.cutscene = false;

		StartCoroutine (RepositionIris ());
	}

	private IEnumerator RepositionIris ()
	{
		yield return gameTime.WaitForSeconds (0.5f);

		// The bot is placed 0.5 units to the right of the first living player.
		PseudoSingleton<LevelController>.instance.irisBot.transform.position = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer ().transform.position + Vector3.right * 0.5f;
	}

	public bool PressedButton ()
	{
		// Escape on the keyboard, or the skip button of the input profile for
		// TButtonNavigation.myPlayer.
		if (Input.GetKeyDown (KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (TButtonNavigation.myPlayer).SkipCutsceneButtonDown ()) {
			return true;
		}

		return false;
	}
}
