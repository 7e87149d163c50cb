/*
 * Idle deer that flees when an object on layer 10 bumps it. It plays sounds, leaves a smoke trail,
 * runs to its waypoint at a set speed and then destroys its parent object. The running flag stops
 * a later collision from starting the escape again.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Deer : MonoBehaviour
{
	public float speed = 15f;

	public SpriteAnimator myAnimator;

	public Transform deerTransformObject;

	public VisibilityTrigger myVisiblityTrigger;

	public Transform deerWaypoint;

	private static bool lastFlipIdle;

	private bool running;

	private void Start()
	{
		// The static flag alternates, so each deer that starts faces the opposite way from the one
		// before it.
		myAnimator.SetFlipX(lastFlipIdle);
		lastFlipIdle = !lastFlipIdle;
	}

	private void OnEnable()
	{
		myAnimator.StartCoroutine(myAnimator.PlayAnimation("Idle", -1, Random.Range(0, 30)));
	}

	public void OnDisable()
	{
		myAnimator.StopAllAnimations();
	}

	public void OnCollisionEnter2D(Collision2D hit)
	{
		if (hit.gameObject.layer == 10 && !running)
		{
			Run();
		}
	}

	public void Run()
	{
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.deerCry, 1.8f, 0.9f + Random.value * 0.3f);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.deerRunningAway, 1.3f, 1f);
		StartCoroutine("SmokeCoroutine");
		// Detaching the waypoint and the deer's parent means the escape move no longer follows the
		// old hierarchy; the parent's scale is then reset to one.
		deerWaypoint.transform.parent = null;
		base.transform.parent.parent = null;
		base.transform.parent.localScale = Vector3.one;
		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationLoop("Run");
		running = true;
		if (deerWaypoint.transform.position.x < deerTransformObject.position.x)
		{
			myAnimator.SetFlipX(status: true);
		}
		else
		{
			myAnimator.SetFlipX(status: false);
		}
		// Duration is distance over speed, e.g. 30 units at speed 15 takes 2 seconds.
		float escapeDuration = Vector3.Distance(deerTransformObject.position, deerWaypoint.position) / speed;
		// Kills earlier tweens on the transform so that only the escape move drives it.
		deerTransformObject.DOKill();
		deerTransformObject.DOMove(deerWaypoint.position, escapeDuration).SetEase(Ease.Linear).OnComplete(DestroyObject);
		Object.Destroy(myVisiblityTrigger);
	}

	private IEnumerator SmokeCoroutine()
	{
		while (true)
		{
			// A ground-level smoke puff appears every 0.15 seconds; the loop ends when destroying
			// the parent object also destroys this deer.
			SortingObject sortingObject = ObjectPoolManager.instance.smallSmokePool1.activateSortingObject();
			sortingObject.transform.position = deerTransformObject.position;
			sortingObject.height = 0f;
			sortingObject.currentElevatedGround = null;
			sortingObject.SetSpritesAtHeight();
			sortingObject.gameObject.SetActive(value: true);
			yield return gameTime.WaitForSeconds(0.15f);
		}
	}

	public void DestroyObject()
	{
		Object.Destroy(base.transform.parent.gameObject);
	}
}
