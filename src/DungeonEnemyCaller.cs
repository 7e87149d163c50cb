/*
 * Replaces itself at Start with an enemy chosen for the current area from enemyLevel and a seed.
 * The chosen object is deactivated before Instantiate, so the copy starts inactive and takes this
 * object's sorting data before being activated. The placeholder then disables itself.
 */
using UnityEngine;
using TMPro;

public class DungeonEnemyCaller : MonoBehaviour {
	public int enemyLevel;

	public void Start () {
		// The seed is the room seed plus this object's x position, truncated to int, so room seed
		// 100 and x 3.7 give 103.
		GameObject finalObject = PseudoSingleton<MapManager>.instance.currentAreaDescription.GetEnemy(enemyLevel, (int)(PseudoSingleton<DungeonRoomController>.instance.roomSeed + transform.position.x));
		finalObject.SetActive(false);
		GameObject spawnedObject = Instantiate(finalObject);
		spawnedObject.name = gameObject.name + transform.position.ToString();
		spawnedObject.GetComponent<SortingObject>().CopyOtherObject(GetComponent<SortingObject>());
		spawnedObject.SetActive(true);
		gameObject.SetActive(false);
	}
}
