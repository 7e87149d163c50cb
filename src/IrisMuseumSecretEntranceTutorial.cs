/*
 * Runs a one-time visit to the museum's secret entrance, using bossName, fairyBotPortrait,
 * StartEffect, BossPreviewCutscene and SkipCutsceneInput inherited from VisitingDungeonBase. Start
 * reads flags to decide whether to play the visit, skip it, or mark it done without showing it.
 * When it plays, Start waits for a calm moment and starts IrisTutorial, which wraps two dialogues
 * around the boss preview. MuseumPinIconActivated is cleared once the tutorial is settled either
 * way.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class IrisMuseumSecretEntranceTutorial : VisitingDungeonBase
{
    private IEnumerator Start()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield break;
        }
        // The next three exits all clear MuseumPinIconActivated: when the museum boss is defeated
        // or the entrance is open, when this boss was previewed, or when the tutorial already ran.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated") || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumEntranceOpen"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BossPreview" + bossName))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumSecretEntranceTutorial"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
            yield break;
        }
        // If the pin flag is missing, or FinishedFirstPart is not set,
        // MuseumSecretEntranceTutorial is stored without anything shown. Later loads then stop at
        // the earlier check, and the tutorial never plays.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumPinIconActivated"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumSecretEntranceTutorial");
            yield break;
        }
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumSecretEntranceTutorial");
            yield break;
        }
        // Polls once per second until the first alive player is grounded, no music-activating
        // enemies remain and no cutscene runs.
        do
        {
            yield return gameTime.WaitForSeconds(1.0);
        }
        while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene);
        StartCoroutine("IrisTutorial");
    }

    public IEnumerator IrisTutorial()
    {
        // Both flag changes happen before any wait, so an interrupted cutscene is still recorded
        // as done and the pin flag is gone.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumSecretEntranceTutorial");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1f;
        // Started and stopped by name. In Unity, StopCoroutine with a string stops only coroutines
        // started with that same string, so all these calls must stay in the name form.
        StartCoroutine("SkipCutsceneInput");
        yield return gameTime.WaitForSeconds(0.5);
        yield return StartEffect();
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisVisitingMuseum", "Entrance1", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Unhappy", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Skip input is off during the boss preview and switched on again for the closing
        // dialogue.
        StopCoroutine("SkipCutsceneInput");
        yield return BossPreviewCutscene();
        StartCoroutine("SkipCutsceneInput");
        yield return gameTime.WaitForSeconds(0.5);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisVisitingMuseum", "Entrance2", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Neutral", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisVisitingMuseum", "Entrance3", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5);
        StopCoroutine("SkipCutsceneInput");
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
        // Room music restarts only after cutscene mode has been left.
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
    }
}
