/*
 * Plays a scripted flashback as soon as the object starts: music begins, the camera eases down
 * onto a first spot, Raquel says one line, then the camera pans to a second spot while Raquel
 * walks in from the left and a long back-and-forth dialogue follows. Start is a coroutine that
 * yields on timers and on the dialogue system's coroutines, so each step waits for the one before
 * it. When the talk ends it shows the fade-out object, stops the music and destroys its own
 * GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class AxeFlashback : MonoBehaviour
{
	public Transform cameraTransform;
	public GameObject fadeOut;
	public SpriteAnimator almaAnimator;
	public SpriteAnimator raquelAnimator;
	public Transform cameraTargetPos1;
	public Transform cameraTargetPos2;
	public GameObject raquelPortrait;
	public GameObject almaFlashbackPortrait;

	/// <summary>
	/// FMOD event path chosen in the inspector and handed to the music controller at the start of
	/// the cutscene.
	/// </summary>
	[EventRef]
	public string cutsceneMusic;
	// Use this for initialization
	IEnumerator Start ()
	{
		PseudoSingleton<FmodMusicController>.instance.PlayMusic(cutsceneMusic);

		// Raquel stays hidden during the opening pan and her first line, and is enabled again only
		// for her walk-in.
		raquelAnimator.gameObject.SetActive(false);
		PseudoSingleton<CutsceneController>.instance.duringCutscene = true;
		// The camera is placed 5 units above the first target and then eased down onto it over 5
		// seconds.
		cameraTransform.transform.position = cameraTargetPos1.position + Vector3.up*5f;
		cameraTransform.DOMove(cameraTargetPos1.position, 5f).SetEase(Ease.InOutSine);

		// Waits 6 seconds, one more than the 5-second camera move, so the dialogue opens only
		// after the camera has settled.
		yield return gameTime.WaitForSeconds(6f);

		// Records that this flashback has played by adding its key to the player's data strings
		// before the first line is shown.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AxeFlashback");
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Serious", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		almaAnimator.PlayAnimationLoop("Idle");
		// The 2-second pan runs alongside the 2-second wait below, so Raquel appears once the
		// camera reaches the second target.
		cameraTransform.DOMove(cameraTargetPos2.position, 2f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(2f);
		raquelAnimator.gameObject.SetActive(true);
		// Raquel is shifted 9 units left and the tween target is computed after that shift, so she
		// walks back to where she was placed: placed at x = 10, she starts at x = 1 and ends at x
		// = 10.
		raquelAnimator.transform.position -= Vector3.right * 9f;
		raquelAnimator.transform.DOMove(raquelAnimator.transform.position + Vector3.right * 9f, 2f).SetEase(Ease.Linear);
		raquelAnimator.PlayAnimationLoop("Walk");
		// This wait matches the 2-second linear walk, so the switch to Idle happens as she
		// arrives.
		yield return gameTime.WaitForSeconds(2f);
		raquelAnimator.PlayAnimationLoop("Idle");

		// One dialogue box stays open for the whole exchange, and each ShowDialogue call sets the
		// speaker, portrait side and expression, then waits for that line to finish before the
		// next starts.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel2", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Serious", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma2", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "TimidTired", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma3", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel3", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel4", gameObject, PortraitType.LeftPortrait, raquelPortrait, "EyesClosed", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma4", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "Happy", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel5", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma5", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "Happy", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma6", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "Happy", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel6", gameObject, PortraitType.LeftPortrait, raquelPortrait, "EyesClosed", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma7", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "Timid", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel7", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Laugh", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Alma8", gameObject, PortraitType.RightPortrait, almaFlashbackPortrait, "Timid", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AxeFlashback", "Raquel8", gameObject, PortraitType.LeftPortrait, raquelPortrait, "Idle", true, false, false, "", 0));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		// The fade object is shown and the music stopped together, and the 2-second wait lets the
		// fade play before the cutscene object destroys itself.
		fadeOut.gameObject.SetActive(true);
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		yield return gameTime.WaitForSeconds(2f);
		Destroy(gameObject);

	}

}
