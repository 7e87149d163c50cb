/*
 * Plays a one-time scene after the eagle boss. Start checks a save flag, then records the flag and
 * a checkpoint here. It shows the players' dead sprites and tweens depth-of-field focus distance
 * from 0 to 1000. Then it has the players get up, runs an optional Iris dialogue, pans the camera
 * to a crystal and back, and saves. From the focus tween onward, SkipCutsceneInput runs beside
 * Start. On the third skip press it calls EndCutscene, which stops every coroutine and runs Skip,
 * a shorter ending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.PostProcessing;

public class AfterEagleBossCutscene : MonoBehaviour
{
    public GameObject overlay;

    // For camera panning
    public Transform crystalPosition;

    // Skip
    int numberOfPresses = 0;

    // Dialogue
    public GameObject irisPortrait;

    IEnumerator Start()
    {
        yield return null;

        // If the loaded slot already has the flag added below, the object deactivates itself, so
        // the scene plays at most once per slot.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("AfterEagleBossCutscene"))
        {
            gameObject.SetActive(false);
            yield break;
        }

        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
        overlay.gameObject.SetActive(true);
        // The slot's last terminal is cleared, a checkpoint is set at this object's position in
        // the player's current room, and the flag is added. All of this happens before any wait,
        // so it holds in memory even if the scene is skipped.
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = null;
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint = new TemporaryCheckpointLocation(transform.position, PseudoSingleton<MapManager>.instance.playerRoom.areaName, PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HighwaysPinIconActivated");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("NorthGatePinIconActivated");
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add("AfterEagleBossCutscene");
        yield return gameTime.WaitForSeconds(0.25f);
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = true;
        // The settings are read as a copy, changed and assigned back, because changing the copy
        // alone does not reach the profile. A focus distance of 0 is the start value for the tween
        // below.
        DepthOfFieldModel.Settings dofSettings = PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings;
        dofSettings.focusDistance = 0;
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
        PlayerInfo.cutscene = true;

        yield return gameTime.WaitForSeconds(0.05f);

        StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));

        // The camera sits 15 units back along -z and 0.5 up from this object. Player i stands
        // 1.5·i units to the right, so the second player is at +1.5 and the third at +3.
        PseudoSingleton<CameraSystem>.instance.transform.position = transform.position + (Vector3.forward * -15f) + (Vector3.up * 0.5f);
        for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; ++i)
        {
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.transform.position = transform.position + (Vector3.right * i * 1.5f);
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.SetDeadPlayerSprite();
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.axis = Vector3.zero;
            // Input axis and physics delta are zeroed so that leftover movement does not carry
            // into the posed scene.
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myPhysics.delta = Vector3.zero;
            PseudoSingleton<PlayersManager>.instance.players[i].StartCoroutine("DelayedOnEnable");
        }
        if (PseudoSingleton<LevelController>.instance.currentDogs != null)
        {
            foreach (GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs)
            {
                // Each dog is synced through CopyOtherObject with the first alive player's
                // physics, then moved 2 units further right.
                dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>(), false);
                dog.transform.position += Vector3.right * 2f;
            }
        }
        yield return new WaitForSeconds(2f);
        Vector3 playerPos = PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myTransform.position;
        for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; ++i)
        {
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.SetDeadPlayerSprite();
        }

        // Skip presses are read only from here on. Before this point there is no way to skip.
        StartCoroutine("SkipCutsceneInput");
        // The tween changes only the local dofSettings copy over 4.5 seconds. The 5-second loop
        // pushes that copy into the profile every frame, so a write after the tween ends carries
        // the final 1000.
        DOTween.To(() => dofSettings.focusDistance, x => dofSettings.focusDistance = x, 1000, 4.5f).SetEase(Ease.OutSine);
        float endTime = Time.time + 5.0f;
        while (Time.time < endTime)
        {
            yield return null;
            PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
        }

        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = false;

        for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; ++i)
        {
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myAnimations.PlayAnimation("GettingUpSlow", 1, 0, 1f, false, true);
        }
        yield return new WaitForSeconds(2.7f);

        // The Iris dialogue runs only when the player data has the Iris flag. Otherwise the scene
        // goes straight to the camera pan.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AfterEagleBoss", gameObject, PortraitType.LeftPortrait, irisPortrait, "Unhappy", true, false, false, "", 0));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        
        yield return new WaitForSeconds(0.5f);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The start position is kept so the second tween can return the camera. It moves to the
        // crystal in 1 second, then back in 1 second, and each move is covered by a 2-second wait.
        Vector3 startPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(crystalPosition.position + (Vector3.forward * -15f), 1.0f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(2f);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(startPos, 1.0f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(2f);

        // Input watching ends here so a late third press cannot start Skip after the normal
        // ending.
        StopCoroutine("SkipCutsceneInput");

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        // Only MainStory games save when the scene ends.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            PseudoSingleton<GlobalGameData>.instance.SaveData();
        }
        PlayerInfo.cutscene = false;
    }

    IEnumerator Skip()
    {
        // StopAllCoroutines has ended Start's loop, so the focus tween no longer reaches the
        // profile. Depth of field is turned off here instead.
        DepthOfFieldModel.Settings dofSettings = PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings;
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.settings = dofSettings;
        PseudoSingleton<LevelPostProcessingController>.instance.currentPostProcessProfile.depthOfField.enabled = false;

        PlayerInfo.cutscene = false;

        for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.players.Count; ++i)
        {
            // Players play the single get-up animation rather than the slow one used by the full
            // scene.
            PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myAnimations.PlayAnimation("GettingUpSingle", 1, 0, 1f);
        }

        yield return new WaitForSeconds(0.5f);
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        yield return new WaitForSeconds(0.08f);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            PseudoSingleton<GlobalGameData>.instance.SaveData();
        }

        PlayerInfo.cutscene = false;
    }

    IEnumerator SkipCutsceneInput()
    {
        // Presses are ignored for the first 0.3 seconds, then checked once per frame.
        yield return gameTime.WaitForSeconds(0.30f);
        while (true)
        {
            yield return null;
            if (PressedButton())
            {
                numberOfPresses += 1;
                // The field counts presses across frames. The first press shows the skip prompt,
                // and the third calls EndCutscene, so presses one and two only show the text.
                if (numberOfPresses >= 1)
                {
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }
                if (numberOfPresses >= 3)
                {
                    EndCutscene();
                }
            }
        }
    }

    // Skip
    public void EndCutscene()
    {
        // This call comes from inside SkipCutsceneInput, so it also ends that loop and Start. The
        // prompt is hidden and any dialogue box is closed before Skip starts.
        StopAllCoroutines();
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);

        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();

        StartCoroutine("Skip");
    }

    public bool PressedButton()
    {
        // A press counts on the frame Escape or the skip button of the input profile for
        // TButtonNavigation.myPlayer goes down.
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
        {
            return true;
        }
        return false;
    }

}
