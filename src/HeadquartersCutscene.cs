/*
 * Runs a scripted headquarters scene. Cutscene starts a main coroutine and a skip listener side by
 * side, and the main coroutine then runs these steps in order: camera move, dialogue, a prefab
 * cutscene, more dialogue, a map popup, and a closing line. Each step ends in PlayerRecovery,
 * which moves the players back, restores the scene, writes progress flags and a checkpoint, and
 * disables this object. The listener is stopped before the prefab cutscene and the map popup,
 * whose own skipped flags are checked afterwards, and restarted after them. Any skip from either
 * source leads straight to PlayerRecovery. Several steps depend on whether the player data strings
 * contain "Iris".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;

public class HeadquartersCutscene : MonoBehaviour
{
    public Transform vanaTransform;
    public SpriteRenderer vanaRenderer;
    public Transform irisTransform;
    public SpriteRenderer irisRenderer;
    public Transform cameraTarget;
    public Transform checkpointPosition;
    public GameObject vanaPortrait;
    public GameObject fairyBotPortrait;

    /// <summary>
    /// PlayerRecovery moves player objects 0 and 1 to these two points and spawns the Iris bot one
    /// unit left of player1Position.
    /// </summary>
    public Transform player1Position;
    public Transform player2Position;

    /// <summary>
    /// PlayerRecovery sets this active once the players have been repositioned.
    /// </summary>
    public GameObject sceneObjects;

    /// <summary>
    /// Passed to CutsceneController.PlayCutscene in the middle of CutsceneCoroutine.
    /// </summary>
    public GameObject cutscenePrefab;

    /// <summary>
    /// Added as a popup by MapCutscene; the static MapPopupController.lastCutsceneWasSkipped
    /// decides whether the final dialogue runs.
    /// </summary>
    public GameObject mapPopup;

    /// <summary>
    /// Kept across restarts of SkipCutsceneInput, so presses add up over segments: for example, one
    /// press before the prefab cutscene and two after it reach 3 and end the scene.
    /// </summary>
    int numberOfPresses = 0;

    public void Start()
    {
        // The same "Iris" check later gates the Iris dialogue lines and the Iris bot spawn in
        // PlayerRecovery.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")) {
            irisTransform.gameObject.SetActive(false);
        }
    }

    public void Cutscene()
    {
        // Both coroutines are started by string name so that StopCoroutine("SkipCutsceneInput")
        // can later stop the listener alone, while EndCutscene's StopAllCoroutines stops both.
        StartCoroutine("CutsceneCoroutine");
        StartCoroutine("SkipCutsceneInput");
    }
    IEnumerator SkipCutsceneInput()
    {
        // Nothing is counted during the first 0.3 seconds of gameTime.
        yield return gameTime.WaitForSeconds(.3f);

        while (true)
        {
            // Yielding first gives one input check per frame, and GetKeyDown is only true on the
            // frame the key goes down, so a held key counts once.
            yield return null;
            if (PressedButton())
            {
                numberOfPresses++;

                // Presses 1 and 2 only show the skip prompt; press 3 calls EndCutscene.
                if (numberOfPresses >= 1)
                {
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }
                if(numberOfPresses>= 3)
                {
                    EndCutscene();
                }

            }
        }
    }

    public void EndCutscene()
    {
        // This is called from inside SkipCutsceneInput. StopAllCoroutines halts that listener and
        // CutsceneCoroutine, but the rest of this method still runs because it is a plain call.
        // PlayerRecovery is then started fresh on this object.
        StopAllCoroutines();
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        StartCoroutine("PlayerRecovery");
    }

    public bool PressedButton()
    {
        // Either Escape or the skip button of the input profile for TButtonNavigation.myPlayer
        // counts as a press.
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown()) {
            return true;
        }
        return false;
    }

    IEnumerator CutsceneCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        // Time scale is forced to 1 so the timed waits below advance at normal speed.
        Time.timeScale = 1f;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        yield return gameTime.WaitForSeconds(.5f);
        // The flag is set here and cleared only in PlayerRecovery. The camera goes to the target
        // shifted 15 units back on z, so a target at (3,4,0) puts the camera at (3,4,-15). The 0.5
        // s tween matches the 0.5 s wait after it.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraTarget.position + Vector3.forward * -15f, .5f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(.5f);

        // The first living player turns toward Vana, and the Iris sprite is flipped to face the
        // scene.
        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.LookAt(vanaTransform.position);
        irisRenderer.flipX = true;
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")) {

            // The box opens at this object's position, is used for one Iris line, and is closed
            // before Vana turns.
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Iris1", gameObject, PortraitType.RightPortrait, fairyBotPortrait,
            "Idle", true, false, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        yield return gameTime.WaitForSeconds(.2f);
        vanaRenderer.flipX = true;
        yield return gameTime.WaitForSeconds(.5f);

        // One box stays open across the four lines below, each of which waits for its dialogue to
        // finish.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana0", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Surprised", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma0", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana01", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "EyesClosed", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana015", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Music and ambiance stop before the prefab cutscene; PlayRoomMusic brings room music back
        // after it.
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);

        // The listener is stopped so presses during the prefab cutscene are not counted here; that
        // cutscene reports its own skip through lastCutsceneWasSkipped.
        StopCoroutine("SkipCutsceneInput");

        // The returned IEnumerator is yielded directly, so this coroutine resumes only after the
        // prefab cutscene ends.
        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(cutscenePrefab, false, true, false, false, true, false);

        // If skipped, recovery runs inline and the remaining dialogue and the map popup are
        // dropped.
        if (PseudoSingleton<CutsceneController>.instance.lastCutsceneWasSkipped)
        {
            yield return PlayerRecovery();
            yield break;
        }


        // The listener restarts but numberOfPresses keeps its earlier count.
        StartCoroutine("SkipCutsceneInput");
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "TheyAreUnsighted", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana1", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "EyesClosed", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana2", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana3", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Facepalm", true, false, false));

        // This Iris line is inserted only when the flag is set, so Vana4 follows Vana3 directly
        // otherwise.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")) {

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Iris2", gameObject, PortraitType.RightPortrait, fairyBotPortrait,
            "Idle", true, false, false));

        }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana4", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana5", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Facepalm", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "EyesClosed", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma4", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "CryEyesSide", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma5", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "Angry", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma6", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "CryEyesSide", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana6", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "HappySad", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Alma7", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait,
            "Serious", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana7", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "EyesClosed", true, false, false));

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")) {
            // The Iris sprite turns back before her exchange with Vana, which runs only when the
            // flag is set.
            irisRenderer.flipX = false;

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Iris3", gameObject, PortraitType.RightPortrait, fairyBotPortrait,
            "Idle", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana10", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Surprised", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Iris4", gameObject, PortraitType.LeftPortrait, fairyBotPortrait,
            "Idle", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Iris5", gameObject, PortraitType.LeftPortrait, fairyBotPortrait,
            "Unhappy", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana11", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "EyesClosed", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Iris6", gameObject, PortraitType.LeftPortrait, fairyBotPortrait,
            "Idle", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana12", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "HappySad", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana13", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Idle", true, false, false));
        }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana14", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // The listener is stopped again before the map popup, which has its own skip flag.
        StopCoroutine("SkipCutsceneInput");


        // Yielding the IEnumerator directly waits until every popup has closed.
        yield return MapCutscene();

        if (MapPopupController.lastCutsceneWasSkipped)
        {
            // A skipped map leads to recovery without the final Vana15 line.
            yield return PlayerRecovery();
            yield break;
        }

        StartCoroutine("SkipCutsceneInput");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("HeadquartersCutscene", "Vana15", gameObject, PortraitType.RightPortrait, vanaPortrait,
            "Idle", true, false, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        StopCoroutine("SkipCutsceneInput");
        // Running recovery inline means this coroutine finishes only after recovery has completed.
        yield return PlayerRecovery();

        yield break;
    }


    public IEnumerator PlayerRecovery()
    {
        // On the inline paths this stops the listener; when started from EndCutscene it is already
        // stopped.
        StopCoroutine("SkipCutsceneInput");

        // The transition runs before the players are moved and the actors swapped, and
        // TransitionOut comes after.
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);

        //set to player position
        PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = player1Position.position;
        // Requires playerObjects to hold at least two entries.
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = player2Position.position;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")) {
            // With player1Position at (5,2,0), the bot appears at (4,2,0).
            PseudoSingleton<LevelController>.instance.EnableIrisBot(player1Position.position + Vector3.left);
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        yield return gameTime.WaitForSeconds(.3f);

        // The scene objects are restored and both cutscene actors hidden before cutscene mode
        // ends.
        sceneObjects.gameObject.SetActive(true);
        vanaTransform.gameObject.SetActive(false);
        irisTransform.gameObject.SetActive(false);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        // Recovery records the finished cutscene and clears the in-progress flag on every exit
        // path, whether the scene was skipped or finished.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HeadquartersCutscene");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("DuringBlacksmithAndHeadquartersCutscene");

        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);

        // Set only after the transition has fully finished.
        PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses = true;

        //Set checkpoint position
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = null;
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint =
            new TemporaryCheckpointLocation(checkpointPosition.position, PseudoSingleton<MapManager>.instance.playerRoom.areaName,
            PseudoSingleton<MapManager>.instance.playerRoom.sceneName);

        // This comes last because disabling the object stops every coroutine running on it,
        // including this one.
        gameObject.SetActive(false);
    }

    public void AddShardsToMap()
    {
        // Uses the same five names that MapCutscene passes to the map popup.
        string[] shardSceneNames = { "GardenBoss", "MuseumBoss", "AquariumBoss", "HighwayBoss", "FactoryBoss" };

        for(int i = 0; i < shardSceneNames.Length; i++)
        {
            // The Contains check prevents duplicate entries; for example, "GardenBoss" adds
            // "GardenBossIconActivated" only once.
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(shardSceneNames[i] + "IconActivated"))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(shardSceneNames[i] + "IconActivated");
            }
        }
    }

    public IEnumerator MapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(mapPopup, gameObject);
        // The newest entry in currentPopups is taken to be the one just added, and its
        // MapPopupController is put into cutscene mode with the five boss scene names.
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().
            EnterCutsceneMode(new string[] { "GardenBoss", "MuseumBoss", "AquariumBoss", "HighwayBoss", "FactoryBoss" });

        yield return gameTime.IndependentWaitSeconds(.2f);

        // Polls every 0.1 s until the popup list is empty, so any other open popup also keeps this
        // waiting.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(.1f);
        }

        // The flag is added here once the map closes, and PlayerRecovery adds it again afterward.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HeadquartersCutscene");
    }
}
