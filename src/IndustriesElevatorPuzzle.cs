/*
 * Waits for the energy platform to become active, then lights every bulb on the elevator. It then
 * records the puzzle as solved in the player's data strings, so later loads skip the whole wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IndustriesElevatorPuzzle : MonoBehaviour
{
    public EnergyPlatform energyPlatform;
    public Elevator elevator;

    IEnumerator Start()
    {

        if(AlreadySaved())
        {
            yield break;
        }
        
        do
        {
            // Polls every 0.2 s of game time; the do-while always waits once before its first
            // check.
            yield return gameTime.WaitForSeconds(0.2f);
        }
        while(!energyPlatform.active);

        elevator.EveryBulbLit();

        SaveStatus();

    }

    public void SaveStatus()
    {
        if(!Helpers.instance.GetPlayerData().dataStrings.Contains("IndustriesElevatorPuzzle"))
        {
            Helpers.instance.GetPlayerData().dataStrings.Add("IndustriesElevatorPuzzle");
        }
    }

    public bool AlreadySaved()
    {
        if(Helpers.instance.GetPlayerData().dataStrings.Contains("IndustriesElevatorPuzzle"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
