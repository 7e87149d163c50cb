/*
 * Shows or hides a target object depending on whether a named entry exists in the player's
 * dataStrings. The check runs on every enable and, when updateConstantly is set, once per second
 * from Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectStatusBasedOnData : MonoBehaviour
{
	public GameObject targetObject;
	public string targetData;
	public ActivationType activationType;
	/// <summary>
	/// When set, CheckActivation changes nothing unless the game mode is Regular and the difficulty
	/// is not Hard.
	/// </summary>
	public bool ignoreOnHardOrNewGamePlus;
	public bool updateConstantly;

	private void OnEnable()
	{
		CheckActivation();
	}

	IEnumerator Start ()
	{
		if (updateConstantly)
		{
			while (true)
			{
				CheckActivation();
				yield return gameTime.WaitForSeconds(1);
			}
		}
	}
	
	public void CheckActivation ()
	{
		if (ignoreOnHardOrNewGamePlus)
		{
			// When the flag is set, anything outside Regular mode on non-Hard difficulty leaves the
			// object as it already is.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode != GameMode.Regular || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
			{
				return;
			}
		}
		
		// With no target assigned, the component controls its own GameObject.
		if (targetObject == null)
		{
			targetObject = this.gameObject;
		}

		// Enable mode makes the object active exactly while the entry exists. Disable mode does
		// the reverse. The activeInHierarchy checks call SetActive only when the state differs.
		if (activationType == ActivationType.EnableOnlyInTheseConditions)
		{
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(targetData))
			{
				if (targetObject.activeInHierarchy == false)
				{
					targetObject.SetActive(true);
				}
			}
			else
			{
				if (targetObject.activeInHierarchy == true)
				{
					targetObject.SetActive(false);
				}
			}
		}

		if (activationType == ActivationType.DisableOnlyInTheseConditions)
		{
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(targetData))
			{
				if (targetObject.activeInHierarchy == true)
				{
					targetObject.SetActive(false);
				}
			}
			else
			{
				if (targetObject.activeInHierarchy == false)
				{
					targetObject.SetActive(true);
				}
			}
		}
	}
}
