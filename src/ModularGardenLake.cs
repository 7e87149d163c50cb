/*
 * Sizes the shader model and water sprite to the sprite renderer's size minus one per axis, e.g. 5
 * by 3 gives scale (4, 2, 1), then activates them.
 */
using UnityEngine;

public class ModularGardenLake : MonoBehaviour
{
	public SpriteRenderer mySpriteRenderer;

	public Transform shaderModel;

	public Transform waterSprite;

	public void Start()
	{
		shaderModel.transform.localScale = new Vector3(mySpriteRenderer.size.x - 1f, mySpriteRenderer.size.y - 1f, 1f);
		waterSprite.transform.localScale = shaderModel.transform.localScale;
		shaderModel.gameObject.SetActive(true);
		shaderModel.transform.parent.gameObject.SetActive(true);
		waterSprite.gameObject.SetActive(true);
	}
}
