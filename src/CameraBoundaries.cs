/*
 * Camera boundary that, one frame after being enabled, inserts itself at the front of the camera
 * system's boundary list and removes itself on disable. In flipped rooms it swaps left and right
 * blocking once and detaches from its hierarchy. It then loops every second, stretching itself to
 * at least the camera size on any axis blocked from both sides.
 */
using UnityEngine;
using System.Collections;

public class CameraBoundaries : MonoBehaviour {
	public bool blockUp = true;
	public bool blockDown = true;
	public bool blockRight = true;
	public bool blockLeft = true;
	public SpriteRenderer mySpriteRenderer;

	/// <summary>
	/// Prevents a second swap of left and right when the object is enabled again.
	/// </summary>
	[HideInInspector]public bool alreadyFlipped;

	public void OnEnable () {
		StartCoroutine ("DelayedOnEnable");
	}

	IEnumerator DelayedOnEnable(){
		mySpriteRenderer = GetComponent<SpriteRenderer> ();
		yield return null;
		if (!alreadyFlipped) {
			alreadyFlipped = true;
			if (MapManager.instance != null && MapManager.instance != null && MapManager.instance.playerRoom != null && MapManager.instance.playerRoom.flip) {
				// A boundary with no sibling boundaries unparents itself; otherwise the whole
				// parent group is detached from its own parent.
				if (LoneCameraBoundarie ()) {
					transform.parent = null;
				} else if (transform.parent != null) {
					transform.parent.parent = null;
				}

				bool changeLeftRight = blockRight;
				blockRight = blockLeft;
				blockLeft = changeLeftRight;
			}
		}
		// Inserting at index 0 puts the most recently enabled boundary first in the list.
		CameraSystem.instance.cameraBoundaries.Insert (0, this);
		while (true) {
			// Example: with cameraSizeY 10 and both up and down blocked, a y scale of 6 becomes
			// 10.2.
			if (Mathf.Abs (transform.localScale.x) > 2) {
				if (blockUp && blockDown && Mathf.Abs (transform.localScale.y) < CameraSystem.instance.cameraSizeY) {
					transform.localScale = new Vector3 (transform.localScale.x, CameraSystem.instance.cameraSizeY + 0.2f, 1f);
				}
				if (blockRight && blockLeft && Mathf.Abs (transform.localScale.x) < CameraSystem.instance.cameraSizeX) {
					transform.localScale = new Vector3 (CameraSystem.instance.cameraSizeX + 0.2f, transform.localScale.y, 1f);
				}
			}
			// When the x scale is below 2, tiled or sliced sprites grow by sprite size instead of
			// scale; an x scale of exactly 2 fits neither branch.
			if (mySpriteRenderer.drawMode != SpriteDrawMode.Simple && Mathf.Abs (transform.localScale.x) < 2) {
				if (blockUp && blockDown && Mathf.Abs (mySpriteRenderer.size.y) < CameraSystem.instance.cameraSizeY) {
					mySpriteRenderer.size = new Vector2 (mySpriteRenderer.size.x, CameraSystem.instance.cameraSizeY + 0.2f);
				}
				if (blockRight && blockLeft && Mathf.Abs (mySpriteRenderer.size.x) < CameraSystem.instance.cameraSizeX) {
					mySpriteRenderer.size = new Vector3 (CameraSystem.instance.cameraSizeX + 0.2f, mySpriteRenderer.size.y);
				}
			}
			// The loop runs until the coroutine stops, checking again every second.
			yield return gameTime.WaitForSeconds (1d);
		}
	}

	public bool LoneCameraBoundarie(){
		if (transform.parent == null) {
			return true;
		}
		for (int i = 0; i < transform.parent.childCount; i++) {
			if (transform.parent.GetChild (i).GetComponent<CameraBoundaries> () != null && transform.parent.GetChild (i) != transform) {
				return false;
			}
		}
		return true;
	}

	public void OnDisable(){
		if (CameraSystem.instance != null) {
			CameraSystem.instance.cameraBoundaries.Remove (this);
		}
	}
}
