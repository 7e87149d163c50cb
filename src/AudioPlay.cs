/*
 * Plays one FMOD event through AudioController, either automatically on enable (after an optional
 * delay, repeated with a pause between plays) or on demand via PlayAudio, which also runs on
 * disable when playOnDisable is set. Waits go through gameTime, scaled or time-independent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioPlay : MonoBehaviour
{
	[FMODUnity.EventRef]
	public string myEvent;

	public bool autoPlay = true;

	public bool onlyWhenRendered;

	public float volume = 1;
	public float pitch = 1;
	public float pitchRandomness;
	public float delay;

	public bool timeIndependent;

	public float loops;
	public float loopDelay;

	public bool playOnDisable;
	public bool useThisSetting;
	
	void OnEnable()
	{
		if(autoPlay) StartCoroutine("myAudioPlay");
	}

	void OnDisable()
	{
		if(playOnDisable)
		{
			PlayAudio();
		}
	}

	public void PlayAudio()
	{
		if(!onlyWhenRendered || GetComponent<Renderer>().isVisible)
		{
			if(myEvent != null)
			{
				if(useThisSetting)
				{
					AudioController.Play(myEvent, volume, pitch);
				}
				else
				{
					AudioController.Play(myEvent, 1, 1);
				}
			}
		}
	}

	private IEnumerator myAudioPlay()
	{
		if (!onlyWhenRendered || GetComponent<Renderer>().isVisible)
		{
			if (delay > 0) yield return StartCoroutine("WaitSeconds", delay);

			// i starts at -1, so loops counts repeats after the first play. loops 0 plays once,
			// and loops 2 plays three times (i = -1, 0, 1). Every play, the last included, is
			// followed by a loopDelay wait.
			for (int i = -1; i < loops; i++)
			{
				PlayAudio();
				yield return StartCoroutine("WaitSeconds", loopDelay);
			}
		}
	}

	public IEnumerator WaitSeconds(float time)
	{
		if(timeIndependent) yield return StartCoroutine(gameTime.IndependentWaitSeconds(time));
		else yield return gameTime.WaitForSeconds(time);
	}
}
