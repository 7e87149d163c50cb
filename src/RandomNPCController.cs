using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the random villagers that are on screen. Each RandomNPCObject adds itself when it becomes
/// visible and removes itself when it leaves the view; doors read the list to open for them.
/// </summary>
public class RandomNPCController : PseudoSingleton<RandomNPCController>
{
	public List<RandomNPCObject> npcs = new List<RandomNPCObject>();
}
