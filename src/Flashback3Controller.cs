/*
 * Plays a scripted cutscene as one coroutine that Unity starts when this component begins. It
 * starts the music, marks the cutscene as running, and then alternates DOTween camera and
 * character moves with dialogue exchanges. At the end it fades out and destroys its own object.
 * Most waits on gameTime use the same length as the tween just started, so a shot finishes moving
 * before the next line opens. Characters are shown, placed, flipped and animated directly through
 * the serialized Transforms and SpriteAnimators. Two public callbacks switch a runner into its
 * hiding loop when that runner's entrance tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Flashback3Controller : MonoBehaviour {

    /// <summary>
    /// Every camera move in Start tweens this Transform; its position is also set outright once,
    /// before the opening pan.
    /// </summary>
    public Transform cameraTransform;

    /// <summary>
    /// Only activated at the very end, two seconds before the controller destroys its own object.
    /// </summary>
    public GameObject fadeOut;

    public SpriteAnimator almaAnimator;
    public Transform almaTransform;

    public SpriteAnimator olgaAnimator;

    public SpriteAnimator vanaAnimator;
    public Transform vanaTransform;

    public SpriteAnimator raquelAnimator;
    public Transform raquelTransform;

    /// <summary>
    /// Targets of the three entrance tweens; each runner is snapped to its start position just
    /// before being shown.
    /// </summary>
    public Transform raquelEndPos;
    public Transform vanaEndPos;
    public Transform almaEndPos;

    public Transform vanaStartPos;
    public Transform almaStartPos;
    public Transform raquelStartPos;

    public Transform cameraStartingPos;

    /// <summary>
    /// Framing points for the camera; cameraAlmaPos and cameraUnsightedPos are each used for two
    /// separate shots.
    /// </summary>
    public Transform cameraVanaPos;
    public Transform cameraRunningPos;
    public Transform cameraUnsightedPos;
    public Transform cameraAlmaPos;
    public Transform raquelCameraPos;

    /// <summary>
    /// raquelFinalPos and almaFinalPos are jumped to instantly rather than tweened; only the camera
    /// tweens to cameraFinalPos.
    /// </summary>
    public Transform cameraFinalPos;
    public Transform raquelFinalPos;
    public Transform almaFinalPos;

    /// <summary>
    /// Swapped, stopped off and moving on, right after the "Raquel4" line; neither is turned back
    /// afterwards.
    /// </summary>
    public GameObject mariaStopped;
    public GameObject mariaMoving;

    /// <summary>
    /// Passed to ShowDialogue along with a pose name such as "Idle" or "Angry" for each line.
    /// </summary>
    public GameObject almaPortrait;
    public GameObject raquelPortrait;
    public GameObject vanaPortrait;
    public GameObject olgaPortrait;

    /// <summary>
    /// FMOD event path played at the start of Start and stopped just before the fade.
    /// </summary>
    [FMODUnity.EventRef]
    public string cutsceneMusic;

    /// <summary>
    /// Hooked as the OnComplete of Vana's 2.5 s entrance tween, so her hiding loop begins only once
    /// she reaches vanaEndPos.
    /// </summary>
    public void PlayVanaHidden(){
        vanaAnimator.PlayAnimationLoop("Hidden");
    }

    /// <summary>
    /// Same pattern for Raquel: runs when her 2.5 s entrance tween completes.
    /// </summary>
    public void PlayRaquelHidden(){
        raquelAnimator.PlayAnimationLoop("Hidden");
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the whole sequence lives here.
    /// duringCutscene is set to true and is not reset anywhere in this method.
    /// </summary>
    private IEnumerator Start(){
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(cutsceneMusic);
        PseudoSingleton<CutsceneController>.instance.duringCutscene = true;

        // The three runners stay hidden until their entrances and are placed at their start
        // positions only when shown.
        almaTransform.gameObject.SetActive(false);
        vanaTransform.gameObject.SetActive(false);
        raquelTransform.gameObject.SetActive(false);

        // Starting 5 units left of cameraStartingPos makes the 6 s tween pan rightwards onto it,
        // and the 6 s wait lets the pan finish before Olga speaks.
        cameraTransform.transform.position = cameraStartingPos.position + Vector3.right * -5f;


        cameraTransform.DOMove(cameraStartingPos.position, 6f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(6f);

        olgaAnimator.SetFlipX(true);
        // Each exchange opens the box, shows one or more keyed lines from "Flashback3", then
        // closes. Yielding on StartCoroutine waits for each step to finish before the next one
        // begins.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Olga", gameObject, PortraitType.RightPortrait, olgaPortrait, "Idle", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // This camera move is not waited on; it runs while Vana starts her entrance.
        cameraTransform.DOMove(cameraRunningPos.position, 1f).SetEase(Ease.InOutSine);

        vanaTransform.position = vanaStartPos.position;
        vanaTransform.gameObject.SetActive(true);

        vanaAnimator.PlayAnimationLoop("Running");

        // Staggered entrances: Vana runs for 2.5 s, and Raquel is sent 1.5 s in, so both are
        // moving for 1 s. The 3 s wait after Raquel's 2.5 s tween means both are hiding before
        // Alma appears.
        vanaTransform.DOMove(vanaEndPos.transform.position, 2.5f).SetEase(Ease.Linear).OnComplete(PlayVanaHidden);
        yield return gameTime.WaitForSeconds(1.5f);

        olgaAnimator.SetFlipX(false);

        raquelTransform.position = raquelStartPos.position;
        raquelTransform.gameObject.SetActive(true);

        raquelAnimator.PlayAnimationLoop("Running");

        raquelTransform.DOMove(raquelEndPos.transform.position, 2.5f).SetEase(Ease.Linear).OnComplete(PlayRaquelHidden);
        yield return gameTime.WaitForSeconds(3f);

        almaTransform.position = almaStartPos.position;
        almaAnimator.SetFlipX(false);
        almaTransform.gameObject.SetActive(true);

        almaAnimator.PlayAnimationLoop("Running");

        // The wait matches this 3.5 s tween, so Alma switches to "Tired" only after she has
        // arrived at almaEndPos.
        almaTransform.DOMove(almaEndPos.transform.position, 3.5f).SetEase(Ease.Linear);

        yield return gameTime.WaitForSeconds(3.5f);

        almaAnimator.PlayAnimationLoop("Tired");
        cameraTransform.DOMove(cameraAlmaPos.position, 1f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Alma", gameObject, PortraitType.LeftPortrait, almaPortrait, "Tired", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        cameraTransform.DOMove(cameraVanaPos.position, 1f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1f);

        // Alma turns and idles only after the camera has moved to Vana, before Vana's surprised
        // line.
        almaAnimator.SetFlipX(true);
        almaAnimator.PlayAnimationLoop("Idle");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Vana", gameObject, PortraitType.RightPortrait, vanaPortrait, "Surprised", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        cameraTransform.DOMove(cameraUnsightedPos.position, 1.5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Vana2", gameObject, PortraitType.LeftPortrait, vanaPortrait, "Idle", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        cameraTransform.DOMove(raquelCameraPos.position, 1.5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Raquel", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Angry", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Vana3", gameObject, PortraitType.RightPortrait, vanaPortrait, "EyesClosed", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        cameraTransform.DOMove(cameraAlmaPos.position, 1.5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        // Unflipped with the "IdleBack" loop and a 2 s hold before her questions to Olga.
        almaAnimator.SetFlipX(false);
        almaAnimator.PlayAnimationLoop("IdleBack");
        yield return gameTime.WaitForSeconds(2f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Alma2", gameObject, PortraitType.RightPortrait, almaPortrait, "Curious", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Olga2", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Idle", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Alma3", gameObject, PortraitType.RightPortrait, almaPortrait, "Curious", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Olga3", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Curious", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Raquel's head flip gets a 0.5 s beat before her "FacePalm" line.
        raquelAnimator.PlayAnimationLoop("HiddenHeadFlip");
        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Raquel2", gameObject, PortraitType.RightPortrait, raquelPortrait, "FacePalm", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);

        // A chain of 0.5 s steps: Alma turns, then Raquel faces round and idles. Raquel then
        // face-palms for 1 s and returns to idle before the next exchange.
        almaAnimator.SetFlipX(true);
        almaAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(0.5f);

        raquelAnimator.SetFlipX(true);
        raquelAnimator.PlayAnimationLoop("Idle");
        
        yield return gameTime.WaitForSeconds(0.5f);

        raquelAnimator.PlayAnimationLoop("FacePalm");
        yield return gameTime.WaitForSeconds(1f);

        raquelAnimator.SetFlipX(true);
        raquelAnimator.PlayAnimationLoop("Idle");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Raquel3", gameObject, PortraitType.RightPortrait, raquelPortrait, "Idle", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Olga4", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Idle", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);

        // Raises the FMOD "combat" parameter on the music that is already playing, between two
        // half-second pauses.
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("combat", 1f);

        yield return gameTime.WaitForSeconds(0.5f);

        // Raquel goes back into hiding, unflipped, before her "Serious" line.
        raquelAnimator.SetFlipX(false);
        raquelAnimator.PlayAnimationLoop("Hidden");

        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Raquel4", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        mariaStopped.gameObject.SetActive(false);
        mariaMoving.gameObject.SetActive(true);

        cameraTransform.DOMove(cameraUnsightedPos.position, 1.5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Raquel5", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Serious", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Alma is re-flipped to idle here, then unflipped again once the camera settles at
        // cameraFinalPos.
        almaAnimator.SetFlipX(true);
        almaAnimator.PlayAnimationLoop("Idle");

        // Both characters jump straight to their final spots while the camera then tweens to
        // cameraFinalPos. Raquel is moved through the Transform of her animator component.
        almaTransform.transform.position = almaFinalPos.position;
        raquelAnimator.transform.position = raquelFinalPos.position;

        raquelAnimator.PlayAnimationLoop("Idle");

        cameraTransform.DOMove(cameraFinalPos.position, 1.5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        almaAnimator.SetFlipX(false);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Alma4", gameObject, PortraitType.RightPortrait, almaPortrait, "Serious", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Raquel6", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Pff", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        raquelAnimator.PlayAnimationLoop("FacePalm");
        almaAnimator.PlayAnimationLoop("Running");

        almaTransform.DOMove(almaAnimator.transform.position + Vector3.right * 25f, 3.5f).SetEase(Ease.Linear);

        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback3", "Raquel7", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Angry", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Music stops before the fade starts, rather than when the object is destroyed.
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

        // Fade object on, then a 2 s hold before teardown.
        fadeOut.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(2f);

        // Destroying this object also ends the coroutine; nothing after the fade is restored here,
        // including duringCutscene or the hidden and moved objects.
        Destroy(gameObject);
    }
}
