/*
 * Runs a barrier door made of child bar platforms that rise to close it and lower to open it,
 * driven by buttons, bulbs, balls and energized platforms. Each enabled door joins the static
 * barrierDoorList unless it is flagged out, so the static methods can close or open every listed
 * door. Each trigger stops this door's coroutines and starts CloseDoor or OpenDoor by name.
 * closeseWhenEnergyIsGiven swaps which one the energy-type triggers start. OpenDoor can freeze
 * time and pan the camera to the door and back, and RestoreInterruptedCutscene undoes that state
 * when a new coroutine replaces one that was cut off. CloseDoor can hold off while a living player
 * stands above a y threshold.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BarrierDoor : MonoBehaviour
{
    /// <summary>
    /// Threshold that PlatformEnergized and PlatformDenergized compare currentBalls against.
    /// </summary>
    public int numberOfBallsToOpenDoor = 1;

    public Transform barsParent;

    public BoxCollider2D myCollider;

    /// <summary>
    /// Shared by every instance; created lazily in OnEnable.
    /// </summary>
    public static List<BarrierDoor> barrierDoorList;

    /// <summary>
    /// Doors with this set are skipped by CloseAllDoorsExceptThePlayerOne and take a 0.1 s pre-wait
    /// in OpenDoor.
    /// </summary>
    public bool interactedWithPlayer;

    public BoxCollider2D triggerCollider;

    public bool closeseWhenEnergyIsGiven;

    public bool dontAddToDoorList;

    /// <summary>
    /// When set, OpenDoor waits an extra 0.5 s before panning the camera.
    /// </summary>
    private bool buttonOpenedThisDoor;

    public bool doorClosed;

    private int currentBalls;

	/// <summary>
	/// Zero turns off CloseDoor's wait for players above this y.
	/// </summary>
	public float dontCloseIfPlayerPosYHigherThan;

	/// <summary>
	/// Static, so one door's pan duration is what other doors wait on during a running cutscene,
	/// and what each door reuses for its return pan.
	/// </summary>
	private static float cameraAnimationTime = 0f;

	private float cameraSpeed = 26f;

	public bool cutsceneDoor = true;

	private bool cutsceneRunning;

    public void InteractWithPlayer()
    {
        interactedWithPlayer = true;
    }

    /// <summary>
    /// Triggers call StopAllCoroutines, which can cut off OpenDoor mid-cutscene with the game
    /// frozen. This clears the cutscene flag, scripted camera and timeScale, but only if this door
    /// started the cutscene. The camera is not moved back.
    /// </summary>
    private void RestoreInterruptedCutscene()
    {
        if (!cutsceneRunning)
        {
            return;
        }
        cutsceneRunning = false;
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
    }

    public void BlockButtonActivated()
    {
        if (closeseWhenEnergyIsGiven)
        {
            StopAllCoroutines();
            StartCoroutine("CloseDoor");
            return;
        }
        StopAllCoroutines();
        StartCoroutine("OpenDoor");
    }

    public void EyeButtonHit()
    {
        if (doorClosed)
        {
            StopAllCoroutines();
            buttonOpenedThisDoor = true;
            StartCoroutine("OpenDoor");
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine("CloseDoor");
        }
    }

    /// <summary>
    /// Closing a door that was open through this path clears cutsceneDoor, so later openings skip
    /// the camera pan.
    /// </summary>
    public void BlockButtonDeactivated()
    {
        if (closeseWhenEnergyIsGiven)
        {
            StopAllCoroutines();
            StartCoroutine("OpenDoor");
            return;
        }
        if(!doorClosed)
        {
            cutsceneDoor = false;
        }
        StopAllCoroutines();
        StartCoroutine("CloseDoor");
    }

    public void RollingBallRecieved()
    {
        if (closeseWhenEnergyIsGiven)
        {
            StopAllCoroutines();
            StartCoroutine("CloseDoor");
            return;
        }
        StopAllCoroutines();
        StartCoroutine("OpenDoor");
    }

    /// <summary>
    /// A door enabled as closed reruns CloseDoor to raise its bars; an open one only disables its
    /// blocking collider.
    /// </summary>
    public void OnEnable()
    {
        if (barrierDoorList == null)
        {
            barrierDoorList = new List<BarrierDoor>();
        }
        if (triggerCollider!=null)
        {
            triggerCollider.enabled = true;
        }
        if (!dontAddToDoorList)
        {
            barrierDoorList.Add(this);
        }
        if (doorClosed)
        {
            StartCoroutine("CloseDoor");
        }
        else
        {
            myCollider.enabled = false;
        }
		myCollider.GetComponent<ElevatedGround>().ignoreHookshotAfter = 3f;
	}

    public void OnDisable()
    {
        if (!dontAddToDoorList)
        {
            barrierDoorList.Remove(this);
        }
    }

    public void EveryBulbLit()
    {
        OpenAllDoors();
    }

    public void IndependentBulbLit()
    {
        if (closeseWhenEnergyIsGiven)
        {
            StopAllCoroutines();
            StartCoroutine("CloseDoor");
            return;
        }
        StopAllCoroutines();
        buttonOpenedThisDoor = true;
        StartCoroutine("OpenDoor");
    }

    /// <summary>
    /// Doors the player has interacted with stay as they are.
    /// </summary>
    public static void CloseAllDoorsExceptThePlayerOne()
	{
		if (barrierDoorList == null)
		{
			return;
		}
		if (barrierDoorList.Count == 0)
		{
			return;
		}
		foreach (BarrierDoor barrierDoor in barrierDoorList)
		{
			if (!barrierDoor.interactedWithPlayer)
			{
				barrierDoor.StopAllCoroutines();
				barrierDoor.StartCoroutine("CloseDoor");
			}
		}
	}

	public static void CloseAllDoors()
    {
        if (barrierDoorList == null)
        {
            return;
        }
        if (barrierDoorList.Count == 0)
        {
            return;
        }
        foreach (BarrierDoor barrierDoor in barrierDoorList)
        {
            barrierDoor.StopAllCoroutines();
            barrierDoor.StartCoroutine("CloseDoor");
        }
    }

    public static void OpenAllDoors()
    {
        if (barrierDoorList == null)
        {
            return;
        }
        if (barrierDoorList.Count == 0)
        {
            return;
        }

        // Resets the shared pan time so doors opened in this batch do not wait on a duration left
        // from an earlier cutscene.
        cameraAnimationTime = 0f;

        foreach (BarrierDoor barrierDoor in barrierDoorList)
        {
            barrierDoor.StopAllCoroutines();
            barrierDoor.StartCoroutine("OpenDoor");
        }
    }

    /// <summary>
    /// With numberOfBallsToOpenDoor = 2, the first call raises the count to 1 and does nothing, and
    /// the second reaches 2 and acts. Any further calls act again.
    /// </summary>
    public void PlatformEnergized()
    {
        Debug.Log("Current balls = " + currentBalls + " | " + numberOfBallsToOpenDoor);
        currentBalls++;
        if (currentBalls >= numberOfBallsToOpenDoor)
        {
            if (closeseWhenEnergyIsGiven)
            {
                StopAllCoroutines();
                StartCoroutine("CloseDoor");
            }
            else
            {
                OpenDoorCaller();
            }
        }
    }

    public void PlatformDenergized()
    {
        // The count is clamped at 0, so extra de-energize calls cannot push it below zero and
        // delay a later opening.
        currentBalls--;
        if (currentBalls < 0)
        {
            currentBalls = 0;
        }
        if (currentBalls < numberOfBallsToOpenDoor)
        {
            if (closeseWhenEnergyIsGiven)
            {
                OpenDoorCaller();
            }
            else
            {
                CloseDoorCaller();
            }
        }
    }

    public void CloseDoorCaller()
    {
        StopAllCoroutines();
        StartCoroutine("CloseDoor");
    }

    public void OpenDoorCaller()
    {
        StopAllCoroutines();
        StartCoroutine("OpenDoor");
    }

    public IEnumerator CloseDoor()
	{
		RestoreInterruptedCutscene();
		// Polls every 0.1 s until no active, living player is above the threshold, and only then
		// raises the bars.
		if (dontCloseIfPlayerPosYHigherThan != 0)
		{
			bool playerWillGetStuck = false;
			do
            {
                playerWillGetStuck = false;
				foreach (PlayerInfo player in PseudoSingleton<PlayersManager>.instance.playerObjects)
				{
					if (player.gameObject.activeInHierarchy && player.myCharacter != null && !player.myCharacter.dead && player.transform.position.y > dontCloseIfPlayerPosYHigherThan)
					{
						playerWillGetStuck = true;
					}
				}

				if(playerWillGetStuck)
				{
					yield return gameTime.WaitForSeconds(0.1f);
				}
			}while(playerWillGetStuck);
        }

        myCollider.gameObject.SetActive(true);
        myCollider.enabled = true;
        if (triggerCollider != null)
        {
            triggerCollider.enabled = false;
        }

		// The animation plays only after 5 s in the scene or a player interaction; in the
		// BossRushHub scene it never plays. Otherwise the bars jump up at once.
		bool playAnimation = gameTime.timeSinceSceneLoad > 5f || LevelController.playerInteractedWithScene;
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
		{
			if(SceneManager.GetActiveScene().name == "BossRushHub")
			{
				playAnimation = false;
			}
		}
		bool doorWasClosed = doorClosed;
		doorClosed = true;
        for(int i = 0; i < barsParent.childCount; i++)
		{
			if(playAnimation)
			{
				if(PseudoSingleton<CameraSystem>.instance != null)
				{
					// The rising sound plays only when the door was open before, is on camera, and
					// only on every other bar (0, 2, 4...).
					if(PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(this.transform.position, 0) && i%2 == 0 && doorWasClosed == false)
					{
						AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.barrierDoorRising);
					}
				}
				barsParent.GetChild(i).GetComponent<IsometricGrandPlatform>().startGrand = true;
				barsParent.GetChild(i).GetComponent<IsometricGrandPlatform>().MovePlatformUp();
				// A 0.15 s pause between bars, so a door with six bars takes 0.9 s to rise.
				yield return gameTime.IndependentWaitSeconds(0.15f);
			}
			else
			{
				barsParent.GetChild(i).GetComponent<IsometricGrandPlatform>().startGrand = true;
				barsParent.GetChild(i).GetComponent<IsometricGrandPlatform>().MovePlatformUp(true);
			}
		}
    }

    public IEnumerator OpenDoor()
	{
		RestoreInterruptedCutscene();
		Debug.Log("Opening door");
		// The collider is disabled even when the door is already open, before the early exit
		// below.
		myCollider.gameObject.SetActive(true);
		myCollider.enabled = false;

		if (!doorClosed)
		{
			   yield break;
		}
		doorClosed = false;
		Vector3 startingCameraPos = Vector3.zero;
		bool cameraMoved = false;
		// The cutscene logic runs only after 4 s in the scene and a player interaction.
		if(gameTime.timeSinceSceneLoad > 4 && LevelController.playerInteractedWithScene == true)
		{
			// Doors that skip the pan, doors opened during another cutscene and doors the player
			// touched wait 0.1 s. During a cutscene they also wait the shared pan time.
			if(!cutsceneDoor || PlayerInfo.cutscene == true || interactedWithPlayer == true)
			{
				yield return gameTime.IndependentWaitSeconds(0.1f);
				if(PlayerInfo.cutscene == true)
				{
					yield return gameTime.IndependentWaitSeconds(cameraAnimationTime);
				}
			}
		    if(cutsceneDoor && PlayerInfo.cutscene == false)
			{
				PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
				PlayerInfo.cutscene = true;
				cutsceneRunning = true;
				PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
				PseudoSingleton<GlobalGameManager>.instance.ForceGarbageCollect(10);
			    if(buttonOpenedThisDoor)
			    {
				    yield return gameTime.IndependentWaitSeconds(0.5f);
			    }
				cameraMoved = true;
				// The game is frozen with a timeScale of 0; the camera tween uses SetUpdate(true)
				// so it still runs while frozen.
				Time.timeScale = 0;
				startingCameraPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
				
				// The camera target is the door moved 15 units back on z, clamped to the camera
				// bounds.
				Vector3 cameraPos = base.transform.position + (Vector3.forward * -15);
				cameraPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos);
				// The pan lasts distance divided by 26, so a 13-unit pan takes 0.5 s. The same
				// static value sets the return pan.
				cameraAnimationTime = Vector3.Distance(startingCameraPos, cameraPos)/cameraSpeed;
				PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos, cameraAnimationTime).SetEase(Ease.OutSine).SetUpdate(true);
	    		yield return gameTime.IndependentWaitSeconds(cameraAnimationTime);
			}
		}

		Debug.Log("Opening door 2");

		SpotlightObject spotlight = null;

		// A spotlight marks the door only when the global light alpha is above 0.8 and the scene
		// is past its load grace period.
		if(WorldLightController.globalLightColor.a > 0.8f && (gameTime.timeSinceSceneLoad > 5 || LevelController.playerInteractedWithScene == true))
		{
			spotlight = SpotlightController.ActivateSpotlight(base.transform, 2, false, true, 1);
			yield return gameTime.IndependentWaitSeconds(0.5f);
		}
		
        for(int i = 0; i < barsParent.childCount; i++)
		{
			// Bars lower one at a time with the lowering sound while the door is on camera;
			// otherwise they snap down instantly.
			if(gameTime.timeSinceSceneLoad > 5 || LevelController.playerInteractedWithScene == true)
			{
				if(PseudoSingleton<CameraSystem>.instance != null)
				{
					if(PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(this.transform.position, 0))
					{
						AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.barrierDoorLowering);
					}
				}
				barsParent.GetChild(i).GetComponent<IsometricGrandPlatform>().MovePlatformDown();
				yield return gameTime.IndependentWaitSeconds(0.15f);
			}
			else
			{
				barsParent.GetChild(i).GetComponent<IsometricGrandPlatform>().MovePlatformDown(true);
			}
		}

		if(WorldLightController.globalLightColor.a > 0.8f && (gameTime.timeSinceSceneLoad > 5 || LevelController.playerInteractedWithScene == true))
		{
			yield return gameTime.IndependentWaitSeconds(0.4f);
		}

		if(spotlight != null)
		{
			if(spotlight.gameObject != null)
			{
				spotlight.DeactivateSpotlight();
				spotlight = null;
			}
		}

			if(WorldLightController.globalLightColor.a > 0.8f && (gameTime.timeSinceSceneLoad > 5 || LevelController.playerInteractedWithScene == true))
		{
			yield return gameTime.IndependentWaitSeconds(0.4f);
		}

		if(cameraMoved)
		{
			yield return gameTime.IndependentWaitSeconds(0.4f);
			// The return pan reads the static cameraAnimationTime, which another door may have
			// changed since this pan. After it, the cutscene flags are cleared and timeScale goes
			// back to its default.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(startingCameraPos, cameraAnimationTime).SetEase(Ease.OutSine).SetUpdate(true);
			yield return gameTime.IndependentWaitSeconds(cameraAnimationTime);
	    	PlayerInfo.cutscene = false;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
			cameraMoved = false;
			cutsceneRunning = false;
		}
		doorClosed = false;
	}
}
