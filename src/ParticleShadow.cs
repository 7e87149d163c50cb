/*
 * Keeps this object 0.15 units below its parent each frame, as a trailing shadow.
 */
using UnityEngine;

public class ParticleShadow : MonoBehaviour {
	void Update () {
		transform.position = transform.parent.position-Vector3.up*0.15f;
	}
}
