/*
 * Keeps a tree's sprites, particles and hide trigger color in step with the day stage from
 * Helpers. Start waits 0.25 s and snaps to the current stage with zero duration. It then loops.
 * Each pass waits 3 s and applies a 3-second fade for the current stage. It then polls every 2 s
 * until the stage flips between night and not-night. Both color methods tween every renderer in
 * mySprites and also set the trigger's originalColor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PinkTreeController : MonoBehaviour
{
    public HideObjectTrigger myHideObjectTrigger;
    public ParticleSystem myParticles;
    public SpriteRenderer[] mySprites;

    private IEnumerator Start()
    {
        yield return gameTime.WaitForSeconds(0.25);
        if ((PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night))
        {
            this.ChangeColorsToNight(0);
        }
        else
        {
            this.ChangeColorsToDay(0);
        }
        while (true)
        {
            yield return gameTime.WaitForSeconds(3);
            if ((PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night))
            {
                this.ChangeColorsToNight(3);
                while ((PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night))
                {
                    yield return gameTime.WaitForSeconds(2);
                }
            }
            else
            {
                this.ChangeColorsToDay(3);
                while ((PseudoSingleton<Helpers>.instance.GetCurrentDayStage() != DayStages.Night))
                {
                    yield return gameTime.WaitForSeconds(2);
                }
            }
        }
    }

    public void ChangeColorsToNight(float duration = 3)
    {
        // An instant switch also clears live particles, so none linger. A fading switch only stops
        // emission and lets the existing particles finish.
        if ((duration == 0))
        {
            this.myParticles.Clear();
        }
        this.myParticles.Stop();
        for (var i = 0; (i < this.mySprites.Length); i++)
        {
            this.mySprites[i].DOColor((Color.gray * 1.25f), duration);
        }
        // The trigger's original color is kept equal to the current tint, so restoring it gives
        // the night shade rather than white.
        this.myHideObjectTrigger.originalColor = (Color.gray * 1.25f);
    }

    public void ChangeColorsToDay(float duration = 3)
    {
        // Prewarm is turned off only for a fade while particles are stopped. The instant switch at
        // start keeps the system's own prewarm setting.
        if ((((duration > 0))
                    && !this.myParticles.isPlaying))
        {
            var mainModule = myParticles.main;
            mainModule.prewarm = false;
        }
        this.myParticles.Play();
        for (var i = 0; (i < this.mySprites.Length); i++)
        {
            this.mySprites[i].DOColor(Color.white, duration);
        }
        this.myHideObjectTrigger.originalColor = Color.white;
    }
}
