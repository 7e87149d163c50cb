/*
 * Plays an FMOD cutscene event for as long as the object is enabled. OnEnable creates and starts a
 * new instance, and OnDisable stops it with a fade-out and releases it. StopRain stops the
 * ambiance and the music.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class CraterCutsceneAudio : MonoBehaviour {
		[EventRef]
		public string craterCutsceneEvent;
		private EventInstance cutsceneSoundInstance;
		// Use this for initialization
		public void OnEnable () {
				cutsceneSoundInstance = RuntimeManager.CreateInstance (craterCutsceneEvent);
				cutsceneSoundInstance.start ();
		}

		public void OnDisable() {
				cutsceneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				cutsceneSoundInstance.release();
		}

		public void StopRain() {
				FmodMusicController.instance.StopAmbiance (true);
				FmodMusicController.instance.StopMusic (true);
		}

}
