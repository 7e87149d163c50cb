/*
 * Runs one timed shock on a tile. On enable it matches particle speed to the current time scale,
 * flashes a light that fades out over 0.5 s, and turns the damage collider on only for the last
 * 0.5 s of duration. OnDisable hides the damage object and resets the light.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class FinalBoss2TileShock : MonoBehaviour
{
	public float duration;

	public GameObject damageObject;

    public TweenColor lightTweenColor;

    public SpriteRenderer lightRenderer;

    public GameObject damageCollider;

    public ParticleSystem[] myParticles;

	public void OnEnable()
	{
		StartCoroutine("IntroCoroutine");
	}

	private IEnumerator IntroCoroutine()
	{
		for (int i = 0; i < myParticles.Length; i++)
		{
			ParticleSystem.MainModule main = myParticles[i].main;
			main.simulationSpeed = Time.timeScale;
		}
		lightTweenColor.enabled = true;
		lightRenderer.DOColor(new Color(1f, 1f, 1f, 1f), 0f);
		lightRenderer.DOColor(new Color(1f, 1f, 1f, 0f), 0.5f);
		// With a duration of 2, the collider switches on at 1.5 s and off at 2 s.
		yield return gameTime.WaitForSeconds(duration - 0.5f);
		damageCollider.gameObject.SetActive(value: true);
		yield return gameTime.WaitForSeconds(0.5f);
		damageCollider.gameObject.SetActive(value: false);
	}

	public void OnDisable()
	{
		damageObject.gameObject.SetActive(value: false);
		lightTweenColor.enabled = false;
		lightRenderer.color = new Color(1f, 1f, 1f, 0f);
	}
}
