/*
 * Every 0.2 seconds, moves this object to z = -3 while either of the first two players stands on
 * targetHole, and back to z = 0 otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AquariumWallFix : MonoBehaviour
{
    public ElevatedGround targetHole;

    IEnumerator Start()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.2f);

            if (CharacterOnHole(0) || CharacterOnHole(1))
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, -3);
            }
            else
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, 0);
            }
        }
    }

    public bool CharacterOnHole(int playerNum)
    {
        // Indexes playerObjects directly, so at least two entries must exist. A missing character
        // or physics component counts as not on the hole.
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter != null && PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.myPhysics != null && PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.myPhysics.currentElevatedGround == targetHole)
        {
            return true;
        }
        return false;
    }
}
