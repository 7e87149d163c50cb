/*
 * Keeps an enemy object inactive while its spawn marker is off-screen and activates it when the
 * marker comes into view; AtributeHit is a small serializable pair of an Atributes and a time.
 * Start detaches the first child marker (enemySpawnerB) into the level's shared spawner container,
 * hides both marker sprites, and deactivates the enemy if the marker starts off-screen. The
 * marker's visibility callbacks then drive a one-frame-delayed EnableObject and the deactivation
 * in OnBecameInvisible. While the enemy is active the marker is parented under it and follows it;
 * when the enemy is hidden the marker goes back to the container. Morte returns the marker to its
 * origin and, after respawnTime, may respawn the enemy when autoSpawn is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AtributeHit
{
	public Atributes myAtribute;

	public float time;

	public AtributeHit(Atributes a, float t)
	{
		myAtribute = a;
		time = t;
	}
}
public class enemySpawner : MonoBehaviour
{
	public GameObject myObject;

	private GameObject myChild;

	private Vector3 originPos;

	private int childNum;

	private int i;

	/// <summary>
	/// Set by the delayed enable and cleared when the marker leaves view, so an enemy already shown
	/// is not enabled twice.
	/// </summary>
	protected bool visible;

	public bool canRespawn;

	public float respawnTime;

	public bool autoSpawn;

	public bool dontDisappearOnScreenScroll;

	public virtual void Start()
	{
		// A zero respawn time counts as unset and becomes 2 seconds.
		if (respawnTime == 0f)
		{
			respawnTime = 2f;
		}
		// Forced true here, whatever value was serialized.
		canRespawn = true;
		// Needs at least one child, and that first child must carry enemySpawnerB, which gets a
		// back-reference to this spawner.
		myChild = base.transform.GetChild(0).gameObject;
		myChild.GetComponent<enemySpawnerB>().myParent = GetComponent<enemySpawner>();
		// The child is moved into the shared container so it stays at the spawn point instead of
		// moving with the enemy.
		myChild.transform.parent = PseudoSingleton<LevelController>.instance.enemySpawners;
		// With no explicit object, the spawner's own parent is taken as the enemy it controls.
		if (myObject == null)
		{
			myObject = base.transform.parent.gameObject;
		}
		// Recorded before any reparenting, so every later reset returns to the placed spawn point.
		originPos = base.transform.position;
		// When starting off-screen, the marker is detached before the enemy is deactivated, so it
		// is not made inactive along with its parent and keeps getting visibility callbacks.
		if (!GetComponent<SpriteRenderer>().isVisible)
		{
			base.transform.parent = PseudoSingleton<LevelController>.instance.enemySpawners;
			myObject.SetActive(false);
			base.transform.position = originPos;
		}
		// The markers become fully transparent and are drawn at order -1; their renderers stay
		// enabled, so visibility is still tracked.
		GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
		GetComponent<SpriteRenderer>().sortingOrder = -1;
		myChild.GetComponent<SpriteRenderer>().sortingOrder = -1;
		myChild.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
	}

	public void OnBecameVisible()
	{
		// If the enemy object has been destroyed, this removes the spawner and its child.
		CheckExistance();
		if (canRespawn)
		{
			// Without autoSpawn, after the first 3 seconds of the level, a marker that appears
			// within 0.4 of the camera size from the camera centre on both axes is not spawned.
			// For example, with the camera at x 0 and cameraSizeX 20, a marker between x -8 and 8
			// that is also inside the y band is ignored, so enemies appear only near the edges of
			// the view.
			if (!autoSpawn && !(base.transform.position.x > PseudoSingleton<LevelController>.instance.cameraSystem.myPosition.x + PseudoSingleton<LevelController>.instance.cameraSystem.cameraSizeX * 0.4f) && !(base.transform.position.x < PseudoSingleton<LevelController>.instance.cameraSystem.myPosition.x - PseudoSingleton<LevelController>.instance.cameraSystem.cameraSizeX * 0.4f) && !(base.transform.position.y > PseudoSingleton<LevelController>.instance.cameraSystem.myPosition.y + PseudoSingleton<LevelController>.instance.cameraSystem.cameraSizeY * 0.4f) && !(base.transform.position.y < PseudoSingleton<LevelController>.instance.cameraSystem.myPosition.y - PseudoSingleton<LevelController>.instance.cameraSystem.cameraSizeY * 0.4f) && Time.timeSinceLevelLoad > 3f)
			{
				return;
			}
			// isVisible is checked again, and the visible flag stops a second enable.
			if (GetComponent<SpriteRenderer>().isVisible && !visible)
			{
				EnableObject();
			}
		}
	}

	public virtual void EnableObject()
	{
		// Restarting the coroutine by name folds repeated calls into one pending enable.
		StopCoroutine("ObjectEnableFix");
		StartCoroutine("ObjectEnableFix");
	}

	private IEnumerator ObjectEnableFix()
	{
		yield return null;
		if (!dontDisappearOnScreenScroll)
		{
			// The tag is set only when the enemy may be hidden again on scroll; OnBecameInvisible
			// clears it.
			base.gameObject.tag = "EnemySpawner";
		}
		visible = true;
		myObject.SetActive(true);
		// The marker goes under the physics sprite when there is one, otherwise under the root, at
		// local zero, so its visibility follows the enemy on screen.
		if (myObject.GetComponent<TopdownPhysics>() != null)
		{
			base.transform.parent = myObject.GetComponent<TopdownPhysics>().objectSprite;
		}
		else
		{
			base.transform.parent = myObject.transform;
		}
		base.transform.localPosition = Vector3.zero;
	}

	public virtual void OnBecameInvisible()
	{
		// Disabled spawners and dead enemies are left alone, so a corpse is not deactivated when
		// it scrolls out of view.
		if (!base.enabled)
		{
			return;
		}
		if (myObject.GetComponent<EnemyController>() && myObject.GetComponent<EnemyController>().dead)
		{
			return;
		}
		CheckExistance();
		// Acts only on a spawner that is shown; the marker returns to the container before the
		// enemy is deactivated, so the marker stays active.
		if (!GetComponent<SpriteRenderer>().isVisible && visible)
		{
			base.gameObject.tag = "Untagged";
			visible = false;
			if (base.transform.parent != PseudoSingleton<LevelController>.instance.enemySpawners && myObject.activeSelf)
			{
				base.transform.parent = PseudoSingleton<LevelController>.instance.enemySpawners;
			}
			myObject.SetActive(false);
		}
	}

	/// <summary>
	/// Called by the child marker when the spawn point comes into view: if the main marker (with
	/// the enemy) is off-screen, both are moved back to the origin.
	/// </summary>
	public void originVisible()
	{
		if (!GetComponent<SpriteRenderer>().isVisible)
		{
			base.transform.position = originPos;
			myObject.transform.position = originPos;
		}
	}

	public void originInvisible()
	{
		// The implicit bool on `this` is false once the component is destroyed, so late callbacks
		// do nothing.
		if (this && !GetComponent<SpriteRenderer>().isVisible && myObject)
		{
			base.transform.position = originPos;
			myObject.transform.position = originPos;
		}
	}

	public void Morte()
	{
		StopCoroutine("MorteCoroutine");
		StartCoroutine("MorteCoroutine");
	}

	public IEnumerator MorteCoroutine()
	{
		// The marker stops following the corpse at once and waits at the origin.
		base.transform.parent = PseudoSingleton<LevelController>.instance.enemySpawners;
		base.transform.position = originPos;
		yield return gameTime.WaitForSeconds(respawnTime);
		base.transform.position = originPos;
		// A respawn happens only with autoSpawn, while the child marker at the origin is on screen
		// and the enemy is inactive; smoke appears half a unit above the origin.
		if (autoSpawn && myChild.GetComponent<SpriteRenderer>().isVisible && !myObject.activeSelf)
		{
			ObjectPoolManager.instance.ActivatePoolObject("EnemySpawnSmoke", Vector3.one, activate: true).transform.position = base.transform.position + Vector3.up * 0.5f;
			base.transform.position = originPos;
			myObject.transform.position = originPos;
			EnableObject();
		}
	}

	public void CheckExistance()
	{
		// An enemy object that is gone leaves the spawner with nothing to control, so the detached
		// child and this object are destroyed.
		if (myObject == null)
		{
			Object.Destroy(myChild.gameObject);
			if (base.gameObject != null)
			{
				Object.Destroy(base.gameObject);
			}
		}
	}
}
