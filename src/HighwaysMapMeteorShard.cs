/*
 * Moves this marker at Start according to story flags in player data. The crash-site flag is
 * checked first and wins, and also sets the icon's map level to 1. With neither flag, the marker
 * stays where it was placed.
 */
using UnityEngine;

public class HighwaysMapMeteorShard : MonoBehaviour
{
    public Transform nestPosition;
    public Transform crashSitePosition;

    public void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterEagleBossCutscene"))
        {
            transform.position = crashSitePosition.position;
            GetComponent<MeteorShardIcon>().myMapLevel = 1;
        }
        else if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadPrometeuLog"))
        {
            transform.position = nestPosition.position;
        }
    }
}
