/*
 * Decides on load whether this NPC appears as a walking arrival, as a corpse, or not at all, using
 * flags in the player's dataStrings and the current room name. The arrival coroutine pans the
 * camera, walks the NPC to its rest point and then enables cutsceneTrigger; TriggerCutscene opens
 * the quest dialogue. NPCDeath and StartQuest update the "DistressSignal" quest data and queue
 * popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ElevatorNPC : NPCCharacter
{
	public GameObject trigger;
	public Transform originPosition;
	public Transform restPosition;
	public bool flipOnRest;
	public GameObject activateOtherObjects;
	public GameObject cutsceneTrigger;

	public void Start()
	{
		// On the first visit the NPC appears outside GardenElevator1, or inside it only once the
		// player holds a shuriken-class weapon and the "CanJump" flag; otherwise nothing is
		// recorded, so it can appear on a later visit.
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SeenElevatorNPC"))
		{
			if(PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName!="GardenElevator1"||(PlayerHaveShuriken()&&PlayerHaveJump()))
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SeenElevatorNPC");
				// The room name is stored so later loads show the corpse only in this same room.
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ElevatorNPC"+PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName);
				// While an elevator ride is still under way, the walk-out is skipped and the
				// corpse is placed directly.
				if(Elevator.ridingElevator)
					PlaceDeadNPC();
				else
					StartCoroutine("GettingOutOfElevator");
			}
			else
			{
				activateOtherObjects.gameObject.SetActive(true);
				gameObject.SetActive(false);
				cutsceneTrigger.gameObject.SetActive(false);
			}
		}
		else
		{
			if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ElevatorNPC"+PseudoSingleton<DungeonMapLoader>.instance.playerRoom.nodeName))
				PlaceDeadNPC();
			else
			{
				activateOtherObjects.gameObject.SetActive(true);
				gameObject.SetActive(false);
				cutsceneTrigger.gameObject.SetActive(false);
			}
		}

		
	}

	public void PlaceDeadNPC()
	{
		// Stops the eye-following coroutine started by the arrival sequence, then snaps to the
		// rest point and disables both triggers.
		StopCoroutine("FollowPlayerWithEye");
		transform.position = restPosition.position;
		activateOtherObjects.gameObject.SetActive(true);
		trigger.gameObject.SetActive(false);
		cutsceneTrigger.gameObject.SetActive(false);
		myAnimator.StopAllAnimations();
		myAnimator.PlayAnimationOnce("Corpse");
	}

	    public bool PlayerHaveShuriken()
	    {
	    	foreach(EquipmentData s in PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons)
	    	{
		        // Returns true as soon as any equipped weapon's object has the Shuriken melee
		        // class; an empty weapon list gives false.
		        if(PseudoSingleton<Helpers>.instance.GetWeaponObject(s.equipmentName).meleeWeaponClass==MeleeWeaponClass.Shuriken)
		            return true;
		    }

		    return false;
		}

		public bool PlayerHaveJump()
	    {
	        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CanJump"))
	            return true;

		    return false;
		}



	IEnumerator GettingOutOfElevator()
	{
		// After a one-second wait, this polls every 0.2 s until no popup is open and no other
		// cutscene runs.
		trigger.gameObject.SetActive(false);
		yield return gameTime.WaitForSeconds(1);
		while(PseudoSingleton<PopupManager>.instance.currentPopups.Count>0||PlayerInfo.cutscene)
			yield return gameTime.WaitForSeconds(0.2f);

		PlayerInfo.cutscene = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Vector3 endPos = originPosition.position;
        endPos.z = -15;
        endPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(endPos);
        // SetUpdate(true) makes DOTween run this move on unscaled time, independent of
        // Time.timeScale.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(endPos, 1).SetUpdate(true).SetEase(Ease.InQuad);

        yield return gameTime.WaitForSeconds(1);
        transform.parent = PseudoSingleton<LevelController>.instance.transform;
        transform.localScale = Vector3.one;
        // Example: with the rest point at x 12 and the NPC at x 8, flipX is false; a rest point to
        // the left sets it true.
        if(restPosition.position.x>transform.position.x)
            myAnimator.SetFlipX(false);
        else 
            myAnimator.SetFlipX(true);

        endPos = restPosition.position;
        endPos.z = -15;
        endPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(endPos);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(endPos, 2.5f).SetUpdate(true).SetEase(Ease.InQuad);
        transform.DOMove(restPosition.position, 2.5f).SetUpdate(true).SetEase(Ease.InQuad);

        yield return gameTime.WaitForSeconds(2.5f);
		PlayerInfo.cutscene = false;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

		// The cutscene trigger is enabled only after the walk ends and the cutscene flag is
		// cleared.
		cutsceneTrigger.gameObject.SetActive(true);

		StartCoroutine("FollowPlayerWithEye");
	}

	public void TriggerCutscene ()
	{
		cutsceneTrigger.gameObject.SetActive(false);
		StartCoroutine("FocusOnCharacter");
	}

	IEnumerator FocusOnCharacter()
	{
		Vector3 pos = restPosition.position;

		PlayerInfo.cutscene = true;
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		pos.z = -15;
        pos = PseudoSingleton<CameraSystem>.instance.ClampPosition(pos);
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(pos, 1).SetUpdate(true).SetEase(Ease.InQuad);


		yield return gameTime.WaitForSeconds(1);
		PortraitType dialogueCharacterSide = PortraitType.RightPortrait;
		// The portrait goes on the side opposite the NPC: an NPC right of the camera gets the left
		// portrait.
		if (transform.position.x > PseudoSingleton<CameraSystem>.instance.transform.position.x) dialogueCharacterSide = PortraitType.LeftPortrait;
		
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "questBegin", gameObject , dialogueCharacterSide, portraitPrefab, "Idle", true, true));
	}

	public IEnumerator NPCDeath()
	{
		StartCoroutine("CloseDialogue");
		PlayerInfo.cutscene = true;
		StopCoroutine("FollowPlayerWithEye");
		myAnimator.PlayAnimationOnce("Death");


		yield return gameTime.WaitForSeconds(1);

		UnpauseGame();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		// If no DistressSignal entry exists, it is created with one progress value of true and a
		// NewQuest popup is queued; otherwise one more true is appended and an ObjectiveCompleted
		// popup is queued.
		if(PseudoSingleton<Helpers>.instance.GetQuestData("DistressSignal")==null)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().playerQuestData.Add(new PlayerQuestData("DistressSignal", null));
			PseudoSingleton<Helpers>.instance.GetQuestData("DistressSignal").playerProgress.Add(true);
			PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add(new NewQuestPopupRowItem("DistressSignal", QuestPopupType.NewQuest, 1));
		}
		else
		{
			PseudoSingleton<Helpers>.instance.GetQuestData("DistressSignal").playerProgress.Add(true);
			PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add(new NewQuestPopupRowItem("DistressSignal", QuestPopupType.ObjectiveCompleted, 0));
		}
	}

	/// <summary>
	/// Accepting the quest destroys any existing quest notification, queues a NewQuest popup and
	/// adds a DistressSignal entry with no progress, which NPCDeath later extends.
	/// </summary>
	public void StartQuest()
    {
    	StartCoroutine("CloseDialogue");

    	if(questNotificationInstance!=null)
        {
            Destroy(questNotificationInstance);
        }

        PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow.Add(new NewQuestPopupRowItem("DistressSignal", QuestPopupType.NewQuest, 0));

        PseudoSingleton<Helpers>.instance.GetPlayerData().playerQuestData.Add(new PlayerQuestData("DistressSignal", null));
    }

	

}
