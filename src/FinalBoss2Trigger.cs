/*
 * Plays the cutscene that opens the second final-boss fight and lets the player skip it. Cutscene
 * disables the trigger, switches the music, runs the dialogue prefab and dialogue boxes only while
 * seenThisCutscene is false, pans the camera to the boss, enables the boss, boundaries and door,
 * then pans back. SkipCutsceneInput runs beside it, and on the third press SkipCutscene stops both
 * coroutines and applies the same end state at once. Either path ends by setting the static
 * seenThisCutscene, which FinalBossController.Start waits on before the fight begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FinalBoss2Trigger : MonoBehaviour
{
    public GameObject trigger;
    public GameObject finalBossObject;
    public GameObject finalBossDialogue;
    public GameObject finalBossCameraBoundaries;

    /// <summary>
    /// Static, so it is shared by every instance and outlives this object. Outside the main story
    /// it is set before the dialogue checks, so those runs skip all dialogue.
    /// </summary>
    public static bool seenThisCutscene = false;

    public SpacePlatformsController spacePlatformsController;

    private GameObject dialogueInstance;

    /// <summary>
    /// Counts skip presses and is never reset, so presses add up over the whole life of this
    /// component.
    /// </summary>
    private int numberOfPresses = 0;

    public void PlayCutscene()
    {
        StartCoroutine(Cutscene());
    }

    public IEnumerator Cutscene()
    {
        trigger.gameObject.SetActive(false);
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1;

        yield return gameTime.WaitForSeconds(0.5f);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            seenThisCutscene = true;
        }

        PseudoSingleton<FmodMusicController>.instance.StopMusic();
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance();
        PseudoSingleton<LevelController>.instance.duringBoss = true;
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance();
        PseudoSingleton<FmodMusicController>.instance.PlayMusicFromDatabase("FinalBossPhase2");

        // Runs beside the rest of this coroutine and is ended only by the StopAllCoroutines calls
        // in Cutscene and SkipCutscene.
        StartCoroutine("SkipCutsceneInput");

        if (!seenThisCutscene)
        {
            dialogueInstance = Instantiate(finalBossDialogue, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
            dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.FinalBoss1;

            // Waits a frame at a time until the dialogue instance is destroyed, which Unity's
            // overloaded null check reports as null.
            while (dialogueInstance != null)
            {
                yield return null;
            }

            // These dialogue coroutines are started on this component, so SkipCutscene's
            // StopAllCoroutines halts them mid-dialogue.
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhostFinal", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Serious"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        Vector3 cameraInitPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The target is the boss position moved 15 units along negative z and 3.5 units up. The
        // 2-second wait below outlasts the 1.5-second tween.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(finalBossObject.transform.position + Vector3.forward * -15 + Vector3.up * 3.5f, 1.5f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(2f);

        spacePlatformsController.CloseDoor();
        finalBossCameraBoundaries.gameObject.SetActive(true);
        finalBossObject.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1f);

        if (!seenThisCutscene)
        {
            dialogueInstance = Instantiate(finalBossDialogue, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
            dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.FinalBoss2;

            while (dialogueInstance != null)
            {
                yield return null;
            }

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TalkWithGhostFinal", "Alma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Angry"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            dialogueInstance = Instantiate(finalBossDialogue, PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);

            dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.FinalBoss3;

            while (dialogueInstance != null)
            {
                yield return null;
            }

            yield return gameTime.WaitForSeconds(1);
        }

        // Returns to the position saved before the first pan, again over 1.5 seconds followed by a
        // 2-second wait.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraInitPos, 1.5f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(2f);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        // Ends SkipCutsceneInput so that no later press can skip a finished cutscene. The
        // statements after it still run because no yield follows.
        StopAllCoroutines();
        seenThisCutscene = true;
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("intro", 1f);
    }


    private IEnumerator SkipCutsceneInput()
    {
        // Presses made during the first 0.3 seconds are not counted.
        yield return gameTime.WaitForSeconds(0.3f);

        while (true)
        {
            yield return null;

            if (PressedButton())
            {
                numberOfPresses++;

                // This is always true after the increment, so every press shows the skip hint and
                // brings it to the front; the third press skips.
                if (numberOfPresses >= 1)
                {
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.transform.SetAsLastSibling();
                }

                if (numberOfPresses >= 3)
                {
                    SkipCutscene();
                }
            }
        }
    }

    public void SkipCutscene()
    {
        // Stops Cutscene, SkipCutsceneInput and any dialogue coroutines they started here,
        // wherever they had reached.
        StopAllCoroutines();
        StartCoroutine(SkipCutsceneCoroutine());
    }

    private IEnumerator SkipCutsceneCoroutine()
    {
        // Applies the end state of Cutscene directly. The camera is not tweened back, and clearing
        // scriptedMovement below is the only camera step.
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);

        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        if (dialogueInstance != null)
        {
            Destroy(dialogueInstance.gameObject);
        }
        spacePlatformsController.CloseDoor();

        finalBossCameraBoundaries.gameObject.SetActive(true);
        finalBossObject.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        // ExitCutsceneMode has already cleared scriptedMovement, as on the full path.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        seenThisCutscene = true;
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("intro", 1f);
    }

    public bool PressedButton()
    {
        // Either the Escape key or the skip button of the input profile for
        // TButtonNavigation.myPlayer counts as one press.
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
        {
            return true;
        }

        return false;
    }
}
