/*
 * On enable, sets local scale to (d, 1, 1), where d is RandomDirection given name length plus
 * sibling index.
 */
using UnityEngine;

public class RandomizeXScale : MonoBehaviour
{
    Transform myTransform;

	public void OnEnable()
	{
        myTransform = transform;

        myTransform.localScale =
            (Vector3.right *
             DungeonRoomController.instance.RandomDirection(name.Length + myTransform.GetSiblingIndex()))
          + (Vector3.up)
          + (Vector3.forward);
	}
}
