/*
 * Scrolls the material's normal map upward by waterSpeed texture units per second, frame by frame,
 * so the water surface appears to flow.
 */
using UnityEngine;

public class WaterShaderAnimation : MonoBehaviour
{
	public MeshRenderer myRenderer;

	private Vector2 normalmapOffset;

	public float waterSpeed = 0.05f;

	private void Update()
	{
		this.normalmapOffset += Vector2.up * this.waterSpeed * Time.deltaTime;
		this.myRenderer.material.SetTextureOffset("_BumpMap", this.normalmapOffset);
	}
}
