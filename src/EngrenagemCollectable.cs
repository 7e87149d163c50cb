/*
 * Handles a cog pickup that removes itself at start if it is already registered as collected.
 * EngrenagemColleted spawns a pooled effect and raises both the save slot's cog count and the
 * area's collected-cog count. It then registers the object, shows a popup and the cog counter, and
 * destroys the cog and its sorting object.
 */
using System;
using UnityEngine;

public class EngrenagemCollectable : UniqueCollectable
{
	public void Start()
	{
		if (base.ObjectRegistred())
		{
			// Destroy is deferred to the end of the frame, so the ground check below still runs
			// for an already collected cog.
			UnityEngine.Object.Destroy(base.gameObject);
			if (this.mySortingObject != null)
			{
				UnityEngine.Object.Destroy(this.mySortingObject.gameObject);
			}
		}
		this.mySortingObject.CheckCurrentGround(true, true, false, false, false);
		this.mySortingObject.SetSpritesAtHeight();
	}

	public override void GetDataName()
	{
		this.dataName = "COG";
		base.GetDataName();
	}

	public void EngrenagemColleted()
	{
		// Clearing the parent keeps the pooled effect from being destroyed with a parent.
		ObjectPoolManager.instance.ActivateSortingObjectPool("EngrenagemCollected", true, this.mySortingObject, true).transform.parent = null;
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.playerCogs++;
		PseudoSingleton<Helpers>.instance.GetGeneratedArea(PseudoSingleton<DungeonMapLoader>.instance.areaName).collectedCogsInThisArea++;
		// Registering makes Start remove this cog on later loads.
		base.RegisterObject();
		PseudoSingleton<PopupManager>.instance.AddPopup(this.collectedCogPopup, base.gameObject);
		PseudoSingleton<PlayerCogsInterface>.instance.ShowPlayerCogs();
		UnityEngine.Object.Destroy(this.mySortingObject.gameObject);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public SortingObject mySortingObject;

	public GameObject collectedCogPopup;
}
