/*
 * Plays a second flashback as a chain of Unity coroutines. Start marks the cutscene, starts music
 * and an FMOD alarm instance, then runs timed waits, DOTween moves, SpriteAnimator clips and
 * dialogue from the "Flashback5" line set. Unlike Flashback4Controller, it starts OpenDialogueBox
 * on DialogueSystem without waiting for it, and yields only on ShowDialogue and CloseDialogueBox.
 * Start ends by yielding CraterTowerCoroutine, which stops and releases the alarm held in
 * alarmEvent, changes the music twice and pans the camera between two tower positions.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.PostProcessing;
using XInputDotNetPure;

/// <summary>
/// Start and CraterTowerCoroutine share state only through alarmEvent: Start creates it, and
/// CraterTowerCoroutine stops and releases it.
/// </summary>
public class Flashback5Controller : MonoBehaviour
{
    [Header("Camera Object")]
    public Transform cameraTransform;
    public GameObject fadeOut;
    [Header("Sprite Animators")] 
    public SpriteAnimator almaAnimator;
    public SpriteAnimator raquelAnimator;

    [Header("Cutscene Locations")] 
    public Transform cameraPos1;
    public Transform raquelWalkPos;
    public Transform raquelSitPos;
    
    public GameObject alarmObject;
    public GameObject sceneChangeFade;
    public GameObject factoryScene;
    public GameObject towerScene;

    public PostProcessingProfile downtownNight;

    public GameObject holdingHandScene;
    
    [Header("PORTRAIT OBJECTS")] public GameObject almaPortrait;
    public GameObject raquelPortrait;
    
    [Header("Cutscene Music and Ambience")]
    [EventRef] public string cutsceneMusic;
    [EventRef] public string explosion;
    [EventRef] public string craterFlashback;
    [EventRef] public string alarmSound;
    /// <summary>
    /// Created and started in Start, then stopped with fade-out and released in
    /// CraterTowerCoroutine. That coroutine therefore relies on Start having run first.
    /// </summary>
    FMOD.Studio.EventInstance alarmEvent;
    [EventRef] public string tenseMusic;
    [EventRef] public string downtownAmbiance;

    [Header("Tower Parallax Cutscene")] 
    public Transform towerTransform;
    public GameObject towerFade;
    public Transform originalCameraPosTowerParallax;
    public Transform finalCameraPosTowerParallax;
    public GameObject crystalObject;
    public GameObject towerParticles;

    public GameObject handHoldingAnimation;
    IEnumerator Start()
    {
        CutsceneController.instance.duringCutscene = true;
        FmodMusicController.instance.PlayMusic(cutsceneMusic);
        
        // The instance is created from the alarmSound path, and alarmFlashback is set to 0 before
        // start(), so playback begins with that parameter value.
        alarmEvent = FMODUnity.RuntimeManager.CreateInstance(alarmSound);
        alarmEvent.setParameterByName("alarmFlashback", 0);
        alarmEvent.start();
        alarmObject.gameObject.SetActive(true);
        almaAnimator.PlayAnimationLoop("IdleFromUI");
        raquelAnimator.PlayAnimationLoop("Walk");
        yield return gameTime.WaitForSeconds(1.5f);
        // Started on DialogueSystem rather than yielded, so ShowDialogue begins immediately. The
        // open coroutine also belongs to DialogueSystem's lifetime, not this object's. Every later
        // exchange repeats this pattern.
        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Alma", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "AngrySad"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
        raquelAnimator.SetFlipX(true);
        // Raquel slides to raquelSitPos over 1 s while her line is shown, and the move is not
        // awaited.
        raquelAnimator.transform.DOMove(raquelSitPos.position, 1f).SetEase(Ease.Linear);
        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Raquel", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Angry"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.25f);
        // The 0.4s gap staggers Raquel sitting and Alma sitting.
        raquelAnimator.PlayAnimationLoop("Sit");
        yield return gameTime.WaitForSeconds(0.4f);
        almaAnimator.PlayAnimationLoop("Sit");
        yield return gameTime.WaitForSeconds(0.25f);
        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Raquel2", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Sorry"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.25f);

        // StandUpQuick is held for 0.6 s before Idle replaces it.
        raquelAnimator.PlayAnimationLoop("StandUpQuick");
        yield return gameTime.WaitForSeconds(0.6f);
        raquelAnimator.PlayAnimationLoop("Idle");
        almaAnimator.PlayAnimationOnce("StandUpFromUIQuick");
        // The 1.1s wait leaves time for the quick stand.
        
        yield return gameTime.WaitForSeconds(1.1f);
        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Alma2", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "Surprised"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        almaAnimator.SetFlipX(true);
        almaAnimator.PlayAnimationLoop("Running");
        // Alma runs 6 units right in 2 s, which is 3 units/s. After 1.5 s Raquel looks up, while
        // Alma is still 1.5 units short of the end.
        almaAnimator.transform.DOMove(almaAnimator.transform.position + Vector3.right * 6f, 2f).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(1.5f);
        raquelAnimator.PlayAnimationOnce("lookUp");
        yield return gameTime.WaitForSeconds(0.5f);

        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Raquel3", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Serious"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);
        
        almaAnimator.PlayAnimationOnce("TurnBack");

        yield return gameTime.WaitForSeconds(0.5f);
        almaAnimator.PlayAnimationLoop("Running");
        // At least 3 s have passed since the outward run began, so it has finished, and this 6
        // unit run back returns her to her starting point. The 2 s wait matches the tween.
        almaAnimator.transform.DOMove(almaAnimator.transform.position - Vector3.right * 6f, 2f).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(2f);
        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Alma3", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "Angry"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Alma4", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "Crying"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Alma5", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "AngrySad"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        raquelAnimator.PlayAnimationLoop("Walk");
        raquelAnimator.transform.DOMove(raquelWalkPos.position, 2f).SetEase(Ease.Linear);
        // The 2.1 s wait is 0.1 s longer than the 2 s walk, so Idle starts after she reaches
        // raquelWalkPos.
        yield return gameTime.WaitForSeconds(2.1f);
        raquelAnimator.PlayAnimationLoop("Idle");

        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Raquel4", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Angry"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Raquel5", gameObject,
            PortraitType.RightPortrait, raquelPortrait, "Serious"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);


        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Alma7", gameObject,
            PortraitType.LeftPortrait, almaPortrait, "HappySad"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        // hugRaquel gets 2 s before Raquel loops Hug. Then the cutsceneTransition parameter and
        // sceneChangeFade switch on.
        almaAnimator.PlayAnimationOnce("hugRaquel");
        yield return gameTime.WaitForSeconds(2f);
        raquelAnimator.PlayAnimationLoop("Hug");
        FmodMusicController.instance.SetMusicParameter("cutsceneTransition", 1);
        sceneChangeFade.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(0.3f);

        
        // Yielding here keeps Start running until the crater and tower sequence has finished.
        yield return StartCoroutine(CraterTowerCoroutine());
    }

    public IEnumerator CraterTowerCoroutine()
    {
        // 4 s after the fade is enabled, the music stops, the alarm fades out and its instance is
        // released. craterFlashback then plays for 8 s before tenseMusic takes over.
        yield return gameTime.WaitForSeconds(4f);
        FmodMusicController.instance.StopMusic(true);
        alarmEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        alarmEvent.release();
        FmodMusicController.instance.PlayMusic(craterFlashback);
        yield return gameTime.WaitForSeconds(8f);

        FmodMusicController.instance.PlayMusic(tenseMusic);
        yield return gameTime.WaitForSeconds(1f);
        DialogueSystem.instance.StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        // Both Crystal lines use the Center slot with almaPortrait and the Idle expression.
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Crystal", gameObject,
            PortraitType.Center, almaPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Flashback5", "Crystal2", gameObject,
            PortraitType.Center, almaPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(2f);

        FmodMusicController.instance.StopMusic(true);
        // The camera jumps to originalCameraPosTowerParallax and eases to
        // finalCameraPosTowerParallax over 13 s. craterFlashback restarts at 10.8 s, which is 2.2
        // s before the pan ends, and the final 3.5 s wait ends the coroutine 1.3 s after the pan
        // stops.
        cameraTransform.transform.position = originalCameraPosTowerParallax.position;
        cameraTransform.transform.DOMove(finalCameraPosTowerParallax.position, 13f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(10.8f);
        FmodMusicController.instance.PlayMusic(craterFlashback);

        yield return gameTime.WaitForSeconds(3.5f);
    }
}
