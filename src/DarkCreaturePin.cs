/*
 * Hides itself on enable once player data holds "DarkMonsterDefeatedID" plus its monsterID, for
 * example "DarkMonsterDefeatedID7" for ID 7. MonsterDefeated makes the same check for callers.
 */
using UnityEngine;

public class DarkCreaturePin : MonoBehaviour
{
    public int monsterID;

    public void OnEnable()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DarkMonsterDefeatedID" + monsterID))
        {
            gameObject.SetActive(false);
        }
    }

    public bool MonsterDefeated()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DarkMonsterDefeatedID" + monsterID))
        {
            return true;
        }

        return false;
    }
}
