/*
 * Item entry adding two color pairs and an equip-screen prefab.
 */
using UnityEngine;

[System.Serializable]
public class ArmorObject : ItemObject
{
	public Color mainColor, mainColorDarker;
	public Color sideColor, sideColorDarker;
	public GameObject equipScreenPrefab;
}
