/*
 * Drives a world pickup that can be a regular item, a life refill, a weapon upgrade, a shop entry
 * with a price, or a teleport choice. Start fixes the icon and price once, then every frame shows
 * or hides a floating name label for each of two players, depending on whether their character is
 * inside the InteractionTrigger. The two labels are shared objects held by PopupManager, and the
 * static p1TextItem and p2TextItem record which item currently owns each one. Interaction charges
 * money where needed and starts InteractionCoroutine, which grants the effect, waits for popups
 * with time frozen, then shrinks and disables the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class CollectableItem : MonoBehaviour {
	public string itemName;
	public InteractionTrigger myTrigger;
	public SpriteRenderer iconRenderer;
	public bool showedP1Name;
	public bool showedP2Name;
	/// <summary>
	/// Must be assigned when teleport is true, since that path calls it unconditionally. The
	/// collection path checks it for null.
	/// </summary>
	public DungeonItemSpawner rewardController;
	public bool teleport;
	public bool shop;
	public int itemValue;
	public Sprite refillSprite;
	public Sprite upgradeWeaponSprite;
	public GameObject freeUpgradePopup;
	/// <summary>
	/// Records which item last activated each player's shared label, so OnDisable hides only a
	/// label this item owns.
	/// </summary>
	public static CollectableItem p1TextItem;
	public static CollectableItem p2TextItem;
	/// <summary>
	/// Sums currentLevel over all current weapons, giving 0 when there are none. This total scales
	/// the Upgrade price.
	/// </summary>
	public int GetPlayerUpgradeLevels () {
		int totalLevels = 0;
		foreach (EquipmentData equipmentData in PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons) {
			totalLevels += equipmentData.currentLevel;
		}
		return totalLevels;
	}

	public IEnumerator Start () {
		if (!teleport) {
			if (itemName == "Refill") {
				iconRenderer.sprite = refillSprite;
				itemValue = 500;
			}
			else if (itemName == "Upgrade") {
				iconRenderer.sprite = upgradeWeaponSprite;
				// Example: two weapons at level 1 give 400 * (2 + 1) = 1200 before the markup
				// below.
				itemValue = 400 * (GetPlayerUpgradeLevels() + 1);
			}
			else {
				iconRenderer.sprite = PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemMenuIcon;
				itemValue = (int)PseudoSingleton<Helpers>.instance.GetItemObject(itemName).itemValue;
				ItemObject itemObject = PseudoSingleton<Helpers>.instance.GetItemObject(itemName);
				if (itemObject.itemType == ItemType.chip) {
					iconRenderer.color = PseudoSingleton<Helpers>.instance.GetChipObject(itemObject.itemName).chipColor;
				}
				if (itemObject.itemType == ItemType.cog) {
					iconRenderer.color = PseudoSingleton<Helpers>.instance.GetCogObject(itemObject.itemName).cogColor;
				}
			}
		} else {
			// Teleport entries hide the icon and keep itemValue as assigned, which is then scaled
			// like any other price.
			iconRenderer.enabled = false;
		}
		// Every price is marked up 1.5 times, rounding up: 1200 becomes 1800, and Refill's 500
		// becomes 750. DisposableSyringe then overrides the result with a flat 1500.
		itemValue = Mathf.CeilToInt(itemValue * 1.5f);
		if (itemName == "DisposableSyringe") {
			itemValue = 1500;
		}
		// A MerchantChip equipped by either player halves the price, truncating: 1800 becomes 900
		// and 1500 becomes 750.
		if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("MerchantChip", 0) > 0 || PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("MerchantChip", 1) > 0) {
			itemValue = (int)(itemValue * 0.5f);
		}
		// Runs every frame for the object's lifetime. It stops only through StopAllCoroutines in
		// Interaction or when the object is disabled.
		while (true) {
			yield return null;
			if (NearPlayer(0)) {
				ShowName(0);
			} else {
				HideName(0);
			}
			if (NearPlayer(1)) {
				ShowName(1);
			} else {
				HideName(1);
			}
		}
	}

	/// <summary>
	/// Rebuilds the text only while the label is hidden, so text and price are built once per
	/// approach. The label is still moved 1.25 units below the item on every call, so it follows
	/// the item.
	/// </summary>
	public void ShowName (int playerNum) {
		FText fText = PseudoSingleton<PopupManager>.instance.p1InGameText.GetComponent<FText>();
		if (playerNum == 1) {
			fText = PseudoSingleton<PopupManager>.instance.p2InGameText.GetComponent<FText>();
		}
		PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[playerNum].ReturnAmmoHUD();
		if (!fText.gameObject.activeInHierarchy) {
			Debug.Log("showing name");
			if (playerNum == 0) {
				showedP1Name = true;
			}
			if (playerNum == 1) {
				showedP2Name = true;
			}
			if (!teleport) {
				if (itemName == "Refill") {
					fText.text = TranslationSystem.FindTerm("Terms", "RefillItem", false);
				}
				else if (itemName == "Upgrade") {
					fText.text = TranslationSystem.FindTerm("Terms", "UpgradeWeaponItem", false);
				}
				else if (itemName.Contains("Blueprint")) {
					fText.text = PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemName);
				}
				else {
					fText.text = TranslationSystem.FindTerm("ItemNames", itemName, false);
				}
				// The price line is red when the player cannot afford it and white otherwise.
				// Affordability is checked only when the label is first shown.
				if (shop) {
					if (!PseudoSingleton<Helpers>.instance.PlayerHaveMoney(itemValue)) {
						fText.text = fText.text + "\n[red]$" + itemValue;
					}
					else {
						fText.text = fText.text + "\n[white]$" + itemValue;
					}
				}
			}
			else if (itemName == "NextRoom" || itemName == "BossRoom" || itemName == "Shop" || itemName == "ExtraChallange") {
				fText.text = TranslationSystem.FindTerm("Terms", itemName, false);
			}
			else {
				fText.text = TranslationSystem.FindTerm("CheatMenu", itemName, false);
			}
			fText.originalText = "";
			fText.gameObject.SetActive(true);
			fText.ApplyText(true, true, "", true);
			if (playerNum == 0) {
				CollectableItem.p1TextItem = this;
			}
			if (playerNum == 1) {
				CollectableItem.p2TextItem = this;
			}
		}
		fText.transform.position = transform.position - Vector3.up * 1.25f;
	}

	/// <summary>
	/// Hides a shared label only if this item still owns it, so disabling one item leaves another
	/// item's label alone.
	/// </summary>
	public void OnDisable () {
		if (CollectableItem.p1TextItem == this) {
			PseudoSingleton<PopupManager>.instance.p1InGameText.gameObject.SetActive(false);
		}
		if (CollectableItem.p2TextItem == this) {
			PseudoSingleton<PopupManager>.instance.p2InGameText.gameObject.SetActive(false);
		}
	}

	public void HideName (int playerNum) {
		FText fText = PseudoSingleton<PopupManager>.instance.p1InGameText.GetComponent<FText>();
		if (playerNum == 1) {
			fText = PseudoSingleton<PopupManager>.instance.p2InGameText.GetComponent<FText>();
		}
		// Hides the label only if this item set the matching showed flag. Without that check, an
		// item the player is not near would hide a label another item is showing, since every item
		// runs this each frame.
		if (fText.gameObject.activeInHierarchy && ((playerNum == 0 && showedP1Name) || (playerNum == 1 && showedP2Name))) {
			if (playerNum == 0) {
				showedP1Name = false;
			}
			if (playerNum == 1) {
				showedP2Name = false;
			}
			fText.gameObject.SetActive(false);
			if (playerNum == 0) {
				CollectableItem.p1TextItem = null;
			}
			if (playerNum == 1) {
				CollectableItem.p2TextItem = null;
			}
		}
	}

	/// <summary>
	/// True when that player's character is in the trigger's collidedPlayers list. playerObjects
	/// must have an entry at index 1, because Start queries both players every frame.
	/// </summary>
	public bool NearPlayer (int playerNum) {
		if (myTrigger.collidedPlayers.Contains(PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter)) {
			return true;
		}
		return false;
	}

	public void Interaction (PlayerInfo targetPlayer) {
		TButtonNavigation.myPlayer = targetPlayer.playerNum;
		// A teleport choice stops the label loop, reports itemName to rewardController, disables
		// the trigger and hides both labels. Nothing is charged and no item is granted.
		if (teleport) {
			StopAllCoroutines();
			rewardController.Teleported(itemName);
			myTrigger.gameObject.SetActive(false);
			HideName(0);
			HideName(1);
			return;
		}
		TButtonNavigation.myPlayer = targetPlayer.playerNum;
		if (shop) {
			// Without enough money, the default time scale is restored, the cutscene flag is
			// cleared, the negative sound plays and the trigger's balloon is shown again. The item
			// stays in place.
			if (!PseudoSingleton<Helpers>.instance.PlayerHaveMoney(itemValue)) {
				Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
				PlayerInfo.cutscene = false;
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
				myTrigger.myBalloon.gameObject.SetActive(true);
				return;
			}
			// Payment is always taken through players[0], whichever player interacted.
			PseudoSingleton<PlayersManager>.instance.players[0].MoneyTransaction(itemValue);
		}
		// Stopping coroutines ends the per-frame label loop, so it cannot show names again during
		// collection.
		StopAllCoroutines();
		StartCoroutine("InteractionCoroutine");
	}

	private IEnumerator InteractionCoroutine () {
		if (itemName != "Refill" && itemName != "Upgrade") {
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);
			PseudoSingleton<PopupManager>.instance.MessagePopup(transform.gameObject, PseudoSingleton<Helpers>.instance.GetNewItemText(itemName, true), false);
			PseudoSingleton<Helpers>.instance.AddPlayerItem(itemName, 1, false, false);
		}
		if (this.itemName == "Refill") {
			for (int i = 0; i < PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers; i++) {
				PseudoSingleton<PlayersManager>.instance.playerObjects[i].RechargeLife();
			}
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);
			PseudoSingleton<PopupManager>.instance.MessagePopup(transform.gameObject, TranslationSystem.FindTerm("Terms", "RefillItemUsed", false), false);
		}
		if (this.itemName == "Upgrade") {
			PseudoSingleton<PopupManager>.instance.AddPopup(freeUpgradePopup, transform.gameObject);
			// Time is frozen while the upgrade popup is open, and the wait polls in 0.1-second
			// steps through gameTime.IndependentWaitSeconds.
			Time.timeScale = 0f;
			while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
				yield return gameTime.IndependentWaitSeconds(0.1f);
			}
		}
		// Time stays at 0 until every popup closes. A yield of null still resumes each frame at a
		// zero time scale.
		Time.timeScale = 0f;
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
			yield return null;
		}
		if (this.itemName != "Refill" && this.itemName != "Upgrade") {
			// Auto-equip runs only when the player data allows it, and a second popup wait follows
			// before any state is restored.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().equipItemsAutomatically) {
				PseudoSingleton<Helpers>.instance.AutoEquipItem(this.itemName);
			}
			while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) {
				yield return null;
			}
		}
		if (rewardController != null) {
			rewardController.ItemCollected();
		}
		PseudoSingleton<LifeBarsManager>.instance.syringeList[0].UpdateBar();
		PseudoSingleton<LifeBarsManager>.instance.syringeList[1].UpdateBar();
		// After a successful pickup, time scale and the cutscene flag are restored only here.
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		PlayerInfo.cutscene = false;
		HideName(0);
		HideName(1);
		myTrigger.gameObject.SetActive(false);
		// Kills other tweens on the transform so the 0.3-second horizontal shrink runs alone.
		// DisableMe deactivates the object when the shrink completes, which also triggers
		// OnDisable.
		transform.DOKill(false);
		transform.DOScaleX(0f, 0.3f).OnComplete(DisableMe).SetEase(Ease.InBack);
		yield break;
	}

	public void DisableMe () {
		gameObject.SetActive(false);
	}
}
