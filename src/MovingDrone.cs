/*
 * Controls a hovering drone that bobs while on screen, lifts any hookshot-climbing player parented
 * under it along with the bob, and runs a timed electric shock when PlayerDetected is called.
 * OnEnable creates the looping sound instance that OnBecameVisible starts, OnBecameInvisible stops
 * and OnDisable releases. The bob tween and MovementCoroutine run only between becoming visible
 * and invisible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MovingDrone : MonoBehaviour {

	public Transform colliderTransform;
	public Transform spriteParent;
	public float verticalMovementValue;
	public Tween verticalMovementTween;
	int i;
	BasicCharacterController playerController;
	public bool dontMoveVertically;
	public Sprite eletricSprite;
	public SpriteRenderer mySpriteRenderer;
	FMOD.Studio.EventInstance droneSoundInstance;

	public void OnEnable()
	{
		// A fresh instance is made on each enable and released in OnDisable, so the two calls stay
		// paired.
		droneSoundInstance = FMODUnity.RuntimeManager.CreateInstance(PseudoSingleton<GlobalGameManager>.instance.gameSounds.droneSound);
		if(amEletric()) {
			mySpriteRenderer.sprite = eletricSprite;
		}
	}

	public GameObject hitObjects;
	public GameObject hitParticles;
	/// <summary>
	/// The drone counts as electric only when hitParticles is assigned and the third child of its
	/// first child is active in the hierarchy.
	/// </summary>
	public bool amEletric() {
		if(hitParticles != null) {
			if(transform.GetChild(0) != null) {
				if(transform.GetChild(0).GetChild(2) != null) {
					if(transform.GetChild(0).GetChild(2).gameObject.activeInHierarchy) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public float originalPlayerHeight = 3f;
	public SpriteRenderer warningSprite;

	[FMODUnity.EventRef]
	public string electricDroneSound;
	[FMODUnity.EventRef]
	public string electricDroneWarningSound;

	public void OnBecameVisible()
	{
		droneSoundInstance.start();
		if(dontMoveVertically)
			return;
		StartCoroutine("MovementCoroutine");

		// Killing any old tween first keeps only one bob running. The value swings 0 to 0.5 over
		// 0.5 s, back and forth forever.
		if(verticalMovementTween != null)
			verticalMovementTween.Kill();

		verticalMovementValue = 0f;
		verticalMovementTween = DOTween.To(() => verticalMovementValue, x => verticalMovementValue = x, 0.5f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	IEnumerator MovementCoroutine() {

		while(true) {

			// The sprite offset moves between -3 and -2.5.
			spriteParent.localPosition = (-3f + verticalMovementValue) * Vector3.up;

			for(i = 0; i < colliderTransform.childCount; ++i) {
				playerController = colliderTransform.GetChild(i).GetComponent<BasicCharacterController>();
				if(playerController != null && playerController.hookshotClimbing) {
					if(!playerController.hookshotMovement || playerController.pullingEnemyWithHookshot) {
						// A riding player's height follows the drone, for example 3 + 0.25 = 3.25.
						// This is skipped during hookshot movement unless the player is pulling an
						// enemy.
						playerController.myPhysics.height = originalPlayerHeight + verticalMovementValue;
						playerController.myPhysics.SetSpritesAtHeight();
					}
				}
			}

			yield return null;
		}
	}

	public void OnBecameInvisible()
	{
		droneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		if(dontMoveVertically)
			return;
		StopCoroutine("MovementCoroutine");

		if(verticalMovementTween != null)
			verticalMovementTween.Kill();
	}

	public void OnDisable()
	{
		droneSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		droneSoundInstance.release();
		// Resets a shock cut off by disabling, so the hazard objects are hidden and PlayerDetected
		// can arm again.
		if(playerDetected) {
			hitParticles.gameObject.SetActive(false);
			hitObjects.gameObject.SetActive(false);
			playerDetected = false;
		}
	}

	bool playerDetected;
	public void PlayerDetected() {
		// Repeated detections during a cycle are ignored.
		if(playerDetected)
			return;

		playerDetected = true;
		StartCoroutine("Shock");
	}

	IEnumerator Shock() {
		// Timeline: a 0.3 s white warning, then 10 red yoyo steps of 0.2 s (2 s), then the hazard
		// stays on for 1.25 s. The drone re-arms after 3.55 s.
		AudioController.Play(electricDroneWarningSound);
		warningSprite.color = Color.white;
		yield return gameTime.WaitForSeconds(.3f);
		warningSprite.DOColor(Color.red, .2f).SetLoops(10, LoopType.Yoyo);
		yield return gameTime.WaitForSeconds(2f);
		hitParticles.gameObject.SetActive(true);
		hitObjects.gameObject.SetActive(true);
		AudioController.Play(electricDroneSound);
		yield return gameTime.WaitForSeconds(1.25f);
		hitParticles.gameObject.SetActive(false);
		hitObjects.gameObject.SetActive(false);
		playerDetected = false;
	}
}
