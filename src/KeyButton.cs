/*
 * Turns a key button on once, swapping its off sprite for a pulsing on sprite and dropping its
 * physics body.
 */
using UnityEngine;
using DG.Tweening;

public class KeyButton : MonoBehaviour
{
	public GameObject buttonOnSprite;
	public GameObject buttonOffSprite;
	bool pressed = false;

	static float currentPitch = 1;
	static float lastTimeHit;

	public void ButtonPressed()
	{
		if (pressed)
			return;
		
		pressed = true;

		Destroy(buttonOffSprite.gameObject);
		Destroy(GetComponent<Rigidbody2D>());

		buttonOnSprite.gameObject.SetActive(true);
		buttonOnSprite.transform.DOScale(Vector3.one * 1.33f, 0.15f).SetEase(Ease.InOutCubic).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
		// The shared pitch resets after 20 unscaled seconds without a press, then rises 0.05 per
		// press, so a fresh streak starts at 1.05.
		if (Time.unscaledTime - lastTimeHit > 20)
		{
			currentPitch = 1;
		}
		lastTimeHit = Time.unscaledTime;
		currentPitch += 0.05f;
	}
}
