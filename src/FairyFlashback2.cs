/*
 * Runs a second flashback scene under a rain ambiance: Start swaps the ambiance for rainAmbiance,
 * and the dialogue sequence begins only when StartAnimation is called. AnimationCoroutine
 * alternates dialogue boxes with visual beats, such as enabling the doubt object, flipping Iris's
 * sprite for 2 s and back, showing Vana and enabling the surprise object, then enables the
 * fade-out and restores the room ambiance. OnDisable restores it as well, so the rain also stops
 * when the object is disabled before the sequence ends.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FairyFlashback2 : MonoBehaviour
{
	#region variables
	public GameObject vana;
	public SpriteRenderer irisSprite;
	public GameObject surprise;
	public GameObject doubt;
	public GameObject fadeOut;
	public GameObject vanaPortrait;
	[FMODUnity.EventRef] public string rainAmbiance;
	#endregion

	public void Start()
	{
		// Change the ambiance
		PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
		PseudoSingleton<FmodMusicController>.instance.PlayAmbiance(rainAmbiance);
	}

	public void StartAnimation()
	{
		// Started by name, so it can also be stopped with StopCoroutine using the same string.
		StartCoroutine("AnimationCoroutine");
	}

	public IEnumerator AnimationCoroutine()
	{
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris7", gameObject,
							PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Cry"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		doubt.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(2f);
		// Faces Iris the other way for 2 s, then back.
		irisSprite.flipX = true;
		yield return gameTime.WaitForSeconds(2f);
		irisSprite.flipX = false;

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris8", gameObject,
							PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Cry"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// Vana appears 1.75 s before her line opens.
		vana.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1.75f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Vana", gameObject,
				PortraitType.RightPortrait, vanaPortrait, "Surprised"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		surprise.gameObject.SetActive(true);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris9", gameObject,
							PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

		yield return gameTime.WaitForSeconds(1f);
		fadeOut.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1f);
		// Restore ambiance
		PseudoSingleton<FmodMusicController>.instance.PlayRoomAmbiance();

	}

	/// <summary>
	/// Stops whatever ambiance is playing and restarts the room's own, whether or not
	/// AnimationCoroutine has finished.
	/// </summary>
	public void OnDisable()
	{
		PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
		PseudoSingleton<FmodMusicController>.instance.PlayRoomAmbiance();
	}
}
