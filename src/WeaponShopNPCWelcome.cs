/*
 * Plays a one-time welcome cutscene for the weapon shop NPC when the scene starts. It is recorded
 * in player data as "NPCWelcome" plus the NPC name. Start skips the cutscene if that entry exists,
 * and marks it as seen without playing when the NPC has under 24 hours left. Otherwise it waits
 * until no other cutscene runs. NPCWelcome locks the players and camera, alternates the NPC's
 * lines with Alma's, then releases everything.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class WeaponShopNPCWelcome : SkippableCutsceneBase
{
    public WeaponShopNPC myNPC;
    IEnumerator Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("NPCWelcome" + myNPC.npcName))
        {
            yield break;
        }
        // Same under-24 test as WeaponShopNPC.nearDeath. The welcome is marked as seen, so it
        // never plays later, even if hours are added back.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(myNPC.npcName) < 24)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NPCWelcome" + myNPC.npcName);
            yield break;
        }
        // The do/while always waits at least 0.5 seconds, then keeps polling every half second
        // while another cutscene is active.
        do
        {
            yield return gameTime.WaitForSeconds(0.5f);
        }
        while (PlayerInfo.cutscene);
        // Written before the cutscene starts, so the welcome counts as seen even if it is skipped.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NPCWelcome" + myNPC.npcName);
        StartCoroutine("NPCWelcome");
        yield break;
    }

    IEnumerator NPCWelcome()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1f;
        PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met = true;
        // Holds the NPC's idle and polishing timers and turns it to the player for the scene.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();
        PortraitType thisNPCsPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (myNPC.lookingRight)
        {
            thisNPCsPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // Tweens the camera over 1 second toward the NPC, 15 units back on z, clamped by the
        // camera system.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + (Vector3.forward * -15f)), 1).SetEase(Ease.InOutSine);
        // SkipCutsceneInput is started by name so that the matching StopCoroutine after the last
        // line can end it.
        StartCoroutine("SkipCutsceneInput");
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome", gameObject, thisNPCsPortraitDirection, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Alma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Curious", true, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome2", gameObject, thisNPCsPortraitDirection, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Alma2", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome3", gameObject, thisNPCsPortraitDirection, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Alma3", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome4", gameObject, thisNPCsPortraitDirection, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        StopCoroutine("SkipCutsceneInput");
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
        yield break;
    }

    /// <summary>
    /// Extends the base reset by clearing the NPC's interaction flag, which lets its idle and
    /// polishing timers run again.
    /// </summary>
    public override void ActivateBools()
    {
        base.ActivateBools();
        myNPC.duringInteraction = false;
    }
}
