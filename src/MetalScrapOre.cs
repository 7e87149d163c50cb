/*
 * Destructible ore pillar that drops screws on each accepted hit and, when destroyed, shows a
 * broken sprite, spawns one material pickup and saves a per-instance code in the player's data
 * strings. Start builds that code and, if it is already saved, shows the ore as broken and removes
 * its hitbox, so Destroyed relies on Start having run first.
 */
using System.Collections.Generic;
using UnityEngine;


public class MetalScrapOre : DestructablePillar
{
	public GameObject damageSprite;

	public GameObject oreBodySprite;

	public GameObject destroyedOreSprite;

	public GameObject materialPrefab;

	private string oreCode;

	public override void Destroyed()
	{
		base.Destroyed();
		ActivateDestroyedOreSprite();
		destroyedOreSprite.GetComponent<SpriteAnimator>().PlayAnimationOnce("OreDestroy");
		// The pickup copies this ore's sorting placement, takes an item chosen by
		// GetItemPlayerLacks from MetalCog, IronBar and the current area's items, and sits half a
		// unit lower.
		GameObject materialDrop = Object.Instantiate(materialPrefab);
		materialDrop.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>(), false);
		List<string> candidates = new List<string>();
		candidates.Add("MetalCog");
		candidates.Add("IronBar");
		candidates.AddRange(PseudoSingleton<MapManager>.instance.currentAreaDescription.areaItems);
		string itemPlayerLacks = PseudoSingleton<Helpers>.instance.GetItemPlayerLacks(candidates);
		materialDrop.GetComponent<MaterialCollectable>().itemName = itemPlayerLacks;
		materialDrop.transform.position -= Vector3.up * 0.5f;
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(oreCode);
		Debug.Log("Adding = " + oreCode);
	}

	/// <summary>
	/// Joins scene name, object name and sibling index with no separator, e.g. scene Cave, object
	/// Ore, index 3 gives CaveOre3; renaming or reordering the ore in the hierarchy changes the
	/// key.
	/// </summary>
	public string GetOreCode()
	{
		return PseudoSingleton<MapManager>.instance.playerRoom.sceneName + gameObject.name + transform.GetSiblingIndex();
	}

	public void ActivateDestroyedOreSprite()
	{
		damageSprite.gameObject.SetActive(false);
		oreBodySprite.gameObject.SetActive(false);
		destroyedOreSprite.gameObject.SetActive(true);
	}

	public override void Start()
	{
		base.Start();
		oreCode = GetOreCode();
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(oreCode))
		{
			Debug.Log("Found!!");
			// Object.Destroy is deferred to the end of the frame, so the hitbox is still written
			// to below.
			Object.Destroy(myEnemyHitBox.gameObject);
			ActivateDestroyedOreSprite();
			if (shadow != null)
			{
				shadow.gameObject.SetActive(false);
			}
		}
		myEnemyHitBox.platformDebrisPool = "";
		debrisPool = "IceDebris";
	}

	public override void GotHitBy(Atributes hitObject, PlayerInfo currentPlayer = null)
	{
		if (destroyed)
		{
			return;
		}
		bool heavyHit = false;
		float screwValue = 8f;
		Transform hitter = null;
		if (hitObject == null)
		{
			heavyHit = true;
		}
		// Only owners with an ExplosionController, PlayerInfo or ShurikenController pass; any
		// other owner, or no hit object at all, returns before screws, debris or base handling.
		if (hitObject != null && hitObject.myOwner != null)
		{
			if (hitObject.myOwner.GetComponent<ExplosionController>() != null)
			{
				Debug.Log("Hit by explosion");
				heavyHit = true;
			}
			else if (hitObject.myOwner.GetComponent<PlayerInfo>() != null)
			{
				currentPlayer = hitObject.myOwner.GetComponent<PlayerInfo>();
				if (PseudoSingleton<Helpers>.instance.GetWeaponObject(currentPlayer.GetCurrentEquippedWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe)
				{
					heavyHit = true;
				}
				if (currentPlayer.myCharacter.ridingSpinner)
				{
					heavyHit = true;
				}
			}
			else if (hitObject.myOwner.GetComponent<ShurikenController>() != null)
			{
				heavyHit = true;
				currentPlayer = PseudoSingleton<PlayersManager>.instance.playerObjects[hitObject.myOwner.GetComponent<ShurikenController>().playerNum];
				// A shuriken still in flight is stopped here and its velocity reversed.
				if (hitObject.myOwner.GetComponent<ShurikenController>().throwTime > 0f)
				{
					hitObject.myOwner.GetComponent<ShurikenController>().CollisionWithPlatform(myEnemyHitBox.GetComponent<ElevatedGround>());
					hitObject.myOwner.GetComponent<ShurikenController>().throwTime = 0f;
					hitObject.myOwner.GetComponent<ShurikenController>().myPhysics.delta *= -1f;
				}
			}
			else
			{
				return;
			}
		}
		else
		{
			return;
		}
		if (heavyHit)
		{
			// Heavy hits pay (2 - hits) * 8 per screw: 16 when hits is 0, 8 when hits is 1; normal
			// hits pay 8.
			screwValue = (2 - hits) * screwValue;
		}
		if (heavyHit)
		{
			// The counter is set to 99 before base.GotHitBy runs.
			hits = 99;
		}
		if (currentPlayer == null)
		{
			currentPlayer = PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position);
		}
		if (currentPlayer != null)
		{
			// Two screw drops per hit, each worth screwValue.
			for (int i = 0; i < 2; i++)
			{
				ParafusoCollectable screw = ParafusoCollectable.parafusoPool.activateObject(false).GetComponent<ParafusoCollectable>();
				screw.value = screwValue;
				screw.currentPlayer = currentPlayer;
				screw.transform.position = myAtributes.myOwner.objectSprite.transform.position;
				screw.gameObject.SetActive(true);
			}
		}
		if (hitObject != null)
		{
			hitter = hitObject.transform;
		}
		else if (currentPlayer != null)
		{
			hitter = currentPlayer.transform;
		}
		Component debris = ObjectPoolManager.instance.ActivateSortingObjectPool("IceDebris", false, myAtributes.myOwner, false);
		// Debris appears midway between hitter and ore, e.g. hitter at (2,0) and ore at (0,0)
		// gives (1,0).
		debris.transform.position = (hitter.transform.position + myAtributes.myOwner.myTransform.position) * 0.5f;
		debris.gameObject.SetActive(true);
		base.GotHitBy(hitObject, currentPlayer);
	}
}
