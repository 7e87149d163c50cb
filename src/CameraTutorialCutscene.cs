/*
 * Plays a one-time camera tour when an object on layer 10 collides with this object. The collider
 * is turned off on first contact. The coroutine quits if needIris is set and "Iris" is absent from
 * player data, or if this object's key is already stored. Otherwise it stores the key, enters
 * cutscene mode, pans to each target and back, and exits.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CameraTutorialCutscene : MonoBehaviour
{
	public Transform[] cameraTargetPos;

	public bool needIris = true;

	public float movementDuration = 1.5f;

	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.layer == 10)
		{
			// Turned off before the checks, so a skipped cutscene still never fires again from
			// this object.
			base.GetComponent<BoxCollider2D>().enabled = false;
			StartCoroutine("CutsceneCoroutine");
		}
	}

	private IEnumerator CutsceneCoroutine()
	{
		if (needIris && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}
		// The key joins object name and room scene name, so same-named objects in different rooms
		// each play once.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CameraTutorialCutscene" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
		{
			yield break;
		}
		Register();
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(0.5);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		foreach (Transform target in cameraTargetPos)
		{
			// Each stop takes movementDuration to pan plus one second held; with two targets and
			// 1.5 seconds, the tour lasts 2 × 2.5 + 1.5 = 6.5 seconds after the half-second
			// lead-in.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(target.position + Vector3.forward * -15f, movementDuration).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(movementDuration);
			yield return gameTime.WaitForSeconds(1.0);
		}
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalPos, movementDuration).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(movementDuration);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
	}

	public void Register()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CameraTutorialCutscene" + base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
	}
}
