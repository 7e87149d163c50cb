/*
 * Lists the player's armors or weapons as buttons cloned from a template, marks the ones already
 * equipped and equips the one clicked. The static selectedEquipmentClass picks armor or weapon
 * mode, and selectedItemIndex picks the weapon slot; OnEnable reads both. OnEnable resolves the
 * player and collects the equipped names and the filtered list. It then either shows the empty
 * text or starts button generation and, one frame later, highlighting. A help screen takes over
 * Esc while open and, on closing, hands selection back to the help button or the last clicked
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentPopup : MonoBehaviour
{
	public void OnEnable()
	{
		this.helpText.text = "[attack]  - " + TranslationSystem.FindTerm("Terms", "Strength", false);
		this.helpText.text += "\n";
		this.helpText.text += "[stamina]  - " + TranslationSystem.FindTerm("Terms", "Stamina", false);
		this.helpText.text += "\n";
		this.helpText.text += "[bullet]  - " + TranslationSystem.FindTerm("Terms", "Ammo", false);
		GlobalInputManager instance = PseudoSingleton<GlobalInputManager>.instance;
		// With two players the navigating player is used; with one, always player 0, whatever
		// myPlayer holds.
		if (instance.inputData.numberOfPlayers == 2)
		{
			this.playerNum = TButtonNavigation.myPlayer;
		}
		else
		{
			this.playerNum = 0;
		}
		CharacterCloseupEquipments.playerNum = this.playerNum;
		if (CharacterCloseupEquipments.instance != null)
		{
			CharacterCloseupEquipments.instance.UpdateEquipment();
		}
		this.GetAlreadyEquippedItems();
		this.currentEquipments = this.GetFilteredEquipmentList();
		// PouchIsEmpty also shows emptyText; with no items nothing is generated and selection goes
		// to the return button.
		if (this.PouchIsEmpty())
		{
			PseudoSingleton<TEventSystem>.instance.SelectObject(this.returnButton);
			return;
		}
		// Generation runs synchronously through the first six buttons before its first yield, and
		// the highlight coroutine waits one frame, so it sees at least those.
		base.StartCoroutine("GenerateEquipmentButtons");
		base.StartCoroutine("HighlightEquippedItem");
	}

	public IEnumerator HighlightEquippedItem()
	{
		yield return null;
		this.SetEquippedItemIcon(true);
		yield break;
	}

	public void SelectedReturn()
	{
		// Relinks the first item button with the return button, so down from return and up from
		// the first item move between them.
		this.returnButton.GetComponent<TButtonNavigation>().onDown = this.firstButton;
		this.firstButton.GetComponent<TButtonNavigation>().onUp = this.returnButton;
	}

	public void SelectedHelp()
	{
		// Recorded so CloseHelp returns selection to the help button rather than to the last
		// clicked item.
		this.lastButtonSelectedWasHelp = true;
		this.helpButton.GetComponent<TButtonNavigation>().onDown = this.firstButton;
		this.firstButton.GetComponent<TButtonNavigation>().onUp = this.helpButton;
	}

	public void OpenHelp()
	{
		this.helpScreen.gameObject.SetActive(true);
		// Esc closing is off while help is open, and pending close coroutines are stopped so their
		// delayed re-enable cannot follow a quick reopen.
		base.GetComponent<ClosePopupWithEsc>().enabled = false;
		base.StopCoroutine("CloseHelpCoroutine");
		base.StopCoroutine("CloseHelpCoroutine2");
		base.StartCoroutine("DetectEscInput");
	}

	public IEnumerator DetectEscInput()
	{
		while (this.helpScreen.gameObject.activeInHierarchy)
		{
			// Yields before each check, so input is first tested on the frame after opening; the
			// disabled ClosePopupWithEsc can still be polled by direct call.
			yield return null;
			if (base.GetComponent<ClosePopupWithEsc>().InputDetected())
			{
				this.CloseHelp();
			}
		}
		yield break;
	}

	public void CloseHelp()
	{
		this.helpScreen.gameObject.SetActive(false);
		// Returns to the help button when it was chosen last or no item has been clicked yet,
		// otherwise to the last clicked item.
		if (this.lastButtonSelectedWasHelp || this.lastSelectedWeapon == null)
		{
			base.StartCoroutine("CloseHelpCoroutine");
		}
		else
		{
			base.StartCoroutine("CloseHelpCoroutine2");
		}
		base.StopCoroutine("DetectEscInput");
	}

	private IEnumerator CloseHelpCoroutine()
	{
		// Esc closing stays off for 0.05 s after help closes, then selection and Esc handling are
		// restored.
		yield return gameTime.IndependentWaitSeconds(0.05f);
		PseudoSingleton<TEventSystem>.instance.SelectObject(this.helpButton);
		base.GetComponent<ClosePopupWithEsc>().enabled = true;
		yield break;
	}

	private IEnumerator CloseHelpCoroutine2()
	{
		yield return gameTime.IndependentWaitSeconds(0.05f);
		PseudoSingleton<TEventSystem>.instance.SelectObject(this.lastSelectedWeapon);
		base.GetComponent<ClosePopupWithEsc>().enabled = true;
		yield break;
	}

	public void GetAlreadyEquippedItems()
	{
		// Rebuilt on each call: armor mode holds the one equipped armor, weapon mode every
		// equipped weapon name, so items in either slot count as equipped.
		this.alreadyEquippedItem = new List<string>();
		if (EquipmentPopup.selectedEquipmentClass == EquipmentClass.Armor)
		{
			this.alreadyEquippedItem.Add(PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[this.playerNum].equippedArmor);
		}
		else
		{
			foreach (string item in PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[this.playerNum].weapons)
			{
				this.alreadyEquippedItem.Add(item);
			}
		}
	}

	public IEnumerator GenerateEquipmentButtons()
	{
		GameObject previousButton = null;
		int index = 0;
		foreach (EquipmentData equipmentData in this.currentEquipments)
		{
			// Clones share the template's parent; their children by index are 0 equipped marker, 1
			// name text, 2 stats text and 3 icon.
			GameObject newButton = UnityEngine.Object.Instantiate<GameObject>(this.itemButtonPrefab, this.itemButtonPrefab.transform.parent);
			newButton.gameObject.name = equipmentData.equipmentName;
			newButton.transform.GetChild(1).GetComponent<FText>().fontID = 3;
			// Translation keys drop spaces, so a name such as "Iron Sword" is looked up as
			// "IronSword"; weapons then get their upgrade label appended.
			newButton.transform.GetChild(1).GetComponent<FText>().text = TranslationSystem.FindTerm("ItemNames", equipmentData.equipmentName.Replace(" ", ""), false);
			if (equipmentData.equipmentClass != EquipmentClass.Armor)
			{
				newButton.transform.GetChild(1).GetComponent<FText>().text += equipmentData.UpgradeLabel();
			}
			if (equipmentData.equipmentClass == EquipmentClass.Armor)
			{
				newButton.transform.GetChild(2).gameObject.SetActive(false);
			}
			else
			{
				if (PseudoSingleton<Helpers>.instance.UsingRegularFont(null))
				{
					newButton.transform.GetChild(2).GetComponent<FText>().fontID = 0;
				}
				else
				{
					newButton.transform.GetChild(2).GetComponent<FText>().fontID = 3;
				}
				newButton.transform.GetChild(2).GetComponent<FText>().text = PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentData.equipmentName).WeaponStatsLabel(equipmentData.currentLevel);
				if (newButton.transform.GetChild(2).gameObject.activeInHierarchy)
				{
					newButton.transform.GetChild(2).GetComponent<FText>().ApplyText(true, true, "", true);
				}
			}
			if (EquipmentPopup.selectedEquipmentClass == EquipmentClass.Armor)
			{
				newButton.transform.GetChild(3).GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetArmorObject(equipmentData.equipmentName).itemMenuIcon;
			}
			else
			{
				newButton.transform.GetChild(3).GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetWeaponObject(equipmentData.equipmentName).itemMenuIcon;
			}
			newButton.transform.GetChild(3).GetComponent<Image>().SetNativeSize();
			newButton.GetComponent<TButtonNavigation>().reafirmNeighboors = true;
			// The first button becomes the target below both return and help; later buttons chain
			// to the previous one, and every button leads left to return.
			if (previousButton == null)
			{
				this.returnButton.GetComponent<TButtonNavigation>().onRight = this.helpButton;
				this.returnButton.GetComponent<TButtonNavigation>().onDown = newButton;
				newButton.GetComponent<TButtonNavigation>().onUp = this.returnButton;
				this.helpButton.GetComponent<TButtonNavigation>().onDown = newButton;
				this.helpButton.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
				this.returnButton.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
				this.firstButton = newButton;
			}
			else
			{
				previousButton.GetComponent<TButtonNavigation>().onDown = newButton;
				newButton.GetComponent<TButtonNavigation>().onUp = previousButton;
			}
			newButton.GetComponent<TButtonNavigation>().onLeft = this.returnButton;
			newButton.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
			newButton.gameObject.SetActive(true);
			previousButton = newButton;
			newButton.transform.GetChild(0).gameObject.SetActive(false);
			// Indices 0 to 4 are built without waiting; from index 5 on, each button is followed
			// by a 0.05 s wait, so 8 items take three waits.
			if (index > 4)
			{
				yield return gameTime.IndependentWaitSeconds(0.05f);
			}
			// From the seventh clone on, the template's name text has no delay between characters.
			if (index == 5)
			{
				this.itemButtonPrefab.transform.GetChild(1).GetComponent<FText>().timeBetweenChars = 0f;
			}
			index++;
		}
		yield break;
	}

	public bool PouchIsEmpty()
	{
		if (this.currentEquipments.Count == 0)
		{
			this.emptyText.SetActive(true);
			return true;
		}
		return false;
	}

	public List<EquipmentData> GetFilteredEquipmentList()
	{
		List<EquipmentData> list = new List<EquipmentData>();
		// Armor mode returns the player's armor list as is; weapon mode always skips Spinner, and
		// skips MeteorAxe and MeteorBlade only while dataStrings contains MeteorWeaponAtPedestal.
		if (EquipmentPopup.selectedEquipmentClass == EquipmentClass.Armor)
		{
			list = PseudoSingleton<Helpers>.instance.GetPlayerData().currentArmors;
		}
		else
		{
			foreach (EquipmentData equipmentData in PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons)
			{
				if (!(equipmentData.equipmentName == "Spinner"))
				{
					if ((equipmentData.equipmentName != "MeteorAxe" && equipmentData.equipmentName != "MeteorBlade") || !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MeteorWeaponAtPedestal"))
					{
						list.Add(equipmentData);
					}
				}
			}
		}
		return list;
	}

	public void SelectedItem(GameObject itemButton)
	{
		// Reselecting the button whose description was shown last does nothing, so its text is not
		// applied again.
		if (this.lastItemName == itemButton.gameObject.name)
		{
			return;
		}
		this.lastItemName = itemButton.gameObject.name;
		this.description.descriptionWaitTime = true;
		this.description.timeBetweenChars = 0.016f;
		this.description.color = Color.white;
		this.description.originalText = TranslationSystem.FindTerm("ItemNames", itemButton.name.Replace(" ", ""), false);
		this.description.text = TranslationSystem.FindTerm("ItemDescriptions", itemButton.name.Replace(" ", ""), false);
		this.description.ApplyText(true, true, "", true);
	}

	public void ClickedOnItem(GameObject itemButton)
	{
		// An active marker means the item is already equipped: a negative sound plays and nothing
		// changes.
		if (itemButton.transform.GetChild(0).gameObject.activeInHierarchy)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
			return;
		}
		this.lastButtonSelectedWasHelp = false;
		this.lastSelectedWeapon = itemButton;
		if (EquipmentPopup.selectedEquipmentClass == EquipmentClass.Armor)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[this.playerNum].equippedArmor = itemButton.name;
		}
		else
		{
			// Weapons go into the slot given by the static selectedItemIndex; afterwards markers
			// are refreshed without moving the selection.
			PseudoSingleton<Helpers>.instance.EquipWeapon(itemButton.name, this.playerNum, EquipmentPopup.selectedItemIndex);
		}
		this.GetAlreadyEquippedItems();
		this.SetEquippedItemIcon(false);
	}

	public void SetEquippedItemIcon(bool selectButton = false)
	{
		// Walks every child of the template's parent, the template included, hiding each marker
		// and showing it when the button's name is in alreadyEquippedItem.
		for (int i = 0; i < this.itemButtonPrefab.transform.parent.childCount; i++)
		{
			this.itemButtonPrefab.transform.parent.GetChild(i).GetChild(0).gameObject.SetActive(false);
			if (this.alreadyEquippedItem.Contains(this.itemButtonPrefab.transform.parent.GetChild(i).name))
			{
				this.itemButtonPrefab.transform.parent.GetChild(i).GetChild(0).gameObject.SetActive(true);
				// With selectButton, selects the button whose name equals the weapon in slot
				// selectedItemIndex, read straight from the loaded save slot.
				if (selectButton && PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[this.playerNum].weapons[EquipmentPopup.selectedItemIndex] == this.itemButtonPrefab.transform.parent.GetChild(i).gameObject.name)
				{
					PseudoSingleton<TEventSystem>.instance.SelectObject(this.itemButtonPrefab.transform.parent.GetChild(i).gameObject);
				}
			}
		}
	}

	public int playerNum;

	public GameObject itemButtonPrefab;

	public FText description;

	public GameObject emptyText;

	public GameObject returnButton;

	/// <summary>
	/// Chooses armor or weapon mode for every method here; static, so shared by all instances.
	/// </summary>
	public static EquipmentClass selectedEquipmentClass;

	/// <summary>
	/// Weapon slot that clicks equip into and whose weapon OnEnable selects.
	/// </summary>
	public static int selectedItemIndex;

	public List<EquipmentData> currentEquipments;

	public ScrollingMenu scrollMenu;

	public GameObject helpButton;

	public GameObject helpScreen;

	public FText helpText;

	private List<string> alreadyEquippedItem = new List<string>();

	private bool lastButtonSelectedWasHelp;

	private GameObject firstButton;

	private string lastItemName;

	private GameObject lastSelectedWeapon;
}
