/*
 * A spotlight pool. The most recently enabled pool stores itself in the static instance, and
 * ActivateSpotlight draws an object from that pool and starts it on a target.
 */
using UnityEngine;
using DG.Tweening;

public class SpotlightController : ObjectPool
{
	public static SpotlightController instance;

	public override void OnEnable()
	{
		instance = this;
		base.OnEnable();
	}

	public static SpotlightObject ActivateSpotlight(Transform target, float size = 1f, bool idleAnimation = false, bool stationary = false, float idleAnimationDuration = 1f)
	{
		SpotlightObject currentSpotlight = instance.activateObject().GetComponent<SpotlightObject>();
		currentSpotlight.ActivateSpotlight(target, size, idleAnimation, stationary, idleAnimationDuration);
		return currentSpotlight;
	}
}
