/*
 * Makes a perched dove that idles until something on layer 10 or 12 hits it, then flies off. Two
 * movers carry it: one moves the whole object sideways and one lifts the sprite. Static fields
 * alternate the idle facing and the flight direction from one dove to the next.
 */
using UnityEngine;

public class Dove : MonoBehaviour
{
	public SpriteAnimator myAnimator;
	public GameObject shadow;

	public Move doveSpriteObject;
	public DisableAfter disableAfter;
	public Move doveTransformObject;
	public VisibilityTrigger myVisiblityTrigger;

	bool flying = false;

	/// <summary>
	/// Shared by all doves: each dove that starts faces the opposite way from the previous one.
	/// </summary>
	static bool lastFlipIdle = false;

	/// <summary>
	/// Shared: the first dove to fly goes toward +x, the next toward −x, and so on.
	/// </summary>
	static int lastFlyDirection = 1;

	public void Start()
	{
		myAnimator.SetFlipX(lastFlipIdle);
		lastFlipIdle = !lastFlipIdle;
	}

	private void OnEnable()
	{
		doveTransformObject.enabled = false;
		doveSpriteObject.enabled = false;

		// Random.Range with ints excludes the upper bound, so the third argument is 0–29.
		myAnimator.StartCoroutine(myAnimator.PlayAnimation("Idle", -1, Random.Range(0, 30), 1f));
	}

	public void OnDisable()
	{
		myAnimator.StopAllAnimations();
	}

	public void OnCollisionEnter2D(Collision2D hit)
	{
		// Hits in the first 1.5 s after a scene load are ignored.
		if(gameTime.timeSinceSceneLoad < 1.5f)
		{
			return;
		}

		if(hit.gameObject.layer == 10 || hit.gameObject.layer == 12)
		{
			if(flying == false)
			{
				Flyaway();
			}
		}
	}

	public void Flyaway()
	{
		// Detaches the dove's parent from its own parent and resets its scale, so the flight no
		// longer follows the old hierarchy.
		transform.parent.parent = null;
		transform.parent.localScale = Vector3.one; 

		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationLoop("Fly");
		flying = true;

		doveTransformObject.movement = new Vector3(lastFlyDirection, 0, 0);
		lastFlyDirection *= -1;

		doveSpriteObject.movement = Vector3.zero;
		// Vertical speed is (0.75 + 0–1) times an int from 7 to 10, so between 5.25 and 17.5.
		doveSpriteObject.movement.y = (0.75f + Random.value);
		doveSpriteObject.movement *= Random.Range(7, 11);

		doveTransformObject.movement *= Random.Range(10, 15);

		doveTransformObject.enabled = true;
		doveSpriteObject.enabled = true;
		Destroy(myVisiblityTrigger);

		shadow.gameObject.SetActive(true);

		// Example: direction −1 and Random.Range(10,15) = 12 give movement.x = −12, so the sprite
		// is flipped.
		if(doveTransformObject.movement.x < 0)
		{
			myAnimator.SetFlipX(true);
		}
		else
		{
			myAnimator.SetFlipX(false);
		}

		disableAfter.enabled = true;
		
		AudioController.Play(GlobalGameManager.instance.gameSounds.doveFlying, 1.5f, 1f);
	}
}
