using UnityEngine;
using FMODUnity;

/// <summary>
/// Asset holding the FMOD event path of the pause snapshot.
/// </summary>
public class SnapshotDatabase : ScriptableObject
{
	[EventRef]
	public string pause;
}
