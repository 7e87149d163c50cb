/*
 * Plays a logo sound through one FMOD event instance: Start creates it from the event path,
 * WooshSound starts it, and the other two methods set named parameters on it.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class DravaVexLogo : MonoBehaviour
{
    [FMODUnity.EventRef]
    public string logoSoundName = "";
    private FMOD.Studio.EventInstance logoSoundEvent;

    public void Start()
    {
        RuntimeManager.GetEventDescription(logoSoundName).createInstance(out logoSoundEvent);
    }

    public void WooshSound()
    {
        logoSoundEvent.start();
        // Release right after start lets FMOD free the instance once playback stops, while later
        // parameter calls still reach it during playback.
        logoSoundEvent.release();
    }

    public void JingleSound()
    {
        logoSoundEvent.setParameterValue("theme", 1);
    }

    public void BlinkSound()
    {
        logoSoundEvent.setParameterValue("blink", 1);
    }
}
