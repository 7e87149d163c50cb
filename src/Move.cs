/*
 * Moves the object at a constant velocity per second, in local or world space, using scaled game
 * time or real time.
 */
using System.Collections;
using UnityEngine;

public class Move : MonoBehaviour
{
	public Vector3 movement;

	private Transform myTransform;

	public bool localMovement;

	public bool timeScaleIndependent;

	private void OnEnable()
	{
		myTransform = base.transform;
		if (timeScaleIndependent)
		{
			StartCoroutine("IndependentMove");
		}
		else
		{
			StartCoroutine("DefaultMove");
		}
	}

	private IEnumerator DefaultMove()
	{
		while (true)
		{
			if (localMovement)
			{
				myTransform.localPosition += movement * gameTime.deltaTime;
			}
			else
			{
				myTransform.position += movement * gameTime.deltaTime;
			}
			yield return null;
		}
	}

	private IEnumerator IndependentMove()
	{
		while (true)
		{
			if (localMovement)
			{
				// Real frame time keeps it moving at timeScale 0; movement (2,0,0) covers 2 units
				// a second, about 0.033 per frame at 60 fps.
				myTransform.localPosition += movement * Time.unscaledDeltaTime;
			}
			else
			{
				myTransform.position += movement * Time.unscaledDeltaTime;
			}
			yield return null;
		}
	}

	public void OnDisable()
	{
		StopAllCoroutines();
	}
}
