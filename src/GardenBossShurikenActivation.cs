/*
 * Offers a shuriken collectable outside the main story and withdraws it once the boss appears.
 * Start enables the collectable if the player holds none of the three star items, then polls every
 * 0.1 seconds until the boss is active. It then waits out any cutscene and hides the collectable
 * and the in-game texts.
 */
using System.Collections;
using UnityEngine;

public class GardenBossShurikenActivation : MonoBehaviour
{
	public GameObject targetCollectable;

    public GameObject boss;

    IEnumerator Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            Debug.Log("Not in main story");
            if (!PlayerHaveAnyOfTheseItems(new string[] { "IronStar", "IceStar", "FireStar" }))
            {
                if (targetCollectable != null)
                {
                    targetCollectable.gameObject.SetActive(true);
                }
            }
        }

        // With no boss assigned, this loop and the block below are skipped, so the collectable
        // stays as set.
        while (boss != null && !boss.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }
        if (boss != null && boss.activeInHierarchy)
        {
            while (PlayerInfo.cutscene)
            {
                yield return null;
            }

            if (targetCollectable != null)
            {
                targetCollectable.gameObject.SetActive(false);
            }

            PseudoSingleton<PopupManager>.instance.DisableInGameTexts();
        }
    }

    /// <summary>
    /// Returns on the first item the player holds. An empty list returns false.
    /// </summary>
    public bool PlayerHaveAnyOfTheseItems(string[] itemList)
    {
        foreach (string t in itemList)
        {
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(t) > 0)
            {
                Debug.Log("Player has " + t);
                return true;
            }
            Debug.Log("Player doest not have " + t);
        }
        return false;
    }
}
