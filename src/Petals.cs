/*
 * Moves a petal object along a chain of waypoints, one step at a time, while something on physics
 * layer 10 stays in contact with it. Start places it on the first child of waypointsParent and
 * disables it unless the save data has PetalsActivated and lacks StarJewel. MoveToNextWaypoint
 * turns the collider off and tweens to the next child, and FinishedMovement turns the collider
 * back on when the tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class Petals : MonoBehaviour 
{
	public Transform waypointsParent;
	public Transform currentWaypoint;

	bool moving;

	// Use this for initialization
	public void Start () 
	{
		currentWaypoint = waypointsParent.transform.GetChild(0);
		transform.position = currentWaypoint.transform.position;

		transform.GetChild(0).gameObject.SetActive(true);

		// Sets a 13 by 13 collider; the Vector3 is narrowed to a Vector2.
		GetComponent<BoxCollider2D>().size = Vector3.one * 13f;

		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("PetalsActivated") || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("StarJewel"))
		{
			gameObject.SetActive(false);
		}
	}
	
	public void MoveToNextWaypoint()
	{
		if(moving)
		{
			return;
		}

		// The collider stays off during the tween, so contact can't start another move.
		GetComponent<BoxCollider2D>().enabled = false;

		int currentIndex = 0;
		// Finds the current waypoint's index and targets the one after it; if the current waypoint
		// is not found, the first waypoint is used.
		for(int i = 0; i < waypointsParent.childCount; i++)
		{
			if(waypointsParent.GetChild(i) == currentWaypoint)
			{
				currentIndex = i + 1;
			}
		}

		// At the last waypoint, the target clamps to that same waypoint.
		if(currentIndex > waypointsParent.childCount-1)
		{
			currentIndex = waypointsParent.childCount-1;
		}

		currentWaypoint = waypointsParent.GetChild(currentIndex);

		// The duration is distance divided by 6, a fixed speed: a waypoint 30 units away takes 5
		// seconds.
		float time = Vector3.Distance(transform.position, currentWaypoint.transform.position)/6f;

		transform.DOMove(currentWaypoint.transform.position, time).SetEase(Ease.InOutSine).OnComplete(FinishedMovement);
	}

	public void FinishedMovement()
	{
		moving = false;
		GetComponent<BoxCollider2D>().enabled = true;
	}

	public void OnCollisionStay2D(Collision2D collision)
	{
		if(collision.gameObject.layer == 10)
		{
			MoveToNextWaypoint();
		}
	}
}
