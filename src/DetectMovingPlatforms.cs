/*
 * Destroys the parent IcePlatform when it touches a moving platform on layer 8. A TweenPosition
 * that is mid-tween or a TimedPlatform triggers destruction at once. A TriggerPlatform is
 * remembered and polled instead, because its tween may start later while the ice still rests on
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

public class DetectMovingPlatforms : MonoBehaviour
{
	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.layer == 8)
		{
			if (collision.gameObject.GetComponent<TriggerPlatform>() != null)
			{
				this.lastCollidedPlatform = collision.gameObject.GetComponent<TriggerPlatform>();
				// The poll keeps running until contact with a TriggerPlatform ends.
				base.StartCoroutine("DetectMovingPlatform");
			}
			if (collision.gameObject.GetComponent<TweenPosition>() != null && collision.gameObject.GetComponent<TweenPosition>().myTween.IsPlaying())
			{
				this.transform.parent.GetComponent<IcePlatform>().DestroyPlatform(false, true, false);
			}
			if (collision.gameObject.GetComponent<TimedPlatform>() != null)
			{
				this.transform.parent.GetComponent<IcePlatform>().DestroyPlatform(false, true, true);
			}
		}
	}

	private IEnumerator DetectMovingPlatform()
	{
		// The loop checks every 0.3 seconds of game time and only ends through StopCoroutine.
		for (;;)
		{
			if (this.lastCollidedPlatform.currentTween != null && this.lastCollidedPlatform.currentTween.IsPlaying())
			{
				this.transform.parent.GetComponent<IcePlatform>().DestroyPlatform(false, true, false);
			}
			yield return gameTime.WaitForSeconds(0.3f);
		}
	}

	public void OnCollisionExit2D(Collision2D collision)
	{
		if (collision.gameObject.layer == 8 && collision.gameObject.GetComponent<TriggerPlatform>() != null)
		{
			// Stopping by name ends every DetectMovingPlatform coroutine running on this
			// component.
			base.StopCoroutine("DetectMovingPlatform");
		}
	}

	public TriggerPlatform lastCollidedPlatform;
}
