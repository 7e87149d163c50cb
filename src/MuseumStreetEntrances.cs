/*
 * Chooses the museum street entrance layout from where two suburbs exits sit on the Garden map. If
 * exit 1 has the larger x coordinate, entranceType1 is shown. Otherwise entranceType2 is shown,
 * together with the right entrance in a flipped room or the left one if not. Both x values are
 * logged in either branch.
 */
using UnityEngine;

public class MuseumStreetEntrances : MonoBehaviour
{

	public GameObject entranceType1;
	public GameObject entranceType2;
	public GameObject leftEntrance;
	public GameObject rightEntrance;
	
	void Start()
	{
		// Equal x values fall into the else branch.
		if (PseudoSingleton<DungeonMapLoader>.instance.GetRoomByNodeName("SuburbsExit1", "Garden").coordinates.x >
		    PseudoSingleton<DungeonMapLoader>.instance.GetRoomByNodeName("SuburbsExit2", "Garden").coordinates.x)
		{
			Debug.Log("Coordinates for suburbs exit 1 = " + PseudoSingleton<DungeonMapLoader>.instance
				.GetRoomByNodeName("SuburbsExit1", "Garden").coordinates
				.x);
			
			Debug.Log("Coordinates for suburbs exit 2 = " + PseudoSingleton<DungeonMapLoader>.instance
				          .GetRoomByNodeName("SuburbsExit2", "Garden").coordinates
				          .x);
			
			entranceType1.gameObject.SetActive(true);
		}
		else
		{
			
			Debug.Log("Coordinates for suburbs exit 1 = " + PseudoSingleton<DungeonMapLoader>.instance
				          .GetRoomByNodeName("SuburbsExit1", "Garden").coordinates
				          .x);
			
			Debug.Log("Coordinates for suburbs exit 2 = " + PseudoSingleton<DungeonMapLoader>.instance
				          .GetRoomByNodeName("SuburbsExit2", "Garden").coordinates
				          .x);
			
			entranceType2.gameObject.SetActive(true);

			// Only one side entrance is turned on, picked by the flip of the player's current
			// room.
			if (PseudoSingleton<MapManager>.instance.playerRoom.flip == true)
			{
				rightEntrance.gameObject.SetActive(true);			
			}
			else
			{
				leftEntrance.gameObject.SetActive(true);			
			}

		}
	}
}
