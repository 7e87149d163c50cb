/*
 * Runs a wall that opens when the player brings an ancient clock item. Interacting either shows a
 * short dialogue when the item is missing, or plays a cutscene that inserts the clock, spins it
 * with ticking, shakes the camera and slides the wall up. The result is saved as a
 * "TimeDoorOpened" entry in player data, and Start reads it on later loads to show the wall
 * already gone. Both cutscene coroutines lock the camera and enter cutscene mode at the start, and
 * release both at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MagicClock : MonoBehaviour 
{
	public GameObject interactionTrigger;

	public Rotate[] rotateComponents;

	public TweenRotation tweenRotation;

	public GameObject clock;

	public Transform wallTransform;

	public GameObject doorCollider;

	[FMODUnity.EventRef]
	public string clockInsertSound;
	[FMODUnity.EventRef]
	public string ticSound;
	
	[FMODUnity.EventRef]
	public string rumbleSound;

	[FMODUnity.EventRef]
	public string rumbleSound2;
	
	public void OnDisable()
	{
		// Stops the looping rumble if the object is disabled in the middle of the cutscene.
		AudioController.Stop(rumbleSound);
	}

	public void Start()
	{
		if(Helpers.instance.GetPlayerData().dataStrings.Contains("TimeDoorOpened"))
		{
			// Restoring the opened state hides the wall outright, while the cutscene only slides
			// it up and turns off its collider.
			wallTransform.GetComponent<BoxCollider2D>().enabled = false;
			wallTransform.gameObject.SetActive (false);

			doorCollider.SetActive (true);

			interactionTrigger.gameObject.SetActive(false);
		}
		else
		{
			doorCollider.SetActive(false);
		}
	}

	public void RotateClock()
	{
		foreach (var rotate in rotateComponents)
		{
			rotate.enabled = true;
		}

		tweenRotation.enabled = true;
		
		// Started by name so that OpenWall can stop it by name later.
		StartCoroutine("TicSound");
	}
	
	IEnumerator TicSound()
	{
		// Multiplied by 0.85 after every 1.2 s pair of ticks: 0.75, then about 0.64, then about
		// 0.54, so the ticking fades without reaching zero.
		var volumeMultiplier = 0.75f;
		
		while(true)
		{
			// The two plays alternate a third argument drawn from 2.5–2.8 and from 1.5–1.8.
			AudioController.Play(ticSound, volumeMultiplier, 2.5f + Random.value * 0.3f);
			yield return gameTime.WaitForSeconds(0.6f);
			AudioController.Play(ticSound, volumeMultiplier, 1.5f + Random.value * 0.3f);
			yield return gameTime.WaitForSeconds(0.6f);
			volumeMultiplier *= 0.85f;
		}
	}

	public void Interaction(PlayerInfo targetPlayer)
	{
		targetPlayer.myCharacter.nearNPC = false;
		// Moves the trigger 355 units up so it cannot fire again while the sequence runs; NoItem
		// moves it back down afterwards, and OpenWall disables it instead.
		interactionTrigger.transform.position = interactionTrigger.transform.position + Vector3.up * 355f;

		if(Helpers.instance.PlayerHaveItem("AncientClock") > 0)
		{
			StartCoroutine("OpenWall");
		}
		else
		{
			StartCoroutine("NoItem");
		}
	}
	
	IEnumerator NoItem()
	{
		CameraSystem.instance.scriptedMovement = true;
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers(false);
		// Forces normal time scale for the length of the cutscene.
		Time.timeScale = 1;
		
		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MechanicalClock", "1", this.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "",0));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		
		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();
		yield return gameTime.WaitForSeconds(0.1f);
		interactionTrigger.transform.position = interactionTrigger.transform.position - Vector3.up * 355f;
	}
	
	IEnumerator OpenWall()
	{
		CameraSystem.instance.scriptedMovement = true;
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers(false);
		Time.timeScale = 1;
		
		yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
		yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("InsertedClock", "1", this.gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "",0));
		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		
		//Play sound here!
		AudioController.Play(clockInsertSound);
		clock.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(1f);
		RotateClock();
		yield return  gameTime.WaitForSeconds(1f);
		
		AudioController.Play(rumbleSound, 2f, 0.85f);
		// Loops forever as a camera shake until the DOKill below stops it.
		CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position + Vector3.right * 0.1f, 0.1f).SetLoops(-1);
		yield return gameTime.WaitForSeconds(1f);
		AudioController.Play(rumbleSound2, 1f, 0.6f);
		// The wall rises 10 units over 4 s, and the 4 s wait below matches that.
		wallTransform.DOMove(wallTransform.position + Vector3.up * 10, 4).SetEase(Ease.Linear);
		
		yield return gameTime.WaitForSeconds (4f);
		StopCoroutine("TicSound");
		wallTransform.GetComponent<BoxCollider2D>().enabled = false;
		doorCollider.SetActive (true);
		
		CameraSystem.instance.myTransform.DOKill();
		AudioController.Stop(rumbleSound);
		
		yield return gameTime.WaitForSeconds (0.5f);
		// The item is consumed and the flag saved only after the animation has finished.
		Helpers.instance.ConsumeItem("AncientClock", 1);
		Helpers.instance.GetPlayerData().dataStrings.Add("TimeDoorOpened");
		
		interactionTrigger.gameObject.SetActive(false);
		
		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode();
		yield return gameTime.WaitForSeconds(0.1f);
		
	}

}
