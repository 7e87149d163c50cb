/*
 * Moves Al sideways between two x positions so he faces the nearest music-activating enemy,
 * flipping Al's and the ghoul girl's sprites with him, for as long as the level controller's
 * enemiesActivatingMusic list has entries. After that, Al walks to finalPos and the object
 * deactivates itself. Enabling it again restarts the whole sequence from OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AlProtectingGhoulGirl : MonoBehaviour
{
	public Transform alTransform;
	public SpriteRenderer ghoulGirlRenderer;
	public SpriteRenderer alRenderer;

	public float rightPos;

	public float leftPos;

	/// <summary>
	/// Tracks which side both sprites face; false means flipped left, and the loop only tweens when
	/// the side changes.
	/// </summary>
	public bool lookingRight;

	public Vector3 finalPos;

	public void OnEnable()
	{
		StartCoroutine("DefendingCoroutine");
	}

	private IEnumerator DefendingCoroutine()
	{
		// Keeps x but snaps Al to y -21 and z 0 each time the sequence starts.
		alTransform.position = new Vector3(alTransform.position.x, -21f, 0f);

		while (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
		{
			// Compares against this object's x, not Al's, so the choice of side does not shift
			// while Al slides.
			if (GetNearestEnemy().transform.position.x > transform.position.x)
			{
				if (!lookingRight)
				{
					lookingRight = true;
					alRenderer.flipX = false;
					ghoulGirlRenderer.flipX = false;
					alTransform.DOMoveX(rightPos, 0.3f).SetEase(Ease.Linear);
					// Hop: child 0 rises 1.5 over 0.15 s and yoyos back, 0.3 s in all, the same
					// length as the slide.
					alTransform.GetChild(0).DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);
					yield return gameTime.WaitForSeconds(1f);
				}
				else
				{
					// Every branch waits 1 s, so the side is rechecked about once a second.
					yield return gameTime.WaitForSeconds(1f);
				}
			}
			else if (lookingRight)
			{
				lookingRight = false;
				alRenderer.flipX = true;
				ghoulGirlRenderer.flipX = true;
				alTransform.DOMoveX(leftPos, 0.3f).SetEase(Ease.Linear);
				alTransform.GetChild(0).DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);
				yield return gameTime.WaitForSeconds(1f);
			}
			else
			{
				yield return gameTime.WaitForSeconds(1f);
			}
		}
		alRenderer.GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
		alRenderer.flipX = true;
		ghoulGirlRenderer.flipX = true;

		// The walk to finalPos takes 1 s if Al last faced right and 0.4 s if he faced left, and
		// each wait matches its tween.
		if (lookingRight)
		{
			alTransform.DOMove(finalPos, 1f).SetEase(Ease.Linear);
			yield return gameTime.WaitForSeconds(1f);
		}
		else
		{
			alTransform.DOMove(finalPos, 0.4f).SetEase(Ease.Linear);
			yield return gameTime.WaitForSeconds(0.4f);
		}
		// Reset so the next OnEnable starts in the left-facing state the sprites were just given.
		lookingRight = false;
		gameObject.SetActive(false);
	}

	public Transform GetNearestEnemy()
	{
		float distance = 0f;
		// Starts high so any enemy closer than 999999 is taken; with an empty list the method
		// returns null.
		float nearestDistance = 999999f;
		Transform nearestEnemy = null;
		foreach (EnemyController enemy in PseudoSingleton<LevelController>.instance.enemiesActivatingMusic)
		{
			distance = Vector3.Distance(enemy.transform.position, transform.position);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearestEnemy = enemy.transform;
			}
		}
		return nearestEnemy;
	}
}
