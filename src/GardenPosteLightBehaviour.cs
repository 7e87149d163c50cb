/*
 * Makes a pair of lights flicker at random for as long as the object stays enabled, restarting the
 * loop on each enable.
 */
using UnityEngine;
using System.Collections;

public class GardenPosteLightBehaviour : MonoBehaviour
{
	public GameObject rightLigt;
	public GameObject leftLight;

	public void OnEnable ()
	{
		StartCoroutine ("LightFlash");
	}

	IEnumerator LightFlash ()
	{
		while (true) {
			// The pause is 0.75 to 3.75 s; Range(0,2) picks either light evenly and Range(1,5)
			// gives 1 to 4 flickers of 0.15 s each.
			float targetTimer = Random.value * 3 + 0.75f;

			yield return gameTime.WaitForSeconds (targetTimer);

			GameObject targetLight = rightLigt;

			if (Random.Range (0, 2) == 0)	
				targetLight = leftLight;

			int maxLoops = Random.Range (1, 5);

			for (int i = 0; i < maxLoops; i++) {
				targetLight.gameObject.SetActive (false);

				yield return gameTime.WaitForSeconds (0.075f);

				targetLight.gameObject.SetActive (true);

				yield return gameTime.WaitForSeconds (0.075f);
			}
		}
	}
}
