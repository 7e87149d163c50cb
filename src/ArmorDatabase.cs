/*
 * Asset holding the full set of armor entries as one array.
 */
using UnityEngine;

public class ArmorDatabase : ScriptableObject
{
	public ArmorObject[] armorList;
}
