/*
 * Opens the elevator once both block buttons are pressed. If the save already holds the elevator
 * flag, Start only snaps both blocks onto their target spots. Otherwise it checks both buttons
 * every 0.2 s, calls elevator.EveryBulbLit when both are active, and records the flag.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;


public class AquariumElevatorPuzzle : MonoBehaviour
{
	public BlockButton blockButton1;
	public BlockButton blockButton2;

	public Transform block1;
	public Transform block2;
	public Transform block1Pos;
	public Transform block2Pos;
	public Elevator elevator;


	// Start is called before the first frame update
	IEnumerator Start()
	{

		if(AlreadySaved())
		{
			PositionObjectsCorrectly();
			yield break;
		}

		// The do-while waits once before the first check.
		do
		{
			yield return gameTime.WaitForSeconds(0.2f);
		}
		while (blockButton1.active == false || blockButton2.active == false);

		elevator.EveryBulbLit();

		SaveStatus();
	}

	public void SaveStatus()
	{
		// The Contains check keeps the flag in the list only once.
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumElevator"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AquariumElevator");
		}
	}

	public bool AlreadySaved()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumElevator"))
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

	}
}
