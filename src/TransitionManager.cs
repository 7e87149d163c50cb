/*
 * Wraps a transition object's in and out coroutines. Each one moves the notification popup to the
 * last sibling so it draws above the transition. It sets animating for exactly the length of the
 * inner coroutine, so callers can either yield on it or poll the flag.
 */
using UnityEngine;
using System.Collections;

public class TransitionManager : MonoBehaviour
{
    public BasicTransitionObject transitionObject;

    public bool animating;

    public IEnumerator TransitionIn(AxisDirections direction = AxisDirections.MIDDLE)
    {
        if (NotificationPopup.instance != null)
        {
            NotificationPopup.instance.transform.SetAsLastSibling();
        }

        animating = true;
        yield return StartCoroutine(transitionObject.TransitionIn(direction));
        animating = false;
    }

    public IEnumerator TransitionOut(AxisDirections direction = AxisDirections.MIDDLE)
    {
        if (NotificationPopup.instance != null)
        {
            NotificationPopup.instance.transform.SetAsLastSibling();
        }

        animating = true;
        yield return StartCoroutine(transitionObject.TransitionOut(direction));
        animating = false;
    }
}
