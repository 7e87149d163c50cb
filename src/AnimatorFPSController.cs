/*
 * Advances an Animator by hand in fixed time steps and freezes it between them.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorFPSController : MonoBehaviour
{
	public float updateTime;

	private Animator myAnimator;

	private void Start()
	{
		if (updateTime <= 0f)
		{
			updateTime = 0.075f;
		}
		myAnimator = GetComponent<Animator>();
		StartCoroutine("FrameSimulation");
	}

	private IEnumerator FrameSimulation()
	{
		while (true)
		{
			// Speed is 1 only during this manual step; at 0, the engine's regular update leaves
			// the pose alone.
			myAnimator.speed = 1f;
			myAnimator.Update(updateTime);
			myAnimator.speed = 0f;
			yield return gameTime.WaitForSeconds(updateTime);
		}
	}
}
