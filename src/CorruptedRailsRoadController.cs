/*
 * Keeps barrier doors closed while darkMonster is alive and opens them two seconds after it dies.
 * If the monster is missing or already dead after the first 0.4 s wait, the doors are deactivated
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CorruptedRailsRoadController : MonoBehaviour
{
    public BarrierDoor[] myBarrierDoors;
    public DarkMonster darkMonster;

    public IEnumerator Start()
    {
        yield return gameTime.WaitForSeconds(0.4f);

        if (darkMonster == null || darkMonster.dead)
        {
            foreach (BarrierDoor barrierDoor in myBarrierDoors)
            {
                barrierDoor.gameObject.SetActive(false);
            }
            yield break;
        }

        // Only doors active in the hierarchy are closed or opened; inactive ones are left as they
        // are.
        foreach (BarrierDoor barrierDoor in myBarrierDoors)
        {
            if (barrierDoor.gameObject.activeInHierarchy)
            {
                barrierDoor.CloseDoorCaller();
            }
        }

        // Checks every half second. A destroyed monster compares equal to null in Unity, which
        // also ends the wait.
        while (darkMonster != null && !darkMonster.dead)
        {
            yield return gameTime.WaitForSeconds(0.5);
        }

        yield return gameTime.WaitForSeconds(2f);

        foreach (BarrierDoor barrierDoor in myBarrierDoors)
        {
            if (barrierDoor.gameObject.activeInHierarchy)
            {
                barrierDoor.OpenDoorCaller();
            }
        }
    }
}
