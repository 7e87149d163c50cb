/*
 * Holds an array of room descriptions as a ScriptableObject asset.
 */
using UnityEngine;

public class RoomsDatabase : ScriptableObject {
    public RoomDescription[] availableRooms;
}
