/*
 * Turns the platform's collider on only when the player has JumpBoots or a gun, checking once per
 * second. Hitting the eye button turns it on for good.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DowntownMinibossPlatformFix : MonoBehaviour
{
	IEnumerator Start()
	{
		while(true)
		{
			// A JumpBoots count of 0 together with no gun disables the collider.
			if(Helpers.instance.PlayerHaveItem("JumpBoots") == 0 && Helpers.instance.PlayerHaveGun() == false)
			{
				GetComponent<BoxCollider2D>().enabled = false;
			}
			else
			{
				GetComponent<BoxCollider2D>().enabled = true;
			}

			yield return gameTime.WaitForSeconds(1f);
		}
    }

	public void EyeButtonHit()
	{
		GetComponent<BoxCollider2D>().enabled = true;
		// Stops the polling coroutine so the collider stays enabled from now on.
		this.StopAllCoroutines();
	}
}
