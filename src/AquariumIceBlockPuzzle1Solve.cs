/*
 * Tracks the first ice block puzzle. If its flag is already saved, Start puts the block on its
 * spot and hides the door. Otherwise it checks the button once per second and saves the flag once
 * the button is active. The door is only hidden by PositionObjectsCorrectly on a later load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AquariumIceBlockPuzzle1Solve : MonoBehaviour
{
	public BlockButton blockButton1;

	public Transform block1;
	public Transform block1Pos;
	public GameObject door1;


	// Start is called before the first frame update
	IEnumerator Start()
	{

		if(AlreadySaved())
		{
			PositionObjectsCorrectly();
			yield break;
		}

		do
		{
			yield return gameTime.WaitForSeconds(1f);
		}
		while (blockButton1.active == false);
		
		SaveStatus();
	}

	public void SaveStatus()
	{
		// The Contains check keeps a single entry.
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumIceBlockPuzzle1"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AquariumIceBlockPuzzle1");
		}
	}

	public bool AlreadySaved()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumIceBlockPuzzle1"))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public void PositionObjectsCorrectly()
	{
		block1.position = block1Pos.position;
		door1.gameObject.SetActive(false);

	}
}
