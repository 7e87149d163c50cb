/*
 * Moves a tide-bound ice platform at constant speed in local space and wraps it to the opposite
 * side when it leaves the box that AlignToLakeBounds copied from its TideEffect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IcePlatformMovement : MonoBehaviour
{
	public Vector3 speed;

	/// <summary>
	/// Bounds of ±9999 apply until a tide sets real ones.
	/// </summary>
	public float minXPosition = -9999f;

	public float maxXPosition = 9999f;

	public float minYPosition = -9999f;

	public float maxYPosition = 9999f;

	private BoxCollider2D myCollider;

	private IcePlatform myIcePlatform;

	private void OnEnable()
	{
		myCollider = GetComponent<BoxCollider2D>();
		myIcePlatform = GetComponent<IcePlatform>();
		StartCoroutine("CheckPosition");
	}

	private IEnumerator CheckPosition()
	{
		while (true)
		{
			// Within 2 units of any bound the collider is turned off. Re-enabling happens in the
			// same step as the next check, so it stays off while the platform is near a bound, and
			// is never re-enabled while the platform is breaking.
			if (base.transform.localPosition.x < minXPosition + 2f)
			{
				myCollider.enabled = false;
			}
			if (base.transform.localPosition.x > maxXPosition - 2f)
			{
				myCollider.enabled = false;
			}
			if (base.transform.localPosition.y < minYPosition + 2f)
			{
				myCollider.enabled = false;
			}
			if (base.transform.localPosition.y > maxYPosition - 2f)
			{
				myCollider.enabled = false;
			}
			yield return gameTime.WaitForSeconds(0.05f);
			if (!myIcePlatform.beingDestroyed)
			{
				myCollider.enabled = true;
			}
			// Wrapping is checked only every 0.05 s; e.g. with x bounds 0 to 40, a platform at x
			// 40.3 jumps to x 0.
			if (base.transform.localPosition.x < minXPosition)
			{
				base.transform.localPosition = new Vector3(maxXPosition, base.transform.localPosition.y, 0f);
			}
			if (base.transform.localPosition.x > maxXPosition)
			{
				base.transform.localPosition = new Vector3(minXPosition, base.transform.localPosition.y, 0f);
			}
			if (base.transform.localPosition.y < minYPosition)
			{
				base.transform.localPosition = new Vector3(base.transform.localPosition.x, maxYPosition, 0f);
			}
			if (base.transform.localPosition.y > maxYPosition)
			{
				base.transform.localPosition = new Vector3(base.transform.localPosition.x, minYPosition, 0f);
			}
		}
	}

	private void Update()
	{
		// Scaled by deltaTime so the speed is in units per second.
		base.transform.localPosition += speed * Time.deltaTime;
	}
}
