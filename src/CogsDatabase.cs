/*
 * Asset holding the array of cog items.
 */
using System;
using UnityEngine;

[Serializable]
public class CogsDatabase : ScriptableObject
{
    public CogObject[] cogList;
}
