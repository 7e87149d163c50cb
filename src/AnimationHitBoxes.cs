/*
 * Serializable pairing of an animation name with a hit-box GameObject.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationHitBoxes
{
	public string animationName;

	public GameObject targetHitBox;
}
