/*
 * Activates GameObjects one by one after per-object delays, once at Start or on each enable, in
 * scaled or unscaled time.
 */
using System.Collections;
using UnityEngine;

public class ActivateObjectsDelay : MonoBehaviour
{
	public GameObject[] objects;

	public float[] objectDelay;

	public bool onEnable;

	public bool timeIndependent;

	public void OnEnable()
	{
		if (onEnable)
		{
			StartCoroutine("ObjectsActivation");
		}
	}

	public void Start()
	{
		if (!onEnable)
		{
			StartCoroutine("ObjectsActivation");
		}
	}

	private IEnumerator ObjectsActivation()
	{
		for (int i = 0; i < objects.Length; i++)
		{
			// Null slots skip their delay too; the other waits add up, so delays 1 and 2 show
			// objects at 1 s and 3 s.
			if (objects[i] != null)
			{
				if (timeIndependent)
				{
					yield return gameTime.IndependentWaitSeconds(objectDelay[i]);
				}
				else
				{
					yield return gameTime.WaitForSeconds(objectDelay[i]);
				}
				objects[i].SetActive(true);
			}
		}
	}
}
