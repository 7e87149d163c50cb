/*
 * Adds dataName to the player's data strings at most once, either when AddData is called or on
 * enable if onEnable is set.
 */
using UnityEngine;

public class AddDataString : MonoBehaviour
{
	public string dataName;

	public bool onEnable;

	public void OnEnable()
	{
		if (onEnable)
		{
			AddData();
		}
	}

	public void AddData()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(dataName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(dataName);
		}
	}
}
