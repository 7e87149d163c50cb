/*
 * Activates either the platforming or the shuriken section by comparing the x coordinates of two
 * "Garden" rooms.
 */
using UnityEngine;

public class DowntownTunnelEntranceRoom : MonoBehaviour {
    public GameObject platformingSection;
    public GameObject shurikenSection;
    private void Start() {
        // If the two x values are equal, the else branch runs and the shuriken section is
        // activated.
        if (PseudoSingleton<DungeonMapLoader>.instance.GetRoomByNodeName("SuburbsExit1","Garden").coordinates.x > PseudoSingleton<DungeonMapLoader>.instance.GetRoomByNodeName("SuburbsExit2", "Garden").coordinates.x) {
            platformingSection.gameObject.SetActive(true);
        } else {
            shurikenSection.gameObject.SetActive(true);
        }

    }
}
