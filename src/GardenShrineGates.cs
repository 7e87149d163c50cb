/*
 * Opens a pair of shrine gates once every torch in the array is lit. Start waits briefly, then
 * polls TorchesLit every half second and runs OpenGates once before stopping. If the torches are
 * found lit within two seconds of the scene loading, the gates are simply hidden; otherwise a
 * cutscene shakes the camera, pushes players and dogs off the gate floor, slides the gates apart
 * and then gives control back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GardenShrineGates : MonoBehaviour 
{
	public Torch[] torches;
	public Transform leftGate;
	public Transform rightGate;
	public float leftGateFinalPos;
	public float rightGateFinalPos;
	public BoxCollider2D gateGround;

	[FMODUnity.EventRef]
	public string rumbleSound;

	[FMODUnity.EventRef]
	public string rumbleSoundFinish;

	public GameObject[] gateLights;


	IEnumerator Start ()
	{
		yield return gameTime.WaitForSeconds (0.1f);
		while (true) {
			if (TorchesLit ()) {
				yield return StartCoroutine (OpenGates ());
				break;
			}

			yield return gameTime.WaitForSeconds (0.5f);
		}
	}

	public void OnDisable ()
	{
		AudioController.Stop (rumbleSound);
	}

	/// <summary>
	/// An empty torch array counts as lit, so the gates open on the first check.
	/// </summary>
	public bool TorchesLit ()
	{
		foreach (Torch torch in torches) {
			if (!torch.lit)
				return false;
		}

		return true;
	}

	IEnumerator OpenGates ()
	{
		bool cutsceneShown = false;
		// A lit state found within two seconds of loading skips the animation and just removes the
		// gates and their floor collider.
		if (gameTime.timeSinceSceneLoad < 2) {
			cutsceneShown = true;
		}

		if (cutsceneShown) {
			leftGate.gameObject.SetActive (false);
			rightGate.gameObject.SetActive (false);
			gateGround.enabled = false;
		} else {
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers (false);
			PlayerInfo.cutscene = true;
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects (gateLights, true);
			yield return gameTime.WaitForSeconds (1f);

			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

			Vector3 desiredPos = transform.position + (Vector3.forward * -15);
			desiredPos = PseudoSingleton<CameraSystem>.instance.ClampPosition (desiredPos);

			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (desiredPos, 0.5f).SetEase (Ease.OutSine).SetUpdate (true);
		
			yield return gameTime.WaitForSeconds (0.5f);

			// The approach tween is killed before the shake starts so the two moves don't fight
			// over the camera.
			DOTween.Kill (PseudoSingleton<CameraSystem>.instance.myTransform);

			// An endless 0.075 s nudge of 0.15 units to the right, restarting each loop, shakes
			// the camera until the Kill after the gates stop.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove (PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.right * 0.15f, 0.075f).SetLoops (-1);

			AudioController.Play (rumbleSound, 1.5f);

			yield return gameTime.WaitForSeconds (1);


			for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.playerObjects.Count; i++) {
				// Anyone on the gate floor slides over one second to its nearer edge: with the
				// floor at x 10 and width 4, a player at x 9 goes to 8 and one at x 11 to 12.
				if (gateGround.OverlapPoint (PseudoSingleton<PlayersManager>.instance.playerObjects [i].transform.position)) {
					if (PseudoSingleton<PlayersManager>.instance.playerObjects [i].transform.position.x < gateGround.transform.position.x) {
						PseudoSingleton<PlayersManager>.instance.playerObjects [i].transform.DOMoveX (gateGround.transform.position.x - (gateGround.size.x * 0.5f), 1);
					} else {
						PseudoSingleton<PlayersManager>.instance.playerObjects [i].transform.DOMoveX (gateGround.transform.position.x + (gateGround.size.x * 0.5f), 1);
					}
				}
			}

			if (PseudoSingleton<LevelController>.instance.currentDogs != null) {
				for (int i = 0; i < PseudoSingleton<LevelController>.instance.currentDogs.Count; i++) {
					if (gateGround.OverlapPoint (PseudoSingleton<LevelController>.instance.currentDogs [i].transform.position)) {
						if (PseudoSingleton<LevelController>.instance.currentDogs [i].transform.position.x < gateGround.transform.position.x) {
							PseudoSingleton<LevelController>.instance.currentDogs [i].transform.DOMoveX (gateGround.transform.position.x - (gateGround.size.x * 0.5f), 1);
						} else {
							PseudoSingleton<LevelController>.instance.currentDogs [i].transform.DOMoveX (gateGround.transform.position.x + (gateGround.size.x * 0.5f), 1);
						}
					}
				}
			}

			leftGate.DOLocalMoveX (leftGateFinalPos, 6).SetEase (Ease.Linear);
			rightGate.DOLocalMoveX (rightGateFinalPos, 6).SetEase (Ease.Linear);

			yield return gameTime.WaitForSeconds (6);

			AudioController.Stop (rumbleSound);
			AudioController.Play (rumbleSoundFinish, 0.8f, 0.4f);


			DOTween.Kill (PseudoSingleton<CameraSystem>.instance.myTransform);

			yield return gameTime.WaitForSeconds (1.5f);

			AudioController.Play (PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound);

			// The floor stays solid through the whole animation and is switched off only here,
			// after the gates have opened.
			gateGround.enabled = false;

			PlayerInfo.cutscene = false;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		}
	}
}
