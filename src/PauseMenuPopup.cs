/*
 * Drives the pause menu popup: it slides its panel sideways between a menu section and an
 * equipment section, rewires controller navigation between buttons, and lets meteor dust be spent
 * either on the player's remaining hours or on Iris. OnEnable greys the map button where it does
 * not apply and sets the explorer buttons by difficulty. It then runs AdjustMeteorDustButton
 * before AdjustIrisButtonPath, because the first decides whether the Iris button is active and the
 * second reads that. The static lastMenuPos holds the current section for Update, Start and
 * EndPauseCutscene. Disabling the popup saves the game in the main story when at most one popup is
 * left open.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuPopup : PausePopup
{
	/// <summary>
	/// Current section. It is static, so every instance shares it. Update uses it to pick which
	/// interface button switches section, and EndPauseCutscene uses it to choose which arrows and
	/// the character mask to hide.
	/// </summary>
	public static LastMenuPosition lastMenuPos;

	public GameObject startingMenuPosition;

	public GameObject startingMapPosition;

	public GameObject startingEquipPosition;

	public TButtonNavigation irisButton;

	public TButtonNavigation[] rightEquipMenuButtons;

	public TButtonNavigation[] configButtons;

	public static bool PauseMenuCutscene;

	public FText helpText;

	private RectTransform myRect;

	public GameObject meteorDustButton;

	public FText meteorDustText;

	public GameObject explorerButton;

	public GameObject explorerOptionsButton;

	public Image mapButtonImage;

	public Image mapButtonIcon;

	public FText mapButtonText;

	public TButtonNavigation swordButton;

	public TButtonNavigation gunButton;

	/// <summary>
	/// Set true by GiveDustToIris; while it is true, Update returns before the base class can
	/// handle any input.
	/// </summary>
	private bool duringIrisDialogue;

	public GameObject menuArrows;

	public GameObject equipArrows;

	public GameObject mapArrows;

	public GameObject characterMask;

	public override void OnEnable()
	{
		// The map button is only tinted grey here, not disabled. This happens outside the main
		// story, and in the room whose scene is FlashbackRoom; the playerRoom null check lets the
		// tint apply before any room is known.
		if (Helpers.instance.GetPlayerData().gameType != GameType.MainStory || (MapManager.instance.playerRoom != null && MapManager.instance.playerRoom.sceneName == "FlashbackRoom"))
		{
			mapButtonImage.color = Color.grey;
			mapButtonIcon.color = Color.grey;
			mapButtonText.color = Color.grey;
		}
		base.OnEnable();
		// On Easy the options button takes the explorer button's place in the up/down chain; on
		// Medium the chain points back to the explorer button. Both relinks read explorerButton's
		// onUp/onDown, so those neighbours must be assigned even while it is inactive.
		if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
		{
			if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Easy)
			{
				explorerButton.gameObject.SetActive(value: false);
				explorerOptionsButton.gameObject.SetActive(value: true);
				explorerButton.GetComponent<TButtonNavigation>().onUp.GetComponent<TButtonNavigation>().onDown = explorerOptionsButton;
				explorerButton.GetComponent<TButtonNavigation>().onDown.GetComponent<TButtonNavigation>().onUp = explorerOptionsButton;
			}
			if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Medium)
			{
				explorerButton.gameObject.SetActive(value: true);
				explorerOptionsButton.gameObject.SetActive(value: false);
				explorerButton.GetComponent<TButtonNavigation>().onUp.GetComponent<TButtonNavigation>().onDown = explorerButton;
				explorerButton.GetComponent<TButtonNavigation>().onDown.GetComponent<TButtonNavigation>().onUp = explorerButton;
			}
			// On Hard, neither button is shown and no neighbour link is rewritten, so the buttons
			// above and below keep whatever onUp/onDown they already had.
			if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				explorerButton.gameObject.SetActive(value: false);
				explorerOptionsButton.gameObject.SetActive(value: false);
			}
		}
		AdjustMeteorDustButton();
		AdjustIrisButtonPath();
	}

	/// <summary>
	/// With the Iris button visible, it is inserted between the gun button and the meteor dust
	/// button. Up and left go to gun, down goes to dust, and right takes the sword button's right
	/// target. Otherwise gun and dust link to each other directly.
	/// </summary>
	public void AdjustIrisButtonPath()
	{
		// activeInHierarchy is also false when a parent is inactive, so the button counts as
		// hidden in that case too.
		if (irisButton.gameObject.activeInHierarchy)
		{
			meteorDustButton.GetComponent<TButtonNavigation>().onUp = irisButton.gameObject;
			gunButton.onRight = irisButton.gameObject;
			irisButton.onUp = gunButton.gameObject;
			irisButton.onLeft = gunButton.gameObject;
			irisButton.onDown = meteorDustButton.gameObject;
			irisButton.onRight = swordButton.onRight;
		}
		else
		{
			gunButton.onRight = swordButton.onRight;
			meteorDustButton.GetComponent<TButtonNavigation>().onUp = gunButton.gameObject;
		}
	}

	/// <summary>
	/// Owning dust now, or ever having owned it, sets the persistent CollectedMeteorDustOnce flag
	/// and shows the count. Never having had any darkens the button to black at 0.8 alpha and shows
	/// a grey "?". The same flag then gates the Iris button.
	/// </summary>
	public void AdjustMeteorDustButton()
	{
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce") || Helpers.instance.PlayerHaveItem("MeteorDust") > 0)
		{
			// The flag is added only when missing, so dataStrings holds it at most once.
			if (!Helpers.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce"))
			{
				Helpers.instance.GetPlayerData().dataStrings.Add("CollectedMeteorDustOnce");
			}
			meteorDustText.originalText = "";
			meteorDustText.text = "x" + Helpers.instance.NumberWithZero(Helpers.instance.PlayerHaveItem("MeteorDust"));
			meteorDustText.ApplyText();
		}
		else
		{
			meteorDustButton.GetComponent<TButtonNavigation>().useDefaultNormalColor = false;
			meteorDustButton.GetComponent<TButtonNavigation>().normalColor = new Color(0f, 0f, 0f, 0.8f);
			meteorDustButton.GetComponent<Image>().color = meteorDustButton.GetComponent<TButtonNavigation>().normalColor;
			meteorDustText.text = "[gray]?";
			meteorDustText.originalText = "";
			meteorDustText.ApplyText();
			// Each child that has an Image is darkened to 0.15 grey; children without one are
			// skipped.
			for (int i = 0; i < meteorDustButton.transform.childCount; i++)
			{
				if (meteorDustButton.transform.GetChild(i).GetComponent<Image>() != null)
				{
					meteorDustButton.transform.GetChild(i).GetComponent<Image>().color = new Color(0.15f, 0.15f, 0.15f);
				}
			}
		}
		if (Helpers.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce"))
		{
			// The Iris button also needs the Iris flag, a LevelController in the scene, and its
			// irisBot active in the hierarchy. If LevelController.instance is null, the check
			// stops before irisBot is read.
			if (Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") && LevelController.instance != null && LevelController.instance.irisBot.gameObject.activeInHierarchy)
			{
				irisButton.gameObject.SetActive(value: true);
			}
			else
			{
				irisButton.gameObject.SetActive(value: false);
			}
		}
		else
		{
			irisButton.gameObject.SetActive(value: false);
		}
	}

	public override void Update()
	{
		if (duringIrisDialogue)
		{
			return;
		}
		if (TEventSystem.instance.ignoreInputs)
		{
			return;
		}
		base.Update();
		// The tertiary button moves from Equips to Menu, and the secondary button moves from Menu
		// to Equips. The switch happens before the second check, so if both are pressed in the
		// same frame while on Equips, the first switches to Menu and the second switches straight
		// back.
		if (GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).TertiaryInterfaceButtonDown() && lastMenuPos == LastMenuPosition.Equips)
		{
			SelectedMenu(startingMenuPosition);
			TEventSystem.instance.SelectObject(startingMenuPosition);
		}
		if (GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SecondaryInterfaceButtonDown() && lastMenuPos == LastMenuPosition.Menu)
		{
			SelectedEquip();
			TEventSystem.instance.SelectObject(startingEquipPosition);
		}
	}

	public override void Start()
	{
		base.Start();
		// lastMenuPos is set to Equips before the section checks, so the popup opens on Equips at
		// x 0 with startingEquipPosition selected. Start also caches myRect, which SelectedMenu
		// and SelectedEquip need. Section offsets are Menu -400, Map 400 and Equips 0.
		lastMenuPos = LastMenuPosition.Equips;
		myRect = GetComponent<RectTransform>();
		if (lastMenuPos == LastMenuPosition.Menu)
		{
			TEventSystem.instance.SelectObject(startingMenuPosition);
			myRect.anchoredPosition = new Vector2(-400f, myRect.anchoredPosition.y);
		}
		if (lastMenuPos == LastMenuPosition.Map)
		{
			myRect.anchoredPosition = new Vector2(400f, myRect.anchoredPosition.y);
		}
		if (lastMenuPos == LastMenuPosition.Equips)
		{
			TEventSystem.instance.SelectObject(startingEquipPosition);
			myRect.anchoredPosition = new Vector2(0f, myRect.anchoredPosition.y);
		}
	}

	public void SelectedMenu()
	{
		// Parameterless overloads, for callers that have no button to pass; they forward null.
		SelectedMenu(null);
	}

	public void SelectedEquip()
	{
		SelectedEquip(null);
	}

	/// <summary>
	/// Moves to the Menu section, placed as Start places it; the button is not used.
	/// </summary>
	public void SelectedMenu(GameObject button)
	{
		lastMenuPos = LastMenuPosition.Menu;
		myRect.anchoredPosition = new Vector2(-400f, myRect.anchoredPosition.y);
	}

	/// <summary>
	/// Returns to the Equips section at x 0; the button argument is not read.
	/// </summary>
	public void SelectedEquip(GameObject button)
	{
		lastMenuPos = LastMenuPosition.Equips;
		myRect.anchoredPosition = new Vector2(0f, myRect.anchoredPosition.y);
	}

	public void ShowHelpText(string buttonName)
	{
		// Each name is tested with its own if, and none clears the text. An unrecognised name
		// therefore leaves the previous help text, with only originalText reset.
		helpText.originalText = "";
		if (buttonName == "Map")
		{
			helpText.text = TranslationSystem.FindTerm("Terms", "MapButtonSelected");
		}
		if (buttonName == "Cogs")
		{
			helpText.text = TranslationSystem.FindTerm("Terms", "CogButtonSelected");
		}
		if (buttonName == "Chips")
		{
			helpText.text = TranslationSystem.FindTerm("Terms", "ChipButtonSelected");
		}
		if (buttonName == "Blueprints")
		{
			// Owning PortableCrafting replaces the blueprint hint with the crafting term.
			if (Helpers.instance.PlayerHaveItem("PortableCrafting") > 0)
			{
				helpText.text = TranslationSystem.FindTerm("Terms", "Craft");
			}
			else
			{
				helpText.text = TranslationSystem.FindTerm("Terms", "BlueprintButtonSelected");
			}
		}
		if (buttonName == "Materials")
		{
			helpText.text = TranslationSystem.FindTerm("Terms", "MaterialButtonSelected");
		}
		if (buttonName == "Contacts")
		{
			// Contacts shows "?" until the FinishedFirstPart flag exists.
			if (Helpers.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
			{
				helpText.text = TranslationSystem.FindTerm("Terms", "ContactButtonSelected");
			}
			else
			{
				helpText.text = "?";
			}
		}
		if (buttonName == "Dust")
		{
			if (Helpers.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce"))
			{
				// The chip variant is used when AnimaChip is counted by either
				// NumberOfChipsEquipped call, the plain one or the one given 1.
				if (Helpers.instance.NumberOfChipsEquipped("AnimaChip") > 0 || Helpers.instance.NumberOfChipsEquipped("AnimaChip", 1) > 0)
				{
					helpText.text = TranslationSystem.FindTerm("Terms", "MeteorDustButtonSelectedChip");
				}
				else
				{
					helpText.text = TranslationSystem.FindTerm("Terms", "MeteorDustButtonSelected");
				}
			}
			else
			{
				helpText.text = "?";
			}
		}
		if (buttonName == "Iris")
		{
			helpText.text = TranslationSystem.FindTerm("Terms", "IrisTimeButton");
		}
		// Weapon buttons are matched by GameObject name. With prompts hidden, both show the fixed
		// English "Equip Weapons". Otherwise the text carries a [weapon0input] or [weapon1input]
		// tag.
		if (HideHUDCheat.buttonPromptsHidden)
		{
			if (buttonName == swordButton.gameObject.name || buttonName == gunButton.gameObject.name)
			{
				helpText.text = "Equip Weapons";
			}
		}
		else
		{
			if (buttonName == swordButton.gameObject.name)
			{
				helpText.text = TranslationSystem.FindTerm("Terms", "WeaponButtonSelected") + " [weapon0input]";
			}
			if (buttonName == gunButton.gameObject.name)
			{
				helpText.text = TranslationSystem.FindTerm("Terms", "WeaponButtonSelected") + " [weapon1input]";
			}
		}
		helpText.ApplyText();
	}

	public void ClickedOnIrisButton()
	{
		// When time of day does not pass, a message refuses the action. With dust in hand, a
		// confirmation popup opens, passing the name IrisDustConfirm, which matches the method
		// below. With no dust, only the negative sound plays.
		if (!Helpers.instance.GetPlayerData().timeOfDayPasses)
		{
			string st = TranslationSystem.FindTerm("Terms", "CantDoThisNow");
			PopupManager.instance.MessagePopup(base.gameObject, st);
		}
		else if (Helpers.instance.PlayerHaveItem("MeteorDust") > 0)
		{
			string text = TranslationSystem.FindTerm("Terms", "RemainingIrisTime");
			text = text + "\n" + TranslationSystem.FindTerm("Terms", "IncreaseIrisTime");
			PopupManager.instance.ConfirmationPopup(base.gameObject, "IrisDustConfirm", text);
		}
		else
		{
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
		}
	}

	public void IrisDustConfirm()
	{
		StartCoroutine("GiveDustToIris");
	}

	private IEnumerator GiveDustToIris()
	{
		duringIrisDialogue = true;
		bool isCrystalIntroDialog = false;
		// Iris's hours are checked before the +25. For example, 10 hours picks the short
		// near-death dialogue and ends at 35; 15 or more picks the three-line dialogue.
		if (Helpers.instance.GetNPCData("IrisNPC").remainingHours < 15)
		{
			isCrystalIntroDialog = true;
		}
		Helpers.instance.ConsumeItem("MeteorDust", 1);
		Helpers.instance.GetNPCData("IrisNPC").remainingHours += 25;
		Helpers.instance.GetNPCData("IrisNPC").affinity++;
		Helpers.instance.GetPlayerData().dataStrings.Remove("IrisAlmostOutOfTimeCutscene");
		// Affinity goes up by one per dust and is capped at 4, which is also the threshold for the
		// best-friend scene below.
		if (Helpers.instance.GetNPCData("IrisNPC").affinity >= 4)
		{
			Helpers.instance.GetNPCData("IrisNPC").affinity = 4;
		}
		AchievementUnlockedPopup.instance.AddAchievement("GiveDust");
		TEventSystem.instance.DeselectCurrentObject();
		// The popup is moved 400 units up, and the dialogue box then opens at that new position.
		base.transform.position += Vector3.up * 400f;
		if (isCrystalIntroDialog)
		{
			yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisMeteorNearDeath", "Iris", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "Sad"));
			yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		}
		else
		{
			yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisMeteor", "Iris", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "Surprised"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisMeteor", "Iris2", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "Sad"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisMeteor", "Iris3", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "HappySad"));
			yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		}
		// The best-friend scene plays once: the IrisBestFriends flag is added before the dialogue
		// starts, so later gifts skip it.
		if (Helpers.instance.GetNPCData("IrisNPC").affinity >= 4 && !Helpers.instance.GetPlayerData().dataStrings.Contains("IrisBestFriends"))
		{
			Helpers.instance.GetPlayerData().dataStrings.Add("IrisBestFriends");
			yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Iris", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "HappySad"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Alma", base.gameObject, PortraitType.RightPortrait, Lists.instance.almaPortrait, "Idle"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Iris2", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "Idle"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Iris3", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "Sad"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Iris4", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "HappySad"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Iris5", base.gameObject, PortraitType.LeftPortrait, Lists.instance.irisPortrait, "Angry"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Alma2", base.gameObject, PortraitType.RightPortrait, Lists.instance.almaPortrait, "Happy"));
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisBestFriend", "Alma3", base.gameObject, PortraitType.RightPortrait, Lists.instance.almaPortrait, "Idle"));
			yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		}
		// Runs after every dialogue coroutine has finished, so the popup stays open through the
		// whole conversation.
		ClosePopup();
	}

	public void ClickedOnMeteorDust()
	{
		// Same gate as the Iris button, except the dust must also have been collected at least
		// once. The confirmation text switches to the chip variant when AnimaChip is equipped.
		if (!Helpers.instance.GetPlayerData().timeOfDayPasses)
		{
			string st = TranslationSystem.FindTerm("Terms", "CantDoThisNow");
			PopupManager.instance.MessagePopup(base.gameObject, st);
		}
		else if (Helpers.instance.GetPlayerData().dataStrings.Contains("CollectedMeteorDustOnce") && Helpers.instance.PlayerHaveItem("MeteorDust") > 0)
		{
			string text = TranslationSystem.FindTerm("Terms", "MeteorDustConfirm");
			if (Helpers.instance.NumberOfChipsEquipped("AnimaChip") > 0 || Helpers.instance.NumberOfChipsEquipped("AnimaChip", 1) > 0)
			{
				text = TranslationSystem.FindTerm("Terms", "MeteorDustConfirmChip");
			}
			text = text + "\n" + TranslationSystem.FindTerm("Terms", "MeteorDustConfirm2");
			PopupManager.instance.ConfirmationPopup(base.gameObject, "MeteorDustConfirm", text);
		}
		else
		{
			AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative);
		}
	}

	public void MeteorDustConfirm()
	{
		// Only when this GameObject also has a MaterialsPopup does ClosePopup get subscribed to
		// popupClosedDelegate; ClosePopup unsubscribes itself when it runs.
		if (base.gameObject.GetComponent<MaterialsPopup>() != null)
		{
			PopupManager.instance.popupClosedDelegate += new PopupManager.VoidDelegate(ClosePopup);
		}
		Helpers.instance.ConsumeItem("MeteorDust", 1);
		// Adds 25 hours, plus 23 more with AnimaChip equipped, for 48 in total. For example, 10
		// remaining hours becomes 58 with the chip or 35 without.
		Helpers.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours += 25;
		Helpers.instance.GetPlayerData().dataStrings.Remove("AlmaAlmostOutOfTime2");
		if (Helpers.instance.NumberOfChipsEquipped("AnimaChip") > 0 || Helpers.instance.NumberOfChipsEquipped("AnimaChip", 1) > 0)
		{
			Helpers.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours += 23;
		}
		AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle);
		if (Helpers.instance.NumberOfChipsEquipped("AnimaChip") > 0 || Helpers.instance.NumberOfChipsEquipped("AnimaChip", 1) > 0)
		{
			PopupManager.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "TimeIncreasedChip"), true);
		}
		else
		{
			PopupManager.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "TimeIncreased"), true);
		}
	}

	public void ClosePopup()
	{
		// The handler removes itself first so it does not stay subscribed; removing a delegate
		// that is not subscribed leaves the list unchanged.
		PopupManager.instance.popupClosedDelegate -= new PopupManager.VoidDelegate(ClosePopup);
		PopupManager.instance.ClosePopup();
	}

	public void EndPauseCutscene()
	{
		// Restores input. The character mask is hidden unless the current section is Equips, and
		// each section's arrows are hidden unless that section is current.
		TEventSystem.instance.ignoreInputs = false;
		if (lastMenuPos != LastMenuPosition.Equips)
		{
			characterMask.gameObject.SetActive(value: false);
		}
		if (lastMenuPos != LastMenuPosition.Equips)
		{
			equipArrows.gameObject.SetActive(value: false);
		}
		if (lastMenuPos != LastMenuPosition.Map)
		{
			mapArrows.gameObject.SetActive(value: false);
		}
		if (lastMenuPos != LastMenuPosition.Menu)
		{
			menuArrows.gameObject.SetActive(value: false);
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
		EndPauseCutscene();
		// The save runs after the cutscene state is reset, and only when currentPopups has at most
		// one entry.
		Debug.Log(PopupManager.instance.currentPopups.Count);
		if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory && PopupManager.instance.currentPopups.Count <= 1)
		{
			GlobalGameData.instance.SaveData();
		}
	}
}
