/*
 * Shows vanaSprite only while VanaNPC data still has remaining hours.
 */
using UnityEngine;

public class MuseumEndingCutscene : MonoBehaviour
{

	public GameObject vanaSprite;
	void Start ()
    {
        if (Helpers.instance.GetNPCData("VanaNPC").remainingHours > 0)
        {
			vanaSprite.gameObject.SetActive(true);
        }
	}
}
