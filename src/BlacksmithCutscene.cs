/*
 * Plays a one-time scene in which Vana and Olga talk, a bed shakes and opens, and Olga speaks with
 * Alma. If the player data already holds "BlacksmithCutscene", Start only marks the NPCs as met,
 * shows sceneObjects and disables this object. Otherwise Start runs each camera move, tween, wait
 * and dialogue line in order, each awaited before the next, while SkipCutsceneInput runs beside it
 * and counts presses in numberOfPresses. The normal ending and the skip path (EndCutscene) both
 * finish in PlayerRecovery, which restores players and camera and writes the flag that stops the
 * scene from playing again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening; 

public class BlacksmithCutscene : MonoBehaviour
{
    public GameObject vanaPortrait;
    public GameObject olgaPortrait;
    public SpriteRenderer vanaSprite;
    public Transform vanaTransform;
    public SpriteRenderer olgaSprite;
    public Transform olgaTransform;
    public Transform vanaTargetPosition;
    public Transform cameraPos;
    public Transform cameraPos2;
    public GameObject sceneObjects;
    public SpriteAnimator bedAnimator;
    /// <summary>
    /// Skip presses counted over the whole scene; it only grows, and a value of 3 ends the scene
    /// through EndCutscene.
    /// </summary>
    int numberOfPresses;

    IEnumerator Start()
    {
        // The met flags are set before the replay check, so they are set on every load, including
        // ones where the scene is skipped.
        PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").met = true;
        PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").met = true;
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").met = true;
        }
        // The flag is added in PlayerRecovery; once present, the room is shown in its after-scene
        // state and nothing else runs.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithCutscene"))
        {
            sceneObjects.gameObject.SetActive(true);
            this.gameObject.SetActive(false);
            yield break;
        }
        // Started by name so that the string-based StopCoroutine near the end of Start can stop
        // it.
        StartCoroutine("SkipCutsceneInput");
        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The camera is put on cameraPos with z offset by -15, and scriptedMovement stays true
        // until PlayerRecovery gives the camera back.
        PseudoSingleton<CameraSystem>.instance.myTransform.position = cameraPos.position + Vector3.forward * -15;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        // Both players are parked 150 units above this object while the scene plays; this assumes
        // playerObjects has at least two entries.
        PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = transform.position + Vector3.up * 150;
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = transform.position + Vector3.up * 150;

        // The in-game clock is set to hour 9 of day 1.
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameHours = 9;
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameDays = 1;

        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = null;
        // The checkpoint is 3 units left of and 2 units below this object, in the room the player
        // is in now.
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(transform.position + Vector3.left * 3 + Vector3.up * -2, PseudoSingleton<MapManager>.instance.playerRoom.areaName, PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
        yield return gameTime.WaitForSeconds(3);
        // The wait below matches the 1.5 s tween, so the dialogue box opens only after the camera
        // arrives.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.position, 1.5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Vana1", gameObject, PortraitType.LeftPortrait, vanaPortrait, "Idle", true));

        // Olga is flipped between her lines and turned back later, just before the bed shakes.
        olgaSprite.flipX = true;

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga1", gameObject, PortraitType.RightPortrait, olgaPortrait, "Laugh", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(0.5f);

        vanaSprite.flipX = true;
        vanaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
        // Vana walks for 3 s; the waits that follow add up to 1 + 1.5 + 0.5 = 3 s, so her walk
        // ends as the bed begins to shake.
        vanaTransform.DOMove(vanaTargetPosition.position, 3).SetEase(Ease.Linear);

        yield return gameTime.WaitForSeconds(1);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position, 1.5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.5f);

        olgaSprite.flipX = false;
        yield return gameTime.WaitForSeconds(0.5f);

        // The position is cached so the shake can be undone exactly once it ends.
        Vector3 cachedPosition = bedAnimator.transform.position;
        bedAnimator.transform.position = bedAnimator.transform.position + Vector3.right * 0.05f;
        // Each leg lasts 0.05 s between +0.05 and -0.05 on x; 15 legs take 15 × 0.05 = 0.75 s, the
        // same as the wait below.
        bedAnimator.transform.DOMove(cachedPosition + Vector3.left * 0.05f, 0.05f).SetLoops(15, LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.75f);
        // Putting the bed back on the cached position removes any offset the yoyo loops leave
        // behind.
        bedAnimator.transform.position = cachedPosition;
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.elevatorDoorOpen, 1.75f);

        // The coroutine yields whatever PlayAnimation returns before the dialogue box opens again.
        yield return bedAnimator.GetComponent<SpriteAnimator>().PlayAnimation("BedOpen");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga2", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Happy", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga25", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga3", gameObject, PortraitType.LeftPortrait, olgaPortrait, "EyesSide", true));

        // Alma's lines take the shared portrait from Lists on the right side, while Olga's stay on
        // the left.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "OlgaAlma1", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga4", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Laugh", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga45", gameObject, PortraitType.LeftPortrait, olgaPortrait, "EyesSide", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga46", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Sad", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "OlgaAlma2", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga5", gameObject, PortraitType.LeftPortrait, olgaPortrait, "EyesSide", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "OlgaAlma25", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga7", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Sad", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "OlgaAlma3", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "OlgaAlma4", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Serious", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga8", gameObject, PortraitType.LeftPortrait, olgaPortrait, "HappySad", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga9", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga10", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Happy", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithCutscene", "Olga11", gameObject, PortraitType.LeftPortrait, olgaPortrait, "HappySad", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // The skip watcher is stopped first, so a press during recovery cannot call EndCutscene
        // and start a second PlayerRecovery.
        StopCoroutine("SkipCutsceneInput");
        // The normal ending goes through the same recovery as the skip path.
        yield return PlayerRecovery();
    }

    IEnumerator PlayerRecovery()
    {
        // Every teleport and state change below happens between TransitionIn and TransitionOut.
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
        PseudoSingleton<PlayersManager>.instance.RefillAllPlayerLife();
        // Players are placed 2 units left and 2 units right of this object, both 2 units down.
        PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = transform.position + Vector3.left * 2 + Vector3.up * -2;
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = transform.position + Vector3.right * 2 + Vector3.up * -2;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        sceneObjects.gameObject.SetActive(true);
        // The object is moved 500 units up instead of being disabled, because disabling the
        // GameObject would stop this coroutine before TransitionOut.
        this.transform.position = this.transform.position + Vector3.up * 500;
        yield return gameTime.WaitForSeconds(0.3f);
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
        // Adding this flag makes Start take its early exit on later loads.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("BlacksmithCutscene");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("CraterTowerPinIconActivated");
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);

        // The object is disabled last, after the transition has finished, since doing so ends this
        // coroutine.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loops until EndCutscene or the normal end stops it; the press count is never reset, so presses need not be in
    /// a row.
    /// </summary>
    IEnumerator SkipCutsceneInput()
    {
        // Presses in the first 0.3 s of the scene are not counted.
        yield return gameTime.WaitForSeconds(0.3f);
        while(true)
        {
            // Yielding one frame per pass means GetKeyDown and the skip button are read once per
            // frame.
            yield return null;
            if(PressedButton())
            {
                numberOfPresses++;
                // The count rises by one per press, so the hint shows from the first press on.
                if(numberOfPresses >= 1)
                {
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }
                if(numberOfPresses >= 3)
                {
                    EndCutscene();
                }
            }
        }
    }

    public void EndCutscene()
    {
        // This stops both the main sequence in Start and the watcher that calls this method, so
        // numberOfPresses stops growing.
        StopAllCoroutines();

        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        // The non-coroutine close is used because the sequence may have stopped while a dialogue
        // line was still open.
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        // PlayerRecovery is started after StopAllCoroutines, so that call does not cancel it.
        StartCoroutine("PlayerRecovery");
    }

    public bool PressedButton()
    {
        // Either Escape or the skip button of the input profile for TButtonNavigation.myPlayer
        // counts as a press.
        if(Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
        {
            return true;
        }
        return false;
    }
}
