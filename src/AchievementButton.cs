/*
 * Eight times a second, compares the button's height with the two arrows and hides the title and
 * description once the button is more than 2 units above the up arrow or below the down arrow. It
 * shows them again when the button comes back inside that band.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementButton : MonoBehaviour
{
	public Transform upArrow;

	public Transform downArrow;

	public GameObject title;

	public GameObject description;

	private IEnumerator Start()
	{
		while (true)
		{
			if (base.transform.position.y > upArrow.transform.position.y + 2f || base.transform.position.y < downArrow.transform.position.y - 2f)
			{
				if (title.activeInHierarchy)
				{
					title.gameObject.SetActive(value: false);
					description.gameObject.SetActive(value: false);
				}
			}
			else if (!title.activeInHierarchy)
			{
				title.gameObject.SetActive(value: true);
				description.gameObject.SetActive(value: true);
			}
			yield return gameTime.IndependentWaitSeconds(0.125);
		}
	}
}
