/*
 * Shows weapon tutorials only when the player gets IronEdge while in this room. If it is owned at
 * Start, nothing happens.
 */
using System.Collections;
using UnityEngine;

public class LabSwordRoomTutorials : MonoBehaviour
{
	IEnumerator Start()
	{
		if (Helpers.instance.PlayerHaveItem("IronEdge") > 0)
		{
			yield break;
		}

		// Polls once a second until the item is owned.
		while(Helpers.instance.PlayerHaveItem("IronEdge") == 0)
		{
			yield return gameTime.WaitForSeconds(1);
		}

		// If it is already equipped, no tutorial is shown.
		if (!Helpers.instance.PlayerHaveWeaponEquipped("IronEdge"))
		{
			TutorialController.instance.ShowTutorial("EquipWeaponTutorial", 12);

			while (!Helpers.instance.PlayerHaveWeaponEquipped("IronEdge"))
			{
				yield return gameTime.WaitForSeconds(1);
			}

			TutorialController.instance.ShowTutorial("SwordTutorial", 12);
		}
	}
}
