/*
 * Opens a two-leaf boss door once player data holds both LeftMuseumDoor and RightMuseumDoor, or
 * debugDoorOpen is set, and records MuseumBossDoor so the door stays open on later loads. Start
 * restores that saved state and swaps the door references in flipped rooms. PlayerCollision checks
 * the flags and starts DoorOpeningCoroutine, which pans the camera to cameraTarget, shakes it
 * while the leaves slide apart, then pans back and releases the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MuseumBossDoorTrigger : MonoBehaviour
{

	public GameObject doorCollider;
	public Transform leftDoor;
	public Transform rightDoor;
	public Transform cameraTarget;
	public bool debugDoorOpen;
    [FMODUnity.EventRef]
    public string doorLitSound;
    [FMODUnity.EventRef]
    public string rumbleSound;
    [FMODUnity.EventRef]
    public string rumbleSoundFinish;
    public GameObject screenTransitionCollider;
	public virtual void Start ()
	{
		if (Helpers.instance.GetPlayerData ().dataStrings.Contains ("MuseumBossDoor")) {
			leftDoor.gameObject.SetActive (false);
			rightDoor.gameObject.SetActive (false);
			doorCollider.gameObject.SetActive (false);
		}
		// Swapping before any opening lets the coroutine always push leftDoor toward negative x
		// and rightDoor toward positive x.
		if (MapManager.instance.playerRoom.flip) {
			Transform temp = rightDoor;
			rightDoor = leftDoor;
			leftDoor = temp;
		}
		// The screen transition stays enabled only when both door strings are present.
		if (!Helpers.instance.GetPlayerData().dataStrings.Contains("LeftMuseumDoor") || !Helpers.instance.GetPlayerData().dataStrings.Contains("RightMuseumDoor"))
        {
			screenTransitionCollider.gameObject.SetActive(false);
        }
	}
	public virtual void PlayerCollision ()
	{
		if (Helpers.instance.GetPlayerData ().dataStrings.Contains ("MuseumBossDoor")) {
			return;
		}
		// && binds tighter than ||, so debugDoorOpen alone is enough. The flag is written before
		// the coroutine starts, so later collisions return at the check above.
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("LeftMuseumDoor") && Helpers.instance.GetPlayerData().dataStrings.Contains("RightMuseumDoor") || debugDoorOpen) {
			Helpers.instance.GetPlayerData ().dataStrings.Add ("MuseumBossDoor");
			StartCoroutine ("DoorOpeningCoroutine");
		}
	}
	public IEnumerator DoorOpeningCoroutine()
    {
		doorCollider.gameObject.SetActive(false);
		PlayersManager.instance.StopAllPlayers();

		PlayerInfo.cutscene = true;
		CameraSystem.instance.scriptedMovement = true;
		Vector3 defaultPos = CameraSystem.instance.myTransform.position;
		Vector3 cameraEndPos = cameraTarget.position;
		cameraEndPos.z = defaultPos.z;
		float distance = Vector3.Distance(defaultPos, cameraEndPos);
		// Pan time grows with distance at 16 units per second, e.g. 8 units gives 0.5 s. The same
		// duration is reused for the pan back.
		float transitionDuration = distance / 16;
		cameraEndPos = CameraSystem.instance.ClampPosition(cameraEndPos);
		CameraSystem.instance.myTransform.DOMove(cameraEndPos, transitionDuration).SetEase(Ease.InOutSine).SetUpdate<Tweener>(true);
		yield return gameTime.IndependentWaitSeconds(transitionDuration);
		CameraSystem.instance.myTransform.DOKill();
		// An endless loop of a 0.15-unit rightward nudge every 0.075 s makes the shake. It only
		// ends with the DOKill after the doors finish.
		CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position + Vector3.right * 0.15f, 0.075f).SetLoops(-1);
		AudioController.Play(rumbleSound, 1.5f, 1f);
		yield return gameTime.IndependentWaitSeconds(1);
		float doorTime = 4;
		// In a flipped room Start already swapped the door references, so the slide needs no mirroring.
		leftDoor.DOMoveX(leftDoor.position.x - 5, doorTime).SetEase(Ease.Linear).SetUpdate<Tweener>(true);
		rightDoor.DOMoveX(rightDoor.position.x + 5, doorTime).SetEase(Ease.Linear).SetUpdate<Tweener>(true);
		yield return gameTime.IndependentWaitSeconds(doorTime);
		AudioController.Stop(rumbleSound);
		AudioController.Play(rumbleSoundFinish, 0.8f, 0.4f);
		CameraSystem.instance.myTransform.DOKill();
		yield return gameTime.WaitForSeconds(1.5f);
		AudioController.Play(GlobalGameManager.instance.gameSounds.puzzleSolvedSound);
		CameraSystem.instance.myTransform.DOMove(defaultPos, transitionDuration).SetEase(Ease.OutSine).SetUpdate<Tweener>(true);
		yield return gameTime.IndependentWaitSeconds(transitionDuration);
		PlayerInfo.cutscene = false;
		CameraSystem.instance.scriptedMovement = false;
		Time.timeScale = gameTime.instance.defaultTimeScale;
	}
    /// <summary>
    /// Stops the rumble if the object is disabled while the coroutine is still playing it.
    /// </summary>
    public void OnDisable()
    {
		AudioController.Stop(rumbleSound);
    }
}
