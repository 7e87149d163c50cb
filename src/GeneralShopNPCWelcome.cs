/*
 * Plays a one-time welcome scene for the linked GeneralShopNPC. Start checks a saved per-name flag
 * and skips for good if the NPC has under 24 hours left. Otherwise it waits for any running
 * cutscene to end, saves the flag and starts NPCWelcome. NPCWelcome holds the NPC through
 * duringInteraction, moves the camera to it and runs the dialogue, and ActivateBools also releases
 * that hold.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GeneralShopNPCWelcome : SkippableCutsceneBase
{

    public GeneralShopNPC myNPC;
    IEnumerator Start()
    {
        //if the player has met the intro cutscene before, the background characters do not need to welcome the player
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("NPCWelcome" + myNPC.npcName))
        {
            yield break;
        }
        // Same 24-hour threshold as nearDeath. The flag is saved anyway, so the welcome never
        // shows later even if the NPC regains time.
        if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(myNPC.npcName) < 24)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NPCWelcome" + myNPC.npcName);
            yield break;
        }

        //wait for the cutscene to be done before starting their own interaction;
        do
        {
            // Waits at least one half-second step, then keeps waiting while another cutscene runs.
            yield return gameTime.WaitForSeconds(0.5f);
        } while (PlayerInfo.cutscene);

        // Saved before the scene plays, so it will not repeat even if skipped or cut short.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NPCWelcome" + myNPC.npcName);
        StartCoroutine("NPCWelcome");
    }

    IEnumerator NPCWelcome()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        // Forces normal speed for the scene.
        Time.timeScale = 1;

        PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met = true;
        // Holds the NPC's idle timer in IdleCoroutine for the length of the scene.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (myNPC.lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The camera tweens over 1 s to the NPC, 15 units back on z and clamped to the camera
        // bounds; the 1 s wait below matches it.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15f), 1f).SetEase(Ease.InOutSine);

        // Skip input is listened for only between here and the StopCoroutine after the box closes.
        StartCoroutine("SkipCutsceneInput");
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome", gameObject, currentPortraitDirection, myNPC.portraitPrefab, "Surprised", true, myNPC.flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome2", gameObject, currentPortraitDirection, myNPC.portraitPrefab, "Surprised", true, myNPC.flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome25", gameObject, currentPortraitDirection, myNPC.portraitPrefab, "Laugh", true, myNPC.flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma2", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide", true, false, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome3", gameObject, currentPortraitDirection, myNPC.portraitPrefab, "Shy", true, myNPC.flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        StopCoroutine("SkipCutsceneInput");

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }


    /// <summary>
    /// Adds to the base behaviour by releasing the NPC's interaction hold, which NPCWelcome
    /// otherwise clears only at its end.
    /// </summary>
    public override void ActivateBools()
    {
        base.ActivateBools();

        myNPC.duringInteraction = false ;
    }
}
