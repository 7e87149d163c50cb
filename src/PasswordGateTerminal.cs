/*
 * Runs a gate terminal's interaction as a cutscene. If the save's dataStrings lacks myData, it
 * shows a closed-gate dialogue and opens the password popup. It waits until no popups remain, then
 * reads the popup's static results. A confirmed correct entry records myData and opens the door. A
 * wrong entry plays a negative sound and shows a wrong-password dialogue. Start hides the door
 * when myData is already recorded, so an opened gate stays open on later loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PasswordGateTerminal : MonoBehaviour {
	public GameObject passwordPopup;
	public BarrierDoor myDoor;
	public InteractionTrigger myInteractionTrigger;
	public string myData;
	public string password;
	public bool northGates;
	public void Start () {
		if(Helpers.instance.GetPlayerData ().dataStrings.Contains(myData)){ 
			myDoor.gameObject.SetActive(false);
		}
	}
	public void Interaction(PlayerInfo targetPlayer){
		// Entry point for the interaction trigger; the coroutine is started by name.
		StartCoroutine ("PasswordGateCoroutine");
	}
	public IEnumerator PasswordGateCoroutine () {
		CutsceneController.instance.EnterCutsceneMode ();
		PlayersManager.instance.StopAllPlayers(false);
		// Time scale is forced to 1 so the dialogue and popup run at normal speed.
		Time.timeScale = 1;
		//Dialogue
		if(!Helpers.instance.GetPlayerData().dataStrings.Contains(myData)){
			yield return StartCoroutine (DialogueSystem.instance.OpenDialogueBox (transform.position));
			yield return StartCoroutine (DialogueSystem.instance.ShowDialogue ("PasswordGate", "Closed", gameObject, PortraitType.LeftPortrait, null, "Sad",true));
			yield return StartCoroutine (DialogueSystem.instance.CloseDialogueBox());
			// The expected password and a cleared result are handed to the popup through static
			// fields before it is shown.
			PasswordPopup.currentPassword = password;
			PasswordPopup.correctPassword = false;
			PopupManager.instance.AddPopup(passwordPopup, gameObject);
			// Waits until every popup is closed, not only this one.
			while(PopupManager.instance.currentPopups.Count > 0){
				yield return null;
			}

			// Closing the popup without pressing Confirm skips both outcomes, and the gate stays
			// shut with no message.
			if(PasswordPopup.pressedConfirm){
				if(PasswordPopup.correctPassword){
					AudioController.Play(GlobalGameManager.instance.gameSounds.puzzleSolvedSound);
					OpenGates();
				}else{
					AudioController.Play(GlobalGameManager.instance.gameSounds.negativeSound);
					yield return StartCoroutine (DialogueSystem.instance.OpenDialogueBox (transform.position));
					yield return StartCoroutine (DialogueSystem.instance.ShowDialogue ("PasswordGate", "WrongPassword", gameObject, PortraitType.LeftPortrait, null, "",true));
					yield return StartCoroutine (DialogueSystem.instance.CloseDialogueBox());

				}
			}

		}else{
			yield return StartCoroutine (DialogueSystem.instance.OpenDialogueBox (transform.position));
			yield return StartCoroutine (DialogueSystem.instance.ShowDialogue ("PasswordGate", "Opened", gameObject, PortraitType.LeftPortrait, null, "Sad",true));
			yield return StartCoroutine (DialogueSystem.instance.CloseDialogueBox());
		}
		//Closing
		CameraSystem.instance.scriptedMovement = false;
		CutsceneController.instance.ExitCutsceneMode ();
		Time.timeScale = 1;
		myInteractionTrigger.RestoreTrigger();
	}
	public void OpenGates () {
		// Recorded before the door opens, so Start on a later load hides the door.
		Helpers.instance.GetPlayerData().dataStrings.Add(myData);
		myDoor.OpenDoorCaller();
		// Opening the north gates also drops that pin icon entry from the save data.
		if(northGates){
			Helpers.instance.GetPlayerData().dataStrings.Remove("NorthGatePinIconActivated");
		}
	}
}
