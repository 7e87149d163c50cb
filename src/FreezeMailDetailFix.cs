/*
 * Moves the detail under the two-handed gun parent at sibling index 2, and destroys it together
 * with this component.
 */
using UnityEngine;

public class FreezeMailDetailFix : MonoBehaviour {

	public RectTransform freezeMailDetail;

	void Start(){
		freezeMailDetail.transform.parent = CharacterCloseupEquipments.instance.twoHandedGunParent.transform;
		freezeMailDetail.transform.SetSiblingIndex(2);
	}

	void OnDestroy(){
		Destroy (freezeMailDetail.gameObject);
	}

}
