/*
 * Places both players at the hub's start point. Depending on AllBossesDefeated, it then either
 * shows the final boss teleporter and its arrow, or keeps the door and in-game text in place. The
 * check runs once in Start.
 */
using UnityEngine;

public class BossRushHubController : MonoBehaviour
{
    public Transform playerStartingPos;

    public GameObject arrow;
    public GameObject door;

    public GameObject inGameText;

    public GameObject finalBossTeleporter;

    private void Start()
    {
        PlayersManager.instance.playerObjects[0].transform.position = playerStartingPos.transform.position;
        // Indexes 0 and 1 are read directly, so two player objects must exist; the second stands
        // one unit to the right of the first.
        PlayersManager.instance.playerObjects[1].transform.position = playerStartingPos.transform.position + Vector3.right;

        if (AllBossesDefeated())
        {
            finalBossTeleporter.gameObject.SetActive(true);
            inGameText.gameObject.SetActive(false);
            arrow.gameObject.SetActive(true);
            door.gameObject.SetActive(false);
        }
        else
        {
            finalBossTeleporter.gameObject.SetActive(false);
            inGameText.gameObject.SetActive(true);
            arrow.gameObject.SetActive(false);
            door.gameObject.SetActive(true);
        }
    }

    public bool AllBossesDefeated()
    {
        // A bossRushProgress of 8 or more counts as complete on its own. Otherwise all eight flags
        // below must be in dataStrings, and a single missing one returns false.
        if(Helpers.instance.GetPlayerData().bossRushProgress >= 8)
        {
            return true;
        }

        if (Helpers.instance.GetPlayerData().dataStrings.Contains("AquariumCrab") && Helpers.instance.GetPlayerData().dataStrings.Contains("AquariumBossDefeated") && Helpers.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated") && Helpers.instance.GetPlayerData().dataStrings.Contains("GardenMiniBossDefeated") && Helpers.instance.GetPlayerData().dataStrings.Contains("FactoryBossDefeated") && Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated") && Helpers.instance.GetPlayerData().dataStrings.Contains("DowntownMiniBossDefeated") && Helpers.instance.GetPlayerData().dataStrings.Contains("EagleBossDefeated"))
        {
            return true;
        }

        return false;
    }
}
