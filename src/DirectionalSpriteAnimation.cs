/*
 * Pairs one axis direction with the sprite frames shown for it.
 */
using UnityEngine;
using System;

[Serializable]
public class DirectionalSpriteAnimation
{
    public AxisDirections direction;
    public Sprite[] frames;
}
