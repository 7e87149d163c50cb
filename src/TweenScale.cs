/*
 * Scale tween that can run either way: backwards swaps the start and end scales. It sets the start
 * scale at once, waits for delay when it isn't negative, then tweens to the end scale over
 * duration, and onCompleteEvent fires at the end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using DG.Tweening;

public class TweenScale : BaseTween
{
    public Vector3 from;
    public Vector3 to;

    public UnityEvent onBeginEvent;
    public UnityEvent onCompleteEvent;

    public override IEnumerator SpecificTweenCoroutine()
    {
        if (backwards)
        {
            transform.localScale = to;
        }
        else
        {
            transform.localScale = from;
        }

        // A negative delay skips the wait completely.
        if(delay >= 0)
        {
            yield return StartCoroutine("WaitSeconds", delay);
        }

        if (backwards)
        {
            myTween = transform.DOScale(from, duration).OnComplete(onCompleteEvent.Invoke);
        }
        else
        {
            myTween = transform.DOScale(to, duration).OnComplete(onCompleteEvent.Invoke);
        }

        // onBeginEvent fires when the tween starts playing.
        if (onBeginEvent != null)
        {
            myTween.OnPlay(onBeginEvent.Invoke);
        }

        // OnStepComplete also fires at the end of each loop cycle, so onBeginEvent runs again
        // then.
        if (onBeginEvent != null)
        {
            myTween.OnStepComplete(onBeginEvent.Invoke);
        }
    }
}
