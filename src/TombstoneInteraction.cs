/*
 * Runs the tombstone inspection as a cutscene: Interaction moves the trigger aside and starts
 * MapTerminalCoroutine, which plays the tombstone text, then one-time follow-up scenes gated by
 * flags in the player's dataStrings. Alma's reaction plays once, guarded by
 * "AlmaReactedToDoctorsTombstone". The Iris flashback needs "Iris" and not yet
 * "TombstoneFlashback". It swaps music, plays the tombstoneFlashback cutscene and opens Iris's
 * quest dialogue. The coroutine finally restores room music, the camera, cutscene mode and the
 * trigger position, so Interaction and the coroutine's last lines must stay paired.
 */
using System.Collections;
using UnityEngine;

public class TombstoneInteraction : MonoBehaviour
{
    public GameObject interactionTrigger;
    /// <summary>
    /// Cutscene object handed to CutsceneController.PlayCutscene during the Iris flashback.
    /// </summary>
    public GameObject tombstoneFlashback;

    [FMODUnity.EventRef]
    public string irisBackstoryMusic;

    public void Interaction(PlayerInfo targetPlayer)
    {
        // The trigger is shifted up 355 units here and shifted back by exactly the same amount at
        // the end of the coroutine, so the two offsets must stay equal.
        targetPlayer.myCharacter.nearNPC = false;
        interactionTrigger.transform.position += Vector3.up * 355;

        // Started by name, so renaming the coroutine method silently breaks this call.
        StartCoroutine("MapTerminalCoroutine");
    }

    IEnumerator MapTerminalCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // Forces normal time speed so the dialogue coroutines below run even if the game was
        // slowed or paused.
        Time.timeScale = 1;

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Tombstone", "Tombstone", this.gameObject, PortraitType.LeftPortrait, null, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Each flag is added before its dialogue plays, so every one-time scene is marked as seen
        // as soon as it begins.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaReactedToDoctorsTombstone"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AlmaReactedToDoctorsTombstone");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Tombstone", "Alma", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "SilenceCry"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        // Both conditions are read from the same dataStrings list: "Iris" must be present and
        // "TombstoneFlashback" absent, so the flashback runs at most once and only after Iris is
        // recorded.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TombstoneFlashback"))
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TombstoneFlashback");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Tombstone", "Iris", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            PseudoSingleton<FmodMusicController>.instance.PlayMusic(irisBackstoryMusic);
            // PlayCutscene's return value is yielded directly rather than wrapped in
            // StartCoroutine, so the quest-intro dialogue waits on whatever it returns.
            yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(tombstoneFlashback);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "CryEyesSide"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        // Room music is restored on every path, which undoes the StopMusic and backstory music of
        // the flashback branch.
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        interactionTrigger.transform.position -= Vector3.up * 355;
    }

}
