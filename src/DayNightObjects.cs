/*
 * Switches between a day group and a night group of objects. At night only nightObjects is active,
 * and at any other stage only dayObjects is; either group may be null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DayNightObjects : MonoBehaviour
{
    public GameObject dayObjects;
    public GameObject nightObjects;
    public bool updateConstantly;
    IEnumerator Start()
    {
        // With updateConstantly off, the body runs once, waits 2 s and the coroutine ends. With it
        // on, the stage is checked again every 2 s.
        do
        {
            if (Helpers.instance.GetCurrentDayStage() == DayStages.Night)
            {
                if (nightObjects != null)
                {
                    nightObjects.gameObject.SetActive(true);
                }
                if (dayObjects != null)
                {
                    dayObjects.gameObject.SetActive(false);
                }
            }
            else
            {

                if (dayObjects != null)
                {
                    dayObjects.gameObject.SetActive(true);
                }
                if (nightObjects != null)
                {
                    nightObjects.gameObject.SetActive(false);
                }
            }

            yield return gameTime.WaitForSeconds(2);
        } while (updateConstantly);
    }
}
