/*
 * Replays a radar ping without end, starting half a second after the object starts: every 2.5
 * seconds it plays the ping sound at 0.4 and restarts pingObject by toggling it off and on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DustRadarTutorial : MonoBehaviour
{
    public GameObject pingObject;

	IEnumerator Start ()
    {
        yield return gameTime.IndependentWaitSeconds(0.5f);
        while(true)
        {
            // Until the main story is completed, the radar level is forced back to 0 on every
            // pulse.
            if(!PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory)
            {
                PseudoSingleton<GlobalGameData>.instance.currentData.radarLevel = 0;
            }
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dustPing, 0.4f);
            pingObject.gameObject.SetActive(false);
            pingObject.gameObject.SetActive(true);

            yield return gameTime.IndependentWaitSeconds(2.5f);
        }
    }
}
