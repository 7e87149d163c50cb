/*
 * Plays a one-shot flashback montage from a coroutine Start: it silences music and ambiance, plays
 * the cutscene sound, then cuts between garden, tower, highways and hand-holding scenes by moving
 * cameraTransform onto anchor transforms and toggling scene objects. Afterwards it destroys itself
 * and restarts room ambiance.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;

public class MiniFlashbackController : MonoBehaviour
{
	public Transform cameraTransform;

	public GameObject gardenScene;

	public GameObject corpseScene;

	public GameObject towerScene;

	public GameObject highwaysScene;

	public Transform gardenCamera;

	public Transform meteorCamera1;

	public Transform highwaysCamera1;

	public Transform meteorCamera2;

	public Transform corpseCamera;

	public Transform highwaysCamera2;

	public Transform meteorCamera3;

	public GameObject towerFade;

	public GameObject towerLevel1;

	public GameObject towerLevel2;

	public GameObject towerLevel3;

	public GameObject fadeOut;

	[EventRef] public string cutsceneSound;

	public GameObject handHoldingScene;

	private IEnumerator Start()
	{
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
		AudioController.Play(cutsceneSound, 1f, 1f);
		cameraTransform.position = gardenCamera.position;
		gardenScene.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.0);
		// Turning towerFade off then on reactivates it for each cut, and the scene swap follows
		// 0.3 s later.
		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.3f);
		gardenScene.gameObject.SetActive(false);
		cameraTransform.position = meteorCamera1.position;
		towerScene.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.5);
		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.3f);
		towerScene.gameObject.SetActive(false);
		cameraTransform.position = highwaysCamera1.position;
		highwaysScene.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.1f);
		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.3f);
		highwaysScene.gameObject.SetActive(false);
		cameraTransform.position = meteorCamera2.position;
		// Each return to the tower advances it one level: 1 to 2 here, 2 to 3 on the next visit.
		towerLevel1.gameObject.SetActive(false);
		towerLevel2.gameObject.SetActive(true);
		towerScene.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.5);
		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.3f);
		towerScene.gameObject.SetActive(false);
		cameraTransform.position = highwaysCamera2.position;
		highwaysScene.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.0);
		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.3f);
		highwaysScene.gameObject.SetActive(false);
		cameraTransform.position = meteorCamera3.position;
		towerLevel2.gameObject.SetActive(false);
		towerLevel3.gameObject.SetActive(true);
		towerScene.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.75);
		towerFade.gameObject.SetActive(false);
		towerFade.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.3f);
		towerScene.gameObject.SetActive(false);
		// The montage camera object is switched off as the hand-holding scene is shown.
		cameraTransform.gameObject.SetActive(false);
		handHoldingScene.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.4f);
		fadeOut.gameObject.SetActive(true);
		// The waits add up to about 10.05 seconds from start to destruction.
		yield return gameTime.WaitForSeconds(2.0);
		// Destroy takes effect at the end of the frame, so PlayRoomAmbiance on the next line still
		// runs.
		Object.Destroy(gameObject);
		PseudoSingleton<FmodMusicController>.instance.PlayRoomAmbiance();
	}
}
