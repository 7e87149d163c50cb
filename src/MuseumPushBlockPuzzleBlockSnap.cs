/*
 * Every 0.3 s while the museum lights are off, a block with local x between -10 and -3.5 and local
 * y above 6.7 is snapped to x = -3.2, keeping y and setting z to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MuseumPushBlockPuzzleBlockSnap : MonoBehaviour
{

	private IEnumerator Start()
	{
		while (true)
		{
			yield return gameTime.WaitForSeconds(0.3f);

			if (!PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn && transform.localPosition.x > -10f && transform.localPosition.x < -3.5f)
			{
				if (transform.localPosition.y > 6.7f)
				{
					transform.localPosition = new Vector3(-3.2f, transform.localPosition.y, 0);
				}
			}
		}
	}
}
