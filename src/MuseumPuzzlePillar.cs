/*
 * Runs a one-time puzzle pillar cutscene, saved under dataName. Start mirrors the speech balloon
 * in flipped rooms. If dataName is already stored, Start restores the solved state: wires on,
 * energy ball shown, trigger off. Interaction hides the balloon and runs PillarCutscene only while
 * the pillar is unsolved. The cutscene lights the wires and pans to cameraTarget to grow the ball
 * and its laser. It then pans to cameraTarget2 to light the receiving pillar and returns the
 * camera to where it started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MuseumPuzzlePillar : BasicNPC
{
	
	public Transform cameraTarget;
	public Transform cameraTarget2;
	public GameObject wiresAnimation;
	public Transform energyBall;
	public Transform energyLaser;
	/// <summary>
	/// Player data string that marks this pillar as solved; each pillar needs its own value.
	/// </summary>
	public string dataName;
	public Transform recievingPillarLaser;

	[FMODUnity.EventRef] public string doorLitSound;
	[FMODUnity.EventRef] public string ballAppearSound;
	[FMODUnity.EventRef] public string ballLaser1Sound;
	[FMODUnity.EventRef] public string ballLaser2Sound;
	[FMODUnity.EventRef] public string ballLaserHitSound;
	public GameObject trigger;
	
	public void Start()
	{
		// A flipped room mirrors the balloon's parent on x.
		if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
			balloonPosition.transform.parent.localScale = new Vector3(-1, 1, 1);

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(dataName))
		{
			wiresAnimation.gameObject.SetActive(true);
			trigger.gameObject.SetActive(false);
			energyBall.gameObject.SetActive(true);
		}
	}
	
	public override void Interaction()
	{
		myBalloon.gameObject.SetActive(false);
		
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(dataName))
		{
			StartCoroutine("PillarCutscene");
		}
	}

	private IEnumerator PillarCutscene()
	{
		PlayerInfo.cutscene = true;

		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		
		AudioController.Play(doorLitSound, 1, 1.075f);
		
		wiresAnimation.gameObject.SetActive(true);
		
		yield return gameTime.WaitForSeconds(2f);
		
		// The flag is only recorded after the two-second wire delay.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(dataName);

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		Vector3 originalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
		// Subtracting forward * 15 gives the same 15-unit pull-back on z as the entrance
		// tutorials; SetUpdate(true) makes DOTween ignore Time.timeScale.
		Vector3 target = cameraTarget.position - Vector3.forward * 15;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(target, 0.5f).SetEase(Ease.OutSine).SetUpdate(true);
        
		yield return gameTime.WaitForSeconds(0.5f);
		
		AudioController.Play(ballAppearSound);
		energyBall.transform.localScale = Vector3.zero;
		// TweenScale is turned off so it does not fight the grow from zero; it is turned back on
		// after 0.5 s, once the 0.4 s DOScale is done.
		energyBall.GetComponent<TweenScale>().enabled = false;
		
		energyBall.gameObject.SetActive(true);
		energyBall.transform.DOScale(1,0.4f).SetEase(Ease.OutBack);

		yield return gameTime.WaitForSeconds(0.5f);
		
		energyBall.GetComponent<TweenScale>().enabled = true;
		
		yield return gameTime.WaitForSeconds(0.5f);
		
		// The laser starts flat on y and stretches to full length over 0.6 s.
		energyLaser.transform.localScale = new Vector3(1, 0.0f, 1);
		energyLaser.gameObject.SetActive(true);
		
		AudioController.Play(ballLaser1Sound);
		energyLaser.DOScaleY(1, 0.6f).SetEase(Ease.InSine);

		yield return gameTime.WaitForSeconds(0.8f);
		
		target = cameraTarget2.position - Vector3.forward * 15;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(target, 1.75f).SetEase(Ease.InOutSine).SetUpdate(true);

		yield return gameTime.WaitForSeconds(2f);
		
		AudioController.Play(ballLaser2Sound);
		
		recievingPillarLaser.gameObject.SetActive(true);
		
		yield return gameTime.WaitForSeconds(0.3f);
		
		AudioController.Play(ballLaserHitSound);
		AudioController.Play(doorLitSound);
		
		yield return gameTime.WaitForSeconds(2.7f);
		
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalPos, 1.75f).SetEase(Ease.InOutSine).SetUpdate(true);

		yield return gameTime.WaitForSeconds(2f);
		
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound);
		
		EndInteraction();
		OnDisable();
		
		PlayerInfo.cutscene = false;
		
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		
		// Turning the trigger off matches the solved state that Start sets up on later loads.
		trigger.gameObject.SetActive(false);
	}
}
