/*
 * Plays a short boss encounter cutscene whose dialogue depends on how many MeteorShard items the
 * player holds: 0, 1, 2, or any other count. MiniBossCutscene starts SkipCutsceneInput alongside
 * itself, waits on dialogue popups and DialogueSystem coroutines, and uses RaquelAppear and
 * RaquelDisappear to swap the boss and Raquel with teleport effects. Whether it finishes or is
 * skipped through EndCutscene, it saves MiniFinalBoss plus the scene name, which alreadySeen
 * checks, stops the music and deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class MiniFinalBossController : MonoBehaviour
{
	public GameObject teleportOut;

	public GameObject teleportIn;

	public GameObject body;

	public GameObject pivot;

	public GameObject raquelTeleportIn;

	public GameObject raquelPivot;

	public GameObject raquelBody;

	public GameObject raquelTeleportOut;

	public GameObject finalBossDialoguePopup;

	/// <summary>
	/// Public flag set only by EndCutscene, alongside the private cutsceneSkipped that guards
	/// teleport sounds.
	/// </summary>
	public bool skippedCutscene;

	private int numberOfPresses;

	private bool cutsceneSkipped;

	private GameObject dialogueInstance;

	/// <summary>
	/// Looks for the same key the cutscene saves, e.g. scene Tower gives MiniFinalBossTower.
	/// </summary>
	public bool alreadySeen()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MiniFinalBoss" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
		{
			return true;
		}
		return false;
	}

	private IEnumerator SkipCutsceneInput()
	{
		while (true)
		{
			// Yielding first means the check starts on the frame after the coroutine begins, so a
			// press on the starting frame is not counted.
			yield return null;
			if (PressedButton())
			{
				numberOfPresses++;
				// The first press shows the skip prompt on top of its siblings; the third press
				// ends the cutscene.
				if (numberOfPresses >= 1)
				{
					PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
					PseudoSingleton<Lists>.instance.skipCutsceneInputText.transform.SetAsLastSibling();
				}
				if (numberOfPresses >= 3)
				{
					EndCutscene();
				}
			}
		}
	}

	/// <summary>
	/// Tears down everything the cutscene may have opened: coroutines on this component, the skip
	/// prompt, the dialogue box, the top popup if any and the boss dialogue popup, then stops music
	/// and records the seen key so alreadySeen returns true next time.
	/// </summary>
	public void EndCutscene()
	{
		cutsceneSkipped = true;
		StopAllCoroutines();
		gameObject.SetActive(false);
		Debug.Log("Stopped all cutscenes");
		PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
		PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
		if (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			PseudoSingleton<PopupManager>.instance.ClosePopup();
		}
		if (dialogueInstance != null)
		{
			Object.Destroy(dialogueInstance.gameObject);
		}
		skippedCutscene = true;
		base.gameObject.SetActive(false);
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MiniFinalBoss" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
	}

	/// <summary>
	/// True on the frame Escape goes down or the skip button of the navigating player's input
	/// profile is pressed.
	/// </summary>
	public bool PressedButton()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}

	public IEnumerator MiniBossCutscene()
	{
		StartCoroutine("SkipCutsceneInput");
		pivot.gameObject.SetActive(true);
		if (!cutsceneSkipped)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fbTeleportIn, 2f, 1f);
		}
		// After the one-second teleport-in wait, the coroutine stops here if this object is no
		// longer active in the hierarchy.
		yield return gameTime.WaitForSeconds(1.0);
		if (!base.gameObject.activeInHierarchy)
		{
			yield break;
		}
		// Alma's portrait goes left when the first alive player stands left of the boss, right
		// otherwise.
		PortraitType almaPortraitOrientation = PortraitType.RightPortrait;
		if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position.x < base.transform.position.x)
		{
			almaPortraitOrientation = PortraitType.LeftPortrait;
		}
		// Branches on the shard count: 0 plays Boss1 with two Alma lines around a Raquel
		// appearance, 1 plays Boss2 with a Raquel and an Alma line, 2 plays only Boss3, and any
		// other value plays Boss4, both lines, then Boss4b.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") == 0)
		{
			dialogueInstance = Object.Instantiate(finalBossDialoguePopup, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
			dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.Boss1;
			// A destroyed Unity object compares equal to null, so this waits until the popup is
			// destroyed, either by itself or by EndCutscene.
			while (dialogueInstance != null)
			{
				yield return null;
			}
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhost1", "Alma1", base.gameObject, almaPortraitOrientation, PseudoSingleton<Lists>.instance.almaPortrait, "Angry", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return RaquelAppear();
			yield return gameTime.WaitForSeconds(0.5);
			yield return RaquelDisappear();
			yield return gameTime.WaitForSeconds(1.0);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhost1", "Alma2", base.gameObject, almaPortraitOrientation, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") == 1)
		{
			dialogueInstance = Object.Instantiate(finalBossDialoguePopup, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
			dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.Boss2;
			while (dialogueInstance != null)
			{
				yield return null;
			}
			yield return null;
			yield return RaquelAppear();
			yield return gameTime.WaitForSeconds(0.2f);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			// Raquel's line passes a null portrait and sets voiceOnlyPortrait to Raquel's
			// portrait; it is set back to Alma's before Alma speaks.
			PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = PseudoSingleton<Lists>.instance.raquelPortrait;
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhost2", "Raquel", base.gameObject, almaPortraitOrientation, null, "Angry", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return RaquelDisappear();
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = PseudoSingleton<Lists>.instance.almaPortrait;
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhost2", "Alma", base.gameObject, almaPortraitOrientation, PseudoSingleton<Lists>.instance.almaPortrait, "Angry", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return gameTime.WaitForSeconds(0.5);
		}
		else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") == 2)
		{
			yield return gameTime.WaitForSeconds(0.5);
			dialogueInstance = Object.Instantiate(finalBossDialoguePopup, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
			dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.Boss3;
			while (dialogueInstance != null)
			{
				yield return null;
			}
			yield return gameTime.WaitForSeconds(0.5);
		}
		else
		{
			yield return gameTime.WaitForSeconds(0.5);
			dialogueInstance = Object.Instantiate(finalBossDialoguePopup, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
			dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.Boss4;
			while (dialogueInstance != null)
			{
				yield return null;
			}
			yield return gameTime.WaitForSeconds(0.5);
			yield return RaquelAppear();
			yield return gameTime.WaitForSeconds(0.2f);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = PseudoSingleton<Lists>.instance.raquelPortrait;
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhost4", "Raquel", base.gameObject, almaPortraitOrientation, null, "Angry", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return RaquelDisappear();
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhost4", "Alma", base.gameObject, almaPortraitOrientation, PseudoSingleton<Lists>.instance.almaPortrait, "Angry", true, false, false, "", 0));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return gameTime.WaitForSeconds(0.5);
			dialogueInstance = Object.Instantiate(finalBossDialoguePopup, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
			dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.Boss4b;
			while (dialogueInstance != null)
			{
				yield return null;
			}
			yield return gameTime.WaitForSeconds(0.5);
		}
		// Reached only when the cutscene runs to the end; saves the same key EndCutscene saves.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MiniFinalBoss" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
		if (!cutsceneSkipped)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fbTeleportOut, 2f, 1f);
		}
		body.gameObject.SetActive(false);
		teleportOut.gameObject.SetActive(true);
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		// Same early exit as after the first wait; otherwise the teleport-out effect gets 1.5
		// seconds before the object hides.
		if (!base.gameObject.activeInHierarchy)
		{
			yield break;
		}
		yield return gameTime.WaitForSeconds(1.5);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the boss body, starts Raquel's teleport-in and the boss teleport-out effects, shows
	/// Raquel after 0.15 s and hides the boss pivot 0.2 s later, 0.35 s in all.
	/// </summary>
	public IEnumerator RaquelAppear()
	{
		Debug.Log("Soundddd2");
		if (!cutsceneSkipped)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fbTeleportOut, 2f, 1f);
		}
		body.gameObject.SetActive(false);
		raquelTeleportIn.gameObject.SetActive(true);
		teleportOut.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.15f);
		raquelPivot.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.2f);
		pivot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reverses RaquelAppear: Raquel's body hides with her teleport-out effect, the boss
	/// teleport-out is switched off and teleport-in on, and the boss pivot returns after 0.15 s;
	/// switching teleportOut off lets a later RaquelAppear activate it again.
	/// </summary>
	public IEnumerator RaquelDisappear()
	{
		Debug.Log("Soundddd");
		if (!cutsceneSkipped)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fbTeleportIn, 2f, 1f);
		}
		raquelBody.gameObject.SetActive(false);
		raquelTeleportOut.gameObject.SetActive(true);
		teleportOut.gameObject.SetActive(false);
		teleportIn.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.15f);
		pivot.gameObject.SetActive(true);
	}
}
