/*
 * Sets the rotation to from, waits delay through WaitSeconds, then tweens the local rotation to to
 * with rotateMode. The two branches differ only in using the RectTransform or the plain transform.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using DG.Tweening;

public class TweenRotation : BaseTween
{
    public Vector3 from;
    public Vector3 to;

    public RotateMode rotateMode;

    public override IEnumerator SpecificTweenCoroutine()
    {
        if (GetComponent<RectTransform>() != null)
        {
            GetComponent<RectTransform>().eulerAngles = from;

            // The start angle is set before the wait, so the object holds from during the delay.
            yield return StartCoroutine("WaitSeconds", delay);

            myTween = GetComponent<RectTransform>().DOLocalRotate(to, duration, rotateMode);
        }
        else
        {
            transform.eulerAngles = from;

            yield return StartCoroutine("WaitSeconds", delay);

            myTween = transform.DOLocalRotate(to, duration, rotateMode); 
        }
    }
}
