/*
 * Lets the player place one new weapon into slot 0 or slot 1. ShowWeapon stores the weapon name
 * that both equip methods use and fills the preview label from that weapon's class. Each equip
 * method equips to its slot and refreshes the matching sword or gun label. It then starts a close
 * sequence that sets deactivating, drops the selection, hides the return button, turns off Esc
 * closing and closes the popup after 0.6 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipWeaponPopup : MonoBehaviour
{
	private void Start()
	{
		base.StartCoroutine("WaitAndSelect");
	}

	private IEnumerator WaitAndSelect()
	{
		// After a 0.25 s wait, slot1Button is selected only when nothing is selected or the
		// selected object is inactive, so a live selection is kept.
		yield return gameTime.IndependentWaitSeconds(0.25);
		if (PseudoSingleton<TEventSystem>.instance.selectedObject == null || !PseudoSingleton<TEventSystem>.instance.selectedObject.gameObject.activeInHierarchy)
		{
			PseudoSingleton<TEventSystem>.instance.SelectObject(this.slot1Button);
		}
		yield break;
	}

	public void ShowWeapon(string itemName)
	{
		this.newWeapon = itemName;
		EquipmentClass weaponClass = PseudoSingleton<Helpers>.instance.GetWeaponObject(itemName).weaponClass;
		this.equipmentScreen.SetCorrectEquipmentLabels(this.newWeaponLabel, itemName, weaponClass, false);
	}

	public void EquipToSlot1()
	{
		// Set once closing starts, so a second click during the 0.6 s wait does nothing.
		if (this.deactivating)
		{
			return;
		}
		PseudoSingleton<Helpers>.instance.EquipWeapon(this.newWeapon, TButtonNavigation.myPlayer, 0);
		this.equipmentScreen.SetCorrectEquipmentLabels(this.equipmentScreen.swordLabel, this.newWeapon, PseudoSingleton<Helpers>.instance.GetWeaponObject(this.newWeapon).weaponClass, true);
		base.StartCoroutine("DeactivatePopupCoroutine");
	}

	public void EquipToSlot2()
	{
		if (this.deactivating)
		{
			return;
		}
		PseudoSingleton<Helpers>.instance.EquipWeapon(this.newWeapon, TButtonNavigation.myPlayer, 1);
		this.equipmentScreen.SetCorrectEquipmentLabels(this.equipmentScreen.gunLabel, this.newWeapon, PseudoSingleton<Helpers>.instance.GetWeaponObject(this.newWeapon).weaponClass, true);
		base.StartCoroutine("DeactivatePopupCoroutine");
	}

	private IEnumerator DeactivatePopupCoroutine()
	{
		this.deactivating = true;
		PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();
		this.returnButton.gameObject.SetActive(false);
		base.GetComponent<ClosePopupWithEsc>().enabled = false;
		yield return gameTime.IndependentWaitSeconds(0.6f);
		PseudoSingleton<PopupManager>.instance.ClosePopup();
		yield break;
	}

	public Transform newWeaponLabel;

	public PlayerEquipmentAndLevelScreen equipmentScreen;

	public string newWeapon;

	public GameObject returnButton;

	public GameObject slot1Button;

	public bool deactivating;
}
