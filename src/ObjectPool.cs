/*
 * Recycles GameObjects cloned from a template kept as the pool's first child, in two independent
 * lists: plain objects and SortingObject components. A request scans for an inactive entry and
 * clones a new one if the scan runs past the list end; when all scanned entries are active, it
 * reuses entries round-robin. Start prefills ten plain objects, and entries destroyed elsewhere
 * are dropped before each request.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	private List<GameObject> objectList = new List<GameObject>();

	private List<SortingObject> sortingObjectList = new List<SortingObject>();

	public string poolName;

	private Transform myTransform;

	public GameObject prefab;

	public int limit = 99;

	private int i;

	/// <summary>
	/// Round-robin cursor shared by both lists; it is advanced before use, so recycling starts at
	/// index 1.
	/// </summary>
	private int limitSearch;

	private GameObject instantiatedObject;

	private int listIndex;

	public virtual void OnEnable()
	{
		poolName = base.gameObject.name;
	}

	public void Start()
	{
		GetDependencies();
		for (int j = 0; j < 10; j++)
		{
			SpawnNewObject(false);
		}
	}

	public void GetDependencies()
	{
		myTransform = base.transform;
		if (prefab != null)
		{
			// The prefab is switched off while it is copied, so the child template and its clones
			// start inactive; each call with a prefab adds one more copy.
			bool activeSelf = prefab.activeSelf;
			prefab.gameObject.SetActive(false);
			if (prefab != null)
			{
				Object.Instantiate(prefab, base.transform);
			}
			prefab.SetActive(activeSelf);
		}
	}

	public GameObject activateObject(bool enable = true)
	{
		if (myTransform == null)
		{
			GetDependencies();
		}
		CleanNullReferences();
		for (i = 0; i < limit; i++)
		{
			if (i >= objectList.Count)
			{
				return SpawnNewObject(enable);
			}
			if (!objectList[i].activeSelf)
			{
				// Height and ground are reset while the object is inactive, so it never shows at
				// stale values when enabled.
				objectList[i].SetActive(false);
				NeutralizeSortingObject(objectList[i]);
				objectList[i].SetActive(enable);
				return objectList[i];
			}
		}
		// All scanned entries are in use, so the next one in turn is switched off and on again and
		// its OnDisable and OnEnable run as if fresh; with 99 entries the cursor goes 1, 2, …, 98,
		// 0.
		limitSearch++;
		if (limitSearch >= objectList.Count)
		{
			limitSearch = 0;
		}
		objectList[limitSearch].SetActive(false);
		objectList[limitSearch].SetActive(enable);
		return objectList[limitSearch];
	}

	public GameObject SpawnNewObject(bool enabled)
	{
		if (myTransform == null)
		{
			GetDependencies();
		}
		if (myTransform.childCount == 0)
		{
			// There is no template child to clone, so nothing is spawned.
			return null;
		}
		instantiatedObject = Object.Instantiate(myTransform.GetChild(0).gameObject, myTransform);
		objectList.Add(instantiatedObject);
		NeutralizeSortingObject(instantiatedObject);
		instantiatedObject.SetActive(enabled);
		return instantiatedObject;
	}

	public void NeutralizeSortingObject(GameObject target)
	{
		SortingObject sortingObject = target.GetComponent<SortingObject>();
		if (sortingObject != null)
		{
			sortingObject.CheckCurrentGround(true, true, false, false, false);
			sortingObject.SetSpritesAtHeight();
		}
	}

	public void ResetPool()
	{
		CleanNullReferences();
		for (listIndex = 0; listIndex < sortingObjectList.Count; listIndex++)
		{
			if (sortingObjectList[listIndex] != null && sortingObjectList[listIndex].myGameObject != null)
			{
				if (sortingObjectList[listIndex].myGameObject.activeSelf)
				{
					sortingObjectList[listIndex].myGameObject.SetActive(false);
				}
				// Pooled objects may have been moved under other parents while in use; this brings
				// them back under the pool.
				sortingObjectList[listIndex].myGameObject.transform.parent = base.transform;
			}
		}
		for (listIndex = 0; listIndex < objectList.Count; listIndex++)
		{
			if (objectList[listIndex] != null)
			{
				if (objectList[listIndex].activeSelf)
				{
					objectList[listIndex].SetActive(false);
				}
				objectList[listIndex].transform.parent = base.transform;
			}
		}
	}

	public void CleanNullReferences()
	{
		listIndex = 0;
		// The index stays put after a removal, so the entry that slides into its place is checked
		// too: for [A, null, null, B], both nulls are removed at index 1.
		while (listIndex < sortingObjectList.Count)
		{
			if (sortingObjectList[listIndex] == null || sortingObjectList[listIndex].myGameObject == null)
			{
				Object.Destroy(sortingObjectList[listIndex]);
				sortingObjectList.RemoveAt(listIndex);
			}
			else
			{
				listIndex++;
			}
		}
		listIndex = 0;
		while (listIndex < objectList.Count)
		{
			if (objectList[listIndex] == null)
			{
				Object.Destroy(objectList[listIndex]);
				objectList.RemoveAt(listIndex);
			}
			else
			{
				listIndex++;
			}
		}
	}

	public SortingObject activateSortingObject(bool enable = true, SortingObject copyObject = null, bool stickToGround = false, bool dontSpawnUnderground = false)
	{
		if (myTransform == null)
		{
			GetDependencies();
		}
		CleanNullReferences();
		for (i = 0; i < limit; i++)
		{
			if (i >= sortingObjectList.Count)
			{
				return SpawnNewSortingObject(enable, copyObject, stickToGround);
			}
			if (!sortingObjectList[i].myGameObject.activeSelf)
			{
				sortingObjectList[i].myGameObject.SetActive(false);
				if (copyObject != null)
				{
					sortingObjectList[i].CopyOtherObject(copyObject, stickToGround);
				}
				sortingObjectList[i].myGameObject.SetActive(enable);
				return sortingObjectList[i];
			}
		}
		limitSearch++;
		if (limitSearch >= sortingObjectList.Count)
		{
			limitSearch = 0;
		}
		// Recycled entries copy with stickToGround false, and only here does dontSpawnUnderground
		// apply: a copy below height 0 stays disabled.
		sortingObjectList[limitSearch].myGameObject.SetActive(false);
		if (copyObject != null)
		{
			sortingObjectList[limitSearch].CopyOtherObject(copyObject, false);
		}
		if (dontSpawnUnderground && sortingObjectList[limitSearch].globalHeight < 0f)
		{
			sortingObjectList[limitSearch].myGameObject.SetActive(false);
		}
		else
		{
			sortingObjectList[limitSearch].myGameObject.SetActive(enable);
		}
		return sortingObjectList[limitSearch];
	}

	public SortingObject SpawnNewSortingObject(bool enabled, SortingObject copyObject = null, bool stickToGround = false)
	{
		if (myTransform == null)
		{
			GetDependencies();
		}
		// The template must carry SortingObject; SetDependencies runs before any copy from
		// copyObject.
		SortingObject newObject = Object.Instantiate(myTransform.GetChild(0).gameObject, myTransform).GetComponent<SortingObject>();
		sortingObjectList.Add(newObject);
		newObject.SetDependencies();
		if (copyObject != null)
		{
			newObject.CopyOtherObject(copyObject, stickToGround);
		}
		newObject.myGameObject.SetActive(enabled);
		return newObject;
	}
}
