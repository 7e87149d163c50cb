using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;
using FMOD.Studio;

/// <summary>
/// Boss attack: one warning line aimed through the nearest player at a random angle, followed by a
/// sickle swept 60 local units along it.
/// </summary>
public class SickleController : MonoBehaviour
{
	public Transform warning;
	public Transform sickle;
	public Transform warningCenter;

	public float warningMultiplier = 1;
	public float swordMultiplier = 1;

	[EventRef]
	public string swordSpinSound;

	[EventRef]
	public string swordThrowWindupSound;

	[EventRef]
	public string swordThrowSound;
	EventInstance swordSpinSoundInstance;
	
	public bool finalBossVersion = false;

	public void OnEnable()
	{
		StartCoroutine("SickleCoroutine");
	}

	public void OnDisable()
	{
		swordSpinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		swordSpinSoundInstance.release();
	}

	IEnumerator SickleCoroutine()
	{
		int consecutiveThrows = 0;

		// The bound is re-rolled on every check, so the number of throws varies from 1 to 3. The
		// final boss adds 2 per throw, so it makes a single pass.
		while(consecutiveThrows < Random.Range(1f, 3f))
		{
			warning.transform.eulerAngles = Vector3.forward * Random.Range(0, 360);
			warning.transform.position = Helpers.instance.GetNearestPlayer(transform.position).transform.position;
			
			Vector3 fromPosition = Vector3.zero;
			// Local positions ±30 along the rotated warning give the world start and end of the
			// sweep.
			warningCenter.transform.localPosition = new Vector3(-30, 0.619f, 0);
			fromPosition = warningCenter.transform.position;

			Vector3 toPosition = Vector3.zero;
			warningCenter.transform.localPosition = new Vector3(30, 0.619f, 0);
			toPosition = warningCenter.transform.position;

			// Toggling off and on restarts the warning's OnEnable animation even if it is already
			// active.
			warning.gameObject.SetActive(false);
			warning.gameObject.SetActive(true);

			AudioController.Play(swordThrowWindupSound, 1, 1);

			yield return gameTime.WaitForSeconds(0.35f * warningMultiplier);

			if(Helpers.instance.GetPlayerData().combatAssist)
			{
				yield return gameTime.WaitForSeconds(0.25f);
			}

			sickle.transform.position = fromPosition;
			sickle.gameObject.SetActive(true);

			AudioController.Play(swordThrowSound, 1, 1);
			
			swordSpinSoundInstance = AudioController.Play(swordSpinSound, 1, 1);
			sickle.DOMove(toPosition, 1.3f * swordMultiplier).SetEase(Ease.Linear);
			
			// 0.25 s longer than the tween, so the sickle finishes its path before it is hidden.
			yield return gameTime.WaitForSeconds(1.55f * swordMultiplier);

			sickle.gameObject.SetActive(false);
			
			swordSpinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			
			consecutiveThrows++;
			
			if(finalBossVersion)
			{
				consecutiveThrows++;
			}
		}

		gameObject.SetActive(false);
	}
}
