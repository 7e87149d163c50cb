/*
 * Serializable data that names a node in another area, with a door target and a lock flag.
 */
using System;

[Serializable]
public class CopyAnotherAreaNode
{
    public string otherAreaName;
    public string otherAreaNodeName;
    public string doorTo;
    public bool lockedDoor;
}
