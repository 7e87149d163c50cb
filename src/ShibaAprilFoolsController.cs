/*
 * Switches a sprite between Run and Idle loops when the physics delta changes between nonzero and
 * zero. The running flag restarts a loop only on that change, and horizontal movement sets the
 * sprite flip.
 */
using UnityEngine;

public class ShibaAprilFoolsController : MonoBehaviour
{
	public void Update()
	{
		if (myPhysics.delta != Vector3.zero && !this.running)
		{
			this.running = true;
			this.myAnimator.PlayAnimationLoop("Run");
		}
		if (myPhysics.delta == Vector3.zero && this.running)
		{
			this.running = false;
			this.myAnimator.PlayAnimationLoop("Idle");
		}
		if (myPhysics.delta.x != 0f)
		{
			if (myPhysics.delta.x < 0f)
			{
				this.myAnimator.SetFlipX(true);
			}
			else
			{
				this.myAnimator.SetFlipX(false);
			}
		}
	}

	public TopdownPhysics myPhysics;

	private bool running;

	public SpriteAnimator myAnimator;
}
