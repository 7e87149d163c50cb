/*
 * Shows or hides a target object depending on whether the player's current room has a door in a
 * given direction that leads to a named node. After a short delay, the direction is mirrored
 * left/right when the room is flipped. The room's doors are then searched for a match, and the
 * activation type decides what a match means.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NodeSpecificDoor : MonoBehaviour
{
    public AxisDirections doorDirection;
	public string targetNode;
	public GameObject targetObject;
	public float delay = 0.15f;

	public ActivationType activationType;
	
	//This modifies the axis of the door based on current node flip status
	public IEnumerator Start()
	{
		// Hidden first, so nothing shows during the delay or while no decision has been made.
		targetObject.gameObject.SetActive(false);

		// The delay gives the map singletons time to set the player's room before it is read.
		yield return gameTime.WaitForSeconds(delay);
		
		// A flipped room swaps its horizontal sides, so LEFT and RIGHT swap here too. UP and DOWN
		// are left alone.
		if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
            if (doorDirection == AxisDirections.LEFT)
			{
                doorDirection = AxisDirections.RIGHT;
            }
			else if (doorDirection == AxisDirections.RIGHT)
			{
				doorDirection = AxisDirections.LEFT;
			}
		}
		
		foreach (MapRoomDoor door in PseudoSingleton<DungeonMapLoader>.instance.playerRoom.doors)
		{
			string nodeName = PseudoSingleton<DungeonMapLoader>.instance.GetRoomByIndex(door.targetIndex).nodeName;
			// A match needs both the target room's node name and the door direction. The first
			// match ends the coroutine.
			if (nodeName == targetNode && door.doorDirection == doorDirection)
			{
				if (activationType == ActivationType.EnableOnlyInTheseConditions)
				{
					targetObject.gameObject.SetActive(true);
					yield break;
				}
				else if (activationType == ActivationType.DisableOnlyInTheseConditions)
				{
					targetObject.gameObject.SetActive(false);
					yield break;
				}
			}
		}

		// No matching door: DisableOnlyInTheseConditions shows the object, while
		// EnableOnlyInTheseConditions leaves it hidden from the first step.
		if (activationType == ActivationType.DisableOnlyInTheseConditions)
		{
			targetObject.gameObject.SetActive(true);
			yield break;
		}
	}
}
