/*
 * Plays the liquid sound only while the renderer is visible.
 */
using UnityEngine;

public class LabTubeLiquid : MonoBehaviour {

    public FMOD.Studio.EventInstance soundInstance;
    [FMODUnity.EventRef]
    public string liquidSound;
    private void OnBecameVisible()
    {
        soundInstance = FMODUnity.RuntimeManager.CreateInstance(liquidSound);
        soundInstance.start();
        // Release lets FMOD free the instance once it stops, so stopping it on becoming invisible
        // also frees it.
        soundInstance.release();
    }

    void OnBecameInvisible()
    {
        soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
