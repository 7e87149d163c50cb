/*
 * Plays the ending for this object during the escape sequence once the reaper is recorded as
 * defeated, then loads the explosion cutscene scene. EndingCutscene checks the conditions and
 * starts EndingCutsceneCoroutine, which runs the camera move, dialogue lines and overlays in
 * order. SkipCutsceneInput listens for skip presses alongside it. The natural finish and a skip
 * both end in EndCutsceneCoroutine, which records the outcome, sets the player room, clears memory
 * and pools, and changes scene.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GrimReaperEnding : MonoBehaviour
{
    /// <summary>
    /// Set when the cutscene begins and never cleared here, so any later call to EndingCutscene
    /// returns early.
    /// </summary>
    public bool cutsceneStarted;
    public GameObject grimReaperSprite;
    public GameObject myPortrait;
    public GameObject whiteOverlay;
    public GameObject blackOverlay;
    /// <summary>
    /// Counts skip presses: the first press shows the skip prompt and the third ends the cutscene.
    /// </summary>
    private int numberOfPresses;

    /// <summary>
    /// Does nothing unless the escape flag is set, the cutscene has not started, and the save's
    /// data strings contain "GrimReaperDefeated"; a rejected call can simply be repeated later.
    /// </summary>
    public void EndingCutscene()
    {
        if (RaquelBody.escapeCutscene == false)
        {
            return;
        }
        if (cutsceneStarted == true)
        {
            return;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GrimReaperDefeated") == true)
        {
            cutsceneStarted = true;
            // Started by name, so it can be stopped by name or by StopAllCoroutines.
            StartCoroutine("EndingCutsceneCoroutine");
        }
    }

    private IEnumerator EndingCutsceneCoroutine()
    {
        // The skip listener runs in parallel with the rest of this sequence.
        StartCoroutine("SkipCutsceneInput");
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1.0f;
        yield return gameTime.WaitForSeconds(0.5f);
        // The camera target is 15 units along negative z and 2 units above this object, e.g. an
        // object at (10,0,0) gives (10,2,-15).
        Vector3 cameraDestination = transform.position + Vector3.forward * -15.0f + Vector3.up * 2.0f;
        // SetUpdate(true) lets the tween run regardless of Time.timeScale.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraDestination, 1.0f).SetEase(Ease.OutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(1.0f);
        grimReaperSprite.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(0.75f);
        // The timer is also destroyed in EndCutsceneCoroutine, because a skip can reach that
        // routine before this step runs.
        if (PseudoSingleton<EscapeSequenceTimer>.instance != null)
        {
            Destroy(PseudoSingleton<EscapeSequenceTimer>.instance.gameObject);
        }
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", 
            "CraterTower0", gameObject, PortraitType.LeftPortrait, myPortrait, "Helmetless", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", 
            "CraterTowerAlma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", 
            "CraterTower1", gameObject, PortraitType.LeftPortrait, myPortrait, "Helmetless", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(1.0f);
        whiteOverlay.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(2.0f);
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // The next line passes a null portrait, so the portrait is supplied here as a voice-only
        // portrait.
        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = myPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC",
            "CraterTower2", gameObject, PortraitType.LeftPortrait, null, "Helmetless", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Stops the listener so a late skip cannot call EndCutscene, which would stop and restart
        // the ending routine.
        StopCoroutine("SkipCutsceneInput");
        yield return gameTime.WaitForSeconds(1.0f);
        StartCoroutine("EndCutsceneCoroutine");
    }

    public IEnumerator EndCutsceneCoroutine()
    {
        if (PseudoSingleton<EscapeSequenceTimer>.instance != null)
        {
            Destroy(PseudoSingleton<EscapeSequenceTimer>.instance.gameObject);
        }
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
        blackOverlay.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(0.25f);
        // Stores the saved-Raquel outcome before the scene changes.
        PseudoSingleton<GlobalGameData>.instance.currentData.lastFinalCutsceneLevel = FinalCutsceneLevel.SavedRaquel;
        PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription("CraterTowerExplosionCutscene");
        // Marks the cutscene room as visited.
        PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(PseudoSingleton<MapManager>.instance.playerRoom);
        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
        if (ObjectPoolManager.instance != null)
        {
            ObjectPoolManager.instance.ResetPools();
        }
        SceneManager.LoadScene("CraterTowerExplosionCutscene");
    }

    private IEnumerator SkipCutsceneInput()
    {
        // Presses made during the first 0.3 seconds are not counted.
        yield return gameTime.WaitForSeconds(0.3f);
        while (true)
        {
            // Yielding first makes the input check run once per frame.
            yield return null;
            if (PressedButton() == true)
            {
                numberOfPresses++;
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

    /// <summary>
    /// StopAllCoroutines halts the main sequence, the listener and any running ending routine on
    /// this component, so the ending routine is started exactly once afterwards.
    /// </summary>
    public void EndCutscene()
    {
        StopAllCoroutines();
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        StartCoroutine("EndCutsceneCoroutine");
    }

    public bool PressedButton()
    {
        // Counts as a skip if Escape is pressed or the skip button of the navigation player's
        // input profile goes down.
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
        {
            return true;
        }
        return false;
    }
}
