/*
 * A spotlight that grows from zero to its size over 0.2 s at the target, and can pulse. It follows
 * the target unless stationary, and shrinks away once the target is gone or inactive. Its tweens
 * use unscaled time, so they run while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpotlightObject : MonoBehaviour
{
	private Transform myTransform;
	private Transform myTarget;

	private float idleDuration;

	public void OnEnable()
	{
		myTransform = transform;
	}

	public void ActivateSpotlight(Transform target, float size = 1f, bool idleAnimation = false, bool stationary = false, float idleAnimationDuration = 1f)
	{
		myTarget = target;

		idleDuration = idleAnimationDuration;

		myTransform.position = myTarget.position;
		myTransform.localScale = Vector3.zero;

		if(idleAnimation)
		{
			myTransform.DOScale(Vector3.one * size, 0.2f).SetEase(Ease.OutSine).OnComplete(PlayIdleAnimation).SetUpdate(true);
		}else
		{
			myTransform.DOScale(Vector3.one * size, 0.2f).SetEase(Ease.OutSine).SetUpdate(true);
		}

		if(!stationary)
			StartCoroutine("FollowTarget");

		StartCoroutine("CheckTargetActivation");
	}

	public void PlayIdleAnimation()
	{
		// A zero or negative duration becomes 0.1 s, so each pulse leg lasts 0.05 s instead of
		// nothing.
		if(idleDuration <= 0)
		{
			idleDuration = 0.1f;
		}

		myTransform.DOKill();
		// The pulse runs between the current scale and an absolute 1.15, not 1.15 times size, with
		// each leg taking half of idleDuration.
		myTransform.DOScale(Vector3.one * 1.15f, idleDuration*0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	private IEnumerator FollowTarget()
	{
		while(myTransform != null && myTarget != null)
		{
			myTransform.position = myTarget.position;
			yield return null;
		}
	}

	private IEnumerator CheckTargetActivation()
	{
		do
		{
			// The target is checked every 0.4 s, after at least one wait.
			yield return new WaitForSeconds(0.4f);
		}
		while(myTarget != null && myTarget.gameObject.activeInHierarchy);

		DeactivateSpotlight();
	}

	public void DeactivateSpotlight()
	{
		// Stops the follow and check loops so deactivation is not started twice while the shrink
		// plays.
		StopAllCoroutines();
		StartCoroutine("DeactivateSpotlightCoroutine");
	}
	 
	public IEnumerator DeactivateSpotlightCoroutine()
	{
		myTransform.DOKill();
		myTransform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InBack).SetUpdate(true);
		yield return new WaitForSeconds(0.4f);
		gameObject.SetActive(false);
	}

	public void OnDisable()
	{		
		myTransform.DOKill();
	}
}
