/*
 * Runs one platform that appears when activated and either stays or disappears on a timer. While
 * it is temporary, it shows all its renderers and waits `duration`. It then blinks for 1 second,
 * drops its colliders, clears what stands on it and deactivates itself. ActivatePlatform decides
 * which case applies, and it must set the permanent flag before enabling the object, because
 * OnEnable reads that flag.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class TimedPlatform : MonoBehaviour
{
	public SpriteRenderer groundRenderer;

	public SpriteRenderer contourRenderer;

	public SpriteRenderer degradeRenderer;

	public SpriteRenderer wallRenderer;

	public SpriteRenderer shadow;

	/// <summary>
	/// Written only by ActivatePlatform; OnEnable and ActivatePlatform read it to decide whether
	/// the disappear timer runs.
	/// </summary>
	private bool permanentPlatform;

	public float duration;

	private Vector3 groundRendererOriginalPos;

	private void OnEnable ()
	{
		// The collider starts off; a permanent platform turns it back on here, and ActivatePlatform
		// turns it on after enabling the platform.
		GetComponent<BoxCollider2D>().enabled = false;
		if (permanentPlatform == false)
		{
			StopCoroutine("DisappearCoroutine");
			StartCoroutine("DisappearCoroutine");
		}
		else
		{
			GetComponent<BoxCollider2D>().enabled = true;
		}
	}

	private void Start ()
	{
		// Stored once, so each shake can start from the rest position even if a previous shake was
		// interrupted.
		groundRendererOriginalPos = groundRenderer.transform.parent.localPosition;
	}

	private IEnumerator DisappearCoroutine ()
	{
		if (contourRenderer != null)
		{
			contourRenderer.enabled = true;
		}
		if (degradeRenderer != null)
		{
			degradeRenderer.enabled = true;
		}
		groundRenderer.enabled = true;
		wallRenderer.enabled = true;
		shadow.enabled = true;
		yield return gameTime.WaitForSeconds(duration);
		// 20 rounds of 0.025 seconds on and 0.025 seconds off make a 1 second blink that ends with
		// every renderer hidden.
		for (int i = 0; i < 20; i++)
		{
			groundRenderer.enabled = true;
			wallRenderer.enabled = true;
			if (contourRenderer != null)
			{
				contourRenderer.enabled = true;
			}
			if (degradeRenderer != null)
			{
				degradeRenderer.enabled = true;
			}
			shadow.enabled = true;
			yield return gameTime.WaitForSeconds(0.025f);
			groundRenderer.enabled = false;
			if (contourRenderer != null)
			{
				contourRenderer.enabled = false;
			}
			if (degradeRenderer != null)
			{
				degradeRenderer.enabled = false;
			}
			wallRenderer.enabled = false;
			shadow.enabled = false;
			yield return gameTime.WaitForSeconds(0.025f);
		}
		// Colliders go off only after the blink, so the platform stays walkable while it flickers.
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).GetComponent<BoxCollider2D>() != null)
			{
				transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = false;
			}
		}
		GetComponent<BoxCollider2D>().enabled = false;
		yield return gameTime.WaitForSeconds(0.25f);
		// Requires an ElevatedGround on this object; clearing happens 0.25 seconds after the
		// colliders drop and one frame before deactivation.
		GetComponent<ElevatedGround>().ClearChildObjects();
		yield return null;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// An active platform is only refreshed: it shakes, regains its colliders and restarts its
	/// timer. An inactive one is enabled, OnEnable starts the timer, and its collider is then
	/// turned on.
	/// </summary>
	public void ActivatePlatform (bool permanentPlatforms)
	{
		permanentPlatform = permanentPlatforms;
		if (gameObject.activeInHierarchy)
		{
			if (LevelController.playerInteractedWithScene)
			{
				AudioController.Play(GlobalGameManager.instance.gameSounds.bulletHitWall);
			}
			// DOKill and resetting the position stop an interrupted shake from leaving the
			// platform offset.
			groundRenderer.transform.parent.DOKill();
			groundRenderer.transform.parent.localPosition = groundRendererOriginalPos;
			// 16 yoyo loops of 0.05 seconds shake the platform for 0.8 seconds, and the even count
			// ends it back at rest. SetUpdate(true) keeps it moving while Time.timeScale is zero.
			groundRenderer.transform.parent.DOLocalMoveY(groundRendererOriginalPos.y + 0.1f, 0.05f).SetLoops(16, LoopType.Yoyo).SetUpdate(true);
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).GetComponent<BoxCollider2D>() != null)
				{
					transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = true;
				}
			}
			GetComponent<BoxCollider2D>().enabled = true;
			// For a permanent platform this also stops a disappear timer that is already running,
			// so a refreshed platform stays.
			StopAllCoroutines();
			if (permanentPlatform == false)
			{
				StopCoroutine("DisappearCoroutine");
				StartCoroutine("DisappearCoroutine");
			}
		}
		else
		{
			if (LevelController.playerInteractedWithScene)
			{
				AudioController.Play(GlobalGameManager.instance.gameSounds.enemyAppearSound);
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).GetComponent<BoxCollider2D>() != null)
				{
					transform.GetChild(i).GetComponent<BoxCollider2D>().enabled = true;
				}
			}
			gameObject.SetActive(true);
			GetComponent<BoxCollider2D>().enabled = true;
		}
	}
}
