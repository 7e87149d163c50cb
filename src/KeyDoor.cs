/*
 * A locked door that opens once per save. Its stored name combines the object name, the door
 * direction and the current scene, and LEFT and RIGHT are swapped in flipped rooms. Start waits
 * 0.05 s, applies the flip, hides an already registered door and otherwise settles it on its
 * ground. PlayerContact opens a registered door, buzzes when the player has no key, or spends one
 * key to register and open the door and stop time for 2 s. OpenDoor plays the tweens, disables the
 * collider and swaps the shadows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class KeyDoor : MonoBehaviour {

	public string keydoorMapName;
	[HideInInspector]
	public string keydoorName;
	public TweenPosition doorLockedAnimation;
	public GameObject doorUnlockAnimation;
	public TweenPosition leftDoorTween;
	public TweenPosition rightDoorTween;
	public BoxCollider2D doorCollider;
	public TweenScale doorTweenScale;
	public GameObject shadowsOpened;
	public GameObject shadowsClosed;
	public Transform groundObjectsParent;
	SortingObject mySortingObject;
	public GameObject closedDoorEye;
	public bool dontCheckMap;
    public GameObject wrongKeyBuzzEffect;

    public AxisDirections myDoorDirection;

	bool doorOpened = false;
    public bool placeDoorOnGround;
    public bool dontCheckGround;


    public IEnumerator Start(){
        
        yield return new WaitForSeconds(0.05f);

		// The swap comes before KeyDoorRegistred because the direction is part of the name that
		// call builds.
		if (PseudoSingleton<MapManager>.instance.playerRoom.flip) {
			if (myDoorDirection == AxisDirections.RIGHT) {
				myDoorDirection = AxisDirections.LEFT;
			} else if (myDoorDirection == AxisDirections.LEFT) {
				myDoorDirection = AxisDirections.RIGHT;
			}
		}

		if (KeyDoorRegistred()) {
			gameObject.SetActive (false);
			yield break;
		}

		mySortingObject = GetComponent<SortingObject>();

        if (!dontCheckGround) {
            mySortingObject.CheckCurrentGround(true, true);
            mySortingObject.SetSpritesAtHeight();
        }

        //If it's not on a platform or on the ground, then parent its ground to null
        if (mySortingObject.currentElevatedGround == null && mySortingObject.height == 0) {
			groundObjectsParent.transform.parent = null;
		}

		// Keeps x and y but resets z to 0.
		mySortingObject.myTransform.position = new Vector3 (mySortingObject.myTransform.position.x, mySortingObject.myTransform.position.y,0f);
	}

	public void PlayerContact(){

		if (doorOpened) {
			return;
		}

		// A registered door that is not yet open opens without spending a key.
		if (KeyDoorRegistred ()) {
			OpenDoor ();
		} else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem ("Key") == 0) {
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.negativeSound);
			doorLockedAnimation.PlayTween ();
			wrongKeyBuzzEffect.gameObject.SetActive(true);
		} else {
			PseudoSingleton<Helpers>.instance.ConsumeItem ("Key", 1);
			PseudoSingleton<KeyInterface>.instance.UpdateBar ();
			doorUnlockAnimation.gameObject.SetActive (true);
			RegisterKeyDoor ();
			OpenDoor ();
			PseudoSingleton<gameTime>.instance.TimeStop (2f);
		}
	}

	/// <summary>
	/// Opens and registers without any key check or key cost.
	/// </summary>
	public void PuzzleSolved(){
		RegisterKeyDoor ();
		OpenDoor ();
	}

	public void GetKeyDoorName(){
		// For an object "Door" facing LEFT in scene "Lab" this gives "KeyDoorDoorLEFTLab", and the
		// stored string appends another "KeyDoor".
		keydoorName = "KeyDoor" + gameObject.name + myDoorDirection.ToString() + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
	}

	public void RegisterKeyDoor(){

		GetKeyDoorName ();

		// The Contains checks keep each string from being added twice to the player data.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains (keydoorName + "KeyDoor")) {
			PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Add (keydoorName + "KeyDoor");
		}

        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(keydoorMapName)) {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(keydoorMapName);
        }
    }

	public bool KeyDoorRegistred(){

		GetKeyDoorName ();

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData ().dataStrings.Contains (keydoorName + "KeyDoor")) {
			return false;
		}
		return true;
	}

	public void OpenDoor(){
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising);
		doorOpened = true;
		leftDoorTween.PlayTween ();
		rightDoorTween.PlayTween ();
		if (doorTweenScale != null) {
			doorTweenScale.PlayTween ();
		}
		doorCollider.enabled = false;
		if (shadowsOpened != null) {
			shadowsOpened.gameObject.SetActive (true);
		}
		if (shadowsClosed != null) {
			shadowsClosed.gameObject.SetActive (false);
		}
        if (placeDoorOnGround) {
            // With placeDoorOnGround the opened door sorts on the "Ground" layer at order -8.
            GetComponent<SortingGroup>().sortingLayerName = "Ground";
            GetComponent<SortingGroup>().sortingOrder = -8;
        }

    }

}
