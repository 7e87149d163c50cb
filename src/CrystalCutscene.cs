/*
 * Plays a fixed, timed story cutscene from Start, moving between dialogue lines "1" to "6" of the
 * "CrystalCutscene" group. Camera objects, scenes and fade overlays are switched in a set order. A
 * red overlay covers each cut of a short montage: downtown, then highways, then the bench. The
 * last step destroys mainCutsceneObject, which ends the sequence.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CrystalCutscene : MonoBehaviour
{
	public GameObject rosaMouth;

	public GameObject camera1;

	public GameObject camera2;

	public GameObject fadeOutObject;

	public GameObject mainCutsceneObject;

	public GameObject inGameCutsceneCamera;

	public GameObject gardenScene;

	public GameObject downtownScene;

	public GameObject highwaysScene;

	public Transform gardenCameraPos;

	public Transform downtownCameraPos;

	public Transform highwaysCameraPos;

	public GameObject redFadeOut;

	public GameObject whiteFadeOut;

	public GameObject benchCutscene;

	/// <summary>
	/// An FMOD event path that is played once, when the montage begins.
	/// </summary>
	[FMODUnity.EventRef]
	public string cutsceneSound;

	public GameObject raquelPortrait;

	/// <summary>
	/// Unity runs this as a coroutine when the object starts; each dialogue call is awaited, so the
	/// next step waits until the player has gone through the text.
	/// </summary>
	private IEnumerator Start()
	{
		yield return gameTime.WaitForSeconds(3.0);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		rosaMouth.gameObject.SetActive(value: true);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalCutscene", "1", base.gameObject));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		rosaMouth.gameObject.SetActive(value: false);
		yield return gameTime.WaitForSeconds(2.0);
		// Turning camera1 off and camera2 on cuts between the two views instead of moving one
		// camera.
		camera1.gameObject.SetActive(value: false);
		camera2.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(2.0);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalCutscene", "2", base.gameObject));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(1.0);
		fadeOutObject.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(2.0);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalCutscene", "3", base.gameObject));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		redFadeOut.gameObject.SetActive(value: true);
		// The alpha is set to 0 before the tween, so the red fade always starts from transparent
		// and reaches full red in 1 s.
		redFadeOut.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, 0f);
		redFadeOut.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 0f, 0f, 1f), 1f);
		yield return gameTime.WaitForSeconds(1.0);
		fadeOutObject.gameObject.SetActive(value: false);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalCutscene", "4", base.gameObject));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		AudioController.Play(cutsceneSound);
		yield return gameTime.WaitForSeconds(1.0);
		inGameCutsceneCamera.gameObject.SetActive(value: true);
		camera2.gameObject.SetActive(value: false);
		// The in-game camera takes over and is placed at each scene's camera point before that
		// scene is shown.
		inGameCutsceneCamera.transform.position = downtownCameraPos.position;
		downtownScene.gameObject.SetActive(value: true);
		// Each montage shot fades the red overlay out in 0.3 s, holds (0.75 s downtown, 0.85 s
		// highways), then fades back to red in 0.3 s before the next scene is swapped in behind
		// it.
		redFadeOut.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 0f, 0f, 0f), 0.3f);
		yield return gameTime.WaitForSeconds(0.3f);
		yield return gameTime.WaitForSeconds(0.75);
		redFadeOut.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 0f, 0f, 1f), 0.3f);
		yield return gameTime.WaitForSeconds(0.3f);
		downtownScene.gameObject.SetActive(value: false);
		inGameCutsceneCamera.transform.position = highwaysCameraPos.position;
		highwaysScene.gameObject.SetActive(value: true);
		redFadeOut.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 0f, 0f, 0f), 0.3f);
		yield return gameTime.WaitForSeconds(0.3f);
		yield return gameTime.WaitForSeconds(0.85f);
		redFadeOut.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 0f, 0f, 1f), 0.3f);
		yield return gameTime.WaitForSeconds(0.3f);
		benchCutscene.gameObject.SetActive(value: true);
		inGameCutsceneCamera.gameObject.SetActive(value: false);
		redFadeOut.GetComponent<SpriteRenderer>().DOColor(new Color(1f, 0f, 0f, 0f), 0.3f);
		yield return gameTime.WaitForSeconds(0.3f);
		yield return gameTime.WaitForSeconds(1.5);
		// Turning the object off and on again makes Unity call OnDisable and OnEnable on its
		// components, even if it was already active.
		whiteFadeOut.gameObject.SetActive(value: false);
		whiteFadeOut.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(3.6f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalCutscene", "5", base.gameObject, PortraitType.LeftPortrait, null, "SilenceCry"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(1.0);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		// The voice-only portrait is assigned just before line "6", which is shown with the right
		// portrait.
		PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = raquelPortrait;
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalCutscene", "6", base.gameObject, PortraitType.RightPortrait, null, "Happy"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(1.0);
		// Destroying the root object ends the cutscene along with this component.
		Object.Destroy(mainCutsceneObject);
	}
}
