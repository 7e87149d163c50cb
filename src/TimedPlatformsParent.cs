/*
 * Activates a group of child platforms. Several trigger messages all lead to ActivatePlatforms,
 * whose coroutine activates each child TimedPlatform 0.1 seconds apart. It can also pan the camera
 * there and back with Time.timeScale set to zero. Permanent groups are saved in player data under
 * "PermanentPlatform" plus the object's name plus the scene name, and Start replays a saved group
 * without a cutscene when the scene loads.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class TimedPlatformsParent : MonoBehaviour
{
	public bool permanentPlatforms;

	public bool playCutscene;

	public bool playCutsceneEveryTime;

	public GameObject[] objectsToDeactiveIfPermanentPlatforms;

	private bool playingCutscene;

	public void Start ()
	{
		if (permanentPlatforms && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("PermanentPlatform" + gameObject.name + MapManager.instance.playerRoom.sceneName))
		{
			// A saved group shows up already built: each child's TweenScale is stopped, and the
			// listed objects are deactivated before the platforms come on.
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).GetComponent<TweenScale>() != null)
				{
					transform.GetChild(i).GetComponent<TweenScale>().enabled = false;
				}
			}
			Helpers.ObjectManager(objectsToDeactiveIfPermanentPlatforms, false);
			playCutscene = false;
			playCutsceneEveryTime = false;
			ActivatePlatforms();
		}
	}

	public void EyeButtonHit ()
	{
		ActivatePlatforms();
	}

	public void IndependentBulbLit ()
	{
		ActivatePlatforms();
	}

	public void PlatformEnergized ()
	{
		ActivatePlatforms();
	}

	public void RollingBallRecieved ()
	{
		ActivatePlatforms();
	}

	public void EveryBulbLit ()
	{
		ActivatePlatforms();
	}

	public void ActivatePlatforms ()
	{
		// Activations in the first 3 seconds after load clear playCutscene, and the value stays
		// cleared. A trigger at 2 seconds therefore also removes the cutscene from later
		// activations, unless playCutsceneEveryTime sets it again.
		if (gameTime.timeSinceSceneLoad < 3f)
		{
			playCutscene = false;
		}
		else if (playCutsceneEveryTime)
		{
			playCutscene = true;
		}
		// Only an activation that is playing its cutscene blocks new calls; activations without a
		// cutscene may overlap.
		if (playingCutscene)
		{
			return;
		}
		StartCoroutine("ActivatePlatformsCoroutine");
	}
	
	private IEnumerator ActivatePlatformsCoroutine ()
	{
		// Kept so the camera can return here after the platforms have appeared.
		Vector3 originalCameraPosition = CameraSystem.instance.myTransform.position;
		Vector3 newCameraPosition = transform.position;
		if (permanentPlatforms && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("PermanentPlatform" + gameObject.name + MapManager.instance.playerRoom.sceneName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("PermanentPlatform" + gameObject.name + MapManager.instance.playerRoom.sceneName);
		}
		if (playCutscene)
		{
			yield return gameTime.IndependentWaitSeconds(0.1f);
			playingCutscene = true;
			PlayersManager.instance.StopAllPlayers();
			PlayerInfo.cutscene = true;
			// With time frozen, the coroutine relies on IndependentWaitSeconds and DOTween's
			// SetUpdate(true) to keep advancing.
			Time.timeScale = 0;
			yield return gameTime.IndependentWaitSeconds(0.1f);
			CameraSystem.instance.scriptedMovement = true;
			// The camera sits at depth -15, and ClampPosition limits the target before the 0.4
			// second pan.
			newCameraPosition.z = -15;
			newCameraPosition = CameraSystem.instance.ClampPosition(newCameraPosition);
			CameraSystem.instance.myTransform.DOMove(newCameraPosition, 0.4f).SetEase(Ease.OutSine).SetUpdate(true);
			yield return gameTime.IndependentWaitSeconds(0.4f);
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			// Every child must carry a TimedPlatform. The 0.1 second stagger means five children
			// take 0.5 seconds to appear.
			transform.GetChild(i).GetComponent<TimedPlatform>().ActivatePlatform(permanentPlatforms);
			yield return gameTime.IndependentWaitSeconds(0.1f);
		}
		if (playCutscene)
		{
			yield return gameTime.IndependentWaitSeconds(1);
			newCameraPosition = originalCameraPosition;
			newCameraPosition.z = -15;
			newCameraPosition = CameraSystem.instance.ClampPosition(newCameraPosition);
			CameraSystem.instance.myTransform.DOMove(newCameraPosition, 0.4f).SetEase(Ease.OutSine).SetUpdate(true);
			yield return gameTime.IndependentWaitSeconds(0.4f);
			CameraSystem.instance.scriptedMovement = false;
			PlayerInfo.cutscene = false;
			playingCutscene = false;
			// Clearing playCutscene makes the cutscene play once, unless playCutsceneEveryTime
			// sets it again on the next activation.
			playCutscene = false;
			Time.timeScale = 1;
		}
	}
}
