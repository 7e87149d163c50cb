/*
 * Each time the object is enabled, takes numberOfObjects debris pieces from a pool (the manager's
 * wall debris pool if none is set) and launches each with a random jump height and speed along a
 * semi-random direction around angle.
 */
using UnityEngine;
using FMODUnity;

public class DebrisSpawner : MonoBehaviour {
	private SortingObject mySortingObject;
	public ObjectPool debrisPool;
	public int numberOfObjects;
	public int angle = 110;
	public int jumpHeight = 15;
	public int maxSpeed = 6;
	public int minSpeed = 3;

	void OnEnable () {
		if (debrisPool == null) {
			debrisPool = ObjectPoolManager.instance.wallDebrisPool;
		}
		if (mySortingObject == null) {
			mySortingObject = GetComponent<SortingObject>();
		}
		for (int i = 0; i < numberOfObjects; i++) {
			// The int overload of Random.Range excludes its maximum, so jumpHeight 15 gives
			// heights 13 to 16 and speeds 3 and 6 give 3 to 5.
			debrisPool.activateSortingObject(false, mySortingObject).GetComponent<ScenarioDebris>().ApplyMovement(Random.Range(jumpHeight - 2, jumpHeight + 2), Helpers.instance.GetSemiRandomVector3(angle) * Random.Range(minSpeed, maxSpeed), Vector3.zero);
		}
	}
	
}
