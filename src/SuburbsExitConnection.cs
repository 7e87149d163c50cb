/*
 * Picks the destination node of an area transition so that the two Garden exits and the two
 * suburbs corridors pair up by their left-right order, then enables the transition.
 */
using UnityEngine;

public class SuburbsExitConnection : MonoBehaviour
{
	public AreaTransition myAreaTransition;

	private void Start()
	{
		// If SuburbsExit1 lies to the right of SuburbsExit2 in Garden, Exit1 leads to
		// SuburbsCorridorRight and the left corridor leads back to Exit2; otherwise both pairings
		// swap.
		if (PseudoSingleton<DungeonMapLoader>.instance.GetRoomByNodeName("SuburbsExit1", "Garden").coordinates.x > PseudoSingleton<DungeonMapLoader>.instance.GetRoomByNodeName("SuburbsExit2", "Garden").coordinates.x)
		{
			if (PseudoSingleton<DungeonMapLoader>.instance.areaName == "Garden")
			{
				if (PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName == "SuburbsExit1")
				{
					myAreaTransition.nodeName = "SuburbsCorridorRight";
				}
				else
				{
					myAreaTransition.nodeName = "SuburbsCorridorLeft";
				}
			}
			else if (PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName == "SuburbsCorridorLeft")
			{
				myAreaTransition.nodeName = "SuburbsExit2";
			}
			else
			{
				myAreaTransition.nodeName = "SuburbsExit1";
			}
		}
		else if (PseudoSingleton<DungeonMapLoader>.instance.areaName == "Garden")
		{
			if (PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName == "SuburbsExit1")
			{
				myAreaTransition.nodeName = "SuburbsCorridorLeft";
			}
			else
			{
				myAreaTransition.nodeName = "SuburbsCorridorRight";
			}
		}
		else if (PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName == "SuburbsCorridorLeft")
		{
			myAreaTransition.nodeName = "SuburbsExit1";
		}
		else
		{
			myAreaTransition.nodeName = "SuburbsExit2";
		}
		// Enabled only after nodeName has been set.
		myAreaTransition.gameObject.SetActive(true);
	}
}
