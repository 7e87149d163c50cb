/*
 * Reverses a tide when an eye button is hit. It negates the horizontal and vertical speed here and
 * on every listed ice platform, and leaves z unchanged. When caustics are assigned, it flips their
 * tween and, once that flip leaves the tween running backwards, schedules a replay whose direction
 * follows the new speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TideEffect : MonoBehaviour
{
	public Vector3 speed;

	public float minXPosition = -9999;

	public float maxXPosition = 9999;

	public float minYPosition = -9999;

	public float maxYPosition = 9999;

	public List<IcePlatformMovement> icePlatforms = new List<IcePlatformMovement>();

	public TweenPosition lakeCaustics;

	public bool dontDestroyOtherPlatforms;

	public float maxSpawnY = 9999;
	
	public void EyeButtonHit ()
	{
		speed.x *= -1;
		speed.y *= -1;

		foreach (IcePlatformMovement icePlatform in icePlatforms) {
			icePlatform.speed.x *= -1;
			icePlatform.speed.y *= -1;
		}

		if (lakeCaustics == null) {
			return;
		}
			
		lakeCaustics.myTween.Flip ();

		// Stopping first keeps an earlier restart coroutine from replaying the caustics after this
		// newer flip.
		StopAllCoroutines ();

		if (lakeCaustics.myTween.isBackwards) {
			StartCoroutine ("LakeCausticsRestart");
		}
	}
	
	/// <summary>
	/// Waits until the tween is gone or idle, then replays it: speed.x above zero plays it
	/// reversed, zero or below plays it forward.
	/// </summary>
	public IEnumerator LakeCausticsRestart ()
	{
		while (lakeCaustics.myTween != null && lakeCaustics.myTween.IsPlaying ()) {
			yield return null;
		}

		if (speed.x > 0) {
			lakeCaustics.PlayReverseTween ();
		} else {
			lakeCaustics.PlayTween ();
		}
	}
}
