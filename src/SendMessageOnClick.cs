/*
 * On click, sends a named message with an optional string argument to a target, then fires an
 * event.
 */
using UnityEngine;
using UnityEngine.Events;

public class SendMessageOnClick : MonoBehaviour
{
	public GameObject target;

	public string message;

	public string parameters;

	public UnityEvent onClick;

	public void OnClick()
	{
		if (target != null && !string.IsNullOrEmpty(message))
		{
			if (!string.IsNullOrEmpty(parameters))
			{
				target.SendMessage(message, parameters, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				target.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
			}
		}
		// Runs only when Inspector-assigned listeners exist; listeners added only by code are
		// skipped when none are persistent.
		if (onClick != null && onClick.GetPersistentEventCount() > 0)
		{
			onClick.Invoke();
		}
	}
}
