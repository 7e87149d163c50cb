/*
 * Fires events when its SpriteRenderer's visibility to cameras changes, and can optionally check
 * it on enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class VisibilityTrigger : MonoBehaviour
{
	public UnityEvent onInvisibleEvent;

	public UnityEvent onVisibleEvent;

	public bool detectOnEnable = true;

	public void OnEnable()
	{
		if (detectOnEnable)
		{
			StartCoroutine("VisibilityCoroutine");
		}
	}

	private IEnumerator VisibilityCoroutine()
	{
		// Waits a frame so isVisible reflects rendering after the enable; OnBecameVisible goes
		// through this delay, while becoming invisible fires its event at once.
		yield return null;
		if (!GetComponent<SpriteRenderer>().isVisible)
		{
			onInvisibleEvent.Invoke();
		}
		else
		{
			onVisibleEvent.Invoke();
		}
	}

	public void OnBecameVisible()
	{
		StartCoroutine("VisibilityCoroutine");
	}

	public void OnBecameInvisible()
	{
		onInvisibleEvent.Invoke();
	}
}
