/*
 * Invisible marker left at the spawn point that tells its parent spawner when it enters or leaves
 * view, so the enemy can be moved back to its origin.
 */
using UnityEngine;

public class enemySpawnerB : MonoBehaviour
{
	[HideInInspector]
	public enemySpawner myParent;

	private void Start()
	{
		GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
	}

	private void OnBecameVisible()
	{
		if (myParent == null)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			myParent.originVisible();
		}
	}

	private void OnBecameInvisible()
	{
		myParent.originInvisible();
	}
}
