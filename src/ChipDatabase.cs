/*
 * Asset holding three chip sprites and the array of chip items.
 */
using System;
using UnityEngine;

[Serializable]
public class ChipDatabase : ScriptableObject
{
    public Sprite singleChip;
    public Sprite doubleChip;
    public Sprite tripleChip;

    public ChipObject[] chipList;
}
