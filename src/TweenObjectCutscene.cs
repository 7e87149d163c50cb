/*
 * Plays a one-time cutscene that runs a set of tweens, tracked by dataName in the loaded save
 * slot's dataStrings. EveryBulbLit starts TweenCutscene only if dataName is absent. The coroutine
 * freezes time and either shows a dialogue or pans the camera to cameraTarget and plays the
 * tweens; it then records dataName and restores control. On later loads, Start finds dataName and
 * replays the tweens at 0.1 s so the objects jump to their end state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TweenObjectCutscene : MonoBehaviour
{
    public string dataName;
    public Transform cameraTarget;
    public float cameraSpeed = 26;
    public BaseTween[] targetTweens;
    public float waitTime;

    // Start is called before the first frame update
    public void Start()
    {
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName))
        {
            foreach (BaseTween item in targetTweens)
            {
                item.timeIndependent = true;
                item.duration = 0.1f;
                item.PlayTween();
            }
        }
    }

    public void EveryBulbLit()
    {
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(dataName))
        {
            return;
        }

        StartCoroutine("TweenCutscene");
    }

    IEnumerator TweenCutscene()
    {
        AudioController.Play("event:/level/puzzleSolved");
        yield return gameTime.IndependentWaitSeconds(0.5f);
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        // With timeScale at 0, every wait below uses IndependentWaitSeconds and the camera moves
        // use SetUpdate(true), so they still advance.
        Time.timeScale = 0;
        if (WorldLightController.globalLightColor.a >= 1)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DarkRoomTween", "1", gameObject));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        else
        {
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            Vector3 cachedPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;

            Vector3 cameraPosition = cameraTarget.position;
            cameraPosition = PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPosition);
            cameraPosition.z = PseudoSingleton<CameraSystem>.instance.myTransform.position.z;
            float distance = Vector3.Distance(cachedPosition, cameraPosition);
            // Pan time scales with distance: a 13-unit pan at the default speed of 26 takes 0.5 s,
            // and that time is used for both legs.
            float timeToCover = distance / cameraSpeed;

            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPosition, timeToCover).SetEase(Ease.OutSine).SetUpdate(true);
            yield return gameTime.IndependentWaitSeconds(timeToCover);

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising);
            foreach (BaseTween item in targetTweens)
            {
                item.timeIndependent = true;
                item.PlayTween();
            }
            yield return gameTime.IndependentWaitSeconds(waitTime);
            // The return move isn't awaited, so control and time scale are restored at once while
            // the camera is still travelling back.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cachedPosition, timeToCover).SetEase(Ease.OutSine).SetUpdate(true);
        }

        // Both branches reach this line, so dataName is recorded after the dialogue too, and the
        // cutscene won't start again for this slot.
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add(dataName);

        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        Time.timeScale = 1;
    }
}
