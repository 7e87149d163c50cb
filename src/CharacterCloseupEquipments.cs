/*
 * Builds the equipment close-up for one player. It tints the hair images with that player's
 * colour, destroys the weapon images spawned earlier, then spawns an equip-screen prefab for each
 * weapon name in the loaded save slot's equip data under the matching parent, and finally replaces
 * the armor image. The alreadyEquipped flags send the first sword, shuriken and gun to the primary
 * instantiators and later ones to the secondary variants. UpdateEquipment resets these flags at
 * its start, so each refresh starts over.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterCloseupEquipments : MonoBehaviour
{
	/// <summary>
	/// Indexes both playerColors and the save's playersEquipData, so both need an entry for the
	/// chosen player.
	/// </summary>
	public static int playerNum = 0; //0-3

	public GameObject oneHandedGunArm;
	public GameObject twoHandedGunArm;
	public GameObject emptyGunHand;
	public Transform oneHandedGunParent;
	public Transform twoHandedGunParent;
	public Transform swordParent;
	public Transform armorParent;

	GameObject currentGunPrefab;
	GameObject currentGunPrefab2; //Not in use
	GameObject currentSwordPrefab;
	GameObject currentSwordPrefab2;
	GameObject currentArmorPrefab;
	GameObject currentShurikenPrefab;
	GameObject currentShurikenPrefab2;

	public Image[] hairs;
	public Color[] playerColors;
	/// <summary>
	/// Assigned in OnEnable, so it refers to the most recently enabled close-up.
	/// </summary>
	public static CharacterCloseupEquipments instance;

	bool alreadyEquippedASword = false;
	bool alreadyEquippedAGun = false;
	bool alreadyEquippedAShuriken = false;
	public void OnEnable()
	{
		instance = this;
		UpdateEquipment();
	}

	public void UpdateEquipment()
	{
		foreach(Image hair in hairs)
		{
			hair.color = playerColors[playerNum];
		}

		//Apply changes before applying gear image
		alreadyEquippedASword = false;
		alreadyEquippedAGun = false;
		alreadyEquippedAShuriken = false;
		emptyGunHand.gameObject.SetActive(true);
		twoHandedGunArm.gameObject.SetActive(false);
		oneHandedGunArm.gameObject.SetActive(false);
		// Unity's Destroy is deferred to the end of the frame, so the old images still exist
		// briefly next to the new ones. The armor image is replaced separately in
		// InstantiateArmor.
		if(currentSwordPrefab != null)
		{
			Destroy(currentSwordPrefab);
		}
		if(currentSwordPrefab2 != null)
		{
			Destroy(currentSwordPrefab2);
		}
		if(currentGunPrefab != null)
		{
			Destroy(currentGunPrefab);
		}
		if(currentShurikenPrefab != null)
		{
			Destroy(currentShurikenPrefab);
		}
		if(currentShurikenPrefab2 != null)
		{
			Destroy(currentShurikenPrefab2);
		}

		//Apply the gear image according to the variables
		PlayerEquipData data = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum];
		// Weapons are processed in array order, so the earlier entry of each kind gets the primary
		// placement.
		for(int i = 0; i < data.weapons.Length; i++)
		{
			EquipWeapon(data.weapons[i]);
		}
		InstantiateArmor();

	}

	/// <summary>
	/// The string "Null" marks an empty weapon slot. Melee weapons that are not shurikens are
	/// treated as swords, and classes other than Melee and Gun spawn nothing.
	/// </summary>
	public void EquipWeapon(string weaponName)
	{
		if(weaponName == "Null")
		{
			return;
		}

		WeaponObject weaponObject = PseudoSingleton<Helpers>.instance.GetWeaponObject(weaponName);
		if(weaponObject.weaponClass == EquipmentClass.Melee)
		{
			if(weaponObject.meleeWeaponClass == MeleeWeaponClass.Shuriken)
			{
				if(!alreadyEquippedAShuriken)
				{
					InstantiateShuriken(weaponName);
					alreadyEquippedAShuriken = true;
				}
				else
				{
					InstantiateShuriken2(weaponName);
				}
			}
			else
			{
				if(!alreadyEquippedASword)
				{
					InstantiateSword(weaponName);
					alreadyEquippedASword = true;
				}
				else
				{
					InstantiateSword2(weaponName);
				}
			}
		}
		else if(weaponObject.weaponClass == EquipmentClass.Gun)
		{
			if(!alreadyEquippedAGun)
			{
				InstantiateGun(weaponName);
				alreadyEquippedAGun = true;
			}
			else
			{
				InstantiateGun2(weaponName);
			}
		}
	}

	public void InstantiateSword(string weaponName)
	{
		//Instantiate new image
		WeaponObject weaponObject = PseudoSingleton<Helpers>.instance.GetWeaponObject(weaponName);
		currentSwordPrefab = Instantiate(weaponObject.equipScreenPrefab, swordParent);
		currentSwordPrefab.transform.localScale = Vector3.one;
		currentSwordPrefab.transform.localPosition = Vector3.zero;
	}

	public void InstantiateShuriken(string weaponName)
	{
		//Instantiate new image
		WeaponObject weaponObject = PseudoSingleton<Helpers>.instance.GetWeaponObject(weaponName);
		currentShurikenPrefab = Instantiate(weaponObject.equipScreenPrefab, swordParent);
		currentShurikenPrefab.transform.localScale = Vector3.one;
		currentShurikenPrefab.transform.localPosition = Vector3.zero;
		currentShurikenPrefab.transform.eulerAngles = Vector3.zero;
		// Moving it to first sibling draws the first shuriken behind the other images under
		// swordParent.
		currentShurikenPrefab.transform.SetAsFirstSibling();
	}

	public void InstantiateShuriken2(string weaponName)
	{
		//Instantiate new image
		WeaponObject weaponObject = PseudoSingleton<Helpers>.instance.GetWeaponObject(weaponName);
		currentShurikenPrefab2 = Instantiate(weaponObject.equipScreenPrefab, swordParent);
		currentShurikenPrefab2.transform.localScale = Vector3.one;
		currentShurikenPrefab2.transform.localPosition = Vector3.zero;
		// The second shuriken is tilted 10 degrees about the z axis so it stays visible beside the
		// first one.
		currentShurikenPrefab2.transform.eulerAngles = Vector3.forward * 10;
	}

	public void InstantiateSword2(string weaponName)
	{
		//Instantiate new image
		WeaponObject weaponObject = PseudoSingleton<Helpers>.instance.GetWeaponObject(weaponName);
		// The second sword uses its dedicated prefab if it has one. Otherwise the normal prefab is
		// mirrored by a negative x scale.
		if(weaponObject.equipScreenPrefabType2 != null)
		{
			currentSwordPrefab2 = Instantiate(weaponObject.equipScreenPrefabType2, swordParent);
			currentSwordPrefab2.transform.localScale = Vector3.one;
			currentSwordPrefab2.transform.localPosition = Vector3.zero;
		}
		else
		{
			currentSwordPrefab2 = Instantiate(weaponObject.equipScreenPrefab, swordParent);
			currentSwordPrefab2.transform.localScale = new Vector3(-1, 1, 1);
			currentSwordPrefab2.transform.localPosition = Vector3.zero;
		}
	}

	public void InstantiateGun(string weaponName)
	{
		// A gun replaces the empty hand, and twoHandedGun picks which arm and parent are shown.
		emptyGunHand.gameObject.SetActive(false);

		WeaponObject weaponObject = PseudoSingleton<Helpers>.instance.GetWeaponObject(weaponName);
		Transform parentTrans = null;
		if(weaponObject.twoHandedGun)
		{
			twoHandedGunArm.gameObject.SetActive(true);
			parentTrans = twoHandedGunParent;
		}
		else
		{
			oneHandedGunArm.gameObject.SetActive(true);
			parentTrans = oneHandedGunParent;
		}
		currentGunPrefab = Instantiate(weaponObject.equipScreenPrefab, parentTrans);
		currentGunPrefab.transform.localScale = Vector3.one;
		currentGunPrefab.transform.localPosition = Vector3.zero;
	}

	public void InstantiateGun2(string weaponName)
	{
	}

	/// <summary>
	/// Looks up the equipped armor of this player, destroys the previous armor image and spawns the
	/// new one at the armor parent's origin.
	/// </summary>
	public void InstantiateArmor()
	{
		PlayerData allPlayerData = PseudoSingleton<Helpers>.instance.GetPlayerData();
		PlayerEquipData data = allPlayerData.playersEquipData[playerNum];
		ArmorObject armorObject = PseudoSingleton<Helpers>.instance.GetArmorObject(data.equippedArmor);

		if(currentArmorPrefab != null)
		{
			Destroy(currentArmorPrefab);
		}

		currentArmorPrefab = Instantiate(armorObject.equipScreenPrefab, armorParent);
		currentArmorPrefab.transform.localScale = Vector3.one;
		currentArmorPrefab.transform.localPosition = Vector3.zero;
	}
}
