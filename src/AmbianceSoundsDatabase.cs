/*
 * ScriptableObject asset that holds the array of AmbianceObject entries.
 */
using UnityEngine;

public class AmbianceSoundsDatabase : ScriptableObject
{
	public AmbianceObject[] ambianceObjects;
}
