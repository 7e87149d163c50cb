/*
 * Shows this object's pet popup through PopupManager whenever Interaction is called.
 */
using UnityEngine;

public class DogController : MonoBehaviour
{
	public GameObject myPetPopup;
	public void Interaction ()
	{
		PseudoSingleton<PopupManager>.instance.AddPopup(myPetPopup, gameObject);
	}
}
