/*
 * Invokes onPointerEnter when the pointer enters this element, but only while the input manager
 * reports keyboard use.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;

public class SendMessageOnPointerEnter : MonoBehaviour, IPointerEnterHandler
{
	public UnityEvent onPointerEnter;

	public void OnPointerEnter(PointerEventData data)
	{
		if (PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingKeyboard)
        {
			onPointerEnter.Invoke();
		}
	}

}
