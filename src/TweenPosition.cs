/*
 * Snaps the local position to from, then moves it to to over duration and invokes onCompleteEvent
 * at the end; PlatformEnergized replays the tween through PlayTween.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using DG.Tweening;

public class TweenPosition : BaseTween
{
    public Vector3 from;
    public Vector3 to;

    public UnityEvent onCompleteEvent;

    public bool randomDelay;

    public override IEnumerator SpecificTweenCoroutine()
    {
        transform.localPosition = from;

        myTween = transform.DOLocalMove(to, duration).OnComplete(onCompleteEvent.Invoke);

        yield break;
    }

    public void PlatformEnergized()
    {
        PlayTween();
    }
}
