/*
 * Serializable state of one dog; the constructor sets only the id, hunger to 2 and sleep to 1260,
 * and leaves every other field at its default.
 */
using UnityEngine;

[System.Serializable]
public class PlayerDogData
{
    public int dogID;
    public bool rescued;
    public bool taken;
    public string dogName;
    public int hunger;
    public int sleep;
    public int sadness;
    public int happiness;
    public int love;
    public int petCoolDown;
    public bool leftPlayer;

    public PlayerDogData(int dogID)
    {
        this.dogID = dogID;
        this.hunger = 2;
        this.sleep = 1260;
    }
}
