/*
 * Opens the street gates once when PlatformEnergized is called, and stores "AquariumStreetGates"
 * in the save data. As the cutscene starts, any player or dog standing on gateGround is pushed to
 * its nearer edge. The gates then slide 24 units apart while the camera shakes. Finally gateGround
 * is disabled. On Start, a saved gate is placed open with a 0.1-second tween instead of the
 * cutscene.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class AquariumStreetGate : MonoBehaviour
{
    public Transform cameraPos;
    public Transform leftGate;
    public Transform rightGate;
    public BoxCollider2D gateGround;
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

    public void OnDisable()
    {
        AudioController.Stop(rumbleSound);
    }

    public void PlatformEnergized()
    {
        // The key is saved before the coroutine's first yield, so repeated calls during the
        // cutscene return here.
        if (AlreadySaved())
        {
            return;
        }
        StartCoroutine("OpenGateCoroutine");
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
        // Shakes the camera with a repeating 0.15-unit move until the DOKill after the gates stop.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.right * 0.15f, 0.075f).SetLoops(-1);
        AudioController.Play(rumbleSound);

        //Ejetar personagens da coleira da porta
        for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.playerObjects.Count; i++)
        {
            // Only characters whose position lies inside gateGround's collider are moved.
            if (gateGround.OverlapPoint(PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.position))
            {
                // The side is chosen by comparing x with the collider's center. Example: center x
                // = 5 and size.x = 4 put a character at x = 4 at x = 3 after 1 second, and one at
                // x = 6 at x = 7.
                if (PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.position.x < gateGround.transform.position.x)
                {
                    PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.DOMoveX(gateGround.transform.position.x - gateGround.size.x * 0.5f, 1);
                }
                else
                {
                    PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.DOMoveX(gateGround.transform.position.x + gateGround.size.x * 0.5f, 1);
                }
            }
        }
        //Ejetar outros personagens da coleira da porta
        if (PseudoSingleton<LevelController>.instance.currentDogs != null)
        {
            for (int i = 0; i < PseudoSingleton<LevelController>.instance.currentDogs.Count; i++)
            {
                if (gateGround.OverlapPoint(PseudoSingleton<LevelController>.instance.currentDogs[i].transform.position))
                {
                    if (PseudoSingleton<LevelController>.instance.currentDogs[i].transform.position.x < gateGround.transform.position.x)
                    {
                        PseudoSingleton<LevelController>.instance.currentDogs[i].transform.DOMoveX(gateGround.transform.position.x - gateGround.size.x * 0.5f, 1);
                    }
                    else
                    {
                        PseudoSingleton<LevelController>.instance.currentDogs[i].transform.DOMoveX(gateGround.transform.position.x + gateGround.size.x * 0.5f, 1);
                    }
                }
            }
        }
        // Each gate moves 24 units outward over 6 seconds, which matches the wait below.
        leftGate.DOLocalMoveX(leftGate.transform.localPosition.x - 24, 6).SetEase(Ease.Linear);
        rightGate.DOLocalMoveX(rightGate.transform.localPosition.x + 24, 6).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(6);
        AudioController.Stop(rumbleSound);
        AudioController.Play(rumbleSoundFinish);

        // Killing the tweens here stops the infinite shake loop started earlier.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOKill(); 
        yield return gameTime.WaitForSeconds(1.5f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound);
        // gateGround is disabled only at the end of the cutscene, after the players were pushed
        // off it.
        gateGround.enabled = false;
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
    }

    public void SaveStatus()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AquariumStreetGates");
    }
    public bool AlreadySaved()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumStreetGates"))
        {
            return true;
        }
        return false;
    }
    public void PositionObjectsCorrectly()
    {
        // Offsets are relative to the current local positions, so each call moves the gates a
        // further 24 units. Start calls this once, and only when the key is saved.
        leftGate.DOLocalMoveX(leftGate.transform.localPosition.x - 24, 0.1f);
        rightGate.DOLocalMoveX(rightGate.transform.localPosition.x + 24, 0.1f);
        gateGround.enabled = false;
    }
}
