/*
 * Base for DOTween animations. A subclass overrides SpecificTweenCoroutine to build myTween, and
 * this class then applies the shared loop, ease and update settings. Restarting first kills the
 * old tween and every coroutine, so only one run is live.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BaseTween : MonoBehaviour
{
	public float delay;

	public Ease easing = Ease.Linear;

	public float duration = 1f;

	public int loopTimes = -1;

	public LoopType loopType = LoopType.Yoyo;

	public bool playOnEnable = true;

	[HideInInspector]
	public Tween myTween;

	public bool timeIndependent;

	public bool backwards;

	public virtual void OnEnable()
	{
		if (playOnEnable)
		{
			PlayTween();
		}
	}

	public void PlayTween()
	{
		if (myTween != null)
		{
			myTween.Kill();
		}
		StopAllCoroutines();
		StartCoroutine(TweenCoroutine());
	}

	public void PlayReverseTween()
	{
		if (myTween != null)
		{
			myTween.Kill();
		}
		StopAllCoroutines();
		StartCoroutine(TweenCoroutine(true));
	}

	private IEnumerator TweenCoroutine(bool reverse = false)
	{
		// Set before the subclass runs, so it can build the tween in the chosen direction.
		backwards = reverse;
		yield return StartCoroutine(SpecificTweenCoroutine());
		myTween.SetUpdate(timeIndependent);
		// A loopTimes of -1 makes DOTween loop forever; Yoyo plays back and forth.
		myTween.SetLoops(loopTimes, loopType);
		myTween.SetEase(easing);
	}

	public virtual IEnumerator SpecificTweenCoroutine()
	{
		yield return gameTime.WaitForSeconds(1.0);
	}

	public void OnDisable()
	{
		myTween.Kill();
	}

	public IEnumerator WaitSeconds(float time)
	{
		if (timeIndependent)
		{
			yield return StartCoroutine(gameTime.IndependentWaitSeconds(time));
		}
		else
		{
			yield return gameTime.WaitForSeconds(time);
		}
	}
}
