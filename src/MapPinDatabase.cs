/*
 * Asset holding the pin sprites, indexed by pin ID.
 */
using UnityEngine;

public class MapPinDatabase : ScriptableObject
{
    public Sprite[] pinList;
}
