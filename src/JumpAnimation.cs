/*
 * Animates a tossed object that bounces on a faked height axis: the object's own transform slides
 * across the plane by delta, while spriteTransform's local y stands for height above the ground.
 * OnEnable resets the motion and starts Enabled, which waits one frame before running
 * MovementCycle. Each frame that loop checks walls, spins, moves and applies gravity until
 * currentJumpForce reaches zero, then levels the sprite.
 */
using UnityEngine;
using System.Collections;

public class JumpAnimation : MonoBehaviour
{
	public Vector3 speed;
	public float jumpSpeed;
	public float gravity = -30;
	public float size = 1;
	public float friction = 0.9f;
	public float startingHeight = 9;
	[HideInInspector]
	public Vector3 delta;
	[HideInInspector]
	public float jumpDelta = 0;
	public float rotationSpeed;

	protected Transform myTransform;
	public Transform spriteTransform;

	protected RaycastHit2D myRaycastHit;
	RaycastHit2D hit;
	float currentJumpForce;

	public virtual void OnEnable()
	{
		delta = Vector2.zero;
		myTransform = transform;

		delta = speed;
		jumpDelta = jumpSpeed;

		currentJumpForce = jumpSpeed;

		spriteTransform.localPosition = Vector3.up * startingHeight;

		if (rotationSpeed != 0)
		{
			spriteTransform.eulerAngles = Vector3.forward * Random.Range(0, 360);
		}

		// Stopping first keeps a quick re-enable from leaving two pending starts.
		StopCoroutine("Enabled");
		StartCoroutine("Enabled");
	}

	IEnumerator Enabled()
	{
		yield return null;

		StartCoroutine("MovementCycle");
	}

	public virtual IEnumerator MovementCycle()
	{
		// A jumpSpeed of zero or less skips the loop and goes straight to settling.
		while (currentJumpForce > 0)
		{
			DetectCollision();
			Rotate();
			AddPosition();
			AddGravity();
			yield return null;
		}

		SettleRotation();
	}

	public virtual void DetectCollision()
	{
		// The ray reaches half the size plus this frame's travel, so a wall is found before the
		// step enters it; only layer mask 256 is tested.
		hit = Physics2D.Raycast(myTransform.position, delta,
			size * 0.5f + delta.magnitude * gameTime.deltaTime,
			256
		);

		if (hit.collider != null)
		{
			if (hit.normal.x != 0)
			{
				// For example delta (10, 0) meeting a wall with normal (-1, 0) and friction 0.9
				// becomes (-9, 0).
				delta.x *= -friction;
			}
			if (hit.normal.y != 0)
			{
				delta.y *= -friction;
			}
		}
	}

	public virtual void AddPosition()
	{
		myTransform.position += delta * gameTime.deltaTime;
	}

	public virtual void AddGravity()
	{
		jumpDelta += gravity * gameTime.deltaTime;

		// Dropping below ground is a bounce: the force shrinks by friction and becomes the new
		// upward speed. With jumpSpeed 10 and friction 0.9 the bounces start at 9, 8.1, 7.29 and
		// 6.561, then 5.9 is under 6 and all motion stops.
		if (spriteTransform.localPosition.y < 0)
		{
			currentJumpForce *= friction;
			jumpDelta = currentJumpForce;
			spriteTransform.localPosition = Vector3.zero;

			delta *= friction;
			if (currentJumpForce < 6)
			{
				delta = Vector3.zero;
				jumpDelta = 0;
				currentJumpForce = 0;
			}
		}

		spriteTransform.localPosition += Vector3.up * jumpDelta * gameTime.deltaTime;
	}

	public virtual void Rotate()
	{
		if (rotationSpeed != 0)
		{
			spriteTransform.eulerAngles += Vector3.forward * rotationSpeed * gameTime.deltaTime;
		}
	}

	public virtual void SettleRotation()
	{
		if (rotationSpeed != 0)
		{
			spriteTransform.eulerAngles = Vector3.zero;
		}
	}
}
