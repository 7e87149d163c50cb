/*
 * Plays a scripted flashback with music, camera pans, character moves, animations and dialogue,
 * all from one Start coroutine. Each step is yielded, so the steps run strictly one after another.
 * Fixed waits match the length of the tween or animation they follow, so the next step begins as
 * the previous motion ends. The scene closes with a fade, the music stopping and the object
 * destroying itself.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class Flashback1Cutscene : MonoBehaviour
{
    public Transform camTarget1;
    public Transform camTarget2;
    public Transform camTarget3;
    public Transform almaTargetPos;
    public Transform almaParent;
    public SpriteAnimator raquelAnimator;
    public SpriteAnimator almaAnimator;
    public Transform cameraTransform;
    public GameObject fadeOut;
    public GameObject vanaPortrait;
    public GameObject raquelPortrait;
    public GameObject almaFlashbackPortrait;
    public GameObject olgaPortrait;
    [EventRef] public string cutsceneMusic;        // Trilha sonora da cena.

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine by itself, so the sequence begins as soon as
	/// the object starts.
	/// </summary>
	IEnumerator Start()
    {
        // The music starts and the cutscene flag is set before any camera or character moves.
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(cutsceneMusic);
        PseudoSingleton<CutsceneController>.instance.duringCutscene = true;

        // The camera begins 5 units right of the first target and pans onto it over 7 seconds, and
        // the 7-second wait below matches that pan.
        cameraTransform.position = camTarget1.position + Vector3.right * 5;
        cameraTransform.DOMove(camTarget1.position, 7).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(7);
        // The 1.5-second wait matches this walk, so the tired loop starts when Alma arrives.
        almaParent.DOMove(almaTargetPos.position, 1.5f).SetEase(Ease.Linear);
        yield return gameTime.WaitForSeconds(1.5);
        almaAnimator.PlayAnimationLoop("Tired");
        yield return gameTime.WaitForSeconds(1);
        
        // A partir daqui o diálogo de flashback começa.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // Each dialogue call is wrapped in StartCoroutine and yielded. The box therefore opens
        // fully, every line finishes and the box closes before the next step runs.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Raquel", gameObject, PortraitType.RightPortrait, raquelPortrait, "Pff", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Raquel turns between the two dialogue blocks while the box is closed.
        raquelAnimator.SetFlipX(true);
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Alma", gameObject, PortraitType.LeftPortrait, almaFlashbackPortrait, "Timid", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Raquel2", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Alma2", gameObject, PortraitType.LeftPortrait, almaFlashbackPortrait, "TimidTired", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Raquel3", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // The 2-second wait matches this pan, so the Olga and Vana exchange opens once the camera
        // has settled on the second target.
        cameraTransform.DOMove(camTarget2.position, 2).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(2);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Olga", gameObject, PortraitType.LeftPortrait, olgaPortrait, "HappySad", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Vana", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Olga2", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Happy", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Vana2", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Olga3", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Laugh", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);

        // Sets the music's combat parameter to 1 just before Raquel's angry line.
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("combat", 1);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Raquel4", gameObject, PortraitType.RightPortrait, raquelPortrait, "Angry", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        cameraTransform.DOMove(camTarget1.position, 1).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1);
        // The 1.5-second wait gives this one-shot animation time to play before the camera moves
        // on to the third target.
        raquelAnimator.PlayAnimationOnce("SwordThrow");
        yield return gameTime.WaitForSeconds(1.5);

        cameraTransform.DOMove(camTarget3.position, 1).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Raquel5", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Alma3", gameObject, PortraitType.LeftPortrait, almaFlashbackPortrait, "Timid", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Raquel6", gameObject, PortraitType.RightPortrait, raquelPortrait, "Serious", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // The box stays closed during the axe grab, and the 0.5-second wait lets the animation
        // show before Raquel's next line.
        raquelAnimator.PlayAnimationOnce("GrabAxe");
        yield return gameTime.WaitForSeconds(0.5f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Flashback1", "Raquel7", gameObject, PortraitType.RightPortrait, raquelPortrait, "Excited", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);
        almaAnimator.PlayAnimationOnce("Attack");
        // Alma's parent moves toward Raquel over 1.8s while Alma hops. With two yoyo loops she
        // rises to local height 3 in 0.65s and falls back in another 0.65s, 1.3s in all.
        almaAnimator.transform.parent.DOMove(raquelAnimator.transform.position, 1.8f).SetEase(Ease.OutQuad);
		almaAnimator.transform.DOLocalMoveY(3 , 0.65f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);

        yield return gameTime.WaitForSeconds(0.3f);
        // The fade appears and the music stops only 0.3s into the lunge, while the moves are still
        // running. The object is destroyed 2 seconds later, which also ends this coroutine.
        fadeOut.gameObject.SetActive(true);
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        yield return gameTime.WaitForSeconds(2);
        Destroy(gameObject);
	}
}
