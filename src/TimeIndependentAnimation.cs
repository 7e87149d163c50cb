/*
 * Advances the object's default Animation clip by real time each frame and samples it, so it still
 * plays when Time.timeScale is slowed or zero.
 */
using UnityEngine;

public class TimeIndependentAnimation : MonoBehaviour
{
	private Animation myAnimationComponent;

	private AnimationState myAnimationState;

	private void Start ()
	{
		myAnimationComponent = GetComponent<Animation>();
		myAnimationState = myAnimationComponent[myAnimationComponent.clip.name];
	}

	private void Update ()
	{
		myAnimationState.time += Time.unscaledDeltaTime;
		myAnimationComponent.Sample();
	}
}
