/*
 * Plays a scripted scene as one coroutine. It pans the characters and background, shows a
 * dialogue, then pans again with the doctor, and shows a second dialogue. Next it swaps the eye
 * sprites, shows a black screen, and hands over to the next cutscene object before disabling
 * itself. All tweens use SetUpdate(true), so they ignore Time.timeScale. The waits use
 * gameTime.IndependentWaitSeconds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DoctorAyceeCutscene : MonoBehaviour
{
	private IEnumerator Start()
	{
		this.charactersTransform.DOLocalMove(new Vector3(-12.3f, 7.1f, 0f), 3f, false).SetEase(Ease.InOutSine).SetUpdate(true);
		this.bgTransform.DOLocalMove(new Vector3(6.8f, 2.5f, 0f), 3f, false).SetEase(Ease.InOutSine).SetUpdate(true);
		// The wait matches the 3 second pan, so the first dialogue opens once the camera has
		// settled.
		yield return gameTime.IndependentWaitSeconds(3.0);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorAyceeCutscene", "1", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.IndependentWaitSeconds(0.5);
		this.charactersTransform.DOLocalMove(new Vector3(1.4f, -0.6f, 0f), 5f, false).SetEase(Ease.InOutSine).SetUpdate(true);
		this.doctorTransform.DOLocalMove(new Vector3(27f, -9f, -10f), 5f, false).SetEase(Ease.InOutSine).SetUpdate(true);
		this.bgTransform.DOLocalMove(new Vector3(16f, -1.5f, 0f), 5f, false).SetEase(Ease.InOutSine).SetUpdate(true);
		// This second pan lasts 5 seconds, but only 3 are waited. The second dialogue therefore
		// opens while the movement still has about 2 seconds left.
		yield return gameTime.IndependentWaitSeconds(3.0);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorAyceeCutscene", "2", base.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.IndependentWaitSeconds(0.5);
		this.closedEye.gameObject.SetActive(false);
		this.openEye.gameObject.SetActive(true);
		yield return gameTime.IndependentWaitSeconds(2.0);
		this.blackScreen.gameObject.SetActive(true);
		yield return gameTime.IndependentWaitSeconds(1.0);
		// The next cutscene is activated before this object is disabled, so the handover is not
		// left with a gap.
		this.nextCutscene.SetActive(true);
		base.gameObject.SetActive(false);
		yield break;
	}

	public Transform charactersTransform;

	public Transform bgTransform;

	public Transform doctorTransform;

	public GameObject closedEye;

	public GameObject openEye;

	public GameObject blackScreen;

	public GameObject nextCutscene;
}
