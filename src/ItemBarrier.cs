/*
 * A barrier that guards a unique item and is stored as destroyed through UniqueCollectable
 * registration under the "BARRIER" data name. If it is already registered, OnEnable re-enables the
 * item and target colliders and destroys the barrier. Otherwise Start disables those colliders and
 * waits for a trigger: the room puzzle delegate, all listed enemies dead (polled every second),
 * enough energized platforms, or one of the direct trigger methods. DestroyBarrier detaches
 * everything on the platform, can pan a paused camera to the break animation, registers the
 * barrier, re-enables the colliders and deactivates the barrier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ItemBarrier : UniqueCollectable {

	public UniqueCollectable myItem;
	public SortingObject[] mySortingObjects;
	public BoxCollider2D myTargetActivationCollider;
	public bool barrierDestroyed;
	public GameObject barrierDestroyAnimation;
    /// <summary>
    /// Static reference that each enabling barrier overwrites, including one that is about to
    /// destroy itself below.
    /// </summary>
    public static ItemBarrier instance;
    public BoxCollider2D myPlatformCollider;
    public bool dontPlayCutscene;

    public void OnEnable() {

        instance = this;

        if (ObjectRegistred()) {

            if (myItem != null && myItem.myCollider != null) {
				myItem.myCollider.enabled = true;
			}

			if (myTargetActivationCollider != null) {
				myTargetActivationCollider.enabled = true;
			}

			Destroy(gameObject);
			return;

		}

        StartCoroutine("DelayedOnEnable");
	}

    IEnumerator DelayedOnEnable() {
        yield return new WaitForSeconds(0.1f);

        // The platform collider stays off while each sorting object rechecks its ground, and the
        // item is raised 0.05 units in y before the collider comes back on.
        myPlatformCollider.enabled = false;

        foreach (SortingObject mySortingObject in mySortingObjects) {
            mySortingObject.CheckCurrentGround(true, true);
            mySortingObject.SetSpritesAtHeight();
        }

        if (myItem != null) {
            myItem.transform.position += Vector3.up * .05f;
        }

        myPlatformCollider.enabled = true;

        yield return new WaitForSeconds(0.5f);

        //This is to prevent it from dropping the items when !=null, not bulletproof because it assumes the player fell on the platform
        myPlatformCollider.GetComponent<ElevatedGround>().ignoreWhenCheckingGround = false;
    }

    public List <EnemyController> myEnemyList = new List<EnemyController>();

	public void Start(){

		if (ObjectRegistred()) {
			return;
		}

		// reactToRoomPuzzle defaults to true, so enemy polling runs only when it is false and the
		// list is non-empty.
		if (reactToRoomPuzzle) {
			if (PseudoSingleton<RoomPuzzleController>.instance != null) {
                // Without a RoomPuzzleController nothing is subscribed, and the barrier waits for
                // the direct trigger methods.
                PseudoSingleton<RoomPuzzleController>.instance.puzzleSolvedDelegate += DestroyBarrier;
			}
		} else {
			if (myEnemyList.Count > 0) {
				StartCoroutine("CheckBarrierDestroyed");
			}
		}

		if (myItem != null && myItem.myCollider != null) {
			myItem.myCollider.enabled = false;
		}

		if (myTargetActivationCollider != null) {
			myTargetActivationCollider.enabled = false;
		}

	}

	public override void GetDataName(){
		dataName = "BARRIER";
        base.GetDataName();
	}

	IEnumerator CheckBarrierDestroyed(){

		while (true) {
			
			yield return new WaitForSeconds (1f);

			bool enemiesDead = true;

			foreach (EnemyController myEnemy in myEnemyList) {
				// An enemy counts as alive if it is not dead or is still active, so it must be
				// both dead and inactive to count.
				if (myEnemy.dead == false || myEnemy.gameObject.activeInHierarchy) {
					enemiesDead = false;
				}
			}

			if (enemiesDead) {
				DestroyBarrier ();
				break;
			}
		}
	}

    public void PlatformEnergized() {

        currentBalls++;

        // Triggers only when the count exactly reaches the requirement: with 2 required, the
        // second energize reaches 2 and destroys the barrier, and a third (3) does not fire again.
        if (currentBalls == numberOfEnergyziedPlatformsRequired) {
            DestroyBarrier();
        }

    }

    public void PlatformDenergized() {

        currentBalls--;

        // De-energizing never takes the count below 0, so extra calls can't push the requirement
        // further away.
        if (currentBalls < 0) {
            currentBalls = 0;
        }

    }

    int currentBalls = 0;

	public void IndependentBulbLit(){
		DestroyBarrier ();
	}

	public void BlockButtonActivated(){
		DestroyBarrier ();
	}

    public void RollingBallRecieved() {
        DestroyBarrier();
    }

    public void EveryBulbLit() {
        DestroyBarrier();
    }

    public void DestroyBarrier(){
		// Stops the enemy poll and DelayedOnEnable so neither runs on, and a repeated call
		// restarts the destruction sequence from its start.
		StopAllCoroutines ();
		StartCoroutine ("DestroyBarrierCoroutine");
	}

    public IEnumerator DestroyBarrierCoroutine() {

        // Detaches children one at a time from index 0 until the platform collider's transform has
        // none left.
        while (myPlatformCollider.transform.childCount > 0) {
            myPlatformCollider.transform.GetChild(0).parent = null;
        }

        myPlatformCollider.enabled = false;

        yield return gameTime.IndependentWaitSeconds(0.5f);

        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        if (!dontPlayCutscene) {

            gameTime.pauseGame();

            // Aims the camera 15 units back along z from the first sorting object's sprite, so
            // mySortingObjects needs at least one entry.
            Vector3 newPosition = mySortingObjects[0].objectSprite.transform.position + Vector3.forward * -15f;
            newPosition = PseudoSingleton<CameraSystem>.instance.ClampPosition(newPosition);
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(newPosition, 0.5f, false).SetEase(Ease.InOutSine).SetUpdate(true);
        }

        yield return gameTime.IndependentWaitSeconds(0.5f);

        barrierDestroyAnimation.gameObject.SetActive(true);

        yield return gameTime.IndependentWaitSeconds(1.0f);

        if (!dontPlayCutscene) {
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalCameraPosition, 0.5f, false).SetEase(Ease.InOutSine).SetUpdate(true);
            gameTime.unpauseGame();
        }

        // Once registered, later loads take the early branch in OnEnable and destroy the barrier
        // straight away.
        RegisterObject();

        if (myItem != null && myItem.myCollider != null) {
            myItem.myCollider.enabled = true;
        }

        if (myTargetActivationCollider != null) {
            myTargetActivationCollider.enabled = true;
        }

        gameObject.SetActive(false);

    }

    public bool reactToRoomPuzzle = true;

    public int numberOfEnergyziedPlatformsRequired = 1;

}
