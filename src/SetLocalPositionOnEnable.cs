/*
 * Snaps to a fixed local position each time it is enabled.
 */
using UnityEngine;

public class SetLocalPositionOnEnable : MonoBehaviour
{
	public Vector3 target;

	public void OnEnable()
	{
		base.transform.localPosition = target;
	}
}
