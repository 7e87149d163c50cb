/*
 * Moves the object to a position and raises both sprite children to the given height on local y.
 */
using UnityEngine;

public class EnergyFlowObject : MonoBehaviour
{
	public Transform spriteObject1;

	public Transform spriteObject2;

	public void SetPosition(Vector3 position, float height)
	{
		base.transform.position = position;
		spriteObject1.transform.localPosition = Vector3.up * height;
		spriteObject2.transform.localPosition = Vector3.up * height;
	}
}
