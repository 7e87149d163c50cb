/*
 * Item with a colour, size, one-only flag and extra description text.
 */
using System;
using UnityEngine;

[Serializable]
public class ChipObject : ItemObject
{
    public Color chipColor;
    public int chipSize;

    public bool canOnlyHaveOne;
    public string addedDescription;
}
