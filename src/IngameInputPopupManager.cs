/*
 * Exposes the first enabled pool as a static instance and reports whether any of its direct
 * children is active.
 */
using UnityEngine;

public class IngameInputPopupManager:ObjectPool
{
	public static IngameInputPopupManager instance;

	public override void OnEnable()
	{
		if (instance == null)
			instance = this;
		base.OnEnable();
	}

	public bool AtLeastOneActive()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeInHierarchy)
				return true;
		}
		return false;
	}
}
