/*
 * Tracks the fourth ice block puzzle, which needs two buttons. If its flag is saved, Start snaps
 * both blocks onto their spots and hides both doors. Otherwise it checks both buttons once per
 * second and saves the flag when both are active at the same check. The doors are only hidden by
 * that restore on a later load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AquariumIceBlockPuzzle4Solve : MonoBehaviour
{
	public BlockButton blockButton1;
	public BlockButton blockButton2;

	public Transform block1;
	public Transform block2;
	public Transform block1Pos;
	public Transform block2Pos;
	public GameObject door1;
	public GameObject door2;


	// Start is called before the first frame update
	IEnumerator Start()
	{

		if(AlreadySaved())
		{
			PositionObjectsCorrectly();
			yield break;
		}

		// The loop keeps waiting while either button is inactive, so both must be active at the
		// same check.
		do
		{
			yield return gameTime.WaitForSeconds(1f);
		}
		while (blockButton1.active == false || blockButton2.active == false);
		
		SaveStatus();
	}

	public void SaveStatus()
	{
		// The Contains check keeps a single entry.
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumIceBlockPuzzle4"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AquariumIceBlockPuzzle4");
		}
	}

	public bool AlreadySaved()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumIceBlockPuzzle4"))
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
		block2.position = block2Pos.position;
		door1.gameObject.SetActive(false);
		door2.gameObject.SetActive(false);

	}
}
