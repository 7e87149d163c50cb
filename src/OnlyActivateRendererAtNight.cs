/*
 * Enables this object's SpriteRenderer during the Night day stage and disables it otherwise,
 * re-checking every 2 seconds of game time while the object is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class OnlyActivateRendererAtNight : MonoBehaviour
{
    private IEnumerator Start()
    {
        for (; ; )
        {
            if (PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night)
            {
                base.GetComponent<SpriteRenderer>().enabled = true;
            }
            else
            {
                base.GetComponent<SpriteRenderer>().enabled = false;
            }
            yield return gameTime.WaitForSeconds(2.0);
        }
    }
}
