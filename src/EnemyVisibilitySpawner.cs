/*
 * Shows myObject only while this sprite renderer is visible to a camera, and hides it again when
 * it is not. A dead EnemyController target is never reactivated. Becoming visible restores this
 * transform's original parent, local position and scale. Becoming invisible deactivates the object
 * and detaches this transform, unless dontDespawn is set.
 */
using UnityEngine;

public class EnemyVisibilitySpawner : MonoBehaviour
{
	public GameObject myObject;

	public Vector3 originalPosition;

	private Transform originalParent;

	private SpriteRenderer myRenderer;

	private bool dependenciesSet;

	private Vector3 originalScale;

	public bool dontDespawn;

	public void Awake()
	{
		originalScale = base.transform.localScale;
	}

	public void OnEnable()
	{
		// The dependencies are captured on the first enable only, so the parent and position
		// restored later are the ones held at that moment.
		if (!dependenciesSet)
		{
			SetDependencies();
		}
		// Passes when myObject has no EnemyController or has one that is not dead.
		if (!(myObject.GetComponent<EnemyController>() != null) || !myObject.GetComponent<EnemyController>().dead)
		{
			if (myRenderer.isVisible)
			{
				BecameVisible();
			}
			else
			{
				BecameInvisible();
			}
		}
	}

	public void OnBecameVisible()
	{
		BecameVisible();
	}

	public void OnBecameInvisible()
	{
		if (!dontDespawn && (!(myObject.GetComponent<EnemyController>() != null) || !myObject.GetComponent<EnemyController>().dead))
		{
			BecameInvisible();
		}
	}

	public void BecameVisible()
	{
		if (!(myObject.GetComponent<EnemyController>() != null) || !myObject.GetComponent<EnemyController>().dead)
		{
			myObject.SetActive(value: true);
			ResetPositions();
		}
	}

	public void ResetPositions()
	{
		base.transform.parent = originalParent;
		base.transform.localPosition = originalPosition;
		base.transform.localScale = originalScale;
	}

	public void BecameInvisible()
	{
		if (!dontDespawn)
		{
			myObject.SetActive(value: false);
			base.transform.parent = null;
		}
	}

	public void SetDependencies()
	{
		dependenciesSet = true;
		myRenderer = GetComponent<SpriteRenderer>();
		originalParent = base.transform.parent;
		originalPosition = base.transform.localPosition;
		if (myObject.GetComponent<EnemyController>() != null)
		{
			// Registers this spawner with the enemy as its mySpawner.
			myObject.GetComponent<EnemyController>().mySpawner = this;
		}
	}
}
