/*
 * Moves the mine handcar to its secret position once a saved flag exists. EyeButtonHit records the
 * flag without duplicating it. When this object starts, it waits 0.3 s of game time before
 * checking the flag and the player position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SecretHandcarController : MonoBehaviour
{
    public GameObject defaultHandcarPosition;
    public GameObject secretHandcarPosition;

    IEnumerator Start()
    {
        yield return gameTime.WaitForSeconds(0.3f);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SecretMineHandcar"))
            CheckWherePlayerSpawned();
    }

    public void CheckWherePlayerSpawned()
    {
        // The swap happens only when the first living player's x is smaller than this object's x;
        // otherwise the default position stays active.
        if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position.x < transform.position.x)
        {
            defaultHandcarPosition.gameObject.SetActive(false);
            secretHandcarPosition.gameObject.SetActive(true);
        }
    }

    public void EyeButtonHit()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SecretMineHandcar") == false)
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SecretMineHandcar");
    }
}
