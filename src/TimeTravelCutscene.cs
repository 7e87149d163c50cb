/*
 * Plays a fixed cutscene timeline from a coroutine Start, then destroys its own object. It stops
 * the running music and ambiance and starts the cutscene sound and music. It then cuts the shared
 * camera between scene roots: the tower at three levels, a corpse, the lab, the elevator, the
 * crater and a second corpse. Fade objects are toggled between the cuts. The waits add up to 27.65
 * seconds of gameTime, and every step depends on the one before it, so reordering lines changes
 * what is on screen during each fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FMODUnity;

public class TimeTravelCutscene : MonoBehaviour
{
	public Transform cameraTransform;
	
	public GameObject corpseScene;

	public GameObject towerScene;

	public GameObject labWakeScene;

	public GameObject elevatorScene;

	public GameObject craterScene;

	public GameObject corpseScene2;

	public Transform meteorCamera1;

	public Transform meteorCamera2;

	public Transform meteorCamera3;

	public Transform corpseCamera;

	public Transform labWakeCamera;

	public Transform elevatorCamera;

	public Transform craterCamera;

	public Transform corpse2Camera;

	public GameObject towerFade;

	public GameObject towerLevel1;

	public GameObject towerLevel2;

	public GameObject towerLevel3;

	public GameObject fadeOut;

	public GameObject labFadeOut;
	
	public GameObject labFadeIn;

	[EventRef]
	public string cutsceneMusic;

	[EventRef]
	public string cutsceneSound;

	[EventRef]
	public string elevatorSound;

	[EventRef]
	public string rainSound;

	/// <summary>
	/// Starting as a coroutine lets Unity run the whole sequence once, when the object first
	/// becomes enabled.
	/// </summary>
	private IEnumerator Start ()
	{
		FmodMusicController.instance.StopMusic ();
		FmodMusicController.instance.StopAmbiance ();
		AudioController.Play (cutsceneSound);
		FmodMusicController.instance.PlayMusic (cutsceneMusic);
		// Shots are cut by copying a marker's position only, so the camera keeps its current
		// rotation throughout.
		cameraTransform.position = meteorCamera1.position;
		towerScene.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (1);
		// Turning the fade off and on again makes Unity run its enable handling a second time, so
		// the same object can be reused for every cut.
		towerFade.gameObject.SetActive (false);
		towerFade.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (0.6f);
		towerScene.gameObject.SetActive (false);
		cameraTransform.position = meteorCamera2.position;
		// The tower levels are swapped while the tower root is inactive, so the next activation
		// shows only the new level.
		towerLevel1.gameObject.SetActive (false);
		towerLevel2.gameObject.SetActive( true);
		towerScene.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (1);
		towerFade.gameObject.SetActive (false);
		towerFade.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (0.6f);
		towerScene.gameObject.SetActive (false);
		cameraTransform.position = corpseCamera.position;
		corpseScene.gameObject.SetActive( true);
		yield return gameTime.WaitForSeconds (1);
		towerFade.gameObject.SetActive (false);
		towerFade.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (0.6f);
		corpseScene.gameObject.SetActive (false);
		cameraTransform.position = meteorCamera3.position;
		towerLevel2.gameObject.SetActive (false);
		towerLevel3.gameObject.SetActive (true);
		towerScene.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (1);
		labFadeOut.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (0.6f);
		towerScene.gameObject.SetActive (false);
		(cameraTransform.GetChild (0).GetComponent<TweenPosition> ()).enabled = false;
		yield return gameTime.WaitForSeconds (0.75f);
		labFadeOut.gameObject.SetActive( false);
		labFadeIn.gameObject.SetActive( true);
		// Both fades are set to a duration of 1 only after their first uses, so the later fades
		// run at the new length.
		towerFade.GetComponent<TweenColor> ().duration = 1f;
		labFadeOut.GetComponent<TweenColor> ().duration = 1f;
		// Killing the camera's tweens before repositioning stops an earlier DOMove from dragging
		// the camera away from the new marker.
		cameraTransform.DOKill ();
		cameraTransform.position = labWakeCamera.position;
		// Linear drift of 3 units right over 3 seconds, while the lab shot lasts 2 + 1 seconds.
		cameraTransform.DOMove (cameraTransform.transform.position + (Vector3.right * 3f), 3f).SetEase (Ease.Linear);
		labWakeScene.gameObject.SetActive( true);
		yield return gameTime.WaitForSeconds (2);
		towerFade.gameObject.SetActive (false);
		towerFade.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (1);
		labWakeScene.gameObject.SetActive (false);
		FmodMusicController.instance.PlayAmbiance (elevatorSound);
		cameraTransform.DOKill ();
		cameraTransform.position = elevatorCamera.position;
		// This 4 second rise is cut short by the DOKill before the crater shot, which comes 3 + 1
		// + 0.75 seconds later.
		cameraTransform.DOMove (cameraTransform.transform.position + (Vector3.up * 3f), 4f).SetEase (Ease.Linear);
		elevatorScene.gameObject.SetActive( true);
		yield return gameTime.WaitForSeconds (3);
		FmodMusicController.instance.StopAmbiance ();
		labFadeOut.gameObject.SetActive( true);
		yield return gameTime.WaitForSeconds (1);
		elevatorScene.gameObject.SetActive (false);
		FmodMusicController.instance.PlayAmbiance (rainSound);
		yield return gameTime.WaitForSeconds (0.75f);
		labFadeOut.gameObject.SetActive (false);
		// labFadeIn is already active from the lab cut, so it is switched off first to make it
		// replay.
		labFadeIn.gameObject.SetActive (false);
		labFadeIn.gameObject.SetActive (true);
		cameraTransform.DOKill ();
		cameraTransform.position = craterCamera.position;
		cameraTransform.DOMove (cameraTransform.transform.position + (Vector3.down * 3f), 5f).SetEase (Ease.Linear);
		craterScene.gameObject.SetActive( true);
		yield return gameTime.WaitForSeconds (4);
		labFadeOut.gameObject.SetActive (true);
		yield return gameTime.WaitForSeconds (1);
		craterScene.gameObject.SetActive (false);
		yield return gameTime.WaitForSeconds (0.75f);
		labFadeOut.gameObject.SetActive (false);
		labFadeIn.gameObject.SetActive (false);
		labFadeIn.gameObject.SetActive (true);
		cameraTransform.DOKill ();
		cameraTransform.position = corpse2Camera.position;
		cameraTransform.DOMove (cameraTransform.transform.position + (Vector3.right * 3f), 5f).SetEase (Ease.Linear);
		corpseScene2.gameObject.SetActive( true);
		yield return gameTime.WaitForSeconds (4);
		// The final fade starts with the music stop, and the ambiance stops 1 second later; the
		// object is then destroyed after 2 more seconds.
		fadeOut.gameObject.SetActive (true);
		FmodMusicController.instance.StopMusic ();
		yield return gameTime.WaitForSeconds (1);
		FmodMusicController.instance.StopAmbiance ();
		yield return gameTime.WaitForSeconds (2);
		Destroy (gameObject);
	}
}
