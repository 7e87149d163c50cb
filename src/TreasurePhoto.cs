/*
 * Pairs a scene name with its photo and reports the treasure as collected when dataStrings
 * contains "RareTreasure" followed by that scene name, e.g. "RareTreasureRoom1".
 */
using UnityEngine;

[System.Serializable]
public class TreasurePhoto
{
    public string sceneName;
    public Sprite photo;

    public bool CollectedThisTreasure()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RareTreasure" + sceneName))
            return true;

        return false;
    }
}
