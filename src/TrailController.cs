/*
 * Controls a pooled trail effect. Play attaches the trail to a moving parent and styles it. Stop
 * detaches the trail where it is, matches its sorting to the owning SortingObject, and starts
 * DisableCoroutine. That coroutine fades the trail and deactivates the object so the pool can
 * reuse it. Stop acts only for the SortingObject passed to the last Play.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class TrailController : MonoBehaviour {

	Transform myTransform;
	public TrailRenderer myTrailRenderer;

	public static ObjectPool trailPool;
	SortingObject referenceSortingObject;

	float addedHeight;

	/// <summary>
	/// Assumes child 0 carries the TrailRenderer; Play and Stop call this lazily when myTransform
	/// is unset.
	/// </summary>
	public void SetDependencies()
	{
		myTransform = transform;
		myTrailRenderer = transform.GetChild(0).GetComponent<TrailRenderer>();
	}
	public TrailController Play(Transform parent, float duration, Color color, float width, float targetAddedHeight, SortingObject targetSortingObject = null, int sortingOrder = -1) {
		// Cancels a pending DisableCoroutine from a previous Stop, so a reused trail is not
		// switched off mid-play.
		StopAllCoroutines ();
		if(myTransform == null)
        {
			SetDependencies();
        }
		myTrailRenderer.Clear ();
		myTrailRenderer.enabled = false;
		if (GetComponent<SortingGroup> () != null) {
			GetComponent<SortingGroup> ().enabled = false;
		}
		myTransform.GetChild (0).localPosition = Vector3.forward;
		myTransform.parent = parent;
		// With targetAddedHeight 0.5 the local position is (0, 0.5, 1).
		myTransform.localPosition = Vector3.zero + Vector3.forward + Vector3.up * targetAddedHeight;
		myTrailRenderer.sortingOrder = sortingOrder;
		// A colour with alpha 1 gives a start alpha of 0.75 and an end alpha of 0; the end width
		// is half the start width.
		color.a *= 0.75f;
		myTrailRenderer.startColor = color;
		myTrailRenderer.startWidth = width;
		myTrailRenderer.endWidth = width * 0.5f;
		color.a = 0;
		myTrailRenderer.endColor = color;
		myTrailRenderer.time = duration;
		referenceSortingObject = targetSortingObject;
		addedHeight = targetAddedHeight;
		myTrailRenderer.enabled = true;
		return this;
	}

	public void Stop(SortingObject caller, bool forceStop = false) {
		// A null caller matches only when Play was given no SortingObject.
		if (caller != referenceSortingObject) {
			return;
		}

		if (myTransform == null) {
			SetDependencies ();
		}

		if (!forceStop) {
			// Without forceStop, an inactive object or one whose child is already detached is left
			// alone.
			if (!gameObject.activeInHierarchy || myTransform.childCount == 0) {
				return;
			}
		}

		if(myTrailRenderer.positionCount == 0)
        {
			myTransform.parent = null;
			gameObject.SetActive(false);
		}

		myTransform.parent = null;
		Transform TrailToStop = myTransform.GetChild (0);
		// The child is detached while the parent moves, then reattached, so the drawn trail keeps
		// its world position instead of jumping.
		TrailToStop.parent = null;
		if (referenceSortingObject != null) {
			myTransform.position = referenceSortingObject.myTransform.position;
			if (referenceSortingObject.gameObject.activeInHierarchy) {
				myTransform.position += Vector3.up * 0.1f + Vector3.forward * 0.09f;
			}
		}
		if (GetComponent<SortingGroup> () != null) {
			GetComponent<SortingGroup> ().enabled = true;
		}
		// The owner's sorting is copied only while it is above ground (globalHeight > 0);
		// otherwise the Default layer at order 0 is used.
		if (referenceSortingObject != null && referenceSortingObject.mySortingGroup != null && referenceSortingObject.globalHeight > 0)
		{
			GetComponent<SortingGroup>().sortingOrder = referenceSortingObject.mySortingGroup.sortingOrder;
			GetComponent<SortingGroup>().sortingLayerName = referenceSortingObject.mySortingGroup.sortingLayerName;
		}
		else
		{
			GetComponent<SortingGroup>().sortingOrder = 0;
			GetComponent<SortingGroup>().sortingLayerName = "Default";
		}
		TrailToStop.parent = transform;
		myTrailRenderer.sortingOrder = 0;

		if (gameObject.activeInHierarchy) {
			StartCoroutine (DisableCoroutine ());
		}
		referenceSortingObject = null;
    }

	/// <summary>
	/// Start alpha drops 1.5 per second for the trail time plus 0.2 s; a 0.75 alpha reaches 0 after
	/// 0.5 s. After clearing, it waits 1 s more before deactivating.
	/// </summary>
	IEnumerator DisableCoroutine() {
		Color startColor = myTrailRenderer.startColor;
		float endingTime = Time.time + myTrailRenderer.time + 0.2f;
		while (Time.time < endingTime) {
			startColor.a -= Time.deltaTime * 1.5f;
			myTrailRenderer.startColor = startColor;
			yield return null;
		}
		myTrailRenderer.Clear ();
		myTrailRenderer.enabled = false;
		yield return gameTime.WaitForSeconds(1);
		myTrailRenderer.Clear ();
		gameObject.SetActive (false);
    }
}
