/*
 * Plays a scripted flashback as a single Start coroutine, then destroys its own object. Start
 * drives camera moves, character entrances, animation changes and dialogue in a fixed order,
 * waiting on game time and on each dialogue coroutine. AlmaWalk runs alongside it so that
 * character enters while the doctor is still walking. Music starts early and is stopped both at
 * the fade-out and in OnDisable.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class MeetRaquelFlashback : MonoBehaviour
{
    public Transform cameraTransform;
    public GameObject fadeOut;

    public SpriteAnimator almaAnimator;
    public SpriteAnimator raquelAnimator;
    public SpriteAnimator vanaAnimator;
    public SpriteAnimator doctorAnimator;

    public Transform cameraTargetPos1;
    public Transform cameraTargetPos2;

    public Transform raquelEndPos;
    
    public GameObject vanaPortrait;
    public GameObject raquelPortrait;
    public GameObject almaFlashbackPortrait;
    public GameObject doctorPortrait;
    
    [EventRef]
    public string dramaticMusic;

    IEnumerator Start()
    {
        // Sets the shared cutscene flag before the first frame of the scene.
        CutsceneController.instance.duringCutscene = true;

        // The two characters who walk in later start hidden and are activated at their entrances.
        almaAnimator.gameObject.SetActive(false);
        doctorAnimator.gameObject.SetActive(false);
        
        vanaAnimator.PlayAnimationLoop("Sitting");
        raquelAnimator.PlayAnimationLoop("Relaxed");

        // The camera starts 5 units above the first target and eases down over 7 seconds; the 1
        // and 7.5 second waits put the first dialogue at 8.5 seconds, after the move ends.
        cameraTransform.transform.position = cameraTargetPos1.position + Vector3.up * 5;
        cameraTransform.DOMove(cameraTargetPos1.position, 7).SetEase(Ease.InOutSine);
        
        yield return gameTime.WaitForSeconds(1f);
        
        FmodMusicController.instance.PlayMusic(dramaticMusic);
        
        yield return gameTime.WaitForSeconds(7.5f);
        
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        // Each ShowDialogue call is awaited in turn, so lines appear strictly in this order with
        // the given portrait side and expression.
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Vana", gameObject, PortraitType.LeftPortrait, vanaPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Raquel", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Vana2", gameObject, PortraitType.LeftPortrait, vanaPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Raquel2", gameObject, PortraitType.RightPortrait, raquelPortrait, "Pff"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Vana3", gameObject, PortraitType.LeftPortrait, vanaPortrait, "Laugh"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
        yield return gameTime.WaitForSeconds(1f);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Doctor", gameObject, PortraitType.LeftPortrait, doctorPortrait, "Happy"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        vanaAnimator.PlayAnimationLoop("SittingHeadFlip");
        
        // The 2 second tween is matched by the 2 second wait, so the camera has arrived before the
        // doctor appears.
        cameraTransform.transform.DOMove(cameraTargetPos2.position, 2).SetEase(Ease.InOutSine);
        
        yield return gameTime.WaitForSeconds(2f);

        doctorAnimator.gameObject.SetActive(true);
        
        // Offsetting 9 units left and tweening back by 9 makes the doctor walk in to its placed
        // spot, arriving 2 seconds later.
        doctorAnimator.transform.position -= Vector3.right * 9;
        
        doctorAnimator.transform.DOMove(doctorAnimator.transform.position + Vector3.right * 9, 2).SetEase(Ease.Linear);
        
        doctorAnimator.SetFlipX(true);
        doctorAnimator.PlayAnimationLoop("Walk");
        
        yield return gameTime.WaitForSeconds(1f);
        
        // Started without waiting, so this walk overlaps the doctor's: it begins 1 second after
        // the doctor's and ends at 3 seconds, while the doctor stops at 2.
        StartCoroutine("AlmaWalk");
        
        yield return gameTime.WaitForSeconds(1f);

        doctorAnimator.SetFlipX(false);
        doctorAnimator.PlayAnimationLoop("Idle");
        
        // With both waits, dialogue resumes 1.5 seconds after the doctor stops, 0.5 seconds after
        // the Alma animator arrives and switches to Tired.
        yield return gameTime.WaitForSeconds(0.5f);
        
        yield return gameTime.WaitForSeconds(1f);
        
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Doctor2", gameObject, PortraitType.LeftPortrait, doctorPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        raquelAnimator.SetFlipX(true);
        raquelAnimator.PlayAnimationLoop("Walk");
        // Placed 9 units right of raquelEndPos and tweened 9 units left, so the walk ends exactly
        // on raquelEndPos after 2 seconds.
        raquelAnimator.transform.position = raquelEndPos.transform.position + Vector3.right * 9;
        raquelAnimator.transform.DOMove(raquelAnimator.transform.position - Vector3.right * 9, 2).SetEase(Ease.Linear);

        yield return gameTime.WaitForSeconds(2f);
        
        raquelAnimator.PlayAnimationLoop("Idle");
        
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Alma", gameObject, PortraitType.LeftPortrait, almaFlashbackPortrait, "Timid"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
        yield return gameTime.WaitForSeconds(0.5f);
        // The doctor's facing is flipped between lines and flipped back after the following
        // exchange.
        doctorAnimator.SetFlipX(true);
        
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Doctor3", gameObject, PortraitType.RightPortrait, doctorPortrait, "Happy"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
        yield return gameTime.WaitForSeconds(0.5f);
        
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Alma2", gameObject, PortraitType.LeftPortrait, almaFlashbackPortrait, "TimidTired"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
        doctorAnimator.SetFlipX(false);
        
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MeetRaquelFlashback", "Raquel3", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(1f);
        
        // The fade object is shown and the music stopped, then 2 seconds pass before the scene
        // object is destroyed.
        fadeOut.gameObject.SetActive(true);
        
        FmodMusicController.instance.StopMusic();
        
        yield return gameTime.WaitForSeconds(2f);
        
        // Destroying the object also runs OnDisable, which stops the music a second time.
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs alongside Start: walks 15 units in from the left over 2 seconds, plays Tired for 3
    /// seconds, then settles on Idle.
    /// </summary>
    IEnumerator AlmaWalk()
    {
        almaAnimator.gameObject.SetActive(true);
        
        almaAnimator.transform.position -= Vector3.right * 15;
        almaAnimator.transform.DOMove(almaAnimator.transform.position + Vector3.right * 15, 2).SetEase(Ease.Linear);
        
        almaAnimator.PlayAnimationLoop("Walk");
        
        yield return gameTime.WaitForSeconds(2f);

        almaAnimator.PlayAnimationLoop("Tired");
        
        yield return gameTime.WaitForSeconds(3f);
        
        almaAnimator.PlayAnimationLoop("Idle");
    }
    
    /// <summary>
    /// Stops the music whenever this object is disabled or destroyed, including before Start has
    /// finished.
    /// </summary>
    public void OnDisable()
    {
        FmodMusicController.instance.StopMusic();
    }
}
