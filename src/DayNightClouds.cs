/*
 * Tints a cloud sprite by time of day. Start applies the colour for the current stage at once,
 * then polls the stage every 2 to 3 s. On a change, it fades toward the new stage's colour in
 * small steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DayNightClouds : MonoBehaviour
{
    public Color morningColor;
    public Color dayColor;
    public Color eveningColor;
    public Color nightColor;

    SpriteRenderer mySpriteRenderer;

    IEnumerator Start()
    {
        mySpriteRenderer = transform.GetComponent<SpriteRenderer>();

        DayStages currentDayStage = Helpers.instance.GetCurrentDayStage();

        if (currentDayStage == DayStages.Night)
        {
            mySpriteRenderer.color = nightColor;
        }
        if (currentDayStage == DayStages.Evening)
        {
            mySpriteRenderer.color = eveningColor;
        }
        if (currentDayStage == DayStages.Morning)
        {
            mySpriteRenderer.color = morningColor;
        }
        if (currentDayStage == DayStages.Day)
        {
            mySpriteRenderer.color = dayColor;
        }

        while (true)
        {
            // Random.value adds 0 to 1 s, so each wait falls between 2 and 3 s.
            yield return gameTime.WaitForSeconds(2f + UnityEngine.Random.value);
            if (Helpers.instance.GetCurrentDayStage() != currentDayStage)
            {
                currentDayStage = Helpers.instance.GetCurrentDayStage();

                // White stays the target only if the stage matches none of the four cases.
                Color targetColor = Color.white;
                Color currentColor = mySpriteRenderer.color;

                // Per 0.2 s step, red and green move 0.005, blue 0.01 and alpha 0.015. For
                // example, red going from 0.2 to 0.7 takes 100 steps, about 20 s. The stage is not
                // read again until the fade ends.
                float speed = 0.005f;

                if (currentDayStage == DayStages.Night)
                {
                    targetColor = nightColor;
                }
                if (currentDayStage == DayStages.Evening)
                {
                    targetColor = eveningColor;
                }
                if (currentDayStage == DayStages.Morning)
                {
                    targetColor = morningColor;
                }
                if (currentDayStage == DayStages.Day)
                {
                    targetColor = dayColor;
                }
                // MoveTowards lands exactly on the target value, so every channel eventually
                // matches and the loop exits.
                while (currentColor != targetColor)
                {
                    currentColor.r = Mathf.MoveTowards(currentColor.r, targetColor.r, speed);
                    currentColor.g = Mathf.MoveTowards(currentColor.g, targetColor.g, speed);
                    currentColor.b = Mathf.MoveTowards(currentColor.b, targetColor.b, speed * 2);
                    currentColor.a = Mathf.MoveTowards(currentColor.a, targetColor.a, speed * 3);
                    mySpriteRenderer.color = currentColor;
                    yield return gameTime.WaitForSeconds(0.2f);
                }
                mySpriteRenderer.color = targetColor;

            }
        }
    }
}
