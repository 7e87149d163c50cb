/*
 * Plays a looping shard sound at Start. Once a second it sets the sound's "shardDistance"
 * parameter to the camera's distance divided by 80; for example, 40 units gives 0.5. StopLoopSound
 * fades the sound out, and OnDisable stops it and then releases the instance.
 * FlashbackRoomController reaches this object through its PseudoSingleton instance.
 */
using UnityEngine;
using System.Collections;

public class FlashbackShardAudio : PseudoSingleton<FlashbackShardAudio>
{
    FMOD.Studio.EventInstance loopSoundInstance;

    void Start()
    {
        loopSoundInstance = AudioController.Play(GlobalGameManager.instance.gameSounds.shardLightLoop);
        StartCoroutine("VolumeCheck");
    }

    IEnumerator VolumeCheck()
    {
        while (true)
        {
            yield return gameTime.WaitForSeconds(1f);
            loopSoundInstance.setParameterValue("shardDistance", Vector3.Distance(CameraSystem.instance.transform.position,
                transform.position) / 80.0f);
            Debug.Log(Vector3.Distance(CameraSystem.instance.transform.position,
                transform.position)/80.0f);
        }
    }

    public void StopLoopSound()
    {
        loopSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void OnDisable()
    {
        StopLoopSound();
        loopSoundInstance.release();
    }
}
