/*
 * Plays a scripted flashback cutscene once, from a single Start coroutine that runs until the
 * object destroys itself. It starts music, marks a cutscene as running, pans the camera in, shakes
 * it when the book explosion appears, walks the second character in, and then plays a chain of
 * dialogue lines, waiting for each before the next. Camera and character motion use DOTween tweens
 * that run alongside the coroutine, so the gameTime waits are what keep actions in step with the
 * tweens. It ends by sending one character running at the other, enabling the fade object,
 * stopping the music and destroying its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;


public class Flashback2Controller : MonoBehaviour
{

    /// <summary>
    /// Moved only by tweens in Start: a pan, a vertical shake and a short shift to the right.
    /// </summary>
    public Transform cameraTransform;
    public GameObject fadeOut;
    public SpriteAnimator almaAnimator;
    public Transform raquelTransform;
    public SpriteAnimator raquelAnimator;
    public GameObject bookExplosion;
    /// <summary>
    /// Anchor for every camera move: the pan ends here, the shake moves between its y and 0.1 above
    /// it, and the later shift targets 2 units to its right.
    /// </summary>
    public Transform cameraTargetPos1;
    /// <summary>
    /// Where the walk-in tween leaves the character before the first dialogue.
    /// </summary>
    public Transform raquelEndPos;

    public GameObject almaFlashbackPortrait;
    public GameObject raquelPortrait;

    /// <summary>
    /// Lets the inspector pick an FMOD event; the resulting string is passed to PlayMusic.
    /// </summary>
    [FMODUnity.EventRef]
    public string flashbackMusic;

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so each yield spreads the cutscene over
	/// frames instead of blocking.
	/// </summary>
	private IEnumerator Start () 
    {
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(flashbackMusic);
        PseudoSingleton<CutsceneController>.instance.duringCutscene = true;

        raquelTransform.gameObject.SetActive(false);
        almaAnimator.PlayAnimationLoop("Reading");
        // The camera starts 5 units right of the target, then eases onto it over 7 seconds.
        cameraTransform.transform.position = cameraTargetPos1.position + Vector3.right * 5;
        cameraTransform.DOMove(cameraTargetPos1.position, 7f).SetEase(Ease.InOutSine);

        // The 9 seconds cover the 7-second pan plus a 2-second hold on the reading pose.
        yield return gameTime.WaitForSeconds(9f);

        // Shake: 20 yoyo loops of 0.025 seconds each make 0.5 seconds of the camera moving between
        // the target height and 0.1 above it.
        cameraTransform.DOMoveY(cameraTargetPos1.position.y + 0.1f, 0.025f).SetEase(Ease.Linear).SetLoops(20, LoopType.Yoyo);
        bookExplosion.gameObject.SetActive(true);
        almaAnimator.PlayAnimationOnce("Scared");

        yield return gameTime.WaitForSeconds(2f);

	    // The character was hidden at the start so that she appears only when her walk begins.
	    raquelTransform.gameObject.SetActive(true);
	    raquelTransform.DOMove(raquelEndPos.position, 2f).SetEase(Ease.Linear);
	    raquelAnimator.PlayAnimationLoop("Walk");

	    // This wait matches the 2-second walk tween, so she has arrived before she turns and the
	    // camera shifts.
	    yield return gameTime.WaitForSeconds(2f);

	    raquelAnimator.SetFlipX(false);
	    raquelAnimator.PlayAnimationOnce("Clean");
	    cameraTransform.DOMove(cameraTargetPos1.position + Vector3.right * 2, 1f).SetEase(Ease.InOutSine);

	    yield return gameTime.WaitForSeconds(1f);
	    // Each dialogue block opens the box at this object's position, shows its lines, then
	    // closes it; every call is yielded, so nothing after it runs until it completes.
	    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));

        // Each call passes a group name, a line key, this object, a portrait side, a portrait
        // object and an expression name.
        yield return StartCoroutine(
            PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Angry"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(.5f);
        raquelAnimator.SetFlipX(true);
        yield return gameTime.WaitForSeconds(.5f);
        almaAnimator.PlayAnimationOnce("Look");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(
            PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma", gameObject, PortraitType.LeftPortrait, almaFlashbackPortrait, "Timid"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(.5f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        // Several lines can share one open box; the portrait side changes with the speaker.
        yield return StartCoroutine(
            PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel2", gameObject, PortraitType.RightPortrait,
                raquelPortrait, "EyesSide"));
        yield return StartCoroutine(
            PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel3", gameObject, PortraitType.RightPortrait,
                raquelPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        almaAnimator.PlayAnimationOnce("ScaredToIdle");
        yield return gameTime.WaitForSeconds(.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma2", gameObject, PortraitType.LeftPortrait,
            almaFlashbackPortrait, "Annoyed"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel4", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma3", gameObject, PortraitType.LeftPortrait,
            almaFlashbackPortrait, "Timid"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma4", gameObject, PortraitType.LeftPortrait,
            almaFlashbackPortrait, "Timid"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel5", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "EyesClosed"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel55", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Serious"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma5", gameObject, PortraitType.LeftPortrait,
            almaFlashbackPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel6", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Serious"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma6", gameObject, PortraitType.LeftPortrait,
            almaFlashbackPortrait, "Timid"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel7", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "EyesClosed"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel8", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Excited"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma7", gameObject, PortraitType.LeftPortrait,
            almaFlashbackPortrait, "Excited"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel9", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Pff"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Alma8", gameObject, PortraitType.LeftPortrait,
            almaFlashbackPortrait, "Excited"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback2", "Raquel10", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Excited"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // The run tween aims at Alma's position as it is at this call and lasts 1.5 seconds.
        raquelAnimator.PlayAnimationLoop("Run");
        almaAnimator.PlayAnimationOnce("IdleToScared");
        raquelTransform.DOMove(almaAnimator.transform.position, 1.5f).SetEase(Ease.Linear);

        // The fade and the music stop begin while the character is still running.
        fadeOut.gameObject.SetActive(true);
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

        // The 2-second wait outlasts the 1.5-second run before the object is destroyed.
        yield return gameTime.WaitForSeconds(2f);
	    // Destroying the object also ends this coroutine, so nothing in this controller runs again
	    // afterward.
	    Destroy(gameObject);
	}
	
	
}
