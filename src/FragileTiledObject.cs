/*
 * Plain data: two remaining-hop counters and a grounded position, no behaviour.
 */
using UnityEngine;

public class FragileTiledObject : MonoBehaviour
{
    public int remainingHopsAfterFall;
    public int remainingHopsAfterPickup;

    public Vector3 groundedPosition;
}
