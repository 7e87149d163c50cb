/*
 * Keeps the shared selected UI object and sends selection, deselection and click messages by name
 * with SendMessage, so any component with OnSelect, OnDeselect or OnClick can respond. On mobile,
 * selection and deselection are ignored, but clicks are always sent.
 */
using UnityEngine;

public class TEventSystem : PseudoSingleton<TEventSystem>
{
    public bool ignoreInputs;

    public GameObject selectedObject;

    public void DeselectCurrentObject()
    {
        if (GlobalGameManager.instance.mobile)
        {
            return;
        }

        if (selectedObject != null)
        {
            selectedObject.SendMessage("OnDeselect", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SelectObject(GameObject target)
    {
        if(GlobalGameManager.instance.mobile)
        {
            return;
        }

        // Inactive targets are ignored, so hidden objects can't take the selection.
        if(!target.activeInHierarchy)
        {
            return;
        }

        target.SendMessage("OnSelect", SendMessageOptions.DontRequireReceiver);
    }

    public void ClickOn(GameObject target)
    {
        target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
