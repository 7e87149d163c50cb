/*
 * Registers the intro popup with PopupManager when the scene starts, along with this object.
 */
using UnityEngine;

public class IntroScene : MonoBehaviour {

    public GameObject introPopup;

	void Start ()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(introPopup, gameObject);
	}
}
