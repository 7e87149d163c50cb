/*
 * Plays a list of UnityEvents when the object is enabled: after the initial delay, each event is
 * invoked in order and followed by its own wait, in game time or in time-independent waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventAnimation : MonoBehaviour
{
	public float delay;

	public EventAnimationObject[] myEvents;

	public bool timeIndependent;

	public int maxLoops = -1;

	private int i;

	public void OnEnable()
	{
		StartCoroutine("EventCoroutine");
	}

	private IEnumerator EventCoroutine()
	{
		if (timeIndependent)
		{
			yield return StartCoroutine(gameTime.IndependentWaitSeconds(delay));
		}
		else
		{
			yield return gameTime.WaitForSeconds(delay);
		}
		i = 0;
		// With no events, the loop below would never yield, so the coroutine stops here.
		if (myEvents.Length == 0)
		{
			yield break;
		}
		// i counts invoked events, not passes, and is checked only after a full pass. For example,
		// with 3 events and maxLoops 4, two passes run (i becomes 3, then 6). A negative maxLoops
		// repeats forever.
		while (maxLoops < 0 || i < maxLoops)
		{
			foreach (EventAnimationObject eventAnimationObject in myEvents)
			{
				eventAnimationObject.myEvent.Invoke();
				if (timeIndependent)
				{
					yield return StartCoroutine(gameTime.IndependentWaitSeconds(eventAnimationObject.timeAfter));
				}
				else
				{
					yield return gameTime.WaitForSeconds(eventAnimationObject.timeAfter);
				}
				i++;
			}
		}
	}
}
[System.Serializable]
public class EventAnimationObject
{
	public UnityEvent myEvent;

	public float timeAfter;
}
