/*
 * Serializable holder for one ambiance name, editable inside inspector arrays.
 */
using UnityEngine;

[System.Serializable]
public class AmbianceObject
{
	public string ambianceName;
}
