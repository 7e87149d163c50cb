/*
 * Tracks the third ice block puzzle. If its flag is saved, Start stops at once and sends no
 * message to the barrier. Otherwise it checks both buttons every 0.1 s. When both are active it
 * saves the flag and then tells the barrier the buttons were activated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AquariumIceBlockPuzzle3Solve : MonoBehaviour
{
	public BlockButton blockButton1;
	public BlockButton blockButton2;
	public ItemBarrier barrier;

	// Start is called before the first frame update
	IEnumerator Start()
	{

		if(AlreadySaved())
		{
			yield break;
		}

		do
		{
			yield return gameTime.WaitForSeconds(0.1f);
		}
		while (blockButton1.active == false || blockButton2.active == false);

		Debug.Log("Puzzle Solved!!");
		SaveStatus();
		SolvePuzzle();
	}

	public void SaveStatus()
	{
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumIceBlockPuzzle3"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AquariumIceBlockPuzzle3");
		}
	}

	public bool AlreadySaved()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumIceBlockPuzzle3"))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public void SolvePuzzle()
	{
		// SendMessage calls any BlockButtonActivated method on the barrier's GameObject; by
		// default Unity reports an error if no component has one.
		barrier.SendMessage("BlockButtonActivated");
	}

    
}
