/*
 * On start, shows flip and hides nonFlip in a flipped room, and does the reverse otherwise. Either
 * field may be left empty.
 */
using UnityEngine;

public class ActivateOnlyIfFlip : MonoBehaviour
{
	public GameObject flip;

	public GameObject nonFlip;

	private void Start()
	{
		if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			if (flip != null)
			{
				flip.gameObject.SetActive(value: true);
			}
			if (nonFlip != null)
			{
				nonFlip.gameObject.SetActive(value: false);
			}
		}
		else
		{
			if (nonFlip != null)
			{
				nonFlip.gameObject.SetActive(value: true);
			}
			if (flip != null)
			{
				flip.gameObject.SetActive(value: false);
			}
		}
	}
}
