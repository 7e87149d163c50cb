/*
 * Enables the moving platforms at start only when the player owns neither IceGranade nor
 * Hookshot2.
 */
using UnityEngine;

public class DungeonMovingPlatformsActivator : MonoBehaviour
{

    public GameObject platformsParent;
    void Start()
    {
        if(Helpers.instance.PlayerHaveItem("IceGranade") > 0 || Helpers.instance.PlayerHaveItem("Hookshot2") > 0)
        {
            platformsParent.gameObject.SetActive(false);
        }
        else
        {
            platformsParent.gameObject.SetActive(true);
        }
    }
}
