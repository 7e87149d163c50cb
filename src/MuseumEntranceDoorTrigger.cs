/*
 * Museum entrance variant of the boss door with two stages stored in player data:
 * MuseumEntranceLit, set when every bulb is lit, and MuseumEntranceOpen, set when the player then
 * touches the door. EveryBulbLit records the first stage and plays a flickering light cutscene.
 * PlayerCollision records the second and reuses the inherited DoorOpeningCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MuseumEntranceDoorTrigger : MuseumBossDoorTrigger
{
	public GameObject leftLetters;
	public GameObject rightLetters;
	public GameObject leftLights;
	public GameObject rightLights;
    /// <summary>
    /// Replaces the base Start without calling it, so no flipped-room door swap or screen
    /// transition check happens here.
    /// </summary>
    public override void Start()
    {
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceOpen"))
        {
			leftDoor.gameObject.SetActive(false);
			rightDoor.gameObject.SetActive(false);
			doorCollider.gameObject.SetActive(false);
			leftLetters.gameObject.SetActive(true);
			rightLetters.gameObject.SetActive(true);
			return;
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceLit")) {
			leftLetters.gameObject.SetActive(true);
			rightLetters.gameObject.SetActive(true);
			leftLights.gameObject.SetActive(true);
			rightLights.gameObject.SetActive(true);
		}
	}
    public override void PlayerCollision()
    {
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceOpen"))
		{
			return;
		}
		// Opening also removes MuseumPinIconActivated from the player data.
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceLit") || debugDoorOpen)
        {
			Helpers.instance.GetPlayerData().dataStrings.Add("MuseumEntranceOpen");
			Helpers.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
			StartCoroutine("DoorOpeningCoroutine");
		}
	}
	public void EveryBulbLit()
    {
		// Only the first call takes effect. Later calls find the flag and do nothing.
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceLit"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Add("MuseumEntranceLit");
			StartCoroutine("DoorLitCoroutine");
		}
	}
	public IEnumerator DoorLitCoroutine()
	{
		doorCollider.gameObject.SetActive(false);
		PlayersManager.instance.StopAllPlayers();

		PlayerInfo.cutscene = true;
		// Time is frozen for this cutscene, so the tweens use SetUpdate(true) and the waits use
		// IndependentWaitSeconds. The last line sets the scale back to 1.
		Time.timeScale = 0;
		CameraSystem.instance.scriptedMovement = true;
		Vector3 defaultPos = CameraSystem.instance.myTransform.position;
		Vector3 cameraEndPos = cameraTarget.position;
		cameraEndPos.z = defaultPos.z;
		float distance = Vector3.Distance(defaultPos, cameraEndPos);
		// This pan is faster than the opening: 26 units per second, so 13 units take 0.5 s.
		float transitionDuration = distance / 26;
		cameraEndPos = CameraSystem.instance.ClampPosition(cameraEndPos);
		CameraSystem.instance.myTransform.DOMove(cameraEndPos, transitionDuration).SetEase(Ease.InOutSine).SetUpdate<Tweener>(true);
		yield return gameTime.IndependentWaitSeconds(transitionDuration);
		AudioController.Play(doorLitSound);
		// Five off/on blinks of 0.075 s each way, 0.75 s in all, ending with letters and lights
		// on.
		for (int i = 0; i < 5; i++)
        {
			leftLetters.gameObject.SetActive(false);
			rightLetters.gameObject.SetActive(false);
			leftLights.gameObject.SetActive(false);
			rightLights.gameObject.SetActive(false);
			yield return gameTime.IndependentWaitSeconds(0.075f);
			leftLetters.gameObject.SetActive(true);
			rightLetters.gameObject.SetActive(true);
			leftLights.gameObject.SetActive(true);
			rightLights.gameObject.SetActive(true);
			yield return gameTime.IndependentWaitSeconds(0.075f);
		}
		yield return gameTime.IndependentWaitSeconds(1);
		CameraSystem.instance.myTransform.DOMove(defaultPos, transitionDuration).SetEase(Ease.OutSine).SetUpdate<Tweener>(true);
		yield return gameTime.IndependentWaitSeconds(transitionDuration);
		PlayerInfo.cutscene = false;
		CameraSystem.instance.scriptedMovement = false;
		Time.timeScale = 1;
	}
}
