/*
 * Shakes the camera forever: each cycle waits between half and all of wait, shakes with strenght
 * and times, then waits waitAfter plus 0, 1 or 2 seconds.
 */
using UnityEngine;

public class CameraShakeInterval : MonoBehaviour
{
	public float wait;

	public float waitAfter;

	public int strenght;

	public int times;

	private System.Collections.IEnumerator Start()
	{
		while (true)
		{
			yield return gameTime.WaitForSeconds(wait * 0.5f + wait * 0.5f * UnityEngine.Random.value);
			PseudoSingleton<CameraSystem>.instance.startShake(strenght, times, true);
			yield return gameTime.WaitForSeconds(waitAfter + UnityEngine.Random.Range(0, 3));
		}
	}
}
