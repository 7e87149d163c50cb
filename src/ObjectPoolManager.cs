/*
 * Keeps one pool manager: a second copy disables its pools and removes its own component. The
 * first one attaches its parent under GlobalGameManager and becomes the static instance.
 * SetDependencies, run on enable and from DisablePools, rebuilds myPools from the ObjectPool
 * children of poolParents and names each pool after its GameObject. The lookup methods scan
 * myPools for the first pool with a given name and return null when none matches.
 */
using System;
using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
	public ObjectPool[] myPools;
	private int i;
	private GameObject currentInstance;
	public ObjectPool smallSmokePool1;
	public ObjectPool smallSmokePool2;
	public ObjectPool wallDebrisPool;
	public Transform[] poolParents;
	public static ObjectPoolManager instance;

	public void Awake()
	{
		if (ObjectPoolManager.instance != null && ObjectPoolManager.instance != this)
		{
			this.DisablePools();
			// Destroying only the component leaves its GameObject and disabled pools in place.
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			// Moves this object's parent, not this object, under GlobalGameManager, so the manager
			// needs a parent.
			base.transform.parent.parent = PseudoSingleton<GlobalGameManager>.instance.transform;
			ObjectPoolManager.instance = this;
		}
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the static field; destroying a duplicate leaves it
		// intact.
		if (this == ObjectPoolManager.instance)
		{
			ObjectPoolManager.instance = null;
		}
	}

	public void DisablePools()
	{
		this.SetDependencies();
		foreach (ObjectPool pool in this.myPools)
		{
			pool.gameObject.SetActive(false);
			pool.enabled = false;
		}
	}

	public void ResetPools()
	{
		foreach (ObjectPool pool in this.myPools)
		{
			pool.ResetPool();
		}
	}

	public void SetDependencies()
	{
		// The array is sized by all children, then trimmed to the children that have an ObjectPool,
		// so the name lookups below see no empty slots.
		int lenght = 0;
		foreach (Transform parent in this.poolParents)
		{
			lenght += parent.childCount;
		}
		this.myPools = new ObjectPool[lenght];
		int n = 0;
		foreach (Transform parent in this.poolParents)
		{
			for (this.i = 0; this.i < parent.childCount; this.i++)
			{
				if (parent.GetChild(this.i).GetComponent<ObjectPool>() != null)
				{
					this.myPools[n] = parent.GetChild(this.i).GetComponent<ObjectPool>();
					// poolName is overwritten with the GameObject's name, so lookups use scene
					// object names.
					this.myPools[n].poolName = this.myPools[n].gameObject.name;
					n++;
				}
			}
		}
		Array.Resize<ObjectPool>(ref this.myPools, n);
		// Static collectable and trail pools are taken from LevelController only by the registered
		// manager or when none exists yet.
		if (ObjectPoolManager.instance == null || ObjectPoolManager.instance == this)
		{
			TrailController.trailPool = PseudoSingleton<LevelController>.instance.trailPool;
			ParafusoCollectable.parafusoPool = PseudoSingleton<LevelController>.instance.parafusoPool;
			HealthCollectable.healthCollectablePool = PseudoSingleton<LevelController>.instance.healthCollectablePool;
		}
	}

	public void OnEnable()
	{
		this.SetDependencies();
	}

	public GameObject ActivatePoolObject(string poolName, Vector3 scale = default(Vector3), bool activate = true)
	{
		for (this.i = 0; this.i < this.myPools.Length; this.i++)
		{
			if (this.myPools[this.i].poolName == poolName)
			{
				this.currentInstance = this.myPools[this.i].activateObject(activate);
				// The default zero scale means "keep the pooled object's scale".
				if (scale != Vector3.zero)
				{
					this.currentInstance.transform.localScale = scale;
				}
				return this.currentInstance;
			}
		}
		return null;
	}

	public SortingObject ActivateSortingObjectPool(string poolName, bool activate, SortingObject copyObject = null, bool stickToGround = false)
	{
		for (this.i = 0; this.i < this.myPools.Length; this.i++)
		{
			if (this.myPools[this.i].poolName == poolName)
			{
				return this.myPools[this.i].activateSortingObject(activate, copyObject, stickToGround, false);
			}
		}
		return null;
	}

	public ObjectPool GetPoolByName(string poolName)
	{
		for (this.i = 0; this.i < this.myPools.Length; this.i++)
		{
			if (this.myPools[this.i].poolName == poolName)
			{
				return this.myPools[this.i];
			}
		}
		return null;
	}
}
