/*
 * Every frame, while an elevator ride is under way, lowers this sprite's sorting order from -4 to
 * -10 and holds it until both the ride and any cutscene end; outside a ride it forces the order
 * back to -4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorGroundFix : MonoBehaviour {
    IEnumerator Start ()
    {
        SpriteRenderer myRenderer = GetComponent<SpriteRenderer>();

        while(true)
        {
            yield return null;

            if (Elevator.ridingElevator && myRenderer.sortingOrder == -4)
            {
                myRenderer.sortingOrder = -10;

                while (PlayerInfo.cutscene || Elevator.ridingElevator)
                    yield return gameTime.WaitForSeconds(0.2f);
            }

            if (!Elevator.ridingElevator)
            {
                if (myRenderer.sortingOrder != -4)
                {
                    myRenderer.sortingOrder = -4;
                }
            }
        }

       
    }
}
