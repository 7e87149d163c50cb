/*
 * Serializable buff state copied from the template buff of the cog object found by name. Its uses
 * and seconds are scaled up when the receiving player has a CogChip equipped.
 */
using UnityEngine;

[System.Serializable]
public class PlayerBuffs
{
    public PlayerBuffs(string name, int playerNumRecieving = 0)
    {
    buffType = Helpers.instance.GetCogObject(name).myBuff.buffType;
    usesSeconds = Helpers.instance.GetCogObject(name).myBuff.usesSeconds;
    remainingUses = Helpers.instance.GetCogObject(name).myBuff.remainingUses;
	totalUses = Helpers.instance.GetCogObject(name).myBuff.totalUses;
	remainingSeconds = Helpers.instance.GetCogObject(name).myBuff.remainingSeconds;
        // With at least one CogChip, each count is multiplied by 1.5 and rounded up, so 5 uses
        // become CeilToInt(7.5) = 8, and doubledValues is set.
        if(Helpers.instance.NumberOfChipsEquipped("CogChip", playerNumRecieving) > 0)
        {
            remainingSeconds = Mathf.CeilToInt(remainingSeconds * 1.5f);
            remainingUses = Mathf.CeilToInt(remainingUses * 1.5f);
            totalUses  = Mathf.CeilToInt(totalUses * 1.5f);
            doubledValues = true;
        }
    }
    public bool active;
    public PlayerBuffTypes buffType;
    public bool usesSeconds;
    public int remainingUses;
    public int totalUses;
    public int remainingSeconds;
    public bool doubledValues;
}
