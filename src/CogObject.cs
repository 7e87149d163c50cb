/*
 * Item pairing a colour with a PlayerBuffs value.
 */
using System;
using UnityEngine;

[Serializable]
public class CogObject : ItemObject
{
    public Color cogColor;
    public PlayerBuffs myBuff;

}
