/*
 * Fades a set of sun ray sprites in or out by how far the top of the camera view is from this
 * object's height, checked every half second on independent time. Sprites start transparent.
 * ShowAllSprites raises alpha in five 0.2 steps and then restarts the Animation, while
 * EraseAllSprites stops the animation and lowers every child's alpha in five steps. showingSprites
 * tracks which fade was last chosen, so a fade starts only on a change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SunRaysController : MonoBehaviour
{
	private Transform myTransform;
	private Animation myAnimationComponent;

	public SpriteRenderer[] initialRenderers;

	private bool showingSprites;

	public void OnEnable()
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		myTransform = transform;
		myAnimationComponent = GetComponent<Animation>();
		HideAllSpritesAutomatically();

		StartCoroutine("DistanceCheck");
	}

	private IEnumerator DistanceCheck()
	{
		yield return gameTime.IndependentWaitSeconds(0.25);

		while(true)
		{
			// For example, camera y 10 with cameraSizeY 8 puts the top edge at 14; rays at y 12
			// give 2, which is inside the visible range.
			float heightRelativeDistance = PseudoSingleton<CameraSystem>.instance.myTransform.position.y + (PseudoSingleton<CameraSystem>.instance.cameraSizeY * 0.5f) - myTransform.position.y;

			// Rays show only strictly between -25 and 2.5; at exactly either bound neither branch
			// changes state.
			if(heightRelativeDistance > 2.5f || heightRelativeDistance < -25)
			{
				if(showingSprites)
				{
					showingSprites = false;
					// Both fades are stopped before one starts, so opposite alpha steps never run
					// at the same time.
					StopCoroutine("EraseAllSprites");
					StopCoroutine("ShowAllSprites");
					StartCoroutine("EraseAllSprites");
				}
			}

			if(heightRelativeDistance < 2.5f && heightRelativeDistance > -25f && showingSprites == false)
			{
				showingSprites = true;
				StopCoroutine("EraseAllSprites");
				StopCoroutine("ShowAllSprites");
				StartCoroutine("ShowAllSprites");
			}

			yield return gameTime.IndependentWaitSeconds(0.5);
		}
	}

	private IEnumerator EraseAllSprites()
	{
		myAnimationComponent.Stop();

		int anim = 0;

		Color alphaStepAmount = new Color(0, 0, 0, 0.2f);

		while(anim < 5)
		{
			for(int i = 0; i < myTransform.childCount; i++)
			{
				myTransform.GetChild(i).GetComponent<SpriteRenderer>().color -= alphaStepAmount;
			}
			anim++;

			yield return gameTime.IndependentWaitSeconds(0.1f);
		}
	}

	private IEnumerator ShowAllSprites()
	{
		int anim = 0;

		Color alphaStepAmount = new Color(0, 0, 0, 0.2f);

		while(anim < 5)
		{
			for(int i = 0; i < initialRenderers.Length; i++)
			{
				initialRenderers[i].color += alphaStepAmount;
			}
			anim++;

			yield return gameTime.IndependentWaitSeconds(0.1f);
		}
		// Rewind restarts the ray animation from its beginning after the fade-in.
		myAnimationComponent.Rewind();
		myAnimationComponent.Play();
	}

	public void HideAllSpritesAutomatically()
	{
		for(int i = 0; i < initialRenderers.Length; i++)
		{
			initialRenderers[i].color = new Color(1, 1, 1, 0);
		}
	}
}
