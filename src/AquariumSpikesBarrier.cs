/*
 * Moves a spike barrier between a left and a right position each time EyeButtonHit is called. Each
 * hit plays a cutscene in which the camera pans to the barrier. The begin and end pieces show
 * during the pan, and the loop piece on the new side stays on afterward. rightBarrier records the
 * current side, and cutscenePlaying makes hits ignored until the cutscene finishes.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class AquariumSpikesBarrier : MonoBehaviour
{
    /// <summary>
    /// Side the barrier is on now. The cutscene flips it each time it plays.
    /// </summary>
    public bool rightBarrier = false;
    bool cutscenePlaying = false;
    public GameObject rightBarrierBegin;
    public GameObject rightBarrierLoop;
    public GameObject rightBarrierEnd;
    public GameObject leftBarrierBegin;
    public GameObject leftBarrierLoop;
    public GameObject leftBarrierEnd;

    public void EyeButtonHit()
    {
        if (cutscenePlaying)
        {
            return;
        }

        cutscenePlaying = true;
        StartCoroutine("Cutscene");
    }

    IEnumerator Cutscene()
    {
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        yield return gameTime.IndependentWaitSeconds(0.33f);

        DeactivateAllBarriers();

        // Example: with rightBarrier false, the left end and right begin pieces show during the
        // pan. Afterward the right loop stays on and rightBarrier becomes true.
        if (!rightBarrier)
        {
            leftBarrierEnd.gameObject.SetActive(true);
            rightBarrierBegin.gameObject.SetActive(true);
        }
        else
        {
            leftBarrierBegin.gameObject.SetActive(true);
            rightBarrierEnd.gameObject.SetActive(true);
        }

        // The camera position is stored before the pan so the camera can return to it 3.5 seconds
        // later.
        Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        Vector3 targetPos = transform.position + Vector3.forward * -15;
        targetPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(targetPos);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(targetPos, 1.5f).SetEase(Ease.OutCubic).SetUpdate(true);
        yield return gameTime.IndependentWaitSeconds(3.5f);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalPos, 1.5f).SetEase(Ease.InOutCubic).SetUpdate(true);

        // All pieces are cleared again so only one loop piece is active when the cutscene ends.
        DeactivateAllBarriers();

        if (!rightBarrier)
        {
            rightBarrierLoop.gameObject.SetActive(true);
            rightBarrier = true;
        }
        else
        {
            leftBarrierLoop.gameObject.SetActive(true);
            rightBarrier = false;
        }

        yield return gameTime.IndependentWaitSeconds(1.5f);

        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        // The guard is cleared last, after about 5.3 seconds in total, so a hit during the return
        // pan is still ignored.
        cutscenePlaying = false;
    }

    public void DeactivateAllBarriers()
    {
        rightBarrierBegin.gameObject.SetActive(false);
        rightBarrierLoop.gameObject.SetActive(false);
        rightBarrierEnd.gameObject.SetActive(false);

        leftBarrierBegin.gameObject.SetActive(false);
        leftBarrierLoop.gameObject.SetActive(false);
        leftBarrierEnd.gameObject.SetActive(false);
    }
}
