/*
 * Gives an enemy tweened jumps: the root moves in a straight line to a target while the sprite
 * renderer rises and falls on its local y over the same time. The renderer's rest height is read
 * on the first enable and restored on later ones, so an interrupted jump never shifts the
 * baseline.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class JumperEnemy : EnemyController
{
	public SpriteRenderer myRenderer;

	private bool enabledOnce = false;
	protected float originalRenderPos;

	public override void OnEnable()
	{
		base.OnEnable();

		myTransform.DOKill();
		myRenderer.transform.DOKill();

		if (!enabledOnce)
		{
			enabledOnce = true;
			originalRenderPos = myRenderer.transform.localPosition.y;
		}
		else
		{
			RestoreRendererToOriginalPosition();
		}
	}

	public IEnumerator JumpTo(Vector3 jumpPosition, float desiredSpeed = 20, float jumpHeight = 2, bool timeIndependent = false)
	{
		// Duration follows distance, e.g. 10 units at speed 20 gives 0.5 seconds.
		float duration = Vector3.Distance(myTransform.position, jumpPosition) / desiredSpeed;

		// Killing running tweens first stops an earlier jump from fighting this one.
		myTransform.DOKill();
		myTransform.DOMove(jumpPosition, duration).SetEase(Ease.Linear).SetUpdate(timeIndependent);

		myRenderer.transform.DOKill();
		RestoreRendererToOriginalPosition();
		// Half the duration to the peak with a yoyo loop back down, so the arc lands as the move
		// ends.
		myRenderer.transform.DOLocalMoveY(originalRenderPos + jumpHeight, duration * 0.5f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo).SetUpdate(timeIndependent);

		if (timeIndependent)
		{
			yield return StartCoroutine(gameTime.IndependentWaitSeconds(duration));
		}
		else
		{
			yield return gameTime.WaitForSeconds(duration);
		}
	}

	public void RestoreRendererToOriginalPosition()
	{
		myRenderer.transform.localPosition = new Vector3(myRenderer.transform.localPosition.x, originalRenderPos, myRenderer.transform.localPosition.z);
	}

	public override void OnDisable()
	{
		base.OnDisable();

		myRenderer.transform.DOKill();
		myTransform.DOKill();
	}
}
