/*
 * Opens a pair of gates once, as a cutscene whose result is kept in the player's save data. The
 * door's name is added to the save's dataStrings when the cutscene starts, and AlreadySaved checks
 * for it on Start and before each opening. The coroutine moves and shakes the camera while the
 * gates slide apart, then restores control and swaps the closed objects for the open ones.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class AquariumMainDoor : MonoBehaviour
{
    /// <summary>
    /// Key written to and looked up in dataStrings, so each door instance needs its own value.
    /// </summary>
    public string doorName = "AquariumMainDoor";
    public Transform cameraPos;
    public Transform leftGate;
    public Transform rightGate;
    public GameObject doorOpenObjects;
    public GameObject doorClosedObjects;
    [EventRef]
    public string rumbleSound;
    [EventRef]
    public string rumbleSoundFinish;

    private void Start()
    {
        if (AlreadySaved())
        {
            PositionObjectsCorrectly();
        }
    }
    public void IndependentBulbLit()
    {
        if (AlreadySaved())
        {
            return;
        }
        // SaveStatus runs before the coroutine's first yield, so a second call during the cutscene
        // already finds the key and returns.
        StartCoroutine("OpenGateCoroutine");
    }

    public void OnDisable()
    {
        AudioController.Stop(rumbleSound);
    }

    IEnumerator OpenGateCoroutine()
    {
        SaveStatus();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The camera target is cameraPos offset 15 units along negative Z, then clamped by the
        // camera system.
        Vector3 targetPos = cameraPos.position + Vector3.forward * -15;
        targetPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(targetPos);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(targetPos, 0.5f).SetEase(Ease.InOutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(0.5f);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
        // After the approach tween is killed, this repeating 0.15-unit move shakes the camera
        // until the second DOKill.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.right * 0.15f, 0.075f).SetLoops(-1);
        AudioController.Play(rumbleSound);
        yield return gameTime.WaitForSeconds(1);
        // Each gate slides 4.5 units outward over 4 seconds, which the next wait matches.
        leftGate.DOLocalMoveX(leftGate.transform.localPosition.x - 4.5f, 4).SetEase(Ease.Linear);
        rightGate.DOLocalMoveX(rightGate.transform.localPosition.x + 4.5f, 4).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(4);
        AudioController.Stop(rumbleSound);
        AudioController.Play(rumbleSoundFinish);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOKill(); 
        yield return gameTime.WaitForSeconds(1.5f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound);
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        PositionObjectsCorrectly();
    }

    public void SaveStatus()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(doorName);
    }
    public bool AlreadySaved()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(doorName))
        {
            return true;
        }
        return false;
    }
    public void PositionObjectsCorrectly()
    {
        doorOpenObjects.gameObject.SetActive(true);
        doorClosedObjects.gameObject.SetActive(false);
    }
}
