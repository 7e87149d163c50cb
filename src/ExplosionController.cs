/*
 * Grows a light when the explosion is enabled and shrinks and hides it when the explosion is
 * disabled. The light is unparented on enable, so it stays active after the explosion itself is
 * disabled.
 */
using DG.Tweening;
using UnityEngine;

public class ExplosionController : MonoBehaviour
{
	public void OnEnable()
	{
		if (this.myLight == null)
		{
			return;
		}
		this.myLight.transform.parent = null;
		this.myLight.transform.position = this.spritePosition.position;
		this.myLight.transform.localScale = Vector3.zero;
		this.myLight.gameObject.SetActive(false);
		this.myLight.gameObject.SetActive(true);
		// Kills any running shrink so that it cannot hide the light while it grows.
		this.myLight.transform.DOKill(false);
		this.myLight.transform.DOScale(new Vector3(1.5f, 0.9f, 1.5f), 0.1f);
	}

	public void OnDisable()
	{
		if (this.myLight == null)
		{
			return;
		}
		this.myLight.transform.DOScale(new Vector3(0f, 0f, 0f), 0.2f).OnComplete(this.DeactivateLight);
	}

	public void DeactivateLight()
	{
		if (this.myLight == null)
		{
			return;
		}
		this.myLight.gameObject.SetActive(false);
	}

	public GameObject myLight;

	public Transform spritePosition;
}
