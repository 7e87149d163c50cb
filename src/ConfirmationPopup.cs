/*
 * A yes/no popup. In load-scene mode, the positive button loses its ClosePopupButton, so clicking
 * it does not close the popup.
 */
using UnityEngine;

public class ConfirmationPopup : PopupObject
{
    public FText questionLabel;
    public SendMessageOnClick positiveButton;
    public bool loadScenePopup;
    [HideInInspector]
    public Transform loadSceneObject;
    [HideInInspector]
    public Transform previousLoadSceneObjectParent;
    void Start()
    {
        if(loadScenePopup)
        {
            Destroy(positiveButton.GetComponent<ClosePopupButton>());
        }
    }

    public void OnDisable()
    {
        if(loadScenePopup)
        {
            // Both hidden fields must be assigned by the caller before the popup is disabled in
            // load-scene mode.
            loadSceneObject.parent = previousLoadSceneObjectParent;
        }
    }
}
