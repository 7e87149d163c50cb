/*
 * Loops a dog-cry sound while the dog in myCage is still caged. The sound starts when the renderer
 * becomes visible and stops when it becomes invisible. Start polls every 0.5 seconds: once the dog
 * is freed it stops the sound and deactivates the object. While enemiesActivatingMusic is not
 * empty, it mutes the sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class DogCryTrigger : MonoBehaviour
{
	FMOD.Studio.EventInstance burningSoundInstance;
	public DogRescue myCage;
	IEnumerator Start ()
	{
		while (true)
		{
			yield return gameTime.WaitForSeconds(0.5f);
			
			if (!DogStillInJail())
			{
				burningSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				burningSoundInstance.release();
				// Deactivating the object also ends this coroutine, so the polling stops here.
				gameObject.SetActive(false);
			}
			
			if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
			{
				burningSoundInstance.setVolume(0f);
			}
			else
			{
				burningSoundInstance.setVolume(1.5f);
			}
		}
	}
	
	public void OnBecameVisible ()
	{
		if (DogStillInJail())
		{
			// Any earlier instance is stopped and released before a new one is created, so
			// repeated visibility events keep only one loop playing.
			burningSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			burningSoundInstance.release();
			burningSoundInstance = AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogCryLoop,1.5f,1f);
			burningSoundInstance.start();
		}
	}
	
	public void OnBecameInvisible ()
	{
		if (DogStillInJail())
		{
			burningSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			burningSoundInstance.release();
		}
	}
	
	public bool DogStillInJail ()
	{
		// The dog counts as free if the cage is open or the save data marks it rescued. playerDogs
		// is indexed directly by myCage.dogID.
		if (myCage.jailOpen || PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs[myCage.dogID].rescued)
		{
			return false;
		}
		return true;
	}
}
