/*
 * Serializable per-save player stats: money, life and syringe arrays, jump count, upgrade levels,
 * cogs, keys and a ParafusoBallData record.
 */
using UnityEngine;

[System.Serializable]
public class PlayerStats
{
    public int playerMoney;
    public int[] currentLife;
    public float[] currentSyringe;
    public int maxJumps;
    public bool upwardAttack;
    public ParafusoBallData parafusoBallData;
    public int playerCogs;
    public int playerKeys;

    public int playerOverallLevel;
    public int lifeLevel;
    public int staminaLevel;
    public int strengthLevel;
    public int gunLevel;
    public int acidVesselLevel;
}
