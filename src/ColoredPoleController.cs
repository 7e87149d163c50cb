/*
 * Keeps every listed pole in one of two states, decided by one flag string in the player's saved
 * data. When the flag is present, blue poles go down and all others go up; when it is absent, the
 * reverse happens. EyeButtonHit toggles the flag and reapplies it, so the saved data alone decides
 * which poles stand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColoredPoleController : PseudoSingleton<ColoredPoleController>
{
    public List<ColoredPole> poles = new List<ColoredPole>();

    private IEnumerator Start()
    {
        // The first sync runs after a short delay with playSound false, so the poles match the
        // saved data without playing sounds.
        yield return gameTime.WaitForSeconds(0.05f);
        UpdatePoles(false);
    }

    public void UpdatePoles(bool playSound = true)
    {
        Debug.Log("updating pole");
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BluePoleDown"))
        {
            foreach (ColoredPole coloredPole in poles)
            {
                if (coloredPole.bluePole)
                {
                    coloredPole.PoleDown(playSound);
                    continue;
                }
                coloredPole.PoleUp(playSound);
            }
        }
        else
        {
            foreach (ColoredPole coloredPole2 in poles)
            {
                if (coloredPole2.bluePole)
                {
                    coloredPole2.PoleUp(playSound);
                    continue;
                }
                coloredPole2.PoleDown(playSound);
            }
        }
    }

    public void EyeButtonHit()
    {
        Debug.Log("eye hit");
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BluePoleDown"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("BluePoleDown");
        }
        else
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("BluePoleDown");
        }
        // The flag is changed before the update, so the poles read its new value.
        UpdatePoles(true);
    }
}
