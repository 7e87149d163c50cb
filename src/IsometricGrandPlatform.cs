/*
 * Switches a platform between a raised state and a lowered state. In the raised state its box
 * colliders and elevated grounds are active and the grand objects show. In the lowered state those
 * are off and the lower objects show. OnEnable waits 0.03 s and then applies the starting state
 * instantly; with a positive interval, a loop then flips the state through EyeButtonHit.
 * Non-instant moves replay the child TweenScale shadows in reverse, and a non-instant raise also
 * pushes low objects that are parented under the colliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

public partial class IsometricGrandPlatform : MonoBehaviour {

    public SortingGroup mySortingGroup;
    public BoxCollider2D[] myBoxColliders;
    public ElevatedGround[] myElevatedGrounds;
    public SpriteAnimator mySpriteAnimator;
    Tween sizeTween;
    public bool startGrand;
    /// <summary>
    /// Current state, written only by MovePlatformUp and MovePlatformDown; EyeButtonHit reads it to
    /// pick the opposite move.
    /// </summary>
    bool isGrand;
    public GameObject grandObjects;
    public GameObject lowerObjects;

    /// <summary>
    /// Seconds between automatic toggles; 0 or below means no cycle is started.
    /// </summary>
    public float interval;

    /// <summary>
    /// Dash strength passed to character controllers that stand on the platform when it rises.
    /// </summary>
    public float impulseStrength = 30f;

    public void OnEnable(){
        StartCoroutine("DelayedOnEnable");
    }

    IEnumerator DelayedOnEnable() {
        yield return gameTime.WaitForSeconds(0.03f);

        // Both branches are instant, so enabling sets the state without shadow tweens, sounds or
        // pushes.
        if (startGrand) {
            MovePlatformUp(true);
        } else {
            MovePlatformDown(true, true);
        }

        if (interval > 0) {
            StartCoroutine("PlatformCycle");
        }
        yield break;
    }

    IEnumerator PlatformCycle() {
        while (true) {
            // The first toggle comes one full interval after enabling; Unity halts this loop when
            // the object is disabled, and the next OnEnable starts a fresh one.
            yield return gameTime.WaitForSeconds(interval);
            EyeButtonHit();
        }
    }

    public void EyeButtonHit() {

        if (isGrand) {

            // Within the first 3 s after scene load, unless the player has interacted, the toggle
            // is instant and silent; after that it animates.
            if (gameTime.timeSinceSceneLoad > 3f || LevelController.playerInteractedWithScene) {
                // The sound plays only while the platform's sprite renderer is seen by some
                // camera, but the move happens either way.
                if (mySpriteAnimator.mySpriteRenderer.isVisible) {
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformLowering);
                }
                MovePlatformDown(false, true);
            } else {
                MovePlatformDown(true, true);
            }

        } else {

            //When this activates on load, it makes a bunch of sounds
            if (gameTime.timeSinceSceneLoad > 3f || LevelController.playerInteractedWithScene) {
                if (mySpriteAnimator.mySpriteRenderer.isVisible) {
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising);
                }
                MovePlatformUp(false);
            } else {
                MovePlatformUp(true);
            }

        }

    }

    /// <summary>
    /// For each direct child with a TweenScale: kills its DOTween tweens, stops the component's
    /// coroutines, sets the given duration and plays the tween in reverse. FixTweens then restores
    /// the defaults.
    /// </summary>
    public void TweenShadows(float duration = 0.3f) {
        for (int i = 0; i < transform.childCount; i++) {
            if (transform.GetChild(i).GetComponent<TweenScale>() != null) {
                transform.GetChild(i).DOKill(false);
                transform.GetChild(i).GetComponent<TweenScale>().StopAllCoroutines();
                transform.GetChild(i).GetComponent<TweenScale>().duration = duration;
                transform.GetChild(i).GetComponent<TweenScale>().PlayReverseTween();
            }
        }
        StartCoroutine("FixTweens");
    }

	/// <summary>
	/// Waits a fixed 0.3 s whatever duration TweenShadows used, then sets duration 0.3 and
	/// backwards false on each child TweenScale so later plays use those values.
	/// </summary>
	public IEnumerator FixTweens(){
		yield return gameTime.WaitForSeconds(0.3f);
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild(i).GetComponent<TweenScale>() != null) {
				transform.GetChild(i).GetComponent<TweenScale>().duration = 0.3f;
				transform.GetChild(i).GetComponent<TweenScale>().backwards = false;
			}
		}
	}

	/// <summary>
	/// Raises the platform: its colliders and grounds block again, the raised objects show and
	/// whatever stands on it is pushed off. instant only snaps to the raised state, as on load.
	/// </summary>
	public void MovePlatformUp(bool instant = false) {
		isGrand = true;
		SetColliders(true);
		if (lowerObjects != null) {
			lowerObjects.gameObject.SetActive(false);
		}
		EnableGrandObjects();
		// Shadows and pushes happen only on an animated raise, so the instant raise on enable
		// never shoves anything.
		if (!instant) {
			TweenShadows();
			StartCoroutine(ImpulsionateObjectsCoroutine());
		}
	}

	/// <summary>
	/// Lowers the platform so it can be walked over; instant skips the shadow tween. With
	/// hideGrandObjects the raised objects are switched off.
	/// </summary>
	public void MovePlatformDown(bool instant = false, bool hideGrandObjects = true) {
		isGrand = false;
		SetColliders(false);
		// Only the grand objects depend on hideGrandObjects; every call in this class passes true.
		if (hideGrandObjects && grandObjects != null) {
			grandObjects.gameObject.SetActive(false);
		}
		EnableLowerObjects();
		if (!instant) {
			TweenShadows();
		}
	}

	/// <summary>
	/// Colliders are only toggled on or off, but each ElevatedGround has its whole GameObject
	/// activated or deactivated.
	/// </summary>
	void SetColliders(bool status) {
		foreach (BoxCollider2D myBoxCollider in myBoxColliders) {
			myBoxCollider.enabled = status;
		}
		foreach (ElevatedGround myElevatedGround in myElevatedGrounds) {
			myElevatedGround.gameObject.SetActive(status);
		}
	}

	public void EnableLowerObjects() {
		if (lowerObjects != null) {
			lowerObjects.gameObject.SetActive(true);
		}
	}

	public void EnableGrandObjects() {
		if (grandObjects != null) {
			grandObjects.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Scans the transforms parented under each box collider and pushes objects lower than height
	/// 2. Character controllers stop attacking and dash at impulseStrength; rolling balls get a
	/// heightDelta of 30; other TopdownPhysics objects get 15. A collider with no children gets up
	/// to two frames, rechecked in between, before its scan.
	/// </summary>
	public IEnumerator ImpulsionateObjectsCoroutine() {
        foreach (BoxCollider2D myBoxCollider in myBoxColliders) {

            if (myBoxCollider.transform.childCount == 0) {
                yield return null;
            }

            if (myBoxCollider.transform.childCount == 0) {
                yield return null;
            }

            for (int i = 0; i < myBoxCollider.transform.childCount; i++) {

                // Objects at height 2 or above, or without a SortingObject, are left alone.
                if (myBoxCollider.transform.GetChild(i).GetComponent<SortingObject>() != null && myBoxCollider.transform.GetChild(i).GetComponent<SortingObject>().height < 2f) {

                    if (myBoxCollider.transform.GetChild(i).GetComponent<BasicCharacterController>() != null) {
                        myBoxCollider.transform.GetChild(i).GetComponent<BasicCharacterController>().attacking = false;
                        myBoxCollider.transform.GetChild(i).GetComponent<BasicCharacterController>().Dash(impulseStrength);
                    } else if (myBoxCollider.transform.GetChild(i).GetComponent<RollingBall>()) {
                        myBoxCollider.transform.GetChild(i).GetComponent<TopdownPhysics>().heightDelta = 30f;
                    } else if (myBoxCollider.transform.GetChild(i).GetComponent<TopdownPhysics>()) {
                        myBoxCollider.transform.GetChild(i).GetComponent<TopdownPhysics>().heightDelta = 15f;
                    }
                }
            }
        }
    }

}
