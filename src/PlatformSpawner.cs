/*
 * Shows or hides the object this component sits under, depending on its distance from the camera,
 * by polling on a coroutine.
 */
using System.Collections;
using UnityEngine;

public class PlatformSpawner : MonoBehaviour
{
	public static Transform platformSpawnerParent;

	private GameObject myObject;

	private Transform myTransform;

	public float disappearDistance = 80f;

	private float distance;

	private Vector3 myPos;

	private Vector3 cameraPos;

	public bool debugDistance;

	public void OnEnable()
	{
		myTransform = base.transform;
		myObject = base.transform.parent.gameObject;
		if (platformSpawnerParent == null)
		{
			platformSpawnerParent = GameObject.Find("PlatformSpawners").transform;
		}
		// As a child, this component would be disabled along with the object it hides. Moving it
		// under the shared root keeps the polling running.
		base.transform.parent = platformSpawnerParent;
		StartCoroutine("VisibilityCoroutine");
	}

	private IEnumerator VisibilityCoroutine()
	{
		yield return gameTime.WaitForSeconds(0.15f);
		while (true)
		{
			myPos = myTransform.position;
			myPos.z = 0f;
			cameraPos = CameraSystem.instance.myPosition;
			cameraPos.z = 0f;
			distance = Vector3.Distance(myPos, CameraSystem.instance.myPosition);
			if (GlobalGameManager.instance.mobile)
			{
				// On mobile the distance counts 1.5 times, so objects hide beyond about 53 units
				// instead of 80.
				distance *= 1.5f;
			}
			if (distance < disappearDistance)
			{
				if (!myObject.activeSelf)
				{
					myObject.SetActive(value: true);
				}
			}
			else if (myObject.activeSelf)
			{
				myObject.SetActive(value: false);
			}
			// Farther objects are checked less often. At distance 50 the wait is 0.7 to 0.8 s, and
			// past 300 another 1 to 2 s is added.
			yield return gameTime.WaitForSeconds(0.2f + distance * 0.01f + Random.value * 0.1f);
			if (distance > 300f)
			{
				yield return gameTime.WaitForSeconds(1f + Random.value * 1f);
			}
		}
	}
}
