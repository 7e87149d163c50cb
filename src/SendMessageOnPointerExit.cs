/*
 * Invokes onPointerExit on pointer exit, only while the input manager reports someone using the
 * keyboard.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;

public class SendMessageOnPointerExit : MonoBehaviour, IPointerExitHandler
{
	public UnityEvent onPointerExit;

	public void OnPointerExit(PointerEventData data)
	{
		if (PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingKeyboard)
        {
			onPointerExit.Invoke();
		}
	}
}
