/*
 * Deactivates or destroys this object, or its parent when disableParent is set, once time seconds
 * have passed after each enable, counted in scaled or time-independent time.
 */
using UnityEngine;
using System.Collections;

public class DisableAfter : MonoBehaviour {

	public float time;

	public bool disableParent;
	public bool timeIndependent;
	public bool destroy;

	void OnEnable()
	{
		// Stopping first keeps a single countdown running and restarts it from zero on every
		// enable.
		StopCoroutine("Disable");
		StartCoroutine("Disable");
	}

	private IEnumerator Disable()
	{
		if(timeIndependent) yield return gameTime.IndependentWaitSeconds(time);
		else yield return gameTime.WaitForSeconds(time);

		DisableObject();
	}

	public void DisableObject()
	{
		if(disableParent)
		{
			if (destroy)
			{
				Destroy(transform.parent.gameObject);
			}
			else
			{
				transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			if(destroy)
			{
				Destroy(transform.gameObject);
			}
			else
			{
				transform.gameObject.SetActive(false);
			}
		}
	}


}
