/*
 * Component on each popup instance holding the return-focus button and flags PopupManager reads
 * when stacking, closing and handling back input.
 */
using UnityEngine;

public class PopupObject : MonoBehaviour {

    public RectTransform myWindow;

    [HideInInspector]
    public GameObject lastButton;

    public bool impossibleToReturn;
    public bool deactivateWhenInactive = true;

    public void CloseAnimation() {
        if (myWindow == null) {
            DestroyObject();
        }
        else {
            Object.DestroyObject(gameObject);
        }
    }

    public void DestroyObject() {
        Destroy(gameObject);
    }
}
