/*
 * Each time it is enabled, waits 0.02 seconds of independent time, then asks SpotlightController
 * to spotlight this transform with these settings.
 */
using UnityEngine;
using System.Collections;

public class CallSpotlight : MonoBehaviour {
	public float size = 1f;
	public bool idleAnimation = true;
	public float idleAnimationDuration = 1f;
	public bool stationary;
	// Use this for initialization
	void OnEnable () {
		StartCoroutine ("CallSpotlightDelay");
	}

	IEnumerator CallSpotlightDelay(){
		yield return gameTime.IndependentWaitSeconds (0.02f);
		SpotlightController.ActivateSpotlight (transform, size, idleAnimation, stationary, idleAnimationDuration);
	}
}
