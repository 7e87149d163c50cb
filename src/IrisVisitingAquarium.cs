/*
 * Plays the aquarium arrival scene with Iris once, using the effect and boss preview inherited
 * from VisitingDungeonBase. Start clears "AquariumPinIconActivated" and exits when the boss
 * preview was already seen, the scene was already played or the aquarium boss is defeated.
 * Otherwise it polls every 0.5 s until the flag is still set, the first alive player is grounded,
 * no enemies hold the music and no cutscene runs. IrisTutorial swaps the pin flag for
 * "VisitingAquariumCutscene" and runs StartEffect, an Iris line, the boss preview, then Alma and
 * Iris lines, before restoring control and room music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IrisVisitingAquarium : VisitingDungeonBase
{

    private IEnumerator Start()
    {
        if (!Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield break;
        }
        // Without the pin flag nothing is cleared, so a later load with the flag set can still
        // reach the scene.
        if (!Helpers.instance.GetPlayerData().dataStrings.Contains("AquariumPinIconActivated"))
        {
            yield break;
        }
        // bossName comes from the base class and is appended to the prefix, so a boss named X is
        // checked as "BossPreviewX".
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("BossPreview" + this.bossName))
        {
            Helpers.instance.GetPlayerData().dataStrings.Remove("AquariumPinIconActivated");
            yield break;
        }
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("VisitingAquariumCutscene"))
        {
            Helpers.instance.GetPlayerData().dataStrings.Remove("AquariumPinIconActivated");
            yield break;
        }
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("AquariumBossDefeated"))
        {
            Helpers.instance.GetPlayerData().dataStrings.Remove("AquariumPinIconActivated");
            yield break;
        }
        do
        {
            yield return gameTime.WaitForSeconds(0.5f);
        }
        // The pin flag is re-read on every poll, so if it is removed while waiting, this loop
        // keeps waiting instead of playing the scene.
        while (!Helpers.instance.GetPlayerData().dataStrings.Contains("AquariumPinIconActivated") 
               || !PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded 
              || LevelController.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene);
        StartCoroutine("IrisTutorial");
    }

    public IEnumerator IrisTutorial()
    {
        // Both flag changes come before any wait, so any later Start of this component exits at
        // the "VisitingAquariumCutscene" check.
        Helpers.instance.GetPlayerData().dataStrings.Remove("AquariumPinIconActivated");
        Helpers.instance.GetPlayerData().dataStrings.Add("VisitingAquariumCutscene");
        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers();
        Time.timeScale = 1f;
        base.StartCoroutine("SkipCutsceneInput");
        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartEffect();

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingAquarium", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Unhappy"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        
        // Skip input is stopped for the boss preview and started again afterwards, so it is not
        // handled while BossPreviewCutscene runs.
        base.StopCoroutine("SkipCutsceneInput");
        yield return BossPreviewCutscene();
        base.StartCoroutine("SkipCutsceneInput");

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingAquariumAlma", base.gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Serious"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "VisitingAquariumIris2", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Unhappy"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);
        base.StopCoroutine("SkipCutsceneInput");
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
        FmodMusicController.instance.PlayRoomMusic();
        yield break;
    }

}
