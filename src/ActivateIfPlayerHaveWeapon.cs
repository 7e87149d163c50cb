/*
 * After 0.1 s, activates ifPlayerHave or ifPlayerDontHave depending on whether the player holds
 * itemName.
 */
using System.Collections;
using UnityEngine;

public class ActivateIfPlayerHaveWeapon : MonoBehaviour
{
	public string itemName;

	public GameObject ifPlayerHave;

	public GameObject ifPlayerDontHave;

	private IEnumerator Start()
	{
		yield return gameTime.WaitForSeconds(0.1f);
		// With fewer than two seen rooms, the player always counts as not having the item.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().seenRooms.Count < 2)
		{
			if (ifPlayerDontHave != null)
			{
				ifPlayerDontHave.gameObject.SetActive(value: true);
			}
			yield break;
		}
		// IronEdge in the Lab area counts as owned on Hard, or once the FinishedFirstPart data
		// string exists. This branch requires ifPlayerHave to be assigned.
		if (itemName == "IronEdge" && PseudoSingleton<MapManager>.instance.areaName == "Lab" && (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart")))
		{
			ifPlayerHave.gameObject.SetActive(value: true);
		}
		else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemName) > 0)
		{
			if (ifPlayerHave != null)
			{
				ifPlayerHave.gameObject.SetActive(value: true);
			}
		}
		else if (ifPlayerDontHave != null)
		{
			ifPlayerDontHave.gameObject.SetActive(value: true);
		}
	}
}
