/*
 * Each time the object is enabled, takes a trail from TrailController's pool and attaches it to
 * trailOrigin with the set duration, color, width and added height. The trail is force-stopped on
 * disable or when StopTrail is called.
 */
using System.Collections;
using UnityEngine;

public class ActivateTrail : MonoBehaviour
{
	public SortingObject targetSortingObject;

	public Transform trailOrigin;

	public float trailDuration;

	public Color trailColor;

	public float trailWidth;

	public float addedHeight;

	private TrailController currentTrail;

	private void OnEnable()
	{
		// A trail kept from an earlier enable is stopped first, without forceStop, before the new
		// one replaces it.
		if (currentTrail != null)
		{
			currentTrail.Stop(targetSortingObject);
		}
		currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(trailOrigin, trailDuration, trailColor, trailWidth, addedHeight, targetSortingObject);
	}

	public void OnDisable()
	{
		if (currentTrail != null)
		{
			currentTrail.Stop(targetSortingObject, forceStop: true);
		}
	}

	private IEnumerator StopTrailCoroutine()
	{
		if (currentTrail != null)
		{
			currentTrail.Stop(targetSortingObject, forceStop: true);
		}
		yield return null;
	}

	public void StopTrail()
	{
		if (currentTrail != null)
		{
			currentTrail.Stop(targetSortingObject, forceStop: true);
		}
	}
}
