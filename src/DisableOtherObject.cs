/*
 * Switches target off when this object is enabled, or, with disableTargetWhenImDisabled, when this
 * object is disabled; it never switches target on.
 */
using UnityEngine;

public class DisableOtherObject : MonoBehaviour {
	public GameObject target;
	public bool disableTargetWhenImDisabled;

	public void OnEnable () {
		if (!disableTargetWhenImDisabled) {
			target.SetActive(false);
		}
	}

	public void OnDisable () {
		if (disableTargetWhenImDisabled) {
			target.SetActive(false);
		}
	}
}
