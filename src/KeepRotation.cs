/*
 * Zeroes this object's world rotation every frame, keeping it upright under a rotating parent.
 */
using UnityEngine;

public class KeepRotation : MonoBehaviour
{
	Transform myTransform;

	void OnEnable()
	{
		if (myTransform == null)
		{
			myTransform = transform;
		}
	}

	void Update()
	{
		myTransform.eulerAngles = Vector3.zero;
	}
}
