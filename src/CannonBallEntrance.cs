/*
 * Entrance that fires rolling balls. With a positive interval, a loop plays the fire animation,
 * subject to visibility, last-ball and player-height conditions. InstantiateBall, which creates
 * the ball, positions it and launches it, is not called within this class. RecievedBall accepts a
 * ball moving back toward the entrance: it pauses firing, waits for the ball to stop, destroys it,
 * plays the receive animation and restarts the loop. Horizontal entrances use z 0.15 while firing
 * and 0.5 otherwise.
 */
using UnityEngine;
using System.Collections;

public class CannonBallEntrance : MonoBehaviour {
	public GameObject rollingBallPrefab;
	public AxisDirections myDirection;
	public SpriteAnimator myAnimator;
	public bool onlyWhenVisible;
    public bool dynamicZPosition = true;
	public float interval;
	public float ballSpeed;
	public bool onlySpawnWhenLastBallDisappear;
	public bool spawnOnlyInSameHeightAsPlayer;
	/// <summary>
	/// Also refreshed every frame while a ball is being received, which keeps RecievedBall ignoring
	/// calls during that time.
	/// </summary>
	private float lastBallSpawnTime;
	private GameObject lastSpawnedBall;
	private bool roomFlipChecked;
	public CollisionTrigger myCollisionTrigger;
	// Use this for initialization
	public void OnEnable () {
		// The room flip is applied only once per component, so re-enabling does not swap the
		// direction back.
		if (!roomFlipChecked) {
			roomFlipChecked = true;
			CheckRoomFlip ();
		}
		// An interval of zero or less turns off automatic firing.
		if (interval > 0) {
			if (myDirection == AxisDirections.RIGHT || myDirection == AxisDirections.LEFT) {
				SetZPosition (0.15f);
			}
			StartCoroutine ("BallsCoroutine");
		} else {
			if (myDirection == AxisDirections.RIGHT || myDirection == AxisDirections.LEFT) {
				SetZPosition (0.5f);
			}
		}
	}

	public void CheckRoomFlip(){
		if (DungeonMapLoader.instance != null && MapManager.instance.playerRoom.flip) {
			if (myDirection == AxisDirections.RIGHT) {
				myDirection = AxisDirections.LEFT;
			} else if (myDirection == AxisDirections.LEFT) {
				myDirection = AxisDirections.RIGHT;
			}
		}
	}

	public void SetZPosition(float target){
        if (dynamicZPosition == false) return;

        transform.position = new Vector3(transform.position.x, transform.position.y, target);
	}

	IEnumerator BallsCoroutine(){
		while (true) {
			yield return gameTime.WaitForSeconds (interval);
			// Each skipped tick waits a full interval before the next check.
			if (onlySpawnWhenLastBallDisappear) {
				if (lastSpawnedBall != null) {
					continue;
				}
			}
			if (onlyWhenVisible) {
				if (! myAnimator.mySpriteRenderer.isVisible) {
					continue;
				}
			}
			if (spawnOnlyInSameHeightAsPlayer) {
				bool closeHeight = false;
				foreach (PlayerInfo targetPlayer in PlayersManager.instance.playerObjects) {
					if (targetPlayer.myCharacter != null) {
						if (targetPlayer.myCharacter.myPhysics != null) {
							// Fires when any player is within 3.5 height units of the entrance.
							if (Mathf.Abs (targetPlayer.myCharacter.myPhysics.globalHeight - GetComponent <SortingObject>().globalHeight) < 3.5f) {
								closeHeight = true;
							}
						}
					}
				}
				if (closeHeight) {
					SpawnBallAnimation ();
				}
			} else {
				SpawnBallAnimation ();
			}
		}
	}

	public void SpawnBallAnimation(){
		// The clip name is "Fire" plus the enum name, for example "Fire" followed by LEFT.
		myAnimator.PlayAnimationOnce ("Fire" + myDirection.ToString());
	}

	public void InstantiateBall(){
		if (myDirection == AxisDirections.RIGHT || myDirection == AxisDirections.LEFT) {
			SetZPosition (0.15f);
		}
		lastBallSpawnTime = Time.time;
		lastSpawnedBall = Instantiate (rollingBallPrefab);
		// Appending the spawn time gives each ball a distinct name.
		lastSpawnedBall.name += Time.time;
		if (myDirection == AxisDirections.DOWN) {
			lastSpawnedBall.transform.position = transform.position + Vector3.down * 0.175f;
		}
		if (myDirection == AxisDirections.UP) {
			lastSpawnedBall.transform.position = transform.position + Vector3.up * 0.175f;
		}
		if (myDirection == AxisDirections.LEFT) {
			// Horizontal balls start 0.67 up and 0.87 to the side of the entrance.
			lastSpawnedBall.transform.position = transform.position + Vector3.up * 0.67f - Vector3.right * 0.87f;
		}
		if (myDirection == AxisDirections.RIGHT) {
			lastSpawnedBall.transform.position = transform.position + Vector3.up * 0.67f + Vector3.right * 0.87f;
		}
		lastSpawnedBall.GetComponent<RollingBall> ().direction = Helpers.AxisDirectionToVector3 (myDirection);
		lastSpawnedBall.GetComponent<RollingBall> ().GetComponent <TopdownPhysics>().currentElevatedGround = GetComponent<SortingObject>().currentElevatedGround;
		lastSpawnedBall.GetComponent<RollingBall> ().GetComponent <TopdownPhysics>().height = 0.1f;
		lastSpawnedBall.GetComponent<RollingBall> ().speed = ballSpeed;
		lastSpawnedBall.GetComponent<RollingBall> ().ApplyMovement (lastSpawnedBall.GetComponent<RollingBall> ().direction);
	}

	public void RecievedBall(){
		// Ignores calls within 0.125 seconds of the last spawn, so a ball that has just been fired
		// is not taken back.
		if (Time.time < lastBallSpawnTime + 0.125f){
			return;
		}
		if (myCollisionTrigger.lastCollision.gameObject.GetComponent <Atributes>() != null && myCollisionTrigger.lastCollision.gameObject.GetComponent <Atributes>().myOwner.GetComponent <RollingBall>() != null) {
			RollingBall recievedBall = myCollisionTrigger.lastCollision.gameObject.GetComponent <Atributes>().myOwner.GetComponent <RollingBall>();
			// Only balls moving opposite to the firing direction, toward the entrance, are
			// accepted.
			if (recievedBall.direction == -Helpers.AxisDirectionToVector3(myDirection)) {
				// Stops the firing loop so no ball is fired while one is being received.
				StopAllCoroutines ();
				StartCoroutine ("RecievedBallCoroutine", recievedBall);
			}
		}
	}

	IEnumerator RecievedBallCoroutine(RollingBall recievedBall){
		recievedBall.reachedEntrance = true;
		recievedBall.SetDefaultMaterial ();
		if (myDirection == AxisDirections.LEFT || myDirection == AxisDirections.RIGHT) {
			// Horizontal entrances widen the ball's collider to 2 along x.
			recievedBall.myPhysics.myCollider.size = new Vector2 (2, recievedBall.myPhysics.myCollider.size.y);
		}
		// Waits until the ball's physics delta is zero.
		while (recievedBall.myPhysics.delta != Vector3.zero) {
			lastBallSpawnTime = Time.time;
			yield return null;
		}
		if (myDirection == AxisDirections.RIGHT || myDirection == AxisDirections.LEFT) {
			SetZPosition (0.5f);
		}
		Destroy (recievedBall.gameObject);
		myAnimator.PlayAnimationOnce ("RecievedBall" + myDirection.ToString());
		// The firing loop resumes only when an interval is set.
		if (interval > 0) {
			StartCoroutine ("BallsCoroutine");
		}
	}
}
