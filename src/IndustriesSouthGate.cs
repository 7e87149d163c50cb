/*
 * Runs two cutscenes around a gate. Interacting plays a dialogue and pans the camera to the
 * elevator and the ceiling, adding Iris lines depending on story flags, and then back. Lighting
 * the linked bulb slides the gate away with a camera shake and rumble and stores a flag. Both
 * sequences enter cutscene mode, mark the camera as scripted and remember its position to return
 * to. On Start, the stored flag hides the gate, this object and its trigger, so an opened gate
 * stays open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class IndustriesSouthGate : MonoBehaviour
{

    public Transform gateTransform;
    public Transform gateCameraPos;
    public Transform ceilingCameraPos;
    public Transform elevatorCameraPos;

    public GameObject irisPortrait;

    public InteractionTrigger myInteractionTrigger;

    [EventRef]
    public string rumbleSound;

    [EventRef]
    public string rumbleSoundFinish;

    private bool gatesOpened = false;
    public void Start()
    {
        if(Helpers.instance.GetPlayerData().dataStrings.Contains("IndustriesSouthGateOpened"))
        {
            gateTransform.gameObject.SetActive(false);
            gameObject.SetActive(false);
            myInteractionTrigger.gameObject.SetActive(false);
        }
    }

    public void Interaction()
    {
        StartCoroutine("DialogueCoroutine");
    }

    public void OnDisable()
    {
        AudioController.Stop(rumbleSound);
    }

    IEnumerator DialogueCoroutine()
    {
        CutsceneController.instance.EnterCutsceneMode();

        PlayersManager.instance.StopAllPlayers();

		// Resets time scale to 1, so the scripted sequence is not slowed by any earlier change to
		// it.
		Time.timeScale = 1f;

		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));

		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IndustrialSouthGate", "1", gameObject, PortraitType.LeftPortrait));

		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        // Marks the camera system as scripted for the pans below; it is cleared again at the end
        // of the coroutine.
        CameraSystem.instance.scriptedMovement = true;

        // Remembered so the final pan returns the camera to where it was before the cutscene.
        Vector3 previousCameraPos = CameraSystem.instance.myTransform.position;

        // The elevator pan only happens after the researcher flashback has been seen. The 1.5 s
        // tween gets a 2 s wait so it settles first, and the -15 z offset keeps the camera 15
        // units back from the target.
        if(Helpers.instance.GetPlayerData().dataStrings.Contains("ResearcherFlashbackCutscene"))
        {
            yield return gameTime.WaitForSeconds(0.5f);
        
            CameraSystem.instance.myTransform.DOMove(elevatorCameraPos.position + Vector3.forward*-15f, 1.5f).SetEase(Ease.OutSine);

            yield return gameTime.WaitForSeconds(2f);
        }

        // Iris's first line needs both flags. With only the flashback flag, a 0.5 s pause takes
        // its place, and with neither flag nothing extra happens here.
        if(Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") && Helpers.instance.GetPlayerData().dataStrings.Contains("ResearcherFlashbackCutscene"))
        {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "IndustrialSouth1", gameObject, PortraitType.LeftPortrait, irisPortrait));

            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }

        else if(Helpers.instance.GetPlayerData().dataStrings.Contains("ResearcherFlashbackCutscene"))
        {
            yield return gameTime.WaitForSeconds(0.5f);
        }

        yield return gameTime.WaitForSeconds(0.5f);

        CameraSystem.instance.myTransform.DOMove(ceilingCameraPos.position + Vector3.forward*-15f, 1.5f).SetEase(Ease.OutSine);

        yield return gameTime.WaitForSeconds(2f);

        // Iris comments on the ceiling if her flag is set; otherwise a 0.5 s pause replaces the
        // dialogue.
        if(Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "IndustrialSouth2", gameObject, PortraitType.LeftPortrait, irisPortrait));

            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }
        
        else
        {
            yield return gameTime.WaitForSeconds(0.5f);
        }

        yield return gameTime.WaitForSeconds(0.5f);

        CameraSystem.instance.myTransform.DOMove(previousCameraPos, 1.5f).SetEase(Ease.OutSine);

        yield return gameTime.WaitForSeconds(2f);

        // Lifts the trigger 100 units up while cutscene mode is exited, then returns it to the
        // same spot, so the player's overlap with it is broken and made again.
        myInteractionTrigger.transform.position += Vector3.up*100f;

        yield return gameTime.WaitForSeconds(0.1f);

        CutsceneController.instance.ExitCutsceneMode();

        CameraSystem.instance.scriptedMovement = false;

        myInteractionTrigger.transform.position -= Vector3.up*100f;

    }

    public void IndependentBulbLit()
    {
        // Ignores repeat bulb signals, so the gate sequence and its flag add run once per
        // instance.
        if(gatesOpened)
        {
            return;
        }
        gatesOpened = true;
        StartCoroutine("OpenGates");

    }

    IEnumerator OpenGates()
    {
        myInteractionTrigger.gameObject.SetActive(false);

        // Saved at the start of the sequence rather than the end, so the opened state is recorded
        // before any of the waits below.
        Helpers.instance.GetPlayerData().dataStrings.Add("IndustriesSouthGateOpened");

        CutsceneController.instance.EnterCutsceneMode();

        PlayersManager.instance.StopAllPlayers();

		Time.timeScale = 1f;

        yield return gameTime.WaitForSeconds(0.5f);

        CameraSystem.instance.scriptedMovement = true;

        Vector3 previousCameraPos = CameraSystem.instance.myTransform.position;

        yield return gameTime.WaitForSeconds(0.5f);

        CameraSystem.instance.myTransform.DOMove(gateCameraPos.position + Vector3.forward*-15f, 0.5f).SetEase(Ease.OutSine);

        yield return gameTime.WaitForSeconds(1f);

        // Stops the pan before the shake starts, so the two tweens don't fight over the camera
        // position.
        CameraSystem.instance.myTransform.DOKill();

        // Shake: a 0.15-unit move right over 0.075 s that loops forever, snapping back each loop,
        // until the DOKill after the gate finishes.
        CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position + Vector3.right*0.15f, 0.075f).SetLoops(-1);

        AudioController.Play(rumbleSound, 1.5f, 1.5f); 

        // The collider goes off first, so the gate stops blocking as soon as it starts sliding 20
        // units right over 4 s.
        gateTransform.GetComponent<BoxCollider2D>().enabled = false;

        gateTransform.DOMoveX(gateTransform.position.x + 20f, 4f).SetEase(Ease.InQuad);

        yield return gameTime.WaitForSeconds(4f);

        AudioController.Stop(rumbleSound);

        AudioController.Play(rumbleSoundFinish, 0.8f, 0.6f);

        CameraSystem.instance.myTransform.DOKill();

        yield return gameTime.WaitForSeconds(1.5f);

        AudioController.Play(GlobalGameManager.instance.gameSounds.puzzleSolvedSound);

        yield return gameTime.WaitForSeconds(0.5f);

        CameraSystem.instance.myTransform.DOMove(previousCameraPos, 0.5f).SetEase(Ease.OutSine);

        yield return gameTime.WaitForSeconds(1f);

        CutsceneController.instance.ExitCutsceneMode();

        CameraSystem.instance.scriptedMovement = false;

    }

}
