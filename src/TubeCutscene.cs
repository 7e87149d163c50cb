/*
 * Plays the tube cutscene: on enable it stops the music, starts the FMOD event and, after 10
 * seconds of game time, swaps scene1 for scene2. OnDisable stops and releases the event instance.
 * StopBubbles stops the sound early but leaves the release to OnDisable.
 */
using System.Collections;
using UnityEngine;
using FMOD.Studio;

public class TubeCutscene : MonoBehaviour
{
    [FMODUnity.EventRef]
    public string tubeCutsceneEvent;
    EventInstance cutsceneSoundInstance;

    public GameObject scene1;
    public GameObject scene2;

    public void OnEnable()
    {
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

        cutsceneSoundInstance = FMODUnity.RuntimeManager.CreateInstance(tubeCutsceneEvent);
        cutsceneSoundInstance.start();

        StartCoroutine("SceneChangeCoroutine");
    }

    IEnumerator SceneChangeCoroutine()
    {
        yield return gameTime.WaitForSeconds(10);
        scene1.gameObject.SetActive(false);
        scene2.gameObject.SetActive(true);
    }

    public void OnDisable()
    {
        cutsceneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        cutsceneSoundInstance.release();
    }

    public void StopBubbles()
    {
        cutsceneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
