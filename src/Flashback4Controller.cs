/*
 * Plays a scripted flashback as one Unity coroutine. Start marks CutsceneController as being in a
 * cutscene and starts music, then steps through timed waits, DOTween moves, SpriteAnimator loop or
 * one-shot clips and DialogueSystem exchanges drawn from the "Flashback4" line set. Partway
 * through, the cutsceneTransition music parameter and the sceneTransition object switch to a
 * second staging, which uses alma2, raquel2 and a second camera target. It ends by activating
 * fadeOut, stopping the music and destroying its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using FMODUnity;
using UnityEngine;
using XInputDotNetPure;

/// <summary>
/// Only Start runs the sequence. The two Idle helpers are DOTween completion callbacks, and every
/// scene reference is assigned in the inspector.
/// </summary>
public class Flashback4Controller : MonoBehaviour
{
    /// <summary>
    /// Start moves this directly and tweens it for both camera pans. Each time it is placed 5 units
    /// right of a camera target and then eased onto that target.
    /// </summary>
    [Header("Global Variables")] public Transform cameraTransform;
    /// <summary>
    /// Activated only in the final step, 2 seconds before this object is destroyed.
    /// </summary>
    public GameObject fadeOut;

    /// <summary>
    /// The animators numbered 1 act in the first staging, before sceneTransition is shown. The
    /// animators numbered 2 act in the second staging.
    /// </summary>
    [Header("Sprite Animators")] public SpriteAnimator alma1Animator;
    public SpriteAnimator alma2Animator;
    public SpriteAnimator raquel1Animator;
    public SpriteAnimator raquel2Animator;
    public SpriteAnimator doctorAnimator;
    public SpriteAnimator vanaAnimator;
    public SpriteAnimator olgaAnimator;

    [Header("Camera Target Start End")] public Transform cameraTargetPos1;
    public Transform cameraTargetPos2;

    [Header("Raquel End Cutscene Position")]
    public Transform raquelEndPos;

    /// <summary>
    /// Enabled right after the cutsceneTransition music parameter is set to 1. The second staging
    /// is positioned 0.4 seconds later.
    /// </summary>
    public GameObject sceneTransition;

    /// <summary>
    /// Each portrait is passed to ShowDialogue together with an expression name, and the same
    /// object serves every line spoken by that character.
    /// </summary>
    [Header("PORTRAIT OBJECTS")] public GameObject almaPortrait;
    public GameObject raquelPortrait;
    public GameObject vanaPortrait;
    public GameObject olgaPortrait;
    public GameObject doctorPortrait;

    /// <summary>
    /// Both headers attach to cutsceneMusic, so the inspector shows them stacked above that single
    /// field.
    /// </summary>
    [Header("Background Scene Objects")]
    [Header("Cutscene Music and Ambience")]
    [EventRef] public string cutsceneMusic;

    /// <summary>
    /// These are used as DOTween OnComplete callbacks. RaquelIdle always acts on raquel1Animator,
    /// including when it completes raquel2's entrance tween; raquel2's own Idle is set explicitly
    /// after the 10 second wait.
    /// </summary>
    public void RaquelIdle() => raquel1Animator.PlayAnimationLoop("Idle");
    public void VanaIdle() => vanaAnimator.PlayAnimationLoop("Idle");

    IEnumerator Start()
    {
        // Set before anything else happens, and nothing in this class clears it.
        CutsceneController.instance.duringCutscene = true;
        FmodMusicController.instance.PlayMusic(cutsceneMusic);
        raquel1Animator.PlayAnimationLoop("Walk");
        // Raquel is pushed 5 units right of her placed position and then walks 8 units left over 4
        // s. She ends 3 units left of where she was placed, moving at 2 units/s, and then
        // RaquelIdle swaps Walk for Idle.
        raquel1Animator.transform.position += Vector3.right * 5f;
        raquel1Animator.transform.DOMove(raquel1Animator.transform.position - Vector3.right * 8f, 4f)
            .SetEase(Ease.Linear).OnComplete(RaquelIdle);
        vanaAnimator.PlayAnimationLoop("Walk");
        // Vana starts 4 units right and walks back to exactly her placed position in 2.5 s, after
        // which VanaIdle runs.
        vanaAnimator.transform.position += Vector3.right * 4f;
        vanaAnimator.transform.DOMove(vanaAnimator.transform.position - Vector3.right * 4f, 2.5f)
            .SetEase(Ease.Linear).OnComplete(VanaIdle);
        alma1Animator.PlayAnimationLoop("Idle");
        // The camera snaps to 5 units right of cameraTargetPos1 and eases in over 7 s. The 9 s
        // wait below outlasts the pan and both walks (4 s and 2.5 s), so all motion has stopped
        // before the doctor turns.
        cameraTransform.transform.position = cameraTargetPos1.position + Vector3.right * 5f;
        cameraTransform.DOMove(cameraTargetPos1.position, 7f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(9);
        doctorAnimator.SetFlipX(false);
        yield return gameTime.WaitForSeconds(1f);
        // Every exchange follows the same order: open the box, show one or more lines by key, then
        // close the box. Each call is yielded, so no animation resumes until that step has
        // finished.
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Doctor", gameObject,
            PortraitType.LeftPortrait, doctorPortrait, "Idle"));

        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Doctor2", gameObject,
            PortraitType.LeftPortrait, doctorPortrait, "EyesClosed"));

        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        raquel1Animator.PlayAnimationLoop("FacePalm");
        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Serious"));

        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        alma1Animator.SetFlipX(true);
        yield return gameTime.WaitForSeconds(0.5f);


        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "Angry"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Doctor4", gameObject,
            PortraitType.LeftPortrait, doctorPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());


        raquel1Animator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(0.5f);
        alma1Animator.SetFlipX(false);
        yield return gameTime.WaitForSeconds(0.5f);

        doctorAnimator.SetFlipX(true);
        yield return gameTime.WaitForSeconds(0.5f);
        doctorAnimator.SetFlipX(false);
        doctorAnimator.PlayAnimationLoop("Walk");
        // The doctor walks 8 units left in 2 s, which is 4 units/s. Vana starts 0.4 s later and
        // walks 16 units in 4 s, the same speed. Neither tween is awaited, so both are still
        // moving when Olga's dialogue opens 1.25 s later.
        doctorAnimator.transform.DOMove(doctorAnimator.transform.position - Vector3.right * 8f, 2f).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(0.4f);
        vanaAnimator.PlayAnimationLoop("Walk");
        vanaAnimator.transform.DOMove(vanaAnimator.transform.position - Vector3.right * 16f, 4f).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(1.25f);

        olgaAnimator.SetFlipX(false);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Olga", gameObject,
            PortraitType.LeftPortrait, olgaPortrait, "HappySad"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel15", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Pff"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        // Olga flips and walks 8 units left over 2 s. The next beat starts after 1.5 s, while she
        // is still moving.
        olgaAnimator.SetFlipX(true);
        olgaAnimator.PlayAnimationLoop("Walk");
        olgaAnimator.transform.DOMove(olgaAnimator.transform.position - Vector3.right * 8f, 2f).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(1.5f);


        raquel1Animator.PlayAnimationLoop("FacePalm");
        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel2", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Angry"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        alma1Animator.SetFlipX(true);
        yield return gameTime.WaitForSeconds(0.5f);
        raquel1Animator.PlayAnimationLoop("Idle");
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma2", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "AngrySad"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel3", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "FacePalm"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel4", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Angry"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        alma1Animator.SetFlipX(false);
        // LookAtHand and Cry are one-shot clips, and each gets 1 s before the next step.
        alma1Animator.PlayAnimationOnce("LookAtHand");
        yield return gameTime.WaitForSeconds(1);
        alma1Animator.PlayAnimationOnce("Cry");
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma3", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "SilenceCry"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        // ThrowSword plays once and gets 2 s before Alma flips and runs.
        alma1Animator.PlayAnimationOnce("ThrowSword");

        yield return gameTime.WaitForSeconds(2f);
        alma1Animator.SetFlipX(true);
        alma1Animator.PlayAnimationLoop("Run");
        // Alma covers 15 units in 1.5 s, which is 10 units/s. Only 1 s is waited, so Raquel's line
        // opens while Alma is still running.
        alma1Animator.transform.DOMove(alma1Animator.transform.position - Vector3.right * 15f, 1.5f)
            .SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(1f);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel5", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "FacePalm"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);
        // The order matters here: the music parameter is set first, then the transition object is
        // enabled, then 0.4 s pass before the second staging is positioned.
        FmodMusicController.instance.SetMusicParameter("cutsceneTransition", 1);
        sceneTransition.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(0.4f);
        raquel2Animator.PlayAnimationLoop("Walk");
        // Raquel2 is placed 16 units right and tweened back to her placed position. SetDelay(5)
        // holds her still for 5 s, so the 5 s walk ends at 10 s, matching the 10 s wait below.
        raquel2Animator.transform.position += Vector3.right * 16f;
        raquel2Animator.transform.DOMove(raquel2Animator.transform.position - Vector3.right * 16f, 5f)
            .SetEase(Ease.Linear).SetDelay(5f).OnComplete(RaquelIdle);
        alma2Animator.PlayAnimationLoop("Idle");
        // This is the same pan as the opening: 5 units right of cameraTargetPos2, eased in over 7
        // s, and finished before the 10 s wait ends.
        cameraTransform.transform.position = cameraTargetPos2.position + Vector3.right * 5f;
        cameraTransform.DOMove(cameraTargetPos2.position, 7f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(10f);

        raquel2Animator.PlayAnimationLoop("Idle");
        alma2Animator.PlayAnimationOnce("Look");
        yield return gameTime.WaitForSeconds(0.5f);
        raquel2Animator.PlayAnimationLoop("FacePalm");
        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel6", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Sorry"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        raquel2Animator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(0.5f);
        alma2Animator.PlayAnimationOnce("Cry");

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma4", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "AngrySad"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma5", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "AngrySad"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel7", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Serious"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma6", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "SilenceCry"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel8", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Sorry"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma7", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "CryEyesSide"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        raquel2Animator.PlayAnimationLoop("Walk");
        // The 2.7 s wait equals the tween duration, so Idle is set as she reaches raquelEndPos.
        raquel2Animator.transform.DOMove(raquelEndPos.transform.position, 2.7f).SetEase(Ease.Linear)
            .OnComplete(RaquelIdle);
        yield return gameTime.WaitForSeconds(2.7f);
        raquel2Animator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(1f);
        // She is turned before the one-shot Crouch, which gets 1 s before her line.
        raquel2Animator.SetFlipX(false);
        raquel2Animator.PlayAnimationOnce("Crouch");
        yield return gameTime.WaitForSeconds(1f);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel9", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Cry"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        alma2Animator.PlayAnimationOnce("Look");
        yield return gameTime.WaitForSeconds(0.5f);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel10", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "SilenceCry"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Alma8", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "SilenceCry"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback4", "Raquel11", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Happy"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        // The closing order is: fade object on, music stopped, a 2 s wait, then Destroy.
        // Destroying this GameObject also ends this coroutine.
        fadeOut.gameObject.SetActive(true);
        FmodMusicController.instance.StopMusic(true);
        yield return gameTime.WaitForSeconds(2f);
        Destroy(gameObject);
    }
}
