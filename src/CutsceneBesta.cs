/*
 * Loops for as long as the object lives: every five seconds of game time it halts all players and
 * hands the camera to scripted movement, then releases both three seconds later.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class CutsceneBesta : MonoBehaviour
{
    IEnumerator Start ()
    {
        while(true)
        {
            yield return gameTime.WaitForSeconds(5);

            PlayerInfo.cutscene = true;
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

            yield return gameTime.WaitForSeconds(3);

            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

            PlayerInfo.cutscene = false;
        }
    }
}
