/*
 * Bulbs toggle on hits from the enemy hit box. Bulbs that are not independent join a shared static
 * list. When every bulb in that list is active, the room puzzle controller (if solveRoomPuzzle is
 * set) and the message receivers are told "EveryBulbLit". Independent bulbs instead send
 * "IndependentBulbLit" to their receivers on every check. A static hit time makes hits on any bulb
 * within 0.1 seconds of an accepted hit ignored. With saveStatus, a registered bulb lights itself
 * shortly after Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BulbButton : UniqueCollectable{
	public bool active;
	public SpriteAnimator mySpriteAnimator;
	public GameObject[] messageRecievers;
	public EnemyHitBox myEnemyHitBox;
	public Atributes myAtributes;
	public bool canBeTurnedOff;
	/// <summary>
	/// Shared by all bulbs: only non-independent bulbs are added on enable, and each removes itself
	/// on disable.
	/// </summary>
	public static List<BulbButton> bulbList = new List<BulbButton>();

	/// <summary>
	/// Static counter reset to 0 whenever any bulb is enabled; each accepted hit stores its value
	/// in myOrderIndex and then increments it.
	/// </summary>
	public static int orderIndex;
	public int myOrderIndex;
	public int targetOrderedIndex;
	[FMODUnity.EventRef]public string hitSoundEffect;
	public bool saveStatus;
	public bool solveRoomPuzzle;
	public bool independentButton;
    /// <summary>
    /// Shared by every bulb, so an accepted hit on one bulb blocks hits on all bulbs for the next
    /// 0.1 seconds.
    /// </summary>
    public static float lastButtonHitTime = 0;
	public CallSpotlight mySpotlightCaller;
	// Use this for initialization
	public void OnEnable(){
		orderIndex = 0;
		myEnemyHitBox.transform.GetComponent<Atributes> ().immuneToDog = true;
		myEnemyHitBox.hitDelegate += GotHitBy;
		if (!independentButton) {
			bulbList.Add (this);
		}
		if(!LevelController.instance.autoAimTargets.Contains(GetComponent<TopdownPhysics>()) ){
			LevelController.instance.autoAimTargets.Add(GetComponent<TopdownPhysics> ());
		}
	}

	IEnumerator Start(){
		// Ground and saved-state checks run only after this 0.1 second game-time delay.
		yield return gameTime.WaitForSeconds (0.1f);
		GetComponent<SortingObject> ().CheckCurrentGround (true, true, false, false, false);
		GetComponent<SortingObject> ().SetSpritesAtHeight ();

		if (saveStatus) {
			if (ObjectRegistred ()) {
				TurnOnBulb ();
				CheckAllBulbsActivation ();
			}
		}
	}

	public void OnDisable(){
		myEnemyHitBox.hitDelegate -= GotHitBy;
		bulbList.Remove (this);
		if (LevelController.instance != null) {
			LevelController.instance.autoAimTargets.Remove (GetComponent<TopdownPhysics> ());
		}
	}

	public void GotHitBy(Atributes hitObject){
        // Example: after a hit accepted at 5.00, a hit at 5.05 returns here with no effect.
        if (Time.time < lastButtonHitTime + 0.1f) return;

        // A lit bulb that cannot be turned off only plays a hit sound and does not refresh
        // lastButtonHitTime.
        if (active && !canBeTurnedOff) {
			AudioController.Play (GlobalGameManager.instance.gameSounds.enemyHitByBullet, 0.8f, 1f);
			return;
		}

        lastButtonHitTime = Time.time;
        Debug.Log("Interaction = tru");
		LevelController.playerInteractedWithScene = true;

		myOrderIndex = orderIndex;
		orderIndex ++;

		// Pitch uses the already incremented counter: the first hit after a reset gives 0.95, the
		// second 1.0.
		AudioController.Play (hitSoundEffect, 1f, 0.9f + (0.05f * orderIndex));
		active = !active;
		// active has already been flipped, so the check sees the new state before the animation
		// changes.
		CheckAllBulbsActivation ();
		mySpriteAnimator.StopAllAnimations ();
		if (active) {
			TurnOnBulb ();
		} else {
			TurnOffBulb ();
		}
	}

	public void CheckAllBulbsActivation(){
		if (saveStatus) {
			RegisterObject ();
		}
		if (independentButton) {
			Debug.Log ("Bulb is active!!");
			foreach (GameObject targetObject in messageRecievers) {
				if (targetObject != null) {
					Debug.Log ("Sending message!!");
					targetObject.SendMessage (methodName: "IndependentBulbLit", options: SendMessageOptions.DontRequireReceiver);
				}
			}

			return;
		}


		bool allBulbsLit = true;
		// With an empty list allBulbsLit stays true, so the lit messages are still sent.
		foreach (BulbButton targetBulb in bulbList) {
			if (!targetBulb.active) {
				allBulbsLit = false;
			}
		}
		if (allBulbsLit) {
			if (saveStatus) {
				RegisterObject ();
			}
			if (RoomPuzzleController.instance != null && solveRoomPuzzle) {
				RoomPuzzleController.instance.EveryBulbLit ();
			}
			foreach (GameObject targetObject in messageRecievers) {
				if (targetObject != null) {
					targetObject.SendMessage (methodName:"EveryBulbLit", options: SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public void TurnOffBulb(){
		Debug.Log ("Bulb Off...!");

		active = false;
		mySpotlightCaller.enabled = false;
		mySpriteAnimator.PlayAnimationOnce ("BulbOff");
	}

	public void TurnOnBulb(){
		Debug.Log ("Bulb On!");

		active = true;
		mySpotlightCaller.enabled = true;
		mySpriteAnimator.PlayAnimationLoop ("BulbOn");
	}

	public void PlayBulbColor(Color targetColor){
		// Also stops any other coroutine on this component, including Start if it is still
		// waiting.
		StopAllCoroutines ();
		StartCoroutine ("PlayBulbColorCoroutine", targetColor);
	}

	IEnumerator PlayBulbColorCoroutine(Color targetColor){
		// Ten cycles of two 0.05 second waits flash the colour for about one second, then leave
		// the sprite white.
		for (int i = 0; i < 10; i++) {
			mySpriteAnimator.mySpriteRenderer.color = targetColor;
			yield return gameTime.IndependentWaitSeconds (0.05f);
			mySpriteAnimator.mySpriteRenderer.color = Color.white;
			yield return gameTime.IndependentWaitSeconds (0.05f);
		}
	}
}
