/*
 * Screen transition that wipes its first child horizontally over 0.25 s in unscaled time, so it
 * still plays while the game is paused; subclasses may override either coroutine.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BasicTransitionObject : MonoBehaviour
{
	public virtual IEnumerator TransitionIn(AxisDirections transitionDirection = AxisDirections.MIDDLE)
	{
		yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.05f));
		RectTransform firstChild = base.transform.GetChild(0).GetComponent<RectTransform>();
		// With a right pivot, the bar grows leftward from the right edge; TransitionOut uses a
		// left pivot, so the bar then shrinks into the left edge.
		firstChild.pivot = new Vector2(1f, 0.5f);
		firstChild.localScale = new Vector3(0f, 1f, 1f);
		firstChild.DOScale(Vector3.one, 0.25f).SetUpdate(true);
		yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.25));
	}

	public virtual IEnumerator TransitionOut(AxisDirections transitionDirection = AxisDirections.MIDDLE)
	{
		yield return null;
		gameTime.SceneChanged();
		yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.05f));
		gameTime.SceneChanged();
		RectTransform firstChild = base.transform.GetChild(0).GetComponent<RectTransform>();
		firstChild.pivot = new Vector2(0f, 0.5f);
		firstChild.localScale = new Vector3(1f, 1f, 1f);
		firstChild.DOScale(new Vector3(0f, 1f, 1f), 0.25f).SetUpdate(true);
		yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.25));
	}
}
