/*
 * On enable, moves the object to a local X and/or Y picked by the dungeon room controller within
 * the configured bounds, keeping the other coordinates.
 */
using UnityEngine;

//Sets the position of the object to a random value
public class RandomizePosition : MonoBehaviour
{
    Transform myTransform;

	public int minX;
	public int maxX;

	public int maxY;
	public int minY;

	public void OnEnable ()
    {
        myTransform = transform;

		// Equal bounds, including both left at zero, skip that axis. The current coordinate,
		// truncated to int, is passed along with the bounds, and Z is always kept.
		if (minX != maxX) 
		{
            myTransform.localPosition = (Vector3.right * DungeonRoomController.instance.RandomRange((int)myTransform.localPosition.x, minX, maxX)) + (Vector3.up * myTransform.localPosition.y) + (Vector3.forward * myTransform.localPosition.z);
		}

		if (minY != maxY) 
		{
            // Runs after the X step, so it reads the X that was just chosen.
            myTransform.localPosition = (Vector3.up * DungeonRoomController.instance.RandomRange((int)myTransform.localPosition.y, minY, maxY)) + (Vector3.right * myTransform.localPosition.x) + (Vector3.forward * myTransform.localPosition.z);
		}
	}
}
