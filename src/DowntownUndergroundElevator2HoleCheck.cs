/*
 * Sets up each of the four sides of the player's current room. A side shows its hole only when the
 * neighbouring room in that direction has nodeName "DowntownTerminal1"; otherwise it shows ground.
 * Each side's pair always ends with exactly one object active. In flipped rooms, the left and
 * right references are swapped first.
 */
using UnityEngine;

public class DowntownUndergroundElevator2HoleCheck : MonoBehaviour {
	public GameObject upHole;
    public GameObject upGround;
    public GameObject rightHole;
    public GameObject rightGround;
    public GameObject leftHole;
    public GameObject leftGround;
    public GameObject downHole;
    public GameObject downGround;
    // Start is called before the first frame update
    void Start() {
        // In a flipped room, swapping the left and right object references makes the RIGHT and
        // LEFT lookups below act on the mirrored side's objects. The swap persists on this
        // component, but Start runs only once.
        if(PseudoSingleton<MapManager>.instance.playerRoom.flip){
            GameObject up = rightHole;
            GameObject down = rightGround;
            rightHole = leftHole;
            rightGround = leftGround;
            leftHole = up;
            leftGround = down;
        }

		// For example, if the room above has nodeName "DowntownTerminal1", upHole is shown and
		// upGround is hidden.
		if(IsThisDirectionTheCorridor(AxisDirections.UP)){
			upHole.gameObject.SetActive(true);
			upGround.gameObject.SetActive(false);
		}else{
			upHole.gameObject.SetActive(false);
			upGround.gameObject.SetActive(true);
		}
		if(IsThisDirectionTheCorridor(AxisDirections.DOWN)){
			downHole.gameObject.SetActive(true);
			downGround.gameObject.SetActive(false);
		}else{
			downHole.gameObject.SetActive(false);
			downGround.gameObject.SetActive(true);
		}
        if(IsThisDirectionTheCorridor(AxisDirections.RIGHT)){
			rightHole.gameObject.SetActive(true);
			rightGround.gameObject.SetActive(false);
		}else{
			rightHole.gameObject.SetActive(false);
			rightGround.gameObject.SetActive(true);
		}
		if(IsThisDirectionTheCorridor(AxisDirections.LEFT)){
			leftHole.gameObject.SetActive(true);
			leftGround.gameObject.SetActive(false);
		}else{
			leftHole.gameObject.SetActive(false);
			leftGround.gameObject.SetActive(true);
		}
	}

	public bool IsThisDirectionTheCorridor(AxisDirections direction){
		// A next-room ID of 0 is treated as having no neighbour, so that direction returns false
		// without a lookup.
		if(PseudoSingleton<DungeonMapLoader>.instance.GetNextRoomID(direction) != 0) {
			Debug.Log("Player room is = " + PseudoSingleton<MapManager>.instance.playerRoom + " | and the room to " + direction + " is " + PseudoSingleton<DungeonMapLoader>.instance.GetRoomByIndex(PseudoSingleton<DungeonMapLoader>.instance.GetNextRoomID(direction), "").nodeName);
			// Only the exact node name matches; any other neighbour counts as not being the
			// corridor.
			if (PseudoSingleton<DungeonMapLoader>.instance.GetRoomByIndex(PseudoSingleton<DungeonMapLoader>.instance.GetNextRoomID(direction), "").nodeName == "DowntownTerminal1") {
				return true;
			}
        }
		return false;
	}
}
