/*
 * Runs the crafting screen. It lists the player's materials on a button grid, and the player
 * places them on a 4x4 table. On confirm, it trims the placed pattern to its used rows and columns
 * and matches it against the recipes in the item databases. It then plays the craft animation,
 * either on a placed table or on a temporary one made in front of the camera. Results go through a
 * chain of message popups, where each popupClosedDelegate handler removes itself before adding the
 * next, so the steps run one after another as each popup closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class CraftingPopup : PseudoSingleton<CraftingPopup>
{
	/// <summary>
	/// Parent of the material buttons. Start fills its first children, one per owned material, in
	/// inventory order.
	/// </summary>
	public Transform craftingMaterialButtonGrid;

	/// <summary>
	/// Parent of the 4x4 table cells, read in child order as rows of four. A cell whose
	/// materialIndex is 0 counts as empty.
	/// </summary>
	public Transform craftingTableParent;

	/// <summary>
	/// Item name that HighlightSelectedMaterial compares against each material button's itemName to
	/// choose which button shows its highlight.
	/// </summary>
	public string selectedItem;

	/// <summary>
	/// Table buttons whose onDown link Start points at the nearest material button. The first and
	/// last entries also get explicit links to material buttons.
	/// </summary>
	public List<TButtonNavigation> lastGridButtons;

	public GameObject blueprintsButton;

	public GameObject confirmButton;

	public GameObject returnButton;

	public GameObject craftingTablePrefab;

	/// <summary>
	/// Table used for the craft animation. When it is null, FinishCraftAnimation spawns a portable
	/// one from craftingTablePrefab and destroys it afterwards.
	/// </summary>
	public CraftingTable myCraftingTable;

	/// <summary>
	/// When true, ConfirmCraft crafts straight away without the confirmation popup.
	/// </summary>
	public bool usedBlueprint;

	/// <summary>
	/// True while the animation is running on a spawned table rather than a placed one. It decides
	/// how time scale and pausable sounds are handled.
	/// </summary>
	private bool portableCrafting;

	[FMODUnity.EventRef]
	public string goodCraftStart;

	[FMODUnity.EventRef]
	public string failCraftStart;

	[FMODUnity.EventRef]
	public string goodCraftEnding;

	[FMODUnity.EventRef]
	public string failCraftEnding;

	[FMODUnity.EventRef]
	public string enemyAppearSound;

	/// <summary>
	/// Result of GetGeneratedItem. It is empty when no recipe matched, and every later step
	/// branches on that.
	/// </summary>
	private string craftedItemName;

	/// <summary>
	/// Set only when the crafted item was actually added to the inventory. EndCraft reads it to
	/// decide whether to try auto-equipping.
	/// </summary>
	private bool successfullyCraftedItem;

	public GameObject blacksmithPortrait;

	/// <summary>
	/// Scratch recipe. GetGeneratedItem first writes the full table into its four lines, then
	/// replaces it with the trimmed recipe that gets matched.
	/// </summary>
	public CraftingRecipe generatedRecipe;
	/// <summary>
	/// Coroutine so the layout groups get 0.1 seconds of unscaled time to place their children
	/// before positions are read for the navigation links.
	/// </summary>
	private IEnumerator Start()
	{
		// Collects only items whose type is material, in the order they appear in the player's
		// inventory.
		List<string> materialsList = new List<string>();
		foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
		{
			if (PseudoSingleton<Helpers>.instance.GetItemObject(playerItem.itemName).itemType == ItemType.material)
			{
				materialsList.Add(playerItem.itemName);
			}
		}
		int i;
		// Assumes the grid has at least as many children as there are materials, since child i is
		// fetched for each one.
		for (i = 0; i < materialsList.Count; i++)
		{
			craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().InitiateButton(materialsList[i]);
		}
		// With no materials, i is 0 and there is no last filled button to link to the confirm
		// button.
		if (i > 0)
		{
			craftingMaterialButtonGrid.GetChild(i - 1).GetComponent<TButtonNavigation>().onRight = confirmButton;
		}
		if (materialsList.Count > 0)
		{
			selectedItem = materialsList[0];
		}
		// Focus starts on the return button, while the first material (if any) is highlighted as
		// the selection.
		PseudoSingleton<TEventSystem>.instance.SelectObject(returnButton);
		HighlightSelectedMaterial();
		yield return gameTime.IndependentWaitSeconds(0.1f);
		// Disabling the layout groups leaves the children where they were placed, so the positions
		// read below match what is shown.
		craftingMaterialButtonGrid.GetComponent<GridLayoutGroup>().enabled = false;
		craftingTableParent.GetComponent<GridLayoutGroup>().enabled = false;
		// Each listed table button's down link goes to the closest material button by world
		// position.
		foreach (TButtonNavigation lastGridButton in lastGridButtons)
		{
			Debug.Log("Checking " + lastGridButton.gameObject.name + " his position = " + lastGridButton.GetComponent<RectTransform>().position);
			lastGridButton.onDown = GetNearestMaterialButton(lastGridButton.GetComponent<RectTransform>().position);
		}
		// Each filled material button's up link goes to the closest table button, giving two-way
		// navigation between the two grids.
		for (i = 0; i < materialsList.Count; i++)
		{
			craftingMaterialButtonGrid.GetChild(i).GetComponent<TButtonNavigation>().onUp = GetNearestGridButton(craftingMaterialButtonGrid.GetChild(i).GetComponent<RectTransform>().position);
		}
		// Overrides the distance result for the first table button so that down always leads to
		// the first material slot, and that slot's up leads back.
		lastGridButtons[0].onDown = craftingMaterialButtonGrid.GetChild(0).gameObject;
		lastGridButtons[0].onDown.GetComponent<TButtonNavigation>().onUp = lastGridButtons[0].gameObject;
		// The loop above leaves i at materialsList.Count, so the last table button is linked to
		// the child at that index, one past the last filled material button.
		lastGridButtons[lastGridButtons.Count - 1].onDown = craftingMaterialButtonGrid.GetChild(i).gameObject;
		lastGridButtons[lastGridButtons.Count - 1].onDown.GetComponent<TButtonNavigation>().onUp = lastGridButtons[lastGridButtons.Count - 1].gameObject;
	}

	/// <summary>
	/// Linear search over lastGridButtons for the one nearest to position. It returns null when the
	/// list is empty or nothing lies within 99999 units.
	/// </summary>
	public GameObject GetNearestGridButton(Vector3 position)
	{
		float nearestDistance = 99999f;
		GameObject result = null;
		foreach (TButtonNavigation lastGridButton in lastGridButtons)
		{
			// A candidate must be more than 0.1 units closer than the current best. On near ties,
			// the earlier button in the list wins.
			if (Vector3.Distance(lastGridButton.GetComponent<RectTransform>().position, position) < nearestDistance - 0.1f)
			{
				nearestDistance = Vector3.Distance(lastGridButton.GetComponent<RectTransform>().position, position);
				result = lastGridButton.gameObject;
			}
		}
		return result;
	}

	/// <summary>
	/// Same nearest search as GetNearestGridButton, but over the material grid's children. Only
	/// children active in the hierarchy count.
	/// </summary>
	public GameObject GetNearestMaterialButton(Vector3 position)
	{
		float nearestDistance = 99999f;
		GameObject result = null;
		for (int i = 0; i < craftingMaterialButtonGrid.childCount; i++)
		{
			if (craftingMaterialButtonGrid.GetChild(i).gameObject.activeInHierarchy)
			{
				Debug.Log("Distance to " + craftingMaterialButtonGrid.GetChild(i).gameObject.name + " = " + Vector3.Distance(craftingMaterialButtonGrid.GetChild(i).GetComponent<RectTransform>().position, position) + " | object position = " + craftingMaterialButtonGrid.GetChild(i).gameObject.GetComponent<RectTransform>().position);
				if (Vector3.Distance(craftingMaterialButtonGrid.GetChild(i).GetComponent<RectTransform>().position, position) < nearestDistance - 0.1f)
				{
					nearestDistance = Vector3.Distance(craftingMaterialButtonGrid.GetChild(i).GetComponent<RectTransform>().position, position);
					result = craftingMaterialButtonGrid.GetChild(i).gameObject;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Hides the highlight object of every active material button. Child index 1 of each button is
	/// the highlight, the same child HighlightSelectedMaterial toggles.
	/// </summary>
	public void DisableSelectionOnAllMAterials()
	{
		for (int i = 0; i < craftingMaterialButtonGrid.childCount; i++)
		{
			if (craftingMaterialButtonGrid.GetChild(i).gameObject.activeInHierarchy)
			{
				craftingMaterialButtonGrid.GetChild(i).GetChild(1).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Turns on the highlight for every active button whose itemName equals selectedItem and turns
	/// it off for the rest. With selectedItem null or unmatched, all highlights are off.
	/// </summary>
	public void HighlightSelectedMaterial()
	{
		for (int i = 0; i < craftingMaterialButtonGrid.childCount; i++)
		{
			if (!craftingMaterialButtonGrid.GetChild(i).gameObject.activeInHierarchy)
			{
				continue;
			}
			if (selectedItem == craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().itemName)
			{
				craftingMaterialButtonGrid.GetChild(i).GetChild(1).gameObject.SetActive(true);
				Debug.Log("Activated!");
			}
			else
			{
				craftingMaterialButtonGrid.GetChild(i).GetChild(1).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Raises the shown quantity on every active button with this item name, not just the first.
	/// </summary>
	public void IncreaseItem(string itemName)
	{
		for (int i = 0; i < craftingMaterialButtonGrid.childCount; i++)
		{
			if (craftingMaterialButtonGrid.GetChild(i).gameObject.activeInHierarchy && itemName == craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().itemName)
			{
				craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().IncreaseQuanty();
			}
		}
	}

	/// <summary>
	/// Lowers the shown quantity on every active button with this item name.
	/// </summary>
	public void DecreaseItem(string itemName)
	{
		for (int i = 0; i < craftingMaterialButtonGrid.childCount; i++)
		{
			if (craftingMaterialButtonGrid.GetChild(i).gameObject.activeInHierarchy && itemName == craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().itemName)
			{
				craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().DecreaseQuanty();
			}
		}
	}

	/// <summary>
	/// Only the first active button with a matching name is checked. Its quantity decides the
	/// answer, and the result is false when no button matches.
	/// </summary>
	public bool ItemAvailable(string itemName)
	{
		for (int i = 0; i < craftingMaterialButtonGrid.childCount; i++)
		{
			if (!craftingMaterialButtonGrid.GetChild(i).gameObject.activeInHierarchy || !(itemName == craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().itemName))
			{
				continue;
			}
			if (craftingMaterialButtonGrid.GetChild(i).GetComponent<CraftingMaterialButton>().quanty > 0)
			{
				return true;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Entry point of the confirm button. It needs at least one filled table cell, and a
	/// blueprint-filled table skips the yes/no confirmation.
	/// </summary>
	public void ConfirmCraft()
	{
		if (MaterialsUsed() == 0)
		{
			PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "InsertMaterial"), true);
		}
		else if (usedBlueprint)
		{
			FinishCraft();
		}
		else
		{
			// The confirmation popup is given the method name FinishCraft along with this object.
			PseudoSingleton<PopupManager>.instance.ConfirmationPopup(base.gameObject, "FinishCraft", TranslationSystem.FindTerm("Terms", "ConfirmCraft"));
		}
	}

	/// <summary>
	/// Disables escape-closing and deselects the UI so the popup cannot be dismissed or driven
	/// during the animation. It resolves the result first so the animation can show the right icon
	/// and sounds.
	/// </summary>
	public void FinishCraft()
	{
		GetComponent<ClosePopupWithEsc>().enabled = false;
		PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();
		craftedItemName = GetGeneratedItem();
		StartCoroutine("FinishCraftAnimation");
	}

	/// <summary>
	/// Hides the popup by moving it up 1000 units, plays the explosion with a skippable window of
	/// 1.05 unscaled seconds, then restores everything and hands off to FinishCraft2.
	/// </summary>
	public IEnumerator FinishCraftAnimation()
	{
		portableCrafting = false;
		// Portable case: a temporary table is placed one unit in front of the camera on layer 5
		// (Unity's built-in UI layer). It uses the HUD sorting layer at order 255 so it draws over
		// the scene.
		if (myCraftingTable == null)
		{
			portableCrafting = true;
			base.transform.position += Vector3.up * 1000f;
			GameObject portableTable = Object.Instantiate(craftingTablePrefab);
			portableTable.transform.position = PseudoSingleton<CameraSystem>.instance.transform.position + Vector3.forward * 1f;
			myCraftingTable = portableTable.GetComponent<CraftingTable>();
			portableTable.gameObject.layer = 5;
			portableTable.GetComponent<SortingGroup>().sortingLayerName = "HUD";
			portableTable.GetComponent<SortingGroup>().sortingOrder = 255;
			myCraftingTable.craftingExplosion.transform.parent.gameObject.layer = 5;
		}
		else
		{
			// Placed-table case: the overlay is hidden and time scale is restored so the table in
			// the world animates, and time scale goes back to 0 afterwards.
			base.transform.position += Vector3.up * 1000f;
			PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(value: false);
			Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		}
		// The reward icon uses the item's menu sprite. Chips and cogs are tinted with their own
		// colour, and every other type is drawn in white.
		if (craftedItemName != "")
		{
			myCraftingTable.itemRewardSprite.gameObject.SetActive(true);
			myCraftingTable.itemRewardSprite.enabled = true;
			myCraftingTable.itemRewardSprite.sprite = PseudoSingleton<Helpers>.instance.GetItemObject(craftedItemName).itemMenuIcon;
			myCraftingTable.itemRewardSprite.color = Color.white;
			if (PseudoSingleton<Helpers>.instance.GetItemObject(craftedItemName).itemType == ItemType.chip)
			{
				myCraftingTable.itemRewardSprite.color = PseudoSingleton<Helpers>.instance.GetChipObject(craftedItemName).chipColor;
			}
			if (PseudoSingleton<Helpers>.instance.GetItemObject(craftedItemName).itemType == ItemType.cog)
			{
				myCraftingTable.itemRewardSprite.color = PseudoSingleton<Helpers>.instance.GetCogObject(craftedItemName).cogColor;
			}
		}
		else
		{
			myCraftingTable.itemRewardSprite.gameObject.SetActive(false);
			myCraftingTable.itemRewardSprite.enabled = false;
		}
		myCraftingTable.itemRewardParent.gameObject.SetActive(false);
		// Turning the explosion off and then on makes it start again when it is enabled, even if
		// it was left active before.
		myCraftingTable.craftingExplosion.gameObject.SetActive(false);
		myCraftingTable.craftingExplosion.gameObject.SetActive(true);
		// A portable craft happens while pausable sounds are paused, so they are resumed for the
		// animation and paused again at the end.
		if (portableCrafting)
		{
			AudioController.UnpausePausableSounds();
		}
		if (craftedItemName != "")
		{
			AudioController.Play(goodCraftStart);
		}
		else
		{
			AudioController.Play(failCraftStart);
		}
		// Uses unscaled time so the window lasts 1.05 real seconds whatever Time.timeScale is.
		float endingTime = Time.unscaledTime + 1.05f;
		bool skipped = false;
		bool releasedEveryButton = false;
		while (Time.unscaledTime < endingTime)
		{
			// A skip only counts after both the confirm and skip buttons have been seen released
			// once. This keeps the press that confirmed the craft from skipping the animation at
			// once.
			if (!PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton() && !PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
			{
				releasedEveryButton = true;
			}
			if (releasedEveryButton && (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton() || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown()))
			{
				skipped = true;
				break;
			}
			yield return null;
		}
		// The ending sounds play whether or not the animation was skipped. Success and failure use
		// different endings, and enemyAppearSound is played with different arguments.
		if (craftedItemName != "")
		{
			AudioController.Play(enemyAppearSound, 0.7f, 0.8f);
			AudioController.Play(goodCraftEnding);
		}
		else
		{
			AudioController.Play(failCraftEnding);
			AudioController.Play(enemyAppearSound, 0.7f, 0.6f);
		}
		// On a skip, the start sounds are cut and the reward is shown at once for 0.75 seconds.
		// Without a skip, the explosion runs on for 1.75 seconds.
		if (skipped)
		{
			AudioController.Stop(goodCraftStart);
			AudioController.Stop(failCraftStart);
			myCraftingTable.craftingExplosion.gameObject.SetActive(false);
			myCraftingTable.itemRewardParent.gameObject.SetActive(true);
			yield return gameTime.IndependentWaitSeconds(0.75);
		}
		else
		{
			yield return gameTime.IndependentWaitSeconds(1.75);
		}
		myCraftingTable.itemRewardParent.gameObject.SetActive(false);
		myCraftingTable.craftingExplosion.gameObject.SetActive(false);
		// Moves the popup back by the same 1000 units it was raised, and shows the overlay again.
		base.transform.position -= Vector3.up * 1000f;
		PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(value: true);
		if (!portableCrafting)
		{
			Time.timeScale = 0f;
		}
		if (portableCrafting)
		{
			Object.Destroy(myCraftingTable.gameObject);
		}
		if (portableCrafting)
		{
			AudioController.PausePausableSounds();
		}
		// Result handling starts only after the animation has fully finished.
		FinishCraft2();
	}

	/// <summary>
	/// Chooses the result message and the next popup step. The three cap checks (disposable
	/// syringes, syringes, cogs) come first and never consume materials, while a failed craft does
	/// consume them.
	/// </summary>
	public void FinishCraft2()
	{
		// Records that cogs were crafted in this playthrough, but only when the player already
		// owns JumpBoots.
		if (PseudoSingleton<Helpers>.instance.GetCogObject(craftedItemName) != null && PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
		{
			LevelController.craftedCogsInThisPlaythrough = true;
		}
		// At three or more of this syringe type already owned, the craft is refused with a
		// materials-returned message and the chain goes straight to EndCraft.
		if (craftedItemName == "DisposableSyringe" && PseudoSingleton<Helpers>.instance.PlayerHaveItem("DisposableSyringe") >= 3)
		{
			string message = TranslationSystem.FindTerm("Terms", "CraftedDisposableSyringeMax");
			message += "\n";
			message += TranslationSystem.FindTerm("Terms", "MaterialsReturned");
			PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, message);
			PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft;
		}
		else if (craftedItemName == "Syringe" && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe") >= 3)
		{
			string message = TranslationSystem.FindTerm("Terms", "CraftedSyringeMax");
			message += "\n";
			message += TranslationSystem.FindTerm("Terms", "MaterialsReturned");
			PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, message);
			PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft;
		}
		else if (PseudoSingleton<Helpers>.instance.GetCogObject(craftedItemName) != null && ((TButtonNavigation.myPlayer == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count >= PseudoSingleton<Helpers>.instance.GetMaxCogs()) || (TButtonNavigation.myPlayer == 1 && PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Count >= PseudoSingleton<Helpers>.instance.GetMaxCogs())))
		{
			// A cog is refused when the current player's buff list already holds GetMaxCogs
			// entries. Player 0 is checked against p1Buffs and player 1 against p2Buffs.
			string message = TranslationSystem.FindTerm("Terms", "CogsMax");
			message += "\n";
			message += TranslationSystem.FindTerm("Terms", "MaterialsReturned");
			PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, message);
			PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft;
		}
		else if (craftedItemName != "")
		{
			// A recipe matched and no cap blocked it. The item may still be refused below as a
			// duplicate, in which case materials stay unless it becomes the double hookshot.
			ItemObject itemObject = PseudoSingleton<Helpers>.instance.GetItemObject(craftedItemName);
			bool cantTakeAnother = false;
			string message = TranslationSystem.FindTerm("Terms", "CraftComplete") + " " + PseudoSingleton<Helpers>.instance.GetCorrectItemName(craftedItemName);
			// cantTakeAnother means the player cannot take another one: equipment or a blueprint
			// already owned, or more than four of this chip. In that case materials are kept unless
			// gotDoubleHookshot marks the double hookshot upgrade.
			if (itemObject.itemType == ItemType.armor || itemObject.itemType == ItemType.gun || itemObject.itemType == ItemType.weapon || itemObject.itemType == ItemType.blueprint)
			{
				if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemObject.itemName) > 0)
				{
					cantTakeAnother = true;
				}
				if (craftedItemName == "Hookshot1" && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") >= 1)
				{
					cantTakeAnother = true;
				}
			}
			bool gotDoubleHookshot = false;
			// Chips are refused once the player holds more than four. For example, owning 5 blocks
			// the craft, while owning 4 lets the fifth be made.
			if (itemObject.itemType == ItemType.chip && PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemObject.itemName) > 4)
			{
				cantTakeAnother = true;
			}
			if (cantTakeAnother)
			{
				if (craftedItemName == "Hookshot1")
				{
					// A second Hookshot1 with no Hookshot2 yet becomes the double hookshot. This
					// branch consumes materials even though cantTakeAnother is set.
					if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") == 0)
					{
						message += "\n";
						message += TranslationSystem.FindTerm("Terms", "HaveTwo");
						gotDoubleHookshot = true;
						ConsumeMaterials();
						PseudoSingleton<Helpers>.instance.GotDoubleHookshot();
						AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
					}
					else
					{
						message += "\n";
						message += TranslationSystem.FindTerm("Terms", "HaveEnough");
					}
				}
				else
				{
					message += "\n";
					message += TranslationSystem.FindTerm("Terms", "AlreadyHave");
					if (itemObject.itemType == ItemType.chip)
					{
						message = TranslationSystem.FindTerm("Terms", "CarryingTooMuch");
					}
				}
			}
			else
			{
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
				ConsumeMaterials();
				PseudoSingleton<Helpers>.instance.AddPlayerItem(craftedItemName, 1);
				if (craftedItemName == "Syringe" || craftedItemName == "DisposableSyringe")
				{
					PseudoSingleton<LifeBarsManager>.instance.syringeList[0].UpdateBar();
					PseudoSingleton<LifeBarsManager>.instance.syringeList[1].UpdateBar();
				}
			}
			// Crafting JumpBoots removes this data string from the player data.
			if (craftedItemName == "JumpBoots")
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("JumpBootsPinIconActivated");
			}
			// Adds the AlreadyCrafted flag once, while the Craft achievement call below runs on
			// every matched craft, refused or not.
			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlreadyCrafted"))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AlreadyCrafted");
			}
			PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Craft");
			// The materials-returned line is added only when nothing was consumed, which is why it
			// is skipped for the double hookshot.
			if (cantTakeAnother && !gotDoubleHookshot)
			{
				message += "\n";
				message += TranslationSystem.FindTerm("Terms", "MaterialsReturned");
			}
			PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, message);
			if (!cantTakeAnother)
			{
				successfullyCraftedItem = true;
			}
			// The blueprint is offered whenever the player lacks it, even if the item itself was
			// refused. Otherwise the chain goes straight to EndCraft.
			if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(craftedItemName + "Blueprint") == 0)
			{
				PseudoSingleton<PopupManager>.instance.popupClosedDelegate += NewBlueprint;
			}
			else
			{
				PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft;
			}
		}
		else
		{
			// No recipe matched: the placed materials are still consumed before the failure
			// message.
			ConsumeMaterials();
			CraftingFailed();
		}
	}

	/// <summary>
	/// Popup-closed handler that unsubscribes itself before starting the cutscene, so it runs only
	/// once.
	/// </summary>
	public void CraftedWarAxe()
	{
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= CraftedWarAxe;
		StartCoroutine("CraftedWarAxeCutscene");
	}

	/// <summary>
	/// Hides the popup by scaling it to zero, unpauses the game, and plays the blacksmith quest
	/// dialogue. It updates the CraftingTutorial quest and finally closes the popup.
	/// </summary>
	private IEnumerator CraftedWarAxeCutscene()
	{
		base.transform.localScale = Vector3.zero;
		PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(value: false);
		gameTime.unpauseGame();
		if (BlacksmithNPC.instance != null)
		{
			PlayerInfo.cutscene = true;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			_ = PseudoSingleton<CameraSystem>.instance.myTransform.position;
			Vector3 end = BlacksmithNPC.instance.transform.position;
			// The camera target is the blacksmith's position at z -15, clamped to the camera's
			// allowed area. The 0.4 second tween ignores time scale.
			end.z = -15f;
			end = PseudoSingleton<CameraSystem>.instance.ClampPosition(end);
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(end, 0.4f).SetEase(Ease.OutSine).SetUpdate(isIndependentUpdate: true);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithNPC", "questPhase1", base.gameObject, PortraitType.LeftPortrait, blacksmithPortrait, "Idle"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			PlayerInfo.cutscene = false;
		}
		else
		{
			PlayerInfo.cutscene = true;
			PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.CellphoneAnimation();
			// With no blacksmith in the scene, the first living player plays a phone animation and
			// the dialogue starts after 4.5 seconds.
			yield return gameTime.WaitForSeconds(4.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithNPC", "questPhase1Cellphone", base.gameObject, PortraitType.LeftPortrait, blacksmithPortrait, "Idle"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			PlayerInfo.cutscene = false;
		}
		// Adds one progress entry for this objective and queues popup row index 0.
		PseudoSingleton<Helpers>.instance.GetQuestData("CraftingTutorial").playerProgress.Add(item: true);
		PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add(new NewQuestPopupRowItem("CraftingTutorial", QuestPopupType.ObjectiveCompleted, 0));
		// When this is the only progress entry so far, owning any blueprint other than
		// WarAxeBlueprint also completes the next objective. The loop stops after the first such
		// blueprint, so it adds at most one entry.
		if (PseudoSingleton<Helpers>.instance.GetQuestData("CraftingTutorial").playerProgress.Count == 1)
		{
			foreach (PlayerItemData playerItem in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
			{
				if (playerItem.itemName.Contains("Blueprint") && !(playerItem.itemName == "WarAxeBlueprint"))
				{
					PseudoSingleton<Helpers>.instance.GetQuestData("CraftingTutorial").playerProgress.Add(item: true);
					PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add(new NewQuestPopupRowItem("CraftingTutorial", QuestPopupType.ObjectiveCompleted, 1));
					break;
				}
			}
		}
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}

	/// <summary>
	/// Popup-closed handler that unsubscribes itself and then starts the quest-completion cutscene.
	/// </summary>
	public void FinishedCraftingQuest()
	{
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= FinishedCraftingQuest;
		StartCoroutine("FinishedCraftingQuestCutscene");
	}

	/// <summary>
	/// Same flow as the war axe cutscene, but both branches show questPhase2, and it completes the
	/// CraftingTutorial quest instead of adding progress.
	/// </summary>
	private IEnumerator FinishedCraftingQuestCutscene()
	{
		base.transform.localScale = Vector3.zero;
		PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(value: false);
		gameTime.unpauseGame();
		if (BlacksmithNPC.instance != null)
		{
			PlayerInfo.cutscene = true;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			_ = PseudoSingleton<CameraSystem>.instance.myTransform.position;
			Vector3 end = BlacksmithNPC.instance.transform.position;
			end.z = -15f;
			end = PseudoSingleton<CameraSystem>.instance.ClampPosition(end);
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(end, 0.4f).SetEase(Ease.OutSine).SetUpdate(isIndependentUpdate: true);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithNPC", "questPhase2", base.gameObject, PortraitType.LeftPortrait, blacksmithPortrait, "Idle"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			PlayerInfo.cutscene = false;
		}
		else
		{
			PlayerInfo.cutscene = true;
			PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.CellphoneAnimation();
			yield return gameTime.WaitForSeconds(4.5);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithNPC", "questPhase2", base.gameObject, PortraitType.LeftPortrait, blacksmithPortrait, "Idle"));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			PlayerInfo.cutscene = false;
		}
		PseudoSingleton<Helpers>.instance.GetQuestData("CraftingTutorial").CompleteQuest();
		PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add(new NewQuestPopupRowItem("CraftingTutorial", QuestPopupType.QuestCompleted, 0));
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}

	/// <summary>
	/// Counts filled table cells, meaning those with a non-zero materialIndex. It also refreshes
	/// the syringe bars at indices 0 and 1 on each call.
	/// </summary>
	public int MaterialsUsed()
	{
		int used = 0;
		for (int i = 0; i < craftingTableParent.childCount; i++)
		{
			if (craftingTableParent.GetChild(i).GetComponent<CraftingTableButton>().materialIndex != 0)
			{
				used++;
			}
		}
		PseudoSingleton<LifeBarsManager>.instance.syringeList[0].UpdateBar();
		PseudoSingleton<LifeBarsManager>.instance.syringeList[1].UpdateBar();
		return used;
	}

	/// <summary>
	/// Consumes one unit of each filled cell's material and returns the number of filled cells. A
	/// material whose name contains AncientClock is kept unless the crafted item is AncientClock
	/// itself, but it is still counted.
	/// </summary>
	public int ConsumeMaterials()
	{
		int result = 0;
		for (int i = 0; i < craftingTableParent.childCount; i++)
		{
			if (craftingTableParent.GetChild(i).GetComponent<CraftingTableButton>().materialIndex != 0)
			{
				string materialName = craftingTableParent.GetChild(i).GetComponent<CraftingTableButton>().materialName;
				if (craftedItemName == "AncientClock" || !materialName.Contains("AncientClock"))
				{
					PseudoSingleton<Helpers>.instance.ConsumeItem(materialName);
				}
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// Writes the table into generatedRecipe row by row, trims it to the bounding box of used
	/// cells, and returns the name of the first database item whose recipe equals the trimmed grid.
	/// It returns an empty string when none does.
	/// </summary>
	public string GetGeneratedItem()
	{
		int child = 0;
		int column = 0;
		int row = 0;
		// Column indices reach 3, so each line of generatedRecipe must hold at least four entries,
		// and only the first 16 cells fit.
		while (child < craftingTableParent.childCount)
		{
			if (row == 0)
			{
				generatedRecipe.line1[column] = craftingTableParent.GetChild(child).GetComponent<CraftingTableButton>().materialIndex;
			}
			if (row == 1)
			{
				generatedRecipe.line2[column] = craftingTableParent.GetChild(child).GetComponent<CraftingTableButton>().materialIndex;
			}
			if (row == 2)
			{
				generatedRecipe.line3[column] = craftingTableParent.GetChild(child).GetComponent<CraftingTableButton>().materialIndex;
			}
			if (row == 3)
			{
				generatedRecipe.line4[column] = craftingTableParent.GetChild(child).GetComponent<CraftingTableButton>().materialIndex;
			}
			child++;
			column++;
			// Every fourth child moves to the next row. For child 5 (the count becomes 5 after the
			// increment), row is 1 and column is 1, so it lands in line2[1].
			if (child == 4 || child == 8 || child == 12 || child == 16)
			{
				column = 0;
				row++;
			}
		}
		// firstColumn and lastColumn are the leftmost and rightmost used columns, and firstRow and
		// lastRow are the top and bottom used rows. With one material at row 1, column 2, the
		// trimmed recipe is a single row holding a single cell.
		int firstColumn = 99;
		int lastColumn = -99;
		int firstRow = -1;
		int lastRow = 0;
		column = 0;
		// Finds the leftmost used column over all four rows, for example 1 when the used cells sit
		// in columns 1 and 2.
		foreach (int cell in generatedRecipe.line1)
		{
			if (cell != 0 && column < firstColumn)
			{
				firstColumn = column;
			}
			column++;
		}
		column = 0;
		foreach (int cell in generatedRecipe.line2)
		{
			if (cell != 0 && column < firstColumn)
			{
				firstColumn = column;
			}
			column++;
		}
		column = 0;
		foreach (int cell in generatedRecipe.line3)
		{
			if (cell != 0 && column < firstColumn)
			{
				firstColumn = column;
			}
			column++;
		}
		column = 0;
		foreach (int cell in generatedRecipe.line4)
		{
			if (cell != 0 && column < firstColumn)
			{
				firstColumn = column;
			}
			column++;
		}
		// Finds the rightmost used column over all four rows.
		for (column = 3; column >= 0; column--)
		{
			if (generatedRecipe.line1[column] != 0 && column > lastColumn)
			{
				lastColumn = column;
			}
		}
		for (column = 3; column >= 0; column--)
		{
			if (generatedRecipe.line2[column] != 0 && column > lastColumn)
			{
				lastColumn = column;
			}
		}
		for (column = 3; column >= 0; column--)
		{
			if (generatedRecipe.line3[column] != 0 && column > lastColumn)
			{
				lastColumn = column;
			}
		}
		for (column = 3; column >= 0; column--)
		{
			if (generatedRecipe.line4[column] != 0 && column > lastColumn)
			{
				lastColumn = column;
			}
		}
		// firstRow keeps the first used row and lastRow is overwritten by each later one, so
		// together they span from the top used row to the bottom used row. Empty rows in between
		// stay inside the span as zero-filled rows.
		foreach (int cell in generatedRecipe.line1)
		{
			if (cell != 0)
			{
				if (firstRow == -1)
				{
					firstRow = 0;
				}
				lastRow = 0;
			}
		}
		foreach (int cell in generatedRecipe.line2)
		{
			if (cell != 0)
			{
				if (firstRow == -1)
				{
					firstRow = 1;
				}
				lastRow = 1;
			}
		}
		foreach (int cell in generatedRecipe.line3)
		{
			if (cell != 0)
			{
				if (firstRow == -1)
				{
					firstRow = 2;
				}
				lastRow = 2;
			}
		}
		foreach (int cell in generatedRecipe.line4)
		{
			if (cell != 0)
			{
				if (firstRow == -1)
				{
					firstRow = 3;
				}
				lastRow = 3;
			}
		}
		// The trimmed recipe only gets lines for the used row span. For example, rows 1 to 2 and
		// columns 1 to 2 give line1 and line2 of length 2 each, while line3 and line4 stay as the
		// class leaves them.
		CraftingRecipe craftingRecipe = new CraftingRecipe();
		// On an empty grid firstRow stays -1 and lastRow stays 0, which gives a difference of 1.
		// lastColumn - firstColumn + 1 is then -99 - 99 + 1, and a negative array size throws.
		// ConfirmCraft refuses to craft when no materials are used, which is why this path is not
		// reached from the screen.
		if (lastRow - firstRow >= 0)
		{
			craftingRecipe.line1 = new int[lastColumn - firstColumn + 1];
		}
		if (lastRow - firstRow >= 1)
		{
			craftingRecipe.line2 = new int[lastColumn - firstColumn + 1];
		}
		if (lastRow - firstRow >= 2)
		{
			craftingRecipe.line3 = new int[lastColumn - firstColumn + 1];
		}
		if (lastRow - firstRow >= 3)
		{
			craftingRecipe.line4 = new int[lastColumn - firstColumn + 1];
		}
		int toColumn = 0;
		int toRow = 0;
		int fromColumn = firstColumn;
		// Copies the bounding box into the new recipe starting at its top-left. A cell at row 2,
		// column 2 of the table moves to line2[1] when the box starts at row 1, column 1.
		for (int fromRow = firstRow; fromRow <= lastRow; fromRow++)
		{
			fromColumn = firstColumn;
			toColumn = 0;
			while (fromColumn <= lastColumn)
			{
				GetLineFromRecipe(toRow, craftingRecipe)[toColumn] = GetLineFromRecipe(fromRow, generatedRecipe)[fromColumn];
				fromColumn++;
				toColumn++;
			}
			toRow++;
		}
		// From here the field holds the trimmed recipe, and that recipe is what the searches
		// compare against.
		generatedRecipe = craftingRecipe;
		// Search order is weapons, items, chips, cogs, then armor, and the first match wins.
		// Entries marked cantBeCrafted are skipped in every list except armor.
		foreach (WeaponObject weapon in PseudoSingleton<Lists>.instance.weaponDatabase.weaponList)
		{
			if (!weapon.cantBeCrafted && RecipesMatch(weapon, generatedRecipe))
			{
				return weapon.itemName;
			}
		}
		foreach (ItemObject item in PseudoSingleton<Lists>.instance.itemDatabase.itemList)
		{
			if (!item.cantBeCrafted && RecipesMatch(item, generatedRecipe))
			{
				return item.itemName;
			}
		}
		foreach (ChipObject chip in PseudoSingleton<Lists>.instance.chipDatabase.chipList)
		{
			if (!chip.cantBeCrafted && RecipesMatch(chip, generatedRecipe))
			{
				return chip.itemName;
			}
		}
		foreach (CogObject cog in PseudoSingleton<Lists>.instance.cogsDatabase.cogList)
		{
			if (!cog.cantBeCrafted && RecipesMatch(cog, generatedRecipe))
			{
				return cog.itemName;
			}
		}
		foreach (ArmorObject armor in PseudoSingleton<Lists>.instance.armorDatabase.armorList)
		{
			if (RecipesMatch(armor, generatedRecipe))
			{
				return armor.itemName;
			}
		}
		return "";
	}

	/// <summary>
	/// Exact comparison of a trimmed recipe with an item's recipe. Items without a recipe never
	/// match, and rows the item's recipe leaves null are not compared.
	/// </summary>
	public bool RecipesMatch(ItemObject item, CraftingRecipe recipe)
	{
		if (item.myRecipe == null)
		{
			return false;
		}
		// Lengths are checked before values so the per-row loops below do not read past the end of
		// the shorter array.
		if ((item.myRecipe.line1 != null && recipe.line1.Length != item.myRecipe.line1.Length) || (item.myRecipe.line2 != null && recipe.line2.Length != item.myRecipe.line2.Length) || (item.myRecipe.line3 != null && recipe.line3.Length != item.myRecipe.line3.Length) || (item.myRecipe.line4 != null && recipe.line4.Length != item.myRecipe.line4.Length))
		{
			return false;
		}
		for (int i = 0; item.myRecipe.line1 != null && i < item.myRecipe.line1.Length; i++)
		{
			if (recipe.line1[i] != item.myRecipe.line1[i])
			{
				return false;
			}
		}
		for (int i = 0; item.myRecipe.line2 != null && i < item.myRecipe.line2.Length; i++)
		{
			if (recipe.line2[i] != item.myRecipe.line2[i])
			{
				return false;
			}
		}
		for (int i = 0; item.myRecipe.line3 != null && i < item.myRecipe.line3.Length; i++)
		{
			if (recipe.line3[i] != item.myRecipe.line3[i])
			{
				return false;
			}
		}
		for (int i = 0; item.myRecipe.line4 != null && i < item.myRecipe.line4.Length; i++)
		{
			if (recipe.line4[i] != item.myRecipe.line4[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Maps row index 0 to 3 onto line1 to line4. Any other index falls back to line1.
	/// </summary>
	public int[] GetLineFromRecipe(int line, CraftingRecipe recipe)
	{
		if (line == 0)
		{
			return recipe.line1;
		}
		if (line == 1)
		{
			return recipe.line2;
		}
		if (line == 2)
		{
			return recipe.line3;
		}
		if (line == 3)
		{
			return recipe.line4;
		}
		return recipe.line1;
	}

	/// <summary>
	/// Lays a blueprint's recipe on the 4x4 table from the top-left cell; cells outside the recipe
	/// are emptied.
	/// </summary>
	public void FillUsingThisRecipe(CraftingRecipe recipe)
	{
		// Gathers the four lines so that cell i reads row i / 4 and column i % 4.
		int[][] lines = { recipe.line1, recipe.line2, recipe.line3, recipe.line4 };
		for (int i = 0; i < craftingTableParent.childCount && i < 16; i++)
		{
			int[] line = lines[i / 4];
			// A cell outside the recipe, whether its row is null or its column is past the row's
			// length, is set to 0 (empty). For example, line1 = [5, 7] fills cells 0 and 1 and
			// clears cells 2 and 3.
			craftingTableParent.GetChild(i).GetComponent<CraftingTableButton>().materialIndex = (line != null && i % 4 < line.Length) ? line[i % 4] : 0;
		}
	}

	/// <summary>
	/// Popup-closed handler that unsubscribes itself, grants the crafted item's blueprint, shows
	/// the learned message and chains to EndCraft.
	/// </summary>
	public void NewBlueprint()
	{
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= NewBlueprint;
		PseudoSingleton<Helpers>.instance.AddPlayerItem(craftedItemName + "Blueprint", 1);
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "LearnedBlueprint"), true);
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft;
	}

	/// <summary>
	/// Last step of the chain. It tries to auto-equip only when an item was actually added and the
	/// player enabled automatic equipping.
	/// </summary>
	public void EndCraft()
	{
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= EndCraft;
		if (successfullyCraftedItem && PseudoSingleton<Helpers>.instance.GetPlayerData().equipItemsAutomatically)
		{
			if (PseudoSingleton<Helpers>.instance.AutoEquipItem(craftedItemName))
			{
				// When auto-equip reports true, closing is put off by one more popup close through
				// EndCraft2 instead of closing now.
				PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft2;
			}
			else
			{
				PseudoSingleton<PopupManager>.instance.ClosePopup();
			}
		}
		else
		{
			PseudoSingleton<PopupManager>.instance.ClosePopup();
		}
	}

	/// <summary>
	/// Unsubscribes itself and closes the crafting popup.
	/// </summary>
	public void EndCraft2()
	{
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate -= EndCraft2;
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}

	/// <summary>
	/// Shows the failure message and closes through EndCraft once it is dismissed.
	/// </summary>
	public void CraftingFailed()
	{
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "CraftFailed"), true);
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft;
	}

	/// <summary>
	/// Shows the already-have message and then closes through EndCraft.
	/// </summary>
	public void PlayerAlreadyHave()
	{
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "AlreadyHave"), true);
		PseudoSingleton<PopupManager>.instance.popupClosedDelegate += EndCraft;
	}
}
