/*
 * Drives a platform that moves between two fixed spots, and a button that a mecha can press to
 * open a door. Start places the platform according to the saved "FactoryPuzzle1PlatformLeft" flag,
 * then polls factoryButton until pressedByMecha is set and opens barrierDoor once. EyeButtonHit
 * runs PlatformCutscene unless a cutscene is already active. The cutscene sends the platform to
 * the other side, updates the flag and colliders, carries a nearby mecha along and pans the
 * camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FactoryPuzzle1Controller : MonoBehaviour
{
    public Transform movingPlatform, mecha, buttonCameraPos, leftPlatformPosition, rightPlatformPosition, leftCameraPosition, rightCameraPosition;
    public GameObject platformAtRightCollider, platformAtLeftCollider;

    public FactoryButton factoryButton;
    public BarrierDoor barrierDoor;

    public void EyeButtonHit()
    {
        // Repeated hits cannot start overlapping cutscenes, because PlatformCutscene sets
        // PlayerInfo.cutscene before its first yield.
        if (PlayerInfo.cutscene) return;

        StartCoroutine("PlatformCutscene");
    }

    public IEnumerator Start()
    {
        // Only the collider for the saved side is enabled; the other keeps whatever state it has
        // in the scene.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryPuzzle1PlatformLeft"))
        {
            platformAtLeftCollider.gameObject.SetActive(true);
            movingPlatform.transform.position = leftPlatformPosition.transform.position;
        }
        else
        {
            movingPlatform.transform.position = rightPlatformPosition.transform.position;
            platformAtRightCollider.gameObject.SetActive(true);
        }

        while(true)
        {
            // Each pass checks after 0.05 s and then sleeps 0.5 s, so the button is checked about
            // every 0.55 s; once it fires, the loop ends and the door is not opened again.
            yield return gameTime.WaitForSeconds(0.05f);
            if(factoryButton.pressedByMecha)
            {
                barrierDoor.OpenDoorCaller();
                yield break;
            }

            yield return gameTime.WaitForSeconds(0.5f);
        }
    }

    IEnumerator PlatformCutscene()
    {
        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 plyrCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(buttonCameraPos.position + Vector3.forward * -15, 1.0f).SetEase(Ease.OutCubic);

        Vector3 firstCameraPos = Vector3.zero;
        Vector3 secondCameraPos = Vector3.zero;
        Vector3 platformFinalPos = Vector3.zero;

        // The side is judged from the platform's x against 12: at x = 20 it counts as right, so it
        // moves left and the flag is added; any x of 12 or less sends it right and removes the
        // flag.
        if(movingPlatform.transform.position.x > 12)
        {
            firstCameraPos = rightCameraPosition.position;
            secondCameraPos = leftCameraPosition.position;
            platformFinalPos = leftPlatformPosition.position;

            // Colliders and the flag switch before the move begins, so they already match the
            // destination during the animation.
            platformAtLeftCollider.gameObject.SetActive(true);
            platformAtRightCollider.gameObject.SetActive(false);
            if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryPuzzle1PlatformLeft"))
                 PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FactoryPuzzle1PlatformLeft");
        }
        else
        {
            firstCameraPos = leftCameraPosition.position;
            secondCameraPos = rightCameraPosition.position;
            platformFinalPos = rightPlatformPosition.position;

            platformAtLeftCollider.gameObject.SetActive(false);
            platformAtRightCollider.gameObject.SetActive(true);
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryPuzzle1PlatformLeft"))
                 PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("FactoryPuzzle1PlatformLeft");
        }

        bool stickToMecha = false;
        
        // The mecha is unparented and its ground reference cleared before deciding whether to
        // carry it.
        mecha.transform.parent = null;
        mecha.GetComponent<TopdownPhysics>().currentElevatedGround = null;
        // The mecha is carried only if it is active, its x is strictly between -8 and 34, and it
        // is within 5 units of the platform; it is then snapped to the platform center after a 0.2
        // s delay.
        if(mecha.gameObject.activeInHierarchy &&
            mecha.transform.position.x < 34 && mecha.transform.position.x > -8 &&
            Vector3.Distance(mecha.transform.position, movingPlatform.transform.position) < 5)
            {
                mecha.DOMove(movingPlatform.transform.position, 0.2f).SetDelay(0.2f);
                mecha.GetComponent<SortingObject>().CheckCurrentGround(false, false, false, false, false);
                stickToMecha = true;
            }
            

        yield return gameTime.WaitForSeconds(1f);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(firstCameraPos + Vector3.forward * -15, 1.0f).SetEase(Ease.OutCubic);
        yield return gameTime.WaitForSeconds(1.0f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(secondCameraPos + Vector3.forward * -15, 4.0f).SetEase(Ease.OutCubic);
        movingPlatform.DOMove(platformFinalPos, 4.0f).SetEase(Ease.OutCubic);
        // Same target, duration and ease as the platform, so a carried mecha stays on it for the
        // whole move.
        if(stickToMecha)
            mecha.DOMove(platformFinalPos, 4.0f).SetEase(Ease.OutCubic);
        yield return gameTime.WaitForSeconds(4.2f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(plyrCamPos, 1.0f).SetEase(Ease.OutCubic);
        // Only a carried mecha has its new position saved.
        if(stickToMecha)
            PseudoSingleton<MechaController>.instance.SaveMechaPosition();
        yield return gameTime.WaitForSeconds(1f);

        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
    }
}
