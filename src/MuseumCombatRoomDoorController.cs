/*
 * Keeps a combat room's doors in step with an enemy gauntlet and opens the door to the chest once
 * the gauntlet is cleared, optionally reopening the room door too. Start waits briefly, removes
 * both doors if the gauntlet is already inactive, and otherwise polls every 0.05 s until it
 * deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MuseumCombatRoomDoorController : MonoBehaviour
{

	public GameObject enemyGauntlet, doorToChest, roomDoor, targetEnemy;
	public bool openRoomDoorAfterwards;
	public bool affectedBySpinner;
	IEnumerator Start ()
	{
		yield return gameTime.WaitForSeconds(0.05f);
		// Holding at least one Spinner removes the room door when affectedBySpinner is set.
		if (Helpers.instance.PlayerHaveItem("Spinner") >= 1 && affectedBySpinner)
        {
			roomDoor.gameObject.SetActive(false);
		}
		if (!enemyGauntlet.activeInHierarchy) {
			roomDoor.gameObject.SetActive (false);
			doorToChest.gameObject.SetActive (false);
			yield break;
		}
		while (enemyGauntlet.activeInHierarchy) {
			yield return gameTime.WaitForSeconds(0.05f);
			// The room door closes once the target enemy appears, if it is still open and active.
			if (targetEnemy.activeInHierarchy && !roomDoor.GetComponent<BarrierDoor> ().doorClosed && roomDoor.gameObject.activeInHierarchy) {
				roomDoor.GetComponent<BarrierDoor> ().StartCoroutine ("CloseDoor");
			}
		}
		doorToChest.GetComponent<BarrierDoor> ().StartCoroutine ("OpenDoor");
		if (openRoomDoorAfterwards && roomDoor.gameObject.activeInHierarchy) {
			roomDoor.GetComponent<BarrierDoor>().StartCoroutine("OpenDoor");
		}
	}
}
