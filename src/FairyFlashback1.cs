/*
 * Plays a short flashback cutscene as soon as the object starts: the ambiance is stopped, the
 * camera is set 5 units higher and eased back down over 3.25 s, and after a 3.65 s pause, 0.4 s
 * past the pan, three dialogue lines run between Crystal and Iris. The camera then drifts up 2.5
 * units as the fade-out object is enabled, and 1.5 s later the room ambiance resumes.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FairyFlashback1 : MonoBehaviour
{
	#region variables
	public GameObject crystalPortrait;
	public GameObject fadeOut;
	public Transform cameraTransform;
	#endregion

	public IEnumerator Start()
	{
		PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
		Vector3 oldPosition = cameraTransform.position;
		Vector3 newPositon = cameraTransform.position + Vector3.up * 5f;
		cameraTransform.position = newPositon;
		cameraTransform.DOMove(oldPosition, 3.25f).SetEase(Ease.OutSine);

		yield return gameTime.WaitForSeconds(3.65f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Crystal", gameObject,
				PortraitType.RightPortrait, crystalPortrait, "Angry"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris5", gameObject,
							PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Crystal2", gameObject,
				PortraitType.RightPortrait, crystalPortrait, "Angry"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		// Measured from where the first tween left the camera, which by now has reached
		// oldPosition.
		newPositon = cameraTransform.position + Vector3.up * 2.5f;
		cameraTransform.DOMove(newPositon, 2f).SetEase(Ease.OutSine);
		fadeOut.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.5f);

		PseudoSingleton<FmodMusicController>.instance.PlayRoomAmbiance();
		yield break;
	}
}
