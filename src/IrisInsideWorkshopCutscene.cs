/*
 * Runs the one-time scene in which Iris tells her backstory inside the workshop. Start hides
 * sisSprite and stops if InsideWorkshopCutscene is already set or the Iris flag is missing.
 * Otherwise it waits for any running cutscene to end and starts WorkshopCutscene. That coroutine
 * takes over the players, camera and music and sets the story flags. It moves the Iris bot to
 * irisPos and plays the dialogue in two parts, split by a screen transition that teleports both
 * players and hides sisSprite. At the end it restores room music, the bot's behaviour and player
 * control.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class IrisInsideWorkshopCutscene : MonoBehaviour
{
    /// <summary>
    /// Focus point for the camera move, and the spot the players are placed next to during the
    /// transition.
    /// </summary>
    public Transform cameraPos;

    /// <summary>
    /// Target the Iris bot is sent to before the dialogue opens.
    /// </summary>
    public Transform irisPos;

    /// <summary>
    /// FMOD event path played during the backstory; PlayRoomMusic replaces it at the end.
    /// </summary>
    [FMODUnity.EventRef]
    public string irisBackstoryMusic;

    /// <summary>
    /// Stays visible only until the backstory plays. It is hidden when Start skips the scene and
    /// again while the screen is covered mid-scene.
    /// </summary>
    public GameObject sisSprite;

    private IEnumerator Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("InsideWorkshopCutscene"))
        {
            sisSprite.gameObject.SetActive(value: false);
            yield break;
        }
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            sisSprite.gameObject.SetActive(value: false);
            yield break;
        }
        do
        {
            yield return gameTime.WaitForSeconds(0.5);
        }
        while (PlayerInfo.cutscene);
        // Started by name, so the string must match the private WorkshopCutscene method.
        StartCoroutine("WorkshopCutscene");
    }

    private IEnumerator WorkshopCutscene()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1f;
        PseudoSingleton<FmodMusicController>.instance.StopMusic();
        yield return gameTime.WaitForSeconds(1.0);
        // Set after the first one-second wait. From then on, reloading the scene makes Start hide
        // sisSprite and skip the cutscene.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("InsideWorkshopCutscene");
        // Each of these three flags is added only when absent, so dataStrings gets no duplicates
        // if earlier scenes already set them, and later checks for them succeed.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ReadCrystalLog");
        }
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("NearWorkshopCutscene"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NearWorkshopCutscene");
        }
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisToldBackstory"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisToldBackstory");
        }
        // scriptedMovement stays true until the end of the coroutine.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        _ = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The camera target is cameraPos moved 15 units back on z and passed through
        // ClampPosition. The tween lasts one second, matching the wait that follows.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraPos.transform.position + Vector3.forward * -15f), 1f).SetEase(Ease.InOutSine);
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(irisBackstoryMusic);
        yield return gameTime.WaitForSeconds(1.0);
        // GoToTarget runs as a coroutine on the bot itself and is not awaited here. The two-second
        // wait below is the only pause before the dialogue opens.
        PseudoSingleton<LevelController>.instance.irisBot.GetComponent<IrisBotController>().StartCoroutine(PseudoSingleton<LevelController>.instance.irisBot.GetComponent<IrisBotController>().GoToTarget(irisPos.position, turnOffAfter: false, 1));
        yield return gameTime.WaitForSeconds(2.0);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Cry", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Alma", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Sad", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Cry", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(2.0);
        // The players are moved and sisSprite is hidden between TransitionIn and TransitionOut.
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
        // Indexes 0 and 1 are used directly, so playerObjects must hold at least two entries.
        // Player 0 lands one unit below cameraPos, and player 1 lands one unit below and one unit
        // right of it.
        PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = cameraPos.transform.position + Vector3.down;
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = cameraPos.transform.position + Vector3.down + Vector3.right;
        sisSprite.gameObject.SetActive(value: false);
        yield return gameTime.WaitForSeconds(2.0);
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);
        yield return gameTime.WaitForSeconds(1.0);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris3", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        // Alma2 is shown twice, here with the Idle animation and near the end with HappySad.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Alma2", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris4", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Angry", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris5", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Alma3", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris55", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "HappySad", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris6", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris7", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "HappySad", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris8", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Angry", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Iris9", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Angry", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("InsideLab", "Alma2", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Teardown order: room music, bot behaviour, camera control, then cutscene mode, with the
        // time scale reset to 1 last.
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
        PseudoSingleton<LevelController>.instance.irisBot.GetComponent<IrisBotController>().ResetBehaviour();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
    }
}
