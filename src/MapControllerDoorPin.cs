/*
 * Stores the map rooms this door pin overlaps, as filled in by MapControllerDoors.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapControllerDoorPin : MonoBehaviour
{
    public List<GameObject> roomsIOverlap;
}
