/*
 * After 0.15 s, picks the enemy's current position or an alternate one by distance to the camera,
 * the nearer when spawnNearPlayer is set and the farther otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnEnemyAwayFromPlayer : MonoBehaviour
{
	public bool spawnNearPlayer;

	public Transform enemyTransform;

	public Transform alternatePosition;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(0.15f);

		if(spawnNearPlayer && Vector3.Distance(alternatePosition.position, PseudoSingleton<CameraSystem>.instance.myTransform.position) < Vector3.Distance(enemyTransform.position, PseudoSingleton<CameraSystem>.instance.myTransform.position))
		{
			enemyTransform.position = alternatePosition.transform.position;
		}
		if(!spawnNearPlayer && Vector3.Distance(alternatePosition.position, PseudoSingleton<CameraSystem>.instance.myTransform.position) > Vector3.Distance(enemyTransform.position, PseudoSingleton<CameraSystem>.instance.myTransform.position))
		{
			enemyTransform.position = alternatePosition.transform.position;
		}

		// The enemy is activated in every case; when both distances are equal it keeps its own
		// position.
		enemyTransform.gameObject.SetActive(true);
	}
}
