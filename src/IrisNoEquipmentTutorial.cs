/*
 * Shows an Iris dialogue telling the player they lack the equipment to go on; something outside
 * this class must call StartCutscene to trigger it. StartCutscene rules out Hard difficulty and
 * saves without "Iris". For the invisible-platform variant it also rules out players who own
 * either hookshot or whose museumLightsOn is false. It then tests the configured requirement: any
 * shuriken-type item when needShuriken is set, otherwise itemNeeded. Tutorial pans the camera to
 * cameraPos, plays one of three dialogue sets, pans back and deactivates this object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class IrisNoEquipmentTutorial : MonoBehaviour 
{
	public GameObject portraitPrefab;
	public GameObject trigger;
	public Transform cameraPos;
	/// <summary>
	/// itemNeeded is not consulted by StartCutscene when needShuriken is true.
	/// </summary>
	public string itemNeeded;
	public bool invisiblePlatforms;
	public bool needShuriken;

	public void StartCutscene()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			return;

		if(invisiblePlatforms)
		{
			// In the invisible-platform variant, owning either hookshot means no tutorial is
			// shown.
			if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot1") > 0 || 
				PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") > 0)
				return;

			if(!PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
				return;
		}

		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			// Example: needShuriken is false, itemNeeded is "Hookshot2" and
			// PlayerHaveItem("Hookshot2") returns 0, so Tutorial starts.
			if((needShuriken && !PlayerHaveShuriken()) || (!needShuriken && PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemNeeded) == 0))
				StartCoroutine("Tutorial");
		}
	}

	/// <summary>
	/// Checks six items in order and returns true as soon as one count is above zero. Both
	/// hookshots count here along with the star and grenade items.
	/// </summary>
	public bool PlayerHaveShuriken()
	{
		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronStar") > 0)
			return true;

		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("FireStar") > 0)
			return true;

		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("IceStar") > 0)
			return true;

		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("IceGranade") > 0)
			return true;

		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot1") > 0)
			return true;

		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") > 0)
			return true;

		return false;
	}

	IEnumerator Tutorial()
	{
		// On Hard difficulty it leaves cutscene mode, releases the camera and deactivates this
		// object without showing any dialogue.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			gameObject.SetActive(false);
			yield break;
		}

		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1;
		yield return gameTime.WaitForSeconds(.5f);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 pos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Unlike the other scenes, this target is not passed through ClampPosition. The tween
		// takes 0.7 s and the wait is 1.3 s, giving a 0.6 s hold before the dialogue.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15, 0.7f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.3f);

		if(invisiblePlatforms)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "InvisiblePlatforms", 
				gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle", true));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

			// When the missing item is "Hookshot2" but the player already holds "Hookshot1", Iris
			// explains that a single hookshot is not enough. Every other case gets the generic
			// "CantWithCurrentEquipment" lines.
			if(itemNeeded == "Hookshot2" && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot1") >= 1)
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CantWithSingleHookshot", 
					gameObject, PortraitType.RightPortrait, portraitPrefab, "Unhappy", true));
				
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CantWithSingleHookshot1", 
					gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle", true));
			}
			else
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CantWithCurrentEquipment", 
					gameObject, PortraitType.RightPortrait, portraitPrefab, "Unhappy", true));
				
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "CantWithCurrentEquipment1", 
					gameObject, PortraitType.RightPortrait, portraitPrefab, "Idle", true));

			}
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}

		yield return gameTime.WaitForSeconds(.5f);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos + Vector3.forward * -15, 0.7f).SetEase(Ease.InOutSine);
		// This 0.7 s wait matches the return tween, so cutscene mode ends only once the camera has
		// arrived.
		yield return gameTime.WaitForSeconds(.7f);
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		// Once deactivated, this object does not run the tutorial again unless something
		// re-enables it.
		gameObject.SetActive(false);
	}
}
