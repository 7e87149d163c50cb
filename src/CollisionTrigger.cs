/*
 * Filters 2D collisions by layer and, for entries, by height, then fires UnityEvents and stores
 * the collision in lastCollision for listeners to read. An entry against a FakeEnemyHitBox is
 * dropped before the layer test in two cases: its real hit box has no attributes, or this object
 * is a small bullet or explosion that the target is guarding against and the two owners' heights
 * do not intersect. Exits only pass the layer filter.
 */
using UnityEngine.Events;
using UnityEngine;

public class CollisionTrigger : MonoBehaviour
{
	public UnityEvent collisionEnterEvent;
	public UnityEvent collisionExitEvent;

	[HideInInspector]
	public Collision2D lastCollision;

	public Layers[] layersArray;

	int[] layers;

	public bool dontCheckHeight = false;

	public void Start()
	{
		// The collision handlers test against this converted array, so changes to layersArray
		// after Start have no effect.
		layers = Helpers.LayerArrayToInt(layersArray);
	}

	public void OnEnable()
	{
		lastCollision = null;
	}

	public void OnCollisionEnter2D(Collision2D hit)
	{
		if (!enabled) return;

		FakeEnemyHitBox FakeHitBox = hit.gameObject.GetComponent<FakeEnemyHitBox>();
		if (FakeHitBox != null)
		{
			if (FakeHitBox.myRealHitBox.myAtributes == null)
			{
				return;
			}
			else
			{
				Atributes myAtributes = transform.GetComponent<Atributes>();
				if (myAtributes != null && myAtributes.myOwner != null && FakeHitBox.myRealHitBox.myAtributes.myOwner != null)
				{
					if (myAtributes.myType == HitObjectType.SmallBullet || myAtributes.myType == HitObjectType.Explosion)
					{
						if (FakeHitBox.myRealHitBox.defending == true || FakeHitBox.myRealHitBox.myAtributes.defendAgainst.Contains(myAtributes.myType))
						{
							if (Helpers.instance.HeightIntersect(myAtributes.myOwner, FakeHitBox.myRealHitBox.myAtributes.myOwner) == false) //If the bullet and the guy are at different heights
							{
								return;
							}

						}
					}

				}
			}

		}

		if (Helpers.ArrayContains(layers, hit.gameObject.layer))
		{
			if (dontCheckHeight || CheckSortingObjectCollision(hit.transform, transform))
			{
				lastCollision = hit;
				collisionEnterEvent.Invoke();
			}
		}
	}

	public void OnCollisionExit2D(Collision2D hit)
	{
		if (!enabled) return;
		
		if (Helpers.ArrayContains(layers, hit.gameObject.layer))
		{
			lastCollision = hit;
			collisionExitEvent.Invoke();
		}
	}

	/// <summary>
	/// Returns false only when both transforms resolve to a SortingObject and their heights do not
	/// intersect. If either cannot be resolved, the collision is allowed.
	/// </summary>
	public bool CheckSortingObjectCollision(Transform object1, Transform object2)
	{
		SortingObject sortingObject1 = GetContainingSortingObject(object1);
		SortingObject sortingObject2 = GetContainingSortingObject(object2);
		if (sortingObject1 != null && sortingObject2 != null)
		{
			if (Helpers.instance.HeightIntersect(sortingObject1, sortingObject2) == false) //If the bullet and the guy are at different heights
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Resolution order: the Atributes owner on the object itself, then a SortingObject on the
	/// direct parent, then null. Only one level up is checked.
	/// </summary>
	public SortingObject GetContainingSortingObject(Transform targetObject)
	{
		Atributes myAtributes = targetObject.GetComponent<Atributes>();
		FakeEnemyHitBox FakeHitBox = targetObject.GetComponent<FakeEnemyHitBox>();
		
		if(myAtributes != null && myAtributes.myOwner != null)
		{
			return myAtributes.myOwner;
		}
		else if (targetObject.parent != null)
		{
			return targetObject.parent.GetComponent<SortingObject>();
		}
		return null;
	}
}
