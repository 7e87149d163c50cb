/*
 * At start, shows the current area's areaWhite sprite, keeping the existing sprite when no area is
 * set.
 */
using UnityEngine;

public class SetAreaWhite : MonoBehaviour
{
    void Start()
    {
        if (PseudoSingleton<MapManager>.instance.currentAreaDescription != null)
            GetComponent<SpriteRenderer>().sprite = PseudoSingleton<MapManager>.instance.currentAreaDescription.areaWhite;
    }

}
