/*
 * Wraps FMOD Studio playback in static helpers backed by one scene instance. One-shot events are
 * fire-and-forget, snapshots stay with the caller, and the bus at bus:/Pausable lets every event
 * routed through it be paused, resumed or stopped together. OnEnable also builds ten AudioSource
 * channels by cloning the first child.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class AudioController : PseudoSingleton<AudioController>
{
	/// <summary>
	/// Static, so each enable of any instance replaces the array.
	/// </summary>
	public static AudioSource[] channels;

	private int i;

	[HideInInspector]
	private GameObject instantiatedChannel;

	public bool fmodDebug;

	private FMOD.Studio.Bus pausableSoundsBus;

	private void OnEnable()
	{
		pausableSoundsBus = RuntimeManager.GetBus("bus:/Pausable");
		int channelCount = 10;
		channels = new AudioSource[channelCount];
		// Clones child 0 nine times so that, starting from one child, there are ten; the next loop
		// names and collects children 0 to 9.
		for (i = 0; i < channelCount - 1; i++)
		{
			instantiatedChannel = Object.Instantiate(base.transform.GetChild(0).gameObject, base.transform.position, Quaternion.Euler(Vector3.zero));
			instantiatedChannel.transform.parent = base.transform;
		}
		for (i = 0; i < channelCount; i++)
		{
			base.transform.GetChild(i).name = "CHANNEL_" + i;
			channels[i] = base.transform.GetChild(i).GetComponent<AudioSource>();
		}
	}

	public static EventInstance Play(string eventName, float volume = 1f, float pitch = 1f)
	{
		EventInstance eventInstance;
		// Names under six characters are rejected and an unstarted, already released placeholder
		// handle is returned.
		if (eventName.Length < 6)
		{
			eventInstance = RuntimeManager.CreateInstance("event:/empty");
			eventInstance.release();
			Debug.LogWarning("[FE] Fmod event too short");
			return eventInstance;
		}
		eventInstance = RuntimeManager.CreateInstance(eventName);
		eventInstance.setVolume(volume);
		eventInstance.setPitch(pitch);
		eventInstance.start();
		// Releasing right after start lets FMOD free the instance once it finishes; the returned
		// handle may stop being valid at that point.
		eventInstance.release();
		return eventInstance;
	}

	public static EventInstance PlaySnapshot(string snapshot)
	{
		// Not released here: the caller owns the snapshot and must stop and release it.
		EventInstance result = RuntimeManager.CreateInstance(snapshot);
		result.start();
		return result;
	}

	public static void PausePausableSounds()
	{
		PseudoSingleton<AudioController>.instance.pausableSoundsBus.setPaused(true);
	}

	public static void UnpausePausableSounds()
	{
		PseudoSingleton<AudioController>.instance.pausableSoundsBus.setPaused(false);
	}

	public static void StopPausableSounds()
	{
		PseudoSingleton<AudioController>.instance.pausableSoundsBus.stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
	}

	public static void Stop(string clip)
	{
		RuntimeManager.GetEventDescription(clip).releaseAllInstances();
	}

	public static void PlayDebugSound()
	{
		if (PseudoSingleton<AudioController>.instance.fmodDebug)
		{
			Play("event:/debugAirHorn");
		}
	}
}
