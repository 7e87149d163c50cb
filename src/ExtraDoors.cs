using System;

/// <summary>
/// Without Serializable, Unity will not store or show these public fields.
/// </summary>
[Serializable]
public class ExtraDoors
{
    public string nextRoom; //przejście do następnego pokoju
    public UnityEngine.Vector2 tile;
    public bool locked;
}
