/*
 * Serializable settings for one turret shot: where the bullet comes from, the waits around it, its
 * spawn offsets, and what decides its direction and speed.
 */
using System;
using UnityEngine;

[Serializable]
public class BulletPattern
{
	public ObjectPool specificPool;

	public string bulletName = "EnemyProjectile";

	public float timeBeforeBullet = 0.5f;

	public float timeAfterBullet = 0.5f;

	public bool followPlayer;

	public Transform customOriginPosition;

	public float addedBulletHeight = 1.1f;

	public float addedBulletForwardPosition = 0.5f;

	public Vector3 bulletMovement = new Vector3(-5f, 0f, 0f);

	public Transform target;

	public float speed;
}
