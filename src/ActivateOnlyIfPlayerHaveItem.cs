/*
 * On start, when the player holds at least one itemName, activates targetObject and hides
 * whenPlayerDontHaveItem. Otherwise it does the reverse.
 */
using UnityEngine;

public class ActivateOnlyIfPlayerHaveItem : MonoBehaviour
{
	public GameObject targetObject;

	public string itemName;

	public GameObject whenPlayerDontHaveItem;

	public void Start()
	{
		// With no target set, the component switches its own object, so it can deactivate itself.
		if (targetObject == null)
		{
			targetObject = base.gameObject;
		}
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(itemName) > 0)
		{
			if (targetObject != null)
			{
				targetObject.gameObject.SetActive(value: true);
			}
			if (whenPlayerDontHaveItem != null)
			{
				whenPlayerDontHaveItem.gameObject.SetActive(value: false);
			}
		}
		else
		{
			if (whenPlayerDontHaveItem != null)
			{
				whenPlayerDontHaveItem.gameObject.SetActive(value: true);
			}
			if (targetObject != null)
			{
				targetObject.gameObject.SetActive(value: false);
			}
		}
	}
}
