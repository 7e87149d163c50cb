/*
 * Serializable record of a value placed at a position in a named area and room; the constructor
 * stores its arguments as given.
 */
using UnityEngine;

[System.Serializable]
public class ParafusoBallData
{
    public string areaName;
    public string roomName;
    public int value;
    public Vector3 position;

    public ParafusoBallData(string area, string room, Vector3 pos, int targetValue)
    {
        position = pos;
        areaName = area;
        roomName = room;
        value = targetValue;
    }
}
