/*
 * Plays a one-time advice cutscene for the Vana NPC when something on layer 10 collides with this
 * object. A chain of player-data string checks decides whether to play nothing, the jump-boots
 * advice or the destination advice. Each played branch enters cutscene mode, pans the camera to
 * vanaNPCPosition, shows dialogue, then opens a map popup that highlights the pins in pinString
 * and waits for the popups to close. ActivateBools sets the pin-icon flags the map would reveal
 * and restores camera, cutscene mode, time scale and the NPC's interaction flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VanaJumpBootsPin : SkippableCutsceneBase
{
	public Transform vanaNPCPosition;

	public GameObject vanaPortrait;

	public GameObject mapPopup;

	public VanaNPC vanaNPC;

	/// <summary>
	/// Pin names passed to the map popup's EnterCutsceneMode; each advice branch assigns them just
	/// before calling MapCutscene.
	/// </summary>
	public string[] pinString;

	public void OnCollisionEnter2D(Collision2D collision)
	{
		// Only collisions with objects on layer 10 start the cutscene, and the coroutine is
		// started by name.
		if (collision.gameObject.layer == 10)
		{
			StartCoroutine("CutsceneCoroutine");
		}
	}

	private IEnumerator CutsceneCoroutine()
	{
		// Nothing plays until "HeadquartersCutscene" is recorded, and nothing plays again once
		// "VanaAdvice" is recorded.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HeadquartersCutscene"))
		{
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VanaAdvice"))
		{
			yield break;
		}
		// When the NPC is near death, the advice is marked as given without being shown, so later
		// collisions stop at the check above.
		if (vanaNPC.nearDeath())
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("VanaAdvice");
			yield break;
		}
		// After either boss is defeated the coroutine returns without setting "VanaAdvice", so
		// these checks run again on every later collision.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
		{
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated"))
		{
			yield break;
		}
		// With the boots but without "Iris", the advice is consumed silently; with both, the
		// destination advice plays.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
		{
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("VanaAdvice");
				yield break;
			}
			yield return VanaDestinationAdvice();
		}
		else
		{
			yield return VanaJumpBootsAdvice();
			yield break;
		}
	}

	private IEnumerator VanaDestinationAdvice()
	{
		// The flag is added before the first wait, so a second collision during the cutscene stops
		// at CutsceneCoroutine's "VanaAdvice" check.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VanaAdvice"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("VanaAdvice");
			// Skip input runs alongside the camera pan and dialogue and is stopped by name before
			// the map part begins.
			StartCoroutine("SkipCutsceneInput");
			vanaNPC.duringInteraction = true;
			vanaNPC.FacePlayer();
			PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
			Time.timeScale = 1f;
			yield return gameTime.WaitForSeconds(0.5);
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			Vector3 startPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
			// The target is the NPC anchor moved 15 units along negative z, passed through
			// ClampPosition; the 0.5 s tween matches the 0.5 s wait that follows.
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(vanaNPCPosition.position + Vector3.forward * -15f), 0.5f, false).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(0.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("VanaNPC", "DestinationAdvice", base.gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return gameTime.WaitForSeconds(0.5);
			StopCoroutine("SkipCutsceneInput");
			// Destination advice highlights two pins on the map.
			pinString = new string[]
			{
				"MuseumPin",
				"CavePin"
			};
			yield return MapCutscene();
			// Runs only after every popup has closed, undoing the camera, cutscene and NPC state
			// set at the start.
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			Time.timeScale = 1f;
			vanaNPC.duringInteraction = false;
		}
	}

	private IEnumerator VanaJumpBootsAdvice()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VanaAdvice"))
		{
			vanaNPC.duringInteraction = true;
			vanaNPC.FacePlayer();
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("VanaAdvice");
			StartCoroutine("SkipCutsceneInput");
			PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
			Time.timeScale = 1f;
			yield return gameTime.WaitForSeconds(0.5);
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			Vector3 startPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(vanaNPCPosition.position + Vector3.forward * -15f), 0.5f, false).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(0.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("VanaNPC", "JumpBootsAdvice", base.gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return gameTime.WaitForSeconds(0.5);
			StopCoroutine("SkipCutsceneInput");
			pinString = new string[]
			{
				"JumpBootsPin"
			};
			// Unlike the destination branch, a second dialogue follows the map, after skip input
			// has already been stopped.
			yield return MapCutscene();
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("VanaNPC", "JumpBootsAdvice2", base.gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			Time.timeScale = 1f;
			vanaNPC.duringInteraction = false;
		}
	}

	public override void ActivateBools()
	{
		base.ActivateBools();
		// Owning the boots picks the same pins the destination branch would show; otherwise the
		// jump-boots pin. The Contains checks keep duplicate entries out of dataStrings.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
		{
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumPinIconActivated"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumPinIconActivated");
			}
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CavePinIconActivated"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CavePinIconActivated");
			}
		}
		else
		{
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("JumpBootsPinIconActivated"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("JumpBootsPinIconActivated");
			}
		}
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		vanaNPC.duringInteraction = false;
	}

	public IEnumerator MapCutscene()
	{
		PseudoSingleton<PopupManager>.instance.AddPopup(mapPopup, base.gameObject);
		// Assumes the popup just added is the last entry in currentPopups and carries a
		// MapPopupController.
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(pinString);
		yield return gameTime.IndependentWaitSeconds(0.2f);
		// Waits until the popup list is empty, so any other open popup also holds the cutscene
		// here.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return gameTime.IndependentWaitSeconds(0.1f);
		}
	}
}
