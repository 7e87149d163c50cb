/*
 * Hides this sprite while the world light's material colour is fully transparent. It subscribes to
 * lightColorChanged while enabled and also checks once on enable.
 */
using UnityEngine;

public class DisableRenderWhenNoLight : MonoBehaviour {
	private SpriteRenderer myRenderer;

	public void OnEnable () {
		PseudoSingleton<WorldLightController>.instance.lightColorChanged += UpdateRenderStatus;
		UpdateRenderStatus();
	}

	public void OnDisable () {
		// Returns early when no WorldLightController instance exists, so the unsubscribe is not
		// attempted on a missing controller.
		if (WorldLightController.instance == null) {
			return;
		}
		PseudoSingleton<WorldLightController>.instance.lightColorChanged -= UpdateRenderStatus;
	}

	public void UpdateRenderStatus () {
		if (myRenderer == null) {
			myRenderer = GetComponent<SpriteRenderer>();
		}
		// sharedMaterial is the material asset used by every renderer that shares it, so its alpha
		// is read, not a per-renderer copy.
		if (WorldLightController.instance.GetComponent<SpriteRenderer>().sharedMaterial.color.a == 0) {
			myRenderer.enabled = false;
		} else {
			myRenderer.enabled = true;
		}
	}
}
