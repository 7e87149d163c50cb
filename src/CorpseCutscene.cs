/*
 * Plays the cutscene's main sound and a footstep sound while the object is enabled. FirstBoot and
 * SecondBoot set the footstep event's boot parameter to 1 and 2. Enabling also stops the current
 * music and removes the CraterTowerPinIconActivated flag from the player data.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class CorpseCutscene : MonoBehaviour
{
    [EventRef]
    public string corpseCutsceneEvent;
    [EventRef]
    public string corpseCutsceneFootstepEvent;
    EventInstance cutsceneSoundInstance;
    EventInstance footstepSoundInstance;

    public void OnEnable()
    {
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        // New instances are created on every enable, matching the stop and release in OnDisable.
        cutsceneSoundInstance = RuntimeManager.CreateInstance(corpseCutsceneEvent);
        footstepSoundInstance = RuntimeManager.CreateInstance(corpseCutsceneFootstepEvent);
        cutsceneSoundInstance.start();
        footstepSoundInstance.start();
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("CraterTowerPinIconActivated");
    }

    public void FirstBoot()
    {
        footstepSoundInstance.setParameterValue("boot", 1);
    }

    public void SecondBoot()
    {
        footstepSoundInstance.setParameterValue("boot", 2);
    }

    public void OnDisable()
    {
        // Each instance is stopped with fade-out before release, so the sounds end smoothly and
        // FMOD can then free them.
        cutsceneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        cutsceneSoundInstance.release();
        footstepSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        footstepSoundInstance.release();
    }
}
