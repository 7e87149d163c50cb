using UnityEngine;
using UnityEngine.Events;
using System.Collections;

//Plays an animation from the Sprite Animator as soon as the object is enabled
[RequireComponent(typeof(SpriteAnimator))]
public class PlaySpriteAnimation : MonoBehaviour {

	//The animator that plays the animation
	private SpriteAnimator myAnimator;
	//Name of the animation to play
	public string animationName;
	//How many loops the animation will play
	public int maxLoops = 1;
	public int startingFrame;
	public float speed = 1.0f;
	public bool timeIndependent;
	//Event called when the animation ends
	public UnityEvent animationFinishEvent;
	//Seconds to wait before playing
	public float delay;
	//Only plays while the Sprite Renderer is on screen
	public bool playOnlyWhenVisible;

	public void OnEnable()
	{
		if (myAnimator == null) {
			myAnimator = GetComponent<SpriteAnimator> ();
		}
		if (playOnlyWhenVisible) {
			// When the renderer starts off screen, OnBecameVisible starts the animation later.
			if (myAnimator.mySpriteRenderer.isVisible) {
				StartCoroutine ("Animation");
			}
		} else {
			StartCoroutine ("Animation");
		}
	}

	private IEnumerator Animation()
	{
		//Stops any animation that was already playing
		myAnimator.StopAllCoroutines ();
		// StopAllAnimations bumps the animator's id, so any older PlayAnimation loop exits after
		// its next frame wait.
		myAnimator.StopAllAnimations ();
		if (delay != 0) {
			yield return gameTime.WaitForSeconds (delay);
		}
		// Passing maxLoops of 1 plays once; -1 loops forever, and then the finish event never
		// fires.
		yield return StartCoroutine (myAnimator.PlayAnimation (animationName, maxLoops, startingFrame, speed, timeIndependent, false));
		animationFinishEvent.Invoke ();
	}

	public void OnBecameVisible()
	{
		if (playOnlyWhenVisible) {
			StartCoroutine ("Animation");
		}
	}

	public void OnBecameInvisible()
	{
		if (playOnlyWhenVisible) {
			// Stops the delay or the wait on the animation, and the id bump ends the animator loop
			// itself.
			StopAllCoroutines ();
			myAnimator.StopAllAnimations ();
		}
	}
}
