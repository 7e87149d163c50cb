/*
 * When enabled, places the target at one of two world positions, depending on whether the player's
 * current room is flipped.
 */
using UnityEngine;

public class ChangeObjectPosition : MonoBehaviour
{
	public Transform target;
	public Vector3 targetPosition;
	public Vector3 flippedPosition;

	public void OnEnable()
	{
		if(PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			this.target.transform.position = flippedPosition;
		}
		else
		{
			this.target.transform.position = targetPosition;
		}
	}
}
