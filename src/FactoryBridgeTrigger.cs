/*
 * Extends a bridge once its linked FactoryButton has been pressed by the mecha or its BulbButton
 * is active, and remembers that for each object name and room. If the flag is already saved, Start
 * snaps the bridge into place. Otherwise it hides the bridge, polls every 0.3 s, and then runs a
 * cutscene: the poles drop, the camera pans to the target, the bridge slides in with a camera
 * shake and rumble, the mecha barriers swap, and the camera pans back before the flag is saved.
 * SetBridgeOff and SetBridgeOn are the two end states.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FactoryBridgeTrigger : MonoBehaviour
{
	public BulbButton targetBulb;
	public FactoryButton targetButton;
	public Transform targetBridgePos;
	public ColoredPole[] poles;
	public Transform bridge;
	public GameObject bridgeOffMechaBarrier;
	public GameObject bridgeOnMechaBarrier;

	/// <summary>
	/// Either trigger is enough. An unassigned reference tests false, so one of the two can be left
	/// empty, and the method returns false only when neither trigger applies.
	/// </summary>
	public bool ButtonPressed()
	{
		if (targetButton && targetButton.pressedByMecha)
		{
			return true;
		}
		if (targetBulb && targetBulb.active)
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// Stops the rumble that Start loops during the slide, so disabling the object mid-cutscene
    /// does not leave it playing.
    /// </summary>
    public void OnDisable()
    {
        AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.doorRumbleSound);
    }

    private IEnumerator Start()
	{
		// The key joins "FactoryBridge", the object name and the room's scene name, so triggers
		// with the same name in different rooms are saved separately.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryBridge"+gameObject.name+PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
		{
			SetBridgeOn();
			yield break;
		}
		SetBridgeOff();
		while (!ButtonPressed())
		{
			yield return gameTime.WaitForSeconds(0.3f);
		}
		yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(0.5f);
        foreach (ColoredPole pole in poles)
        {
            pole.PoleDown(false);
        }
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// The camera position is stored here so the camera can return to it after the bridge has
		// moved.
		Vector3 position = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(targetBridgePos.position + Vector3.forward * -15f, 1.5f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(2f);
		bridge.gameObject.SetActive(true);
		bridge.transform.DOMove(targetBridgePos.position, 3f).SetEase(Ease.Linear);
		// Kills the pan tween before starting the shake, so the two moves do not compete for the
		// camera.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
		// Shakes the camera by moving it 0.15 units right every 0.075 s on an endless loop; it
		// runs for the 3 s slide until the DOKill below stops it.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.right * 0.15f, 0.075f).SetLoops(-1);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.doorRumbleSound, 1.5f, 1);
		yield return gameTime.WaitForSeconds(3f);
        AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.doorRumbleSound);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.doorRumbleSoundFinish, 0.4f, 0.4f);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
        yield return gameTime.WaitForSeconds(0.5f);
        bridgeOnMechaBarrier.gameObject.SetActive(true);
        bridgeOffMechaBarrier.gameObject.SetActive(false);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(position, 1.5f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(2f);
		// Checking first avoids adding a second copy of the flag.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryBridge" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FactoryBridge" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
		}
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
	}

	public void SetBridgeOff()
	{
		bridge.gameObject.SetActive(false);
        bridgeOnMechaBarrier.gameObject.SetActive(false);
        bridgeOffMechaBarrier.gameObject.SetActive(true);
    }

	public void SetBridgeOn()
	{
        bridge.gameObject.SetActive(true);
        bridgeOnMechaBarrier.gameObject.SetActive(true);
        bridgeOffMechaBarrier.gameObject.SetActive(false);
        // Places the bridge at its final position directly, with no tween and no cutscene, for
        // rooms loaded after the bridge was already built.
        bridge.transform.position = targetBridgePos.position;
		foreach (var pole in poles)
		{
            pole.PoleDown(false);
        }
	}
}
