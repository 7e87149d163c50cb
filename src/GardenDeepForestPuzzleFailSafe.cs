/*
 * Keeps references to two energy platforms and a bulb button. Its Start only waits half a second.
 */
using System.Collections;
using UnityEngine;

public class GardenDeepForestPuzzleFailSafe : MonoBehaviour
{
    public EnergyPlatform energyPlatform1;
    public EnergyPlatform energyPlatform2;
    public BulbButton bulbButton;

    IEnumerator Start()
    {
        yield return gameTime.WaitForSeconds(0.5);
    }
}
