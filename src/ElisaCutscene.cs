/*
 * Plays a cutscene at most once per scene, in which Elisa walks off while the camera pans to her
 * and back, with optional Iris and Elisa dialogue. CutsceneShouldPlay gates both the setup in
 * Start and the run in Cutscene, reading flags in the player's dataStrings, including a per-scene
 * key that the coroutine writes at its start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ElisaCutscene : MonoBehaviour
{
	public SpriteRenderer elisaSprite;
	public Transform cameraPos;
	public GameObject irisPortrait;
	public GameObject elisaPortrait;

	public bool irisSaySomething;
	public bool elisaSaySomething;
	public GameObject objectsToDisappearInCutscene;

	
	public void Start ()
	{
		if (CutsceneShouldPlay())
		{
			// When the cutscene will play, these objects are moved 300 units up rather than
			// deactivated.
			if(objectsToDisappearInCutscene!=null)
				objectsToDisappearInCutscene.transform.position += Vector3.up * 300;

			elisaSprite.gameObject.SetActive(true);
			elisaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
		}
		else
		{
			elisaSprite.gameObject.SetActive(false);
			if(objectsToDisappearInCutscene!=null)
				objectsToDisappearInCutscene.gameObject.SetActive(true);
		}
	}

	public string GetThisCutsceneData ()
	{
		// For a scene named "Cave", the key is "ElisaCutsceneCave", so each scene's cutscene plays
		// at most once.
		return "ElisaCutscene" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
	}

	public void Cutscene ()
	{
		if (CutsceneShouldPlay())
		{
			StartCoroutine("CutsceneCoroutine");
		}
	}

    public IEnumerator CutsceneCoroutine ()
    {
    	// Waits one frame, then polls every 0.2 s until no other cutscene runs, and then waits
    	// another 0.2 s.
    	yield return null;
    	while(PlayerInfo.cutscene) yield return gameTime.WaitForSeconds(0.2f);

    	yield return gameTime.WaitForSeconds(0.2f);

    	// The key is stored before any dialogue, so the cutscene counts as played even if it is
    	// interrupted later.
    	PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(GetThisCutsceneData());

    	PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Time scale is reset to 1 here because the camera and walk tweens below run on scaled
		// time.
		Time.timeScale = 1;

    	yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<Helpers>.instance.GetNPCData("ElisaNPC").met = true;

    	if(irisSaySomething)
    	{
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "ElisaCutscene1", gameObject, PortraitType.RightPortrait, irisPortrait, "Idle", true));
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
    	}

    	PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
    	Vector3 cameraFinalPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
    	PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos.position+Vector3.forward*-15), 1f).SetEase(Ease.InQuad);

    	yield return gameTime.WaitForSeconds(1);
    	
    	if(elisaSaySomething)
    	{
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaNPC", "Dialogue1", gameObject, PortraitType.LeftPortrait, elisaPortrait, "Idle", true));
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
    	}

    	elisaSprite.flipX = true;
    	elisaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Walking");
    	// Elisa walks 10 units left over 2 seconds, matching the two-second wait that follows.
    	elisaSprite.transform.DOMove(elisaSprite.transform.position - Vector3.right * 10, 2).SetEase(Ease.Linear);

    	yield return gameTime.WaitForSeconds(2);

    	cameraFinalPos.z = -15;
    	// x is kept 14.5 inside the room bounds; with minRoomX 0 and maxRoomX 60, a saved x of 10
    	// becomes 14.5, and then ClampPosition applies.
    	cameraFinalPos.x = Mathf.Clamp(cameraFinalPos.x, PseudoSingleton<CameraSystem>.instance.minRoomX+14.5f, PseudoSingleton<CameraSystem>.instance.maxRoomX-14.5f);
    	PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraFinalPos), 1).SetEase(Ease.InQuad);

    	yield return gameTime.WaitForSeconds(1);

    	if(irisSaySomething)
    	{
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "ElisaCutscene2", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
        	yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
    	}

    	PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
    	PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		// Elisa is hidden at the end; on later loads the stored key makes CutsceneShouldPlay
		// return false, so Start keeps her hidden.
		elisaSprite.gameObject.SetActive(false);
    	
    	yield return 0;
    }

    public bool CutsceneShouldPlay ()
    {
    	// Requires the "Iris" and "BlacksmithCutscene" flags and rejects a scene already played or
    	// a "MetElisa" flag; a remaining NPC time of 4, or entry with the camera coming from LEFT,
    	// also returns false.
    	if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") ||
    		!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithCutscene") ||
    		 PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetThisCutsceneData()) ||
    		 PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetElisa")
    		)
    		return false;

    	if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("ElisaNPC")<5) return false;

    	if(ScreenTransition.directionPlayerCamerFrom == AxisDirections.LEFT) return false;

    	return true;
    }

}
