/*
 * Sets the attached particle system's emission shape to the target sprite's size once, at Start.
 */
using UnityEngine;

public class ParticleShapeToCollider : MonoBehaviour {
	public SpriteRenderer targetRenderer;
	void Start () {
		ParticleSystem.ShapeModule myShape = GetComponent<ParticleSystem> ().shape;
		myShape.enabled = true;
		//Ignore slope for now
		myShape.scale = targetRenderer.size;
	}
}
