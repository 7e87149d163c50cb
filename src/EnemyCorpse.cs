/*
 * Shows a death sprite for a defeated enemy at ground height. It picks the sprite with a counter
 * shared by all corpses, mirrors the sprite at random, and hides it on some kinds of elevated
 * ground. A burned corpse fades to black over two seconds. While a gym minigame exists, the corpse
 * deactivates itself after fifteen seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EnemyCorpse : MonoBehaviour
{
	/// <summary>
	/// Static, so consecutive corpses take successive sprites. It is incremented before use, so
	/// with three sprites and a start of 0 the corpses show index 1, then 2, then 0.
	/// </summary>
	public static int currentCorpseIndex;

	public SpriteRenderer mySpriteRenderer;

	public void OnEnable()
	{
		PseudoSingleton<LevelController>.instance.ResetEnemies += ResetEnemy;
	}

	public void OnDisable()
	{
		// The level controller may already be gone when this component is disabled, so the handler
		// is removed only if it still exists.
		if (!(PseudoSingleton<LevelController>.instance == null))
		{
			PseudoSingleton<LevelController>.instance.ResetEnemies -= ResetEnemy;
		}
	}

	public void ResetEnemy()
	{
	}

	public void ApplyCorpse(Sprite[] deathSprites, SortingObject targetObject, bool burned = false, bool neverFlip = false)
	{
		GetComponent<SortingObject>().height = 0f;
		GetComponent<SortingObject>().SetSpritesAtHeight();
		currentCorpseIndex++;
		// This also resets a counter left past this array's end by an earlier call that passed a
		// longer array.
		if (currentCorpseIndex >= deathSprites.Length)
		{
			currentCorpseIndex = 0;
		}
		mySpriteRenderer.flipX = false;
		// Range(0, 2) returns 0 or 1, so a corpse has a 50 percent chance of being mirrored unless
		// neverFlip is set.
		if (UnityEngine.Random.Range(0, 2) == 0 && !neverFlip)
		{
			mySpriteRenderer.flipX = true;
		}
		mySpriteRenderer.sprite = deathSprites[currentCorpseIndex];
		mySpriteRenderer.enabled = true;
		// The corpse stays hidden if its ground is a hole, carries a HookshotAntennaSizeChange or
		// Handcar, or has an ItemBarrier two parents up.
		if (GetComponent<SortingObject>().currentElevatedGround != null)
		{
			if (GetComponent<SortingObject>().currentElevatedGround.transform.parent != null && GetComponent<SortingObject>().currentElevatedGround.transform.parent.parent != null && GetComponent<SortingObject>().currentElevatedGround.transform.parent.parent.GetComponent<ItemBarrier>() != null)
			{
				mySpriteRenderer.enabled = false;
			}
			if (GetComponent<SortingObject>().currentElevatedGround.hole)
			{
				mySpriteRenderer.enabled = false;
			}
			if (GetComponent<SortingObject>().currentElevatedGround.GetComponent<HookshotAntennaSizeChange>())
			{
				mySpriteRenderer.enabled = false;
			}
			if (GetComponent<SortingObject>().currentElevatedGround.GetComponent<Handcar>())
			{
				mySpriteRenderer.enabled = false;
			}
		}
		if (burned)
		{
			mySpriteRenderer.DOColor(Color.black, 2f);
		}
		else
		{
			mySpriteRenderer.color = Color.white;
		}
		base.gameObject.SetActive(true);
		// Outside the gym minigame nothing here ever deactivates the corpse.
		if (PseudoSingleton<GymMinigame>.instance != null)
		{
			StartCoroutine("DisableCorpse");
		}
	}

	private IEnumerator DisableCorpse()
	{
		yield return gameTime.WaitForSeconds(15.0);
		base.gameObject.SetActive(false);
	}
}
