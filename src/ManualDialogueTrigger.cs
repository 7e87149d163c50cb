/*
 * Plays a scripted list of dialogue entries when interacted with. It stops the players, optionally
 * pans the camera before an entry, and invokes onFinish when done. One data string records that
 * the dialogue has run, and another hides the trigger entirely once it is present in the loaded
 * save slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class ManualDialogueTrigger : BasicNPC
{
	public string dataName;
	public string dontShowIfThisData;
	public DialogueObject[] dialogueList;
	private bool activatedDialogue = false; 

	public UnityEvent onFinish;

	public override void Interaction ()
	{
		StartCoroutine("Dialogue");
	}

	public void OnEnable()
	{
		if(!string.IsNullOrEmpty(dontShowIfThisData) &&	
			GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].dataStrings.Contains(dontShowIfThisData))
		{
			this.gameObject.SetActive(false);
		}

		// Mirrors the trigger when the player's current room is flagged as flipped.
		if(MapManager.instance.playerRoom.flip)
		{
			this.transform.localScale = new Vector3(-1f,1f,1f);
		}
	}

	IEnumerator Dialogue()
	{
		// Added at most once, so repeated runs do not duplicate the entry.
		if(!string.IsNullOrEmpty(dataName) && !Helpers.instance.GetPlayerData().dataStrings.Contains(dataName))
		{
			Helpers.instance.GetPlayerData().dataStrings.Add(dataName);
		}

		if(PlayersManager.instance != null)
		{
			PlayersManager.instance.StopAllPlayers(false);
			PlayerInfo.cutscene = true;
		}
		
		// Tracks whether the box is open. An entry with a camera target closes the box, pans, then
		// reopens it before its line; consecutive entries without a target share the box that is
		// already open.
		bool opened = false;
		Vector3 target = Vector3.zero;
		foreach(var dialogueObj in dialogueList)
		{
			if(dialogueObj.cameraTarget != null)
			{
				if(opened)
				{
					opened = false;
					yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
				}
				
				if(CameraSystem.instance != null)
				{
					CameraSystem.instance.scriptedMovement = true;
				}
				
				target = dialogueObj.cameraTarget.position;
				// Fixed camera depth for the pan target.
				target.z = -15;
				// Clamps only when a camera system exists.
				if(CameraSystem.instance != null)
				{
					target = CameraSystem.instance.ClampPosition(target);
				}

				if(CameraSystem.instance != null)
				{
					CameraSystem.instance.myTransform.DOMove(target, dialogueObj.cameraAnimationTime).SetEase(Ease.OutSine).SetUpdate(true);
				}
				
				// Waits out the pan time even when no CameraSystem exists.
				yield return gameTime.WaitForSeconds(dialogueObj.cameraAnimationTime);
			}
			
			if(!opened)
			{
				opened = true;
				yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
			}
			
			yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(dialogueObj.dialogueName, dialogueObj.dialogueID, this.gameObject, dialogueObj.portraitType, dialogueObj.dialoguePortrait, dialogueObj.portraitAnimation, dialogueObj.loopPortraitAnimation, false, false, "",0));
		}

		yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
		
		// Runs before camera control and the cutscene flag are released.
		onFinish.Invoke();

		if(CameraSystem.instance != null)
		{
			CameraSystem.instance.scriptedMovement = false;
		}

		PlayerInfo.cutscene = false;
		this.EndInteraction();
	}
}
