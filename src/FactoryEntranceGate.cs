/*
 * Runs a one-time gate-opening cutscene and restores the opened state on later loads. Start reads
 * the "FactoryEntranceGates" flag from the player's saved strings: if it is present, the open log
 * is shown and the gate object disables itself; otherwise the closed log is shown. EveryBulbLit
 * starts the coroutine, which records that flag first, then pans the camera, shakes it while the
 * gate slides aside, plays sounds and hands control back.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using FMODUnity;
public class FactoryEntranceGate : MonoBehaviour
{
    public Transform cameraPos;
    public GameObject openLog, closedLog;

    [EventRef] public string rumbleSound;
    [EventRef] public string rumbleSoundFinish;

    public void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryEntranceGates"))
        {
            openLog.gameObject.SetActive(true);
            closedLog.gameObject.SetActive(false);

            // Disabling the gate here also runs OnDisable, which stops the rumble event.
            gameObject.SetActive(false);
        }
        else
        {
            closedLog.gameObject.SetActive(true);
            openLog.gameObject.SetActive(false);
        }
    }
    public void EveryBulbLit()
    {
        StartCoroutine("OpenGatesCoroutine");
    }

    IEnumerator OpenGatesCoroutine()
    {
        // The flag is added before any animation, so a later Start treats the gate as open even if
        // the cutscene is cut short.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FactoryEntranceGates");
        openLog.gameObject.SetActive(true);
        closedLog.gameObject.SetActive(false);

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        yield return gameTime.WaitForSeconds(0.5f);

        // Camera target keeps a -15 z offset from the marker, as in the other camera moves in
        // these scripts.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 2.0f).SetEase(Ease.OutCubic);
        yield return gameTime.WaitForSeconds(2.5f);
        
        // DOKill ends the pan so the shake starts from wherever the camera stopped; SetLoops(-1)
        // repeats the 0.15-unit move every 0.075 s until the next DOKill on the camera.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.right * 0.15f, 0.075f).SetLoops(-1);

        AudioController.Play(rumbleSound, 1.5f, 1.5f);

        // The collider is turned off before the gate slides 15 units right over 3 s, so it stops
        // colliding during and after the move.
        GetComponent<BoxCollider2D>().enabled = false;
        transform.DOMoveX(transform.position.x + 15, 3.0f).SetEase(Ease.Linear);

        yield return gameTime.WaitForSeconds(3f);

        AudioController.Stop(rumbleSound);
        AudioController.Play(rumbleSoundFinish, 0.8f, 0.6f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
        yield return gameTime.WaitForSeconds(1.5f);

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound, 1.0f, 1.0f);
        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalCamPos, 2.0f).SetEase(Ease.OutCubic);
        yield return gameTime.WaitForSeconds(2.0f);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
    }

    public void OnDisable()
    {
        // Stops the looping rumble if the object is disabled mid-cutscene, so the sound does not
        // outlive the gate.
        AudioController.Stop(rumbleSound);
    }
}
