/*
 * Plays a screen transition built from groups of scaled child sprites. TransitionIn and
 * TransitionOut each cancel any running transition, then run PlayHexagonalTween. That method
 * activates the horizontal, vertical or middle group by direction and hands it to PlayTweens.
 * PlayTweens walks the group's children in order and scales every grandchild between 0 and 1.25,
 * with a short stagger per child. The temporary camera is switched off before an out transition
 * and back on after an in transition completes; only an out transition deactivates its group
 * afterwards.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class HexagonalTransitionObject : BasicTransitionObject
{
    public Transform horizontalTransition;
    public Transform verticalTransition;
    public Transform middleTransition;
    /// <summary>
    /// Holds the running PlayHexagonalTween so that a new transition can stop the previous one
    /// before it finishes.
    /// </summary>
    Coroutine currentTransitionCoroutine;
    public override IEnumerator TransitionIn(AxisDirections transitionDirection = AxisDirections.MIDDLE)
    {
        if (currentTransitionCoroutine != null)
        {
            StopCoroutine(currentTransitionCoroutine);
        }
        currentTransitionCoroutine = StartCoroutine(PlayHexagonalTween(transitionDirection, false));
        yield return currentTransitionCoroutine;
        // Re-enabled only after the in tweens and their trailing wait have finished.
        GlobalGameManager.instance.tempCamera.SetActive(true);
    }
    public override IEnumerator TransitionOut(AxisDirections transitionDirection = AxisDirections.MIDDLE)
    {
        if (currentTransitionCoroutine != null)
        {
            StopCoroutine(currentTransitionCoroutine);
        }
        GlobalGameManager.instance.tempCamera.SetActive(false);
        currentTransitionCoroutine = StartCoroutine(PlayHexagonalTween(transitionDirection, true));
        yield return currentTransitionCoroutine;
    }
    public IEnumerator PlayHexagonalTween(AxisDirections transitionDirection, bool isOutTransition)
    {
        // LEFT and RIGHT use the horizontal group, UP and DOWN the vertical one, and any other
        // direction activates the middle group.
        if (transitionDirection == AxisDirections.LEFT || transitionDirection == AxisDirections.RIGHT)
        {
            horizontalTransition.gameObject.SetActive(true);
        }
        else if (transitionDirection == AxisDirections.UP || transitionDirection == AxisDirections.DOWN)
        {
            verticalTransition.gameObject.SetActive(true);
        }
        else
        {
            middleTransition.gameObject.SetActive(true);
        }
        if (transitionDirection == AxisDirections.LEFT)
        {
            yield return PlayTweens(horizontalTransition, false, isOutTransition);
        }
        if (transitionDirection == AxisDirections.RIGHT)
        {
            // RIGHT and UP run the group's children from last to first; LEFT, DOWN and MIDDLE run
            // from first to last.
            yield return PlayTweens(horizontalTransition, true, isOutTransition);
        }
        if (transitionDirection == AxisDirections.UP)
        {
            yield return PlayTweens(verticalTransition, true, isOutTransition);
        }
        if (transitionDirection == AxisDirections.DOWN)
        {
            yield return PlayTweens(verticalTransition, false, isOutTransition);
        }
        if (transitionDirection == AxisDirections.MIDDLE)
        {
            yield return PlayTweens(middleTransition, false, isOutTransition);
        }


        // Only out transitions hide their group; after an in transition the group stays active
        // with its pieces at 1.25 scale.
        if (isOutTransition)
        {
            if (transitionDirection == AxisDirections.LEFT || transitionDirection == AxisDirections.RIGHT)
            {
                horizontalTransition.gameObject.SetActive(false);
            }
            else if (transitionDirection == AxisDirections.UP || transitionDirection == AxisDirections.DOWN)
            {
                verticalTransition.gameObject.SetActive(false);
            }
            else
            {
                middleTransition.gameObject.SetActive(false);
            }
        }

    }
    public IEnumerator PlayTweens(Transform transitionParent, bool reverseChildOrder, bool reverseTween)
    {
        int childIndex = 0;
        if (reverseChildOrder)
        {
            childIndex = transitionParent.childCount - 1;
        }
        // Example: a horizontal group of 10 children staggers for 10 × 0.0125 = 0.125 s, then
        // waits 0.1 s more, 0.225 s in all; the middle group doubles both values.
        float tweenDuration = 0.1f;
        float waitTime = 0.0125f;
        if (transitionParent == middleTransition)
        {
            tweenDuration *= 2;
            waitTime *= 2f;
        }
        // The loop ends once the index leaves 0..childCount-1 in either direction; an empty group
        // goes straight to the final wait.
        while (childIndex < transitionParent.childCount && childIndex >= 0)
        {
            for (int i = 0; i < transitionParent.GetChild(childIndex).childCount; i++)
            {
                // Kills any DOTween tweens on the piece before TweenScale restarts it, so a
                // cancelled earlier transition cannot keep scaling it.
                transitionParent.GetChild(childIndex).GetChild(i).transform.DOKill();
                // Every grandchild must carry a TweenScale component.
                TweenScale tween = transitionParent.GetChild(childIndex).GetChild(i).GetComponent<TweenScale>();
                if (reverseTween)
                {
                    // Out transitions shrink each piece from 1.25 to 0; in transitions grow it
                    // from 0 to 1.25.
                    tween.from = Vector3.one * 1.25f;
                    tween.to = Vector3.one * 0;
                }
                else
                {
                    tween.from = Vector3.one * 0;
                    tween.to = Vector3.one * 1.25f;
                }
                tween.timeIndependent = true;
                tween.duration = tweenDuration;
                tween.PlayTween();
            }
            yield return gameTime.IndependentWaitSeconds(waitTime);
            if (reverseChildOrder)
            {
                childIndex--;
            }
            else
            {
                childIndex++;
            }
        }
        yield return gameTime.IndependentWaitSeconds(tweenDuration);//Ensure that the delay between the action change and the transition finish is always bigger than the tween duration
    }
}
