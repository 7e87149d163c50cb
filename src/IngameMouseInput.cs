/*
 * Forwards UI pointer events on this object to two delegates as mouse button numbers 0 to 2. A
 * pointer down reports each button pressed this frame through mouseDownDelegate. A pointer up or
 * exit reports each button released this frame through mouseUpDelegate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IngameMouseInput : PseudoSingleton<IngameMouseInput>, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public delegate void MouseEvent(int mouseButton);

    public MouseEvent mouseDownDelegate;
    public MouseEvent mouseUpDelegate;

    public void OnPointerDown(PointerEventData currentEvent)
    {
        // Each button is checked against Input separately, so buttons pressed in the same frame
        // each get a call. The event data isn't used.
        if (Input.GetMouseButtonDown(0) && mouseDownDelegate != null)
        {
            mouseDownDelegate(0);
        }
        if (Input.GetMouseButtonDown(1) && mouseDownDelegate != null)
        {
            mouseDownDelegate(1);
        }
        if (Input.GetMouseButtonDown(2) && mouseDownDelegate != null)
        {
            mouseDownDelegate(2);
        }
    }

    public void OnPointerExit(PointerEventData currentEvent)
    {
        // Only buttons released in this same frame are reported, so leaving the object with a
        // button held sends nothing.
        if (Input.GetMouseButtonUp(0) && mouseUpDelegate != null)
        {
            mouseUpDelegate(0);
        }
        if (Input.GetMouseButtonUp(1) && mouseUpDelegate != null)
        {
            mouseUpDelegate(1);
        }
        if (Input.GetMouseButtonUp(2) && mouseUpDelegate != null)
        {
            mouseUpDelegate(2);
        }
    }

    public void OnPointerUp(PointerEventData currentEvent)
    {
        OnPointerExit(currentEvent);
    }
}
