/*
 * Moves a pooled enemy projectile in a straight line from startingHeight toward a target's
 * position and height. OnEnable resolves the pools and the target, attaches a trail, and splits
 * speed into a ground velocity and a vertical rate so that both components arrive together.
 * HeightMovement then moves the height each frame until it drops below zero. At that point it
 * releases the trail, spawns debris and a crater where allowed, and disables the object. OnDisable
 * spawns an explosion unless Ricocheted set wasRicocheted.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class LaserBallProjectile : BulletRaycaster
{
	public SortingObject target;

	protected TrailController currentTrail;

	public float speed;

	public TrailRenderer myTrailRenderer;

	public ObjectPool laserGroundCraterPool;

	public float startingHeight = 6f;

	/// <summary>
	/// Ricochet-type instances skip the height setup and the velocity calculation in OnEnable.
	/// </summary>
	public bool iAmRicochetType;

	/// <summary>
	/// Reset on every enable; once set, it suppresses wall debris and the disable explosion.
	/// </summary>
	private bool wasRicocheted;

	/// <summary>
	/// When set, HeightMovement waits 0.2 seconds before anything moves.
	/// </summary>
	public bool initialWait = true;

	public override void OnEnable()
	{
		if (ricochetBulletPool == null)
		{
			ricochetBulletPool = ObjectPoolManager.instance.GetPoolByName("EnemyLaserRicochet");
		}
		if (laserGroundCraterPool == null)
		{
			laserGroundCraterPool = ObjectPoolManager.instance.GetPoolByName("CraterPool");
		}
		wasRicocheted = false;
		myTrailRenderer.enabled = false;
		base.OnEnable();
		myMovement.enabled = false;
		if (!iAmRicochetType)
		{
			mySortingObjectComponent.CheckCurrentGround(true, false, false, false, false);
			mySortingObjectComponent.height = startingHeight;
			mySortingObjectComponent.SetSpritesAtHeight();
		}
		// Falls back to the physics component of the player nearest the spawn point.
		if (target == null)
		{
			target = PseudoSingleton<Helpers>.instance.GetNearestPlayer(base.transform.position).myCharacter.myPhysics;
		}
		currentTrail = TrailController.trailPool.activateObject().GetComponent<TrailController>().Play(myTrailRenderer.transform, 1f, new Color32(232, 197, 131, byte.MaxValue), 0.33f, 0f, mySortingObjectComponent, -1);
		if (iAmRicochetType)
		{
			return;
		}
		float heightDifference = target.globalHeight - mySortingObjectComponent.globalHeight;
		float groundDistance = Vector2.Distance(target.myTransform.position, base.transform.position);
		Vector3 normalized = (PseudoSingleton<Helpers>.instance.NullifyZVector3(target.myTransform.position) - PseudoSingleton<Helpers>.instance.NullifyZVector3(base.transform.position)).normalized;
		// With a height difference of -6, a ground distance of 8 and a speed of 10, the path is 10
		// long, so the flight time is 1. The ground speed is then 8 and the vertical rate is -6
		// per second.
		float flightTime = Mathf.Sqrt(heightDifference * heightDifference + groundDistance * groundDistance) / speed;
		float value = groundDistance / flightTime;
		float verticalSpeed = heightDifference / flightTime;
		myMovement.enabled = false;
		myMovement.movement = normalized * value;
		StartCoroutine(HeightMovement(verticalSpeed));
	}

	private IEnumerator HeightMovement(float verticalSpeed)
	{
		if (initialWait)
		{
			yield return gameTime.WaitForSeconds(0.2f);
		}
		// Set to the Default layer once flight begins; it switches to Ground on impact.
		GetComponent<SortingGroup>().sortingLayerName = "Default";
		GetComponent<SortingGroup>().sortingOrder = 0;
		myMovement.enabled = true;
		while (true)
		{
			mySortingObjectComponent.height += verticalSpeed * gameTime.deltaTime;
			mySortingObjectComponent.CheckCurrentGround(false, false, false, false, false);
			mySortingObjectComponent.SetSpritesAtHeight();
			// Impact is detected when the height goes below zero.
			if (mySortingObjectComponent.height < 0f)
			{
				GetComponent<SortingGroup>().sortingLayerName = "Ground";
				if (currentTrail != null)
				{
					currentTrail.transform.parent = null;
					currentTrail.Stop(mySortingObjectComponent, false);
					currentTrail = null;
				}
				if (mySortingObjectComponent.currentElevatedGround == null || !mySortingObjectComponent.currentElevatedGround.hole)
				{
					SpawnWallDebris();
				}
				// A crater appears only when the ground is not a hole and has no parent carrying
				// DestructablePillar.
				if (mySortingObjectComponent.currentElevatedGround == null || mySortingObjectComponent.currentElevatedGround.transform.parent == null || mySortingObjectComponent.currentElevatedGround.transform.parent.GetComponent<DestructablePillar>() == null)
				{
					if (mySortingObjectComponent.currentElevatedGround == null || !mySortingObjectComponent.currentElevatedGround.hole)
					{
						laserGroundCraterPool.activateSortingObject(true, mySortingObjectComponent);
					}
				}
				// Halts ground movement and waits 0.05 seconds before disabling, which runs
				// OnDisable.
				myMovement.enabled = false;
				yield return gameTime.WaitForSeconds(0.05f);
				base.gameObject.SetActive(false);
			}
			yield return null;
		}
	}

	public void SpawnWallDebris()
	{
		if (!wasRicocheted)
		{
			ObjectPoolManager.instance.ActivateSortingObjectPool("WallDebris", true, myAtributes.myOwner);
		}
	}

	public void Ricocheted()
	{
		wasRicocheted = true;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		// Detaches and stops any trail still attached, so it is released when the projectile is
		// disabled without an impact.
		if (currentTrail != null)
		{
			currentTrail.transform.parent = null;
			currentTrail.Stop(mySortingObjectComponent, false);
		}
		myMovement.enabled = false;
		if (!wasRicocheted)
		{
			ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position = mySortingObjectComponent.objectSprite.transform.position;
		}
	}
}
