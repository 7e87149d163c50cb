/*
 * Shows an area title card once: unless already registered, it waits 0.5 s, spawns the card beside
 * the popup manager, and registers 2 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnAreaTitleCard : UniqueCollectable
{
	public GameObject areaTitleCard;

	public void Start()
	{
		if(ObjectRegistred())
		{
			return;
		}
		StartCoroutine("TitleInstance");
	}

	private IEnumerator TitleInstance()
	{
		yield return new WaitForSeconds(0.5f);

		Instantiate(areaTitleCard, PseudoSingleton<PopupManager>.instance.transform.parent);

		yield return new WaitForSeconds(2f);

		RegisterObject();
	}
}
