using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class JoanaGabiCutscene : MonoBehaviour
{
	public GameObject joanaPortrait;

	public GameObject gabiPortrait;

	public Transform gabiTransform;

	public Transform gabiFinalPos;

	public SpriteAnimator gabiAnimator;

	public Transform cameraPosition;

	public GameObject interactionTrigger;

	public GameObject joanaNPC;

	public GameObject joanaFakeNPC;

	/// <summary>
	/// Set before either sequence starts, so CheckEnding cannot launch the automatic version on top
	/// of the interactive one.
	/// </summary>
	public bool cutscenePlayed;

	public void OnEnable()
	{
		StartCoroutine("CheckEnding");
	}

	public void Start()
	{
		// Example: loading on day 3 with nobody met keeps the scene available; loading on day 4 or
		// later skips it here; if the count reaches 5 while the scene is still loaded, CheckEnding
		// runs AutoCutscene.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GabiJoanaCutscene") || PseudoSingleton<Helpers>.instance.GetNPCData("GabiNPC").met || PseudoSingleton<Helpers>.instance.GetNPCData("JoanaNPC").met || PseudoSingleton<Helpers>.instance.GetCurrentTimeData().inGameDays > 3)
		{
			interactionTrigger.gameObject.SetActive(value: false);
			cutscenePlayed = true;
			joanaNPC.gameObject.SetActive(value: true);
			// Deactivating the object also ends the CheckEnding loop started in OnEnable.
			base.gameObject.SetActive(value: false);
		}
	}

	private IEnumerator CheckEnding()
	{
		while (true)
		{
			yield return gameTime.WaitForSeconds(1.0);
			if (PseudoSingleton<Helpers>.instance.GetCurrentTimeData().inGameDays > 4 && !cutscenePlayed)
			{
				interactionTrigger.gameObject.SetActive(value: false);
				cutscenePlayed = true;
				StartCoroutine("AutoCutscene");
			}
		}
	}

	public void Interaction(PlayerInfo targetPlayer)
	{
		cutscenePlayed = true;
		StartCoroutine("Cutscene");
		interactionTrigger.gameObject.SetActive(value: false);
	}

	private IEnumerator Cutscene()
	{
		// The flag and met states are written before any dialogue plays.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GabiJoanaCutscene");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 1f;
		PseudoSingleton<Helpers>.instance.GetNPCData("GabiNPC").met = true;
		PseudoSingleton<Helpers>.instance.GetNPCData("JoanaNPC").met = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// The camera target sits 15 units back along z and is clamped by the camera system before
		// a one-second eased move.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPosition.transform.position + Vector3.forward * -15f), 1f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.0);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Joana", base.gameObject, PortraitType.RightPortrait, joanaPortrait, "Worried"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Gabi", base.gameObject, PortraitType.LeftPortrait, gabiPortrait, "Idle"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Joana2", base.gameObject, PortraitType.RightPortrait, joanaPortrait, "Surprised"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Joana3", base.gameObject, PortraitType.RightPortrait, joanaPortrait, "Sad"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Gabi2", base.gameObject, PortraitType.LeftPortrait, gabiPortrait, "Idle"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Joana4", base.gameObject, PortraitType.RightPortrait, joanaPortrait, "Worried"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Gabi3", base.gameObject, PortraitType.LeftPortrait, gabiPortrait, "Idle"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaGabiCutscene", "Joana5", base.gameObject, PortraitType.RightPortrait, joanaPortrait, "Sad"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// Gabi's six-second walk keeps going while control returns after 2 s; Joana is swapped at
		// 5 s and this object deactivates at 8 s.
		gabiTransform.DOMove(gabiFinalPos.position, 6f).SetEase(Ease.Linear);
		gabiAnimator.GetComponent<SpriteRenderer>().flipX = true;
		gabiAnimator.PlayAnimationLoop("Walk");
		yield return gameTime.WaitForSeconds(2.0);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(3.0);
		joanaFakeNPC.gameObject.SetActive(value: false);
		// walkToIdlePos is set before the real Joana is activated, so it is already in place when
		// she is enabled.
		joanaNPC.GetComponent<JoanaNPC>().walkToIdlePos = true;
		joanaNPC.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(3.0);
		base.gameObject.SetActive(value: false);
	}

	private IEnumerator AutoCutscene()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GabiJoanaCutscene");
		// Same exit as Cutscene, without dialogue or camera control: the swap happens at 3 s and
		// deactivation at 6 s, as Gabi's walk ends.
		gabiTransform.DOMove(gabiFinalPos.position, 6f).SetEase(Ease.Linear);
		gabiAnimator.GetComponent<SpriteRenderer>().flipX = true;
		gabiAnimator.PlayAnimationLoop("Walk");
		yield return gameTime.WaitForSeconds(3.0);
		joanaFakeNPC.gameObject.SetActive(value: false);
		joanaNPC.GetComponent<JoanaNPC>().walkToIdlePos = true;
		joanaNPC.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(3.0);
		base.gameObject.SetActive(value: false);
	}
}
