/*
 * While enabled, stops the music, sets the ambiance event's "alarm" parameter to 0 and plays its
 * own FMOD event; disabling stops that event with fade-out and releases it, so each enable must
 * come before the matching disable.
 */
using FMODUnity;
using UnityEngine;

public class ElevatorCutscene : MonoBehaviour
    {

    [EventRef]
    public string elevatorCutsceneEvent;
        FMOD.Studio.EventInstance cutsceneSoundInstance;

        public void OnEnable()
        {
            
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
         PseudoSingleton<FmodMusicController>.instance.currentAmbianceEvent.setParameterValue("alarm", 0);
        cutsceneSoundInstance = RuntimeManager.CreateInstance(elevatorCutsceneEvent);
        cutsceneSoundInstance.start();
        }


    public void OnDisable()
        {
        cutsceneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        cutsceneSoundInstance.release();
        }
}
