/*
 * On Start, flips this object horizontally when the player's current room is marked flip, by
 * negating its x scale.
 */
using UnityEngine;

public class FlipIfMirrorRoom : MonoBehaviour {

    void Start(){
        if (MapManager.instance.playerRoom.flip) {
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
    }
}
