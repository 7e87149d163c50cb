/*
 * Forwards a select call to the listeners wired into onSelectEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class SendMessageOnSelect : MonoBehaviour
{
    public UnityEvent onSelectEvent;

    public void OnSelect()
    {
        onSelectEvent.Invoke();
    }
}
