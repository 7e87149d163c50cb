/*
 * Serializable description of one link to a named node, holding its distance, lock state,
 * connection and room types, and door options.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DungeonConnection
{
    public string nodeName;
    public int distance;
    public bool locked;
    public DungeonConnectionType connectionType;
    public List<RoomType> connectionRoomType;
    public bool canRecieveExtraDoors;
    public bool canRecieveSecretDoor;
    public bool haveKeyAsReward;
    /// <summary>
    /// Starts as MIDDLE unless another side is assigned.
    /// </summary>
    public AxisDirections exclusiveDoorSide = AxisDirections.MIDDLE;
}
