/*
 * Blinks all children of this object endlessly: they are enabled for enableTime seconds, then
 * disabled for disableTime seconds, and the cycle repeats.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LensFlareEffect : MonoBehaviour
{
    public float enableTime;
    public float disableTime;

    IEnumerator Start()
    {
        while(true)
        {
            Helpers.EnableAllChild(transform);

            yield return gameTime.WaitForSeconds(enableTime);

            Helpers.DisableAllChild(transform);

            yield return gameTime.WaitForSeconds(disableTime);
        }
    }
}
