/*
 * At start, draws the current area's white sprite with the shared semi-transparent material,
 * tinted white at an alpha of 1 out of 255, so it is barely visible.
 */
using UnityEngine;

public class AreaSilhouetteRenderer : MonoBehaviour
{
	void Start()
	{
		GetComponent<SpriteRenderer>().sharedMaterial = Lists.instance.semiTransparentMaterial;
		GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 1);
	}
}
