/*
 * Map icon for a meteor shard that is shown only once the HeadquartersCutscene flag is saved and
 * the icon's own name plus CrystalCollected is not; otherwise it deactivates itself. While active,
 * CheckFloor polls the map popup's current level, dims the icon when that level is not its own and
 * shows an up or down arrow toward the icon's level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MeteorShardIcon : MonoBehaviour
{
	public int myMapLevel;

	public GameObject downArrow;

	public GameObject upArrow;

	private Color originalColor;

	public void Start()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HeadquartersCutscene"))
		{
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(gameObject.name + "CrystalCollected"))
			{
				base.gameObject.SetActive(false);
				return;
			}
			StartCoroutine("CheckFloor");
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void OnEnable()
	{
		// An unset Color has alpha 0, so the Image's color is captured on the first enable and
		// kept afterwards.
		if (originalColor.a == 0f)
		{
			originalColor = GetComponent<Image>().color;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HeadquartersCutscene"))
		{
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(gameObject.name + "CrystalCollected"))
			{
				base.gameObject.SetActive(false);
			}
			else
			{
				StartCoroutine("CheckFloor");
			}
		}
	}

	private IEnumerator CheckFloor()
	{
		// Starting at -2 forces an update on the first pass whenever the map level differs from
		// it.
		int lastCheckedMapLevel = -2;
		while (true)
		{
			if (lastCheckedMapLevel != PseudoSingleton<MapPopupController>.instance.currentMapLevel)
			{
				lastCheckedMapLevel = PseudoSingleton<MapPopupController>.instance.currentMapLevel;
				if (PseudoSingleton<MapPopupController>.instance.currentMapLevel != myMapLevel)
				{
					// Multiplying scales alpha too: white (1,1,1,1) becomes (0.6,0.6,0.6,0.6).
					GetComponent<Image>().color = originalColor * 0.6f;
				}
				else
				{
					GetComponent<Image>().color = originalColor;
				}
				// Arrows are left as they are while mapCutscene is set.
				if (!PseudoSingleton<MapPopupController>.instance.mapCutscene)
				{
					upArrow.gameObject.SetActive(false);
					downArrow.gameObject.SetActive(false);
					if (myMapLevel > PseudoSingleton<MapPopupController>.instance.currentMapLevel)
					{
						upArrow.gameObject.SetActive(true);
					}
					if (myMapLevel < PseudoSingleton<MapPopupController>.instance.currentMapLevel)
					{
						downArrow.gameObject.SetActive(true);
					}
				}
			}
			yield return gameTime.IndependentWaitSeconds(0.05f);
		}
	}
}
