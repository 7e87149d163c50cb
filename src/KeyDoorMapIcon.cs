/*
 * Hides a map icon at Start when player data holds the string in keydoorMapName.
 */
using UnityEngine;

public class KeyDoorMapIcon : MonoBehaviour
{
	public string keydoorMapName;

	void Start()
    {
		if (Helpers.instance.GetPlayerData().dataStrings.Contains(keydoorMapName))
		{
			gameObject.SetActive(false);
		}
    }
}
