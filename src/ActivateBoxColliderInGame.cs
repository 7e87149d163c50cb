/*
 * Enables the BoxCollider2D on start. If waitForElevator is set and an elevator ride is under way,
 * it first waits 0.5 s, then checks every 0.5 s until the cutscene flag clears.
 */
using System.Collections;
using UnityEngine;

public class ActivateBoxColliderInGame : MonoBehaviour
{
	public bool waitForElevator;

	private IEnumerator Start()
	{
		if (waitForElevator && Elevator.ridingElevator)
		{
			yield return gameTime.WaitForSeconds(0.5);
			while (PlayerInfo.cutscene)
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
		}
		GetComponent<BoxCollider2D>().enabled = true;
	}
}
