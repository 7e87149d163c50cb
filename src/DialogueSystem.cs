/*
 * Runs a dialogue box. OpenDialogueBox grows the box open over frames using unscaled time and then
 * stops the players. ShowDialogue spawns and places a portrait, shows the speaker's name, time and
 * hearts, then walks the XML nodes from TranslationSystem: it writes text, raises choice popups
 * and sends action messages to the caller. CloseDialogueBox resumes the players, shrinks the box
 * and hides it. The alreadyInDialogue flag is shared by these coroutines: ShowDialogue exits at
 * once while it is set and clears it when finished, and the close and reset paths clear it too.
 * lastNPCName and lastPortrait remember the previous speaker, so the name labels are re-applied
 * only when the speaker or side changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DialogueSystem : PseudoSingleton<DialogueSystem> {
	public DialogueWriter myWriter;
	public RectTransform boxTransform;
	[HideInInspector]
	public Image boxTransformImage;
	public bool inDialogueMode;
	public Transform leftPortraitPosition;
	public Transform rightPortraitPosition;
	public Transform digitalPortraitParent;
	public Transform digitalPortraitPosition;
	public FText npcNameLeft;
	public FText npcNameRight;
	public FText npcTimeLeft;
	public FText npcTimeRight;
	public Sprite heartFull;
	public Sprite heartEmpty;
	public Transform heartListLeft;
	public Transform heartListRight;
	public GameObject dialogueOverlay;
	[HideInInspector]
	public PortraitType currentPortrait;
	public bool introCutsceneMode;
	string lastNPCName;
	PortraitType lastPortrait;
	public bool alreadyInDialogue;
	/// <summary>
	/// Set once the digital portrait window has scaled open; later digital portraits skip the 0.3 s
	/// opening until CloseDigitalWindow clears it.
	/// </summary>
	bool digitalWindowOpen;
	/// <summary>
	/// Cleared on every open; if it is set before ShowDialogue, its VoiceController is used unless
	/// a portrait prefab replaces it.
	/// </summary>
	public GameObject voiceOnlyPortrait;
	public GameObject currentPortraitPrefab;
	public VoiceController currentVoiceController;

	public IEnumerator OpenDialogueBox(Vector3 characterPos) {
		if (PseudoSingleton<NotificationPopup>.instance != null) {
			PseudoSingleton<NotificationPopup>.instance.StopAllNotifications();
		}

		// A string-based StopCoroutine only stops coroutines started by name, which is how
		// CloseDialogueBoxCaller starts the close.
		StopCoroutine("CloseDialogueBox");
		if (alreadyInDialogue) {
			// When a dialogue is already running and no popup is open, the open is replaced by a
			// full reset. With popups open, the writer is released and stopped, then there is a
			// short pause before reopening.
			if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0) {
				ResetDialogue();
				yield break;
			}
			myWriter.hasReleasedButton = true;
			myWriter.StopAllCoroutines();
			yield return gameTime.IndependentWaitSeconds(0.1f);
		}
		voiceOnlyPortrait = null;

		if (PseudoSingleton<MobileControllersManager>.instance != null) {
			PseudoSingleton<MobileControllersManager>.instance.HideMobileControllers();
		}
		// Kills any colour fade left on the overlay by CloseDialogueBox, then toggles the overlay
		// off and on so it is active again.
		dialogueOverlay.GetComponent<Image>().DOKill();
		dialogueOverlay.gameObject.SetActive(false);
		dialogueOverlay.gameObject.SetActive(true);
		myWriter.ApagarTudo();
		if (introCutsceneMode) {
			ApplyCutsceneMode();
		} else {
			DefaultDialogueMode(characterPos);
		}
		transform.SetAsLastSibling();
		boxTransform.gameObject.SetActive(true);
		// Height grows by 8 per unscaled second, so opening takes about 1/8 s even when
		// Time.timeScale is 0. At 60 fps each frame adds about 0.133, reaching 1 after 8 frames;
		// any overshoot is snapped back to exactly 1 at the end.
		boxTransform.transform.localScale = new Vector3(1, 0, 0);
		while (boxTransform.transform.localScale.y < 1) {
			boxTransform.transform.localScale += Vector3.up * Time.unscaledDeltaTime * 8;
			yield return null;
		}
		// Players are stopped only once the box is fully open.
		if (PseudoSingleton<PlayersManager>.instance != null) {
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		}
		inDialogueMode = true;
		boxTransform.transform.localScale = new Vector3(1, 1, 1);
	}

	void ApplyCutsceneMode() {
		if (boxTransformImage == null) {
			boxTransformImage = boxTransform.GetComponent<Image>();
		}
		boxTransformImage.enabled = false;
		// Cutscene mode hides the box background and uses its own anchor offset.
		boxTransform.anchoredPosition = new Vector2(-5, 36);
	}

	void DefaultDialogueMode(Vector3 characterPos) {
		boxTransform.anchoredPosition = new Vector2(0, 33);
		
        if( boxTransformImage == null ) {
			boxTransformImage = boxTransform.GetComponent<Image>();
		}
        if( boxTransformImage != null ) {
			boxTransformImage.enabled = true;
		}
		boxTransformImage.enabled = true;

	}

	/// <summary>
	/// Stops every coroutine on this component, including a running ShowDialogue or
	/// OpenDialogueBox, before starting the close by name.
	/// </summary>
	public void CloseDialogueBoxCaller() {
		StopAllCoroutines();
		ClearNPCName();
		alreadyInDialogue = false;
		StartCoroutine("CloseDialogueBox");
	}

	/// <summary>
	/// Also stops the writer's coroutines, then restarts the open sequence by name.
	/// </summary>
	public void ResetDialogue() {
        myWriter.StopAllCoroutines( );
		StopAllCoroutines();
		ClearNPCName( );
		alreadyInDialogue = false;
		StartCoroutine( "OpenDialogueBox" );
	}

	public void DisableDialogueOverlay() {
		dialogueOverlay.gameObject.SetActive(false);
	}

	public IEnumerator CloseDialogueBox() {
		if (PseudoSingleton<PlayersManager>.instance != null) {
			PseudoSingleton<PlayersManager>.instance.ResumeAllPlayers();
		}
		PseudoSingleton<PopupManager>.instance.blockClicks = false;
		inDialogueMode = false;
		// The shrink mirrors the opening: from 1, y drops by 8 per unscaled second until it
		// reaches 0 or below.
		boxTransform.transform.localScale = new Vector3(1, 1, 1);

		while (boxTransform.transform.localScale.y > 0) {
			boxTransform.transform.localScale -= Vector3.up * Time.unscaledDeltaTime * 8;
			yield return null;
		}

		// SetUpdate(true) lets the fade run on unscaled time.
		dialogueOverlay.GetComponent<Image>().DOColor(Color.clear, 0.3f).SetUpdate(true);

		dialogueOverlay.gameObject.SetActive(false);
		boxTransform.gameObject.SetActive(false);
		alreadyInDialogue = false;
		myWriter.ApagarTudo();

	}


	public void CloseDigitalWindow() {
		digitalWindowOpen = false;
		digitalPortraitParent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clearing lastNPCName makes the next ShowNPCName apply its labels again, even for the same
	/// speaker.
	/// </summary>
	public void ClearNPCName() {
		lastNPCName = "";
		npcNameLeft.gameObject.SetActive(false);
		npcNameRight.gameObject.SetActive(false);
		npcTimeRight.gameObject.SetActive(false);
		npcTimeLeft.gameObject.SetActive(false);
		ClearHearts();
	}

	/// <summary>
	/// Kills the looping pulse tweens without completing them and resets every heart's scale, so no
	/// heart is left mid-pulse.
	/// </summary>
	public void ClearHearts() {

		heartListLeft.gameObject.SetActive(false);
		heartListRight.gameObject.SetActive(false);

        for ( int i = 0; i < heartListLeft.childCount; i++ ) {
			heartListLeft.GetChild( i ).DOKill(false);
			heartListLeft.GetChild( i ).transform.localScale = Vector3.one;
		}

        for ( int i = 0; i < heartListRight.childCount; i++ ) {
			heartListRight.GetChild( i ).DOKill( false );
			heartListRight.GetChild( i ).transform.localScale = Vector3.one;
		}

	}


	/// <summary>
	/// A non-empty minorNpcName takes priority. Otherwise the name comes from the portrait's
	/// PortraitController. An empty result hides every name and time label and returns.
	/// </summary>
	public void ShowNPCName(GameObject currentPortrait, PortraitType portraitOrientation, string minorNpcName, int minorNpcRemainingTime) {

		string npcName = minorNpcName;

		if (npcName == "") {
			npcName = currentPortrait.GetComponent<PortraitController>().npcName;
		}
		if (npcName == "") {
			lastNPCName = "";
			npcNameRight.gameObject.SetActive(false);
			npcTimeRight.gameObject.SetActive(false);
			npcNameLeft.gameObject.SetActive(false);
			npcTimeLeft.gameObject.SetActive(false);
			return;
		}

		// The 1 labels sit on the portrait's side and the 2 labels on the opposite side; any
		// orientation other than RightPortrait uses the left ones.
		FText npcName1 = npcNameLeft;
		FText npcTime1 = npcTimeLeft;
		if (portraitOrientation == PortraitType.RightPortrait) {
			npcName1 = npcNameRight;
			npcTime1 = npcTimeRight;
		}

		FText npcName2 = npcNameRight;
		FText npcTime2 = npcTimeRight;
		if (portraitOrientation == PortraitType.RightPortrait) {
			npcName2 = npcNameLeft;
			npcTime2 = npcTimeLeft;
		}

		// Named NPCs show their time string; minor NPCs show the hours left, computed from
		// minorNpcRemainingTime, followed by a translated suffix.
		if (minorNpcName == "") {
			npcName1.text = TranslationSystem.FindTerm("NPCNames", npcName);
			npcTime1.text = PseudoSingleton<Helpers>.instance.GetNPCTimeString(npcName);
		} else {
			npcName1.text = TranslationSystem.FindTerm("NPCNames", minorNpcName);
			npcTime1.text = PseudoSingleton<Helpers>.instance.GetRemainingTimeInHoursFromAStartingNPCTime(minorNpcRemainingTime).ToString() + " " + TranslationSystem.FindTerm("Terms", "HoursRemaining");
		}

		// With timeAssist on, the time label is drawn gray.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist)
		{
			npcTime1.color = Color.gray;
		}
		npcName1.originalText = "";
		npcTime1.originalText = "";
		npcName1.gameObject.SetActive(true);
		npcTime1.gameObject.SetActive(true);
		npcName2.gameObject.SetActive(false);
		npcTime2.gameObject.SetActive(false);

		npcName1.transform.SetAsLastSibling();
		npcTime1.transform.SetAsLastSibling();

		// Hearts appear only for named, non-minor NPCs other than "Alma" whose NPC object does not
		// set dontShowHearts; only the heart list on the portrait's side is shown.
		if (npcName != "Alma" && minorNpcName == "" && npcName != "" && !PseudoSingleton<Helpers>.instance.GetNPCObject(npcName).dontShowHearts) {
			Transform heartList = null;
			if (portraitOrientation == PortraitType.RightPortrait) {
				heartList = heartListRight;
			} else {
				heartList = heartListLeft;
			}

			heartListRight.gameObject.SetActive(false);
			heartListLeft.gameObject.SetActive(false);
			heartList.gameObject.SetActive(true);
			for (int i = 0; i < heartList.childCount; i++) {
				heartList.GetChild(i).GetComponent<Image>().sprite = heartEmpty;
			}
			// Keeps the stored affinity within 1..4. Values at or below 0 become 1. Values at or
			// above 4 become 4 and request the "LoveNPC" achievement each time the name is shown.
			if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity <= 0) {
				PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity = 1;
			}
			if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4) {
				PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("LoveNPC");
				PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity = 4;
			}
			// Example: affinity 3 with five hearts gives children 0-2 full and children 3-4 empty.
			// Child 2 pulses between 0.9 and 1.1 scale in an endless yoyo. The loop stops early if
			// there are fewer hearts than the affinity.
			for (int i = 0; i < PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity; i++) {
				if (i >= heartList.childCount) {
					break;
				}
				heartList.GetChild(i).GetComponent<Image>().sprite = heartFull;
				heartList.GetChild(i).transform.localScale = Vector3.one;

				if (i == PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity - 1) {
					heartList.GetChild(i).transform.localScale = Vector3.one * 0.9f;
					heartList.GetChild(i).transform.DOKill(false);
					heartList.GetChild(i).DOScale(1.1f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
				}
			}
			heartList.SetAsLastSibling();
		} else {
			ClearHearts();
		}

		// For the same speaker on the same side, the label texts are set but ApplyText is skipped.
		if (npcName == lastNPCName && lastPortrait == portraitOrientation) {
			return;
		}
		lastPortrait = portraitOrientation;
		lastNPCName = npcName;
		npcName1.ApplyText(true, true);
		npcTime1.ApplyText(true, true);
	}

	/// <summary>
	/// Returns at once if a dialogue is already running. The previous portrait is destroyed, and a
	/// fresh one is made from portraitPrefab on each call.
	/// </summary>
	public IEnumerator ShowDialogue(string characterName, string dialogueID, GameObject caller,
	PortraitType portraitType = PortraitType.LeftPortrait, GameObject portraitPrefab = null, string portraitAnimation = "", bool animationLoop = true, bool flipPortrait = false, bool terminalDialogue = false, string minorNpcName = "", int minorNpcTime = 0) {
		if (alreadyInDialogue) {
			yield break;
		}
		alreadyInDialogue = true;
		if (currentPortraitPrefab != null) {
			Destroy(currentPortraitPrefab.gameObject);
		}
		currentPortraitPrefab = null;
		currentVoiceController = null;
		if (voiceOnlyPortrait != null) {
			currentVoiceController = voiceOnlyPortrait.GetComponent<VoiceController>();
		}
		if (portraitPrefab != null) {
			currentPortraitPrefab = Instantiate(portraitPrefab) as GameObject;
			// Setting transform.parent keeps the world transform, so the prefab's own local scale
			// is copied back.
			currentPortraitPrefab.transform.parent = transform;
			currentPortraitPrefab.transform.localScale = portraitPrefab.transform.localScale;
			PseudoSingleton<Helpers>.instance.SetRectPivotToSprite(currentPortraitPrefab.GetComponent<Image>());
			currentVoiceController = currentPortraitPrefab.GetComponent<VoiceController>();
			currentPortrait = portraitType;
			// Left portraits get a positive x scale and right portraits a negative one, which
			// mirrors them.
			if (portraitType == PortraitType.LeftPortrait) {
				currentPortraitPrefab.transform.localScale = new Vector3(Mathf.Abs(currentPortraitPrefab.transform.localScale.x),
				Mathf.Abs(currentPortraitPrefab.transform.localScale.y), 1);
				currentPortraitPrefab.transform.position = leftPortraitPosition.position;
			}
			if (portraitType == PortraitType.RightPortrait) {
				currentPortraitPrefab.transform.localScale = new Vector3(-Mathf.Abs(currentPortraitPrefab.transform.localScale.x),
				Mathf.Abs(currentPortraitPrefab.transform.localScale.y), 1);
				currentPortraitPrefab.transform.position = rightPortraitPosition.position;
			}

			// Digital portraits move under the digital window. The first time, the window scales
			// in x from 0 to 1 over 0.3 s, and the portrait stays hidden until the wait ends.
			if (portraitType == PortraitType.DigitalPortrait) {
				currentPortraitPrefab.transform.parent = digitalPortraitParent;
				currentPortraitPrefab.transform.position = digitalPortraitPosition.position;
				if (!digitalWindowOpen) {
					digitalWindowOpen = true;
					currentPortraitPrefab.gameObject.SetActive(false);
					digitalPortraitParent.gameObject.SetActive(true);
					digitalPortraitParent.transform.DOKill(false);
					digitalPortraitParent.transform.localScale = new Vector3(0, 1, 1);
					digitalPortraitParent.transform.DOScaleX(1, 0.3f).SetEase(Ease.Linear).SetUpdate(true);

					yield return gameTime.IndependentWaitSeconds(0.3f);
					currentPortraitPrefab.gameObject.SetActive(true);
				}

				// Puts the portrait first among the window's children, so it is drawn behind them.
				currentPortraitPrefab.transform.SetAsFirstSibling();
			}

			if (!string.IsNullOrEmpty(portraitAnimation)) {
				if (animationLoop) {
					currentPortraitPrefab.GetComponent<SpriteAnimator>().PlayAnimationLoop(portraitAnimation);
				} else {
					currentPortraitPrefab.GetComponent<SpriteAnimator>().PlayAnimationOnce(portraitAnimation);
				}
			}

			// Negates whatever x scale the side gave, so a flipped left portrait faces the same
			// way as an unflipped right one.
			if (flipPortrait) {
				currentPortraitPrefab.transform.localScale = new Vector3(-currentPortraitPrefab.transform.localScale.x,
				currentPortraitPrefab.transform.localScale.y, 1);
			}

			// Portrait objects whose name contains "Fairy" bob 10 units up and down forever. This
			// tween is not set to unscaled update, so it follows Time.timeScale.
			if (currentPortraitPrefab.gameObject.name.Contains("Fairy")) {
				currentPortraitPrefab.transform.DOLocalMoveY(currentPortraitPrefab.transform.localPosition.y + 10, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
			}

			// With a portrait, the name is shown only when timeOfDayPasses is on and no cutscene
			// is running.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses && (PseudoSingleton<CutsceneController>.instance == null || !PseudoSingleton<CutsceneController>.instance.duringCutscene)) {
				ShowNPCName(currentPortraitPrefab, portraitType, minorNpcName, minorNpcTime);
			}
		} else {
			// Without a portrait, a name is shown only for a minor NPC; otherwise the labels are
			// cleared.
			if (minorNpcName != "") {
				ShowNPCName(null, portraitType, minorNpcName, minorNpcTime);
			} else {
				ClearNPCName();
			}
		}

		bool optionalBool = false;
		XmlNodeList nodeList = TranslationSystem.FindDialogue(characterName, dialogueID);
		// A missing dialogue writes a fallback line naming the character and id instead.
		if (nodeList == null) {
			yield return StartCoroutine(myWriter.writeText("text not found for " + characterName + " with id " + dialogueID, optionalBool));
		}
		if (nodeList != null) {
			// Nodes run in document order, and each text waits for the writer to finish before the
			// next node.
			foreach (XmlNode node in nodeList) {
				myWriter.terminalDialogue = terminalDialogue;
				if (node.LocalName == "text") {
					yield return StartCoroutine(myWriter.writeText(node.InnerText, optionalBool));
				}

				if (node.LocalName == "question") {
					bool shouldCloseBox = false;
					// meteor and goodbye are presence flags: only whether the attribute exists
					// matters, not its value.
					if (node.Attributes["meteor"] != null) {
						shouldCloseBox = true;
					}
					bool optionalBool0 = false;
					if (node.Attributes["goodbye"] != null) {
						optionalBool0 = true;
					}
					{
						var dialogs_rewrite = node;
						var cMessages = new List<string>();
						var cRandomRoller = new List<string>();
						var cProbabilities = new List<string>();
						var cSize = 0;
						// Each child of a question becomes one choice. The three lists stay
						// index-aligned: the choice text, its event attribute, and its optional p,
						// or an empty string when p is absent.
						foreach (XmlNode message in dialogs_rewrite) {
							cMessages.Add(message.InnerText);
							cRandomRoller.Add(message.Attributes["event"].Value);
							if(message.Attributes["p"] != null )
							cProbabilities.Add(message.Attributes["p"].Value);
							else cProbabilities.Add("");
							cSize += 1;
						}

						PseudoSingleton<PopupManager>.instance.ChoicePopup(caller, cMessages, cRandomRoller, cProbabilities, shouldCloseBox, optionalBool0);


						// Waits one frame at a time until every popup is closed, so the next node
						// runs only after a choice is made.
						while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {

							yield return null;
						}
					}

				}

				// Sends the event name as a message to the caller, with p as a string argument
				// when present. DontRequireReceiver means a missing handler raises no error.
				if (node.LocalName == "action") {
					if (node.Attributes["p"] != null) {
						caller.SendMessage(node.Attributes["event"].Value, node.Attributes["p"].Value, SendMessageOptions.DontRequireReceiver);
					} else {
						caller.SendMessage(node.Attributes["event"].Value, SendMessageOptions.DontRequireReceiver);
					}
				}

			}
		}

		// Destroys the portrait and frees the guard once all nodes are done; the box itself stays
		// open.
		if (currentPortraitPrefab != null) {
			Destroy(currentPortraitPrefab.gameObject);
		}
		alreadyInDialogue = false;
	}
}
