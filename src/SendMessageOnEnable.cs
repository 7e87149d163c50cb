/*
 * Fires its UnityEvent every time the object is enabled, including the first time.
 */
using UnityEngine;
using UnityEngine.Events;

public class SendMessageOnEnable : MonoBehaviour
{
	public UnityEvent onEnable;

	public void OnEnable()
	{
		onEnable.Invoke();
	}
}
