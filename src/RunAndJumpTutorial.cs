/*
 * Runs a one-off interaction cutscene: a dialogue line, then a camera pan to a marked spot and
 * back. Interaction starts the coroutine, which enters cutscene mode, stops players and forces
 * Time.timeScale to 1 so that the scaled waits below advance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RunAndJumpTutorial : MonoBehaviour
{
    public Transform cameraPos;
    public InteractionTrigger myInteractionTrigger;

    public void Interaction()
    {
        StartCoroutine("DialogueCoroutine");
    }

    IEnumerator DialogueCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("RunJumpTutorial", "1", gameObject, PortraitType.LeftPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 lastPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The camera moves over 1 s to cameraPos, 15 units back on z, holds until 2.5 s have
        // passed, then returns to the saved position.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.transform.position + Vector3.forward * -15, 1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(2.5f);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(lastPos, 1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        // The trigger is lifted 100 units while cutscene mode is exited and put back afterwards,
        // keeping it away from the player at the moment control returns.
        myInteractionTrigger.transform.position += Vector3.up * 100;
        yield return gameTime.WaitForSeconds(0.1f);
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        myInteractionTrigger.transform.position -= Vector3.up * 100;
    }
}
