/*
 * Runs a conveyor belt's tweens and wheels while the player's lava flag is on. Start swaps the
 * bounds in flipped rooms and sets each carried object's visibility. It pauses the belt if lava is
 * off and otherwise plays the three tweens. While lava stays on, it updates object visibility
 * every frame, hiding any object whose x lies outside the bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConveyourBelt : MonoBehaviour
{
	public TweenPosition beltTopTween;
	public TweenPosition beltLowTween;
	public TweenPosition objectsTween;
	public Rotate[] wheels;
	public Transform[] conveyourObjects;
	public Transform minPos;
	public Transform maxPos;
	public IEnumerator Start(){
		// In a flipped room the markers swap places, so they are swapped here to keep minPos on
		// the left for the range test.
		if (MapManager.instance.playerRoom.flip){
			Transform aux = minPos;
			minPos = maxPos;
			maxPos = aux;
		}
		UpdateObjects();
		if (!Helpers.instance.GetPlayerData().lavaOn){
			Pause();
		}else{
			beltTopTween.PlayTween();
			beltLowTween.PlayTween();
			objectsTween.PlayTween();
		}
		// Visibility is refreshed each frame only while lava is on; if lava starts off, it is set
		// once above.
		while (Helpers.instance.GetPlayerData().lavaOn){
			UpdateObjects();
			yield return null;
		}
	}
	public void UpdateObjects (){
		foreach (Transform trans in conveyourObjects){
			// Objects exactly on a bound stay visible.
			if (trans.transform.position.x < minPos.position.x || trans.transform.position.x > maxPos.position.x){
				trans.gameObject.SetActive(false);
			}else{
				trans.gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Pauses the DOTween tweens on all three belt transforms and stops each wheel by setting its
	/// speed to 0.
	/// </summary>
	public void Pause (){
		beltTopTween.transform.DOPause();
		beltLowTween.transform.DOPause();
		objectsTween.transform.DOPause();
		foreach (Rotate rotate in wheels){
			rotate.speed = 0;
		}
	}
}
