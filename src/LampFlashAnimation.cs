/*
 * Flickers lamp sprites and the optional moscas object forever in a coroutine started on enable.
 * When onlyActivateAtNight is set, both stay hidden outside night. OnDisable hides both, and since
 * disabling stops the coroutine, re-enabling starts a fresh loop.
 */
using System.Collections;
using UnityEngine;

public class LampFlashAnimation : MonoBehaviour
{
	public GameObject lampSprites;

	public bool onlyActivateAtNight;

	public GameObject moscas;

	private void OnEnable()
	{
		StartCoroutine("LampAnimation");
	}

	private void OnDisable()
	{
		lampSprites.gameObject.SetActive(false);

		if (moscas != null)
		{
			moscas.gameObject.SetActive(false);
		}
	}

	IEnumerator LampAnimation()
	{
		while (true)
		{
			if (onlyActivateAtNight && Helpers.instance.GetCurrentDayStage() != DayStages.Night)
			{
				lampSprites.gameObject.SetActive(false);

				if(moscas != null)
				{
					moscas.gameObject.SetActive(false);
				}
			}
			else
			{
				lampSprites.gameObject.SetActive(true);

				if (moscas != null)
				{
					moscas.gameObject.SetActive(true);
				}
			}

			// Each cycle waits 1 to 2 seconds before the flicker.
			yield return gameTime.WaitForSeconds(1 + Random.value);

			if(onlyActivateAtNight && Helpers.instance.GetCurrentDayStage() != DayStages.Night)
			{
				// The night is checked again after the wait, so a change of day stage skips the
				// flicker.
				continue;
			}

			// Half the time: a quick off-on-off of 0.075 seconds each that ends dark, with the
			// lamp lit again at the top of the loop.
			if (Random.Range(0, 2) == 0)
			{
				lampSprites.gameObject.SetActive(false);
				yield return gameTime.WaitForSeconds(0.075f);
				lampSprites.gameObject.SetActive(true);
				yield return gameTime.WaitForSeconds(0.075f);
				lampSprites.gameObject.SetActive(false);
				yield return gameTime.WaitForSeconds(0.075f);
			}
			else
			{
				lampSprites.gameObject.SetActive(false);
				// Otherwise the lamp stays dark 0.5 to 1.5 seconds, blinks, then stays lit 1.5 to
				// 2.5 seconds.
				yield return gameTime.WaitForSeconds(0.5f + Random.value);
				lampSprites.gameObject.SetActive(true);
				yield return gameTime.WaitForSeconds(0.075f);
				lampSprites.gameObject.SetActive(false);
				yield return gameTime.WaitForSeconds(0.075f);
				lampSprites.gameObject.SetActive(true);
				yield return gameTime.WaitForSeconds(1.5f + Random.value);
			}
		}
	}
}
