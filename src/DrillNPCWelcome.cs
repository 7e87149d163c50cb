/*
 * Runs a one-time introduction with a digging NPC: Start uses the saved flag, remaining NPC time
 * and the inventory to choose between playing the full welcome, resuming a half-finished one, or
 * just waiting. NPCWelcome plays the dialogue, hands over a shovel and shows the dig arrows, then
 * chains into WaitForTreasurePhotos, which plays a closing talk once TreasurePhotos is owned.
 * WaitForShovel only plays the item popup and dig tutorial once a shovel is held.
 * LevelController.dontPassTime is set on the welcome and resume paths and cleared at the end of
 * WaitForTreasurePhotos. ActivateBools jumps straight to the state after the handover.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DrillNPCWelcome : SkippableCutsceneBase
{
    /// <summary>
    /// NPC whose name keys the save flag, the dialogue lines and the NPC data, and whose
    /// interaction trigger this class hides and restores.
    /// </summary>
    public DrillNPC myNPC;
    /// <summary>
    /// Each arrow's parent must carry a DigHole component, because Start reads it to skip arrows
    /// over holes that are already used.
    /// </summary>
    public GameObject[] digTutorialArrows;
    /// <summary>
    /// targetCameraPos is where the camera pans before the arrows appear; shovelIcon is the sprite
    /// popped up during the handover, positioned relative to its parent.
    /// </summary>
    public Transform targetCameraPos, shovelIcon;

    /// <summary>
    /// Chooses a path when the scene starts. With no NPC time left and no shovel, only
    /// WaitForShovel runs. With time left and the flag already saved, the scene resumes. Otherwise
    /// it waits for the player to come close.
    /// </summary>
    IEnumerator Start()
    {
        // With no NPC time left the welcome never plays; the shovel popup is still offered once a
        // shovel appears in the inventory.
        if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(myNPC.npcName) <= 0)
        {
            if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Shovel") == 0)
                StartCoroutine("WaitForShovel");

            yield break;
        }

        // The flag is saved before the cutscene starts, so finding it means the welcome already
        // began on an earlier run.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("NPCWelcome" + myNPC.npcName))
        {
            // A quit before the handover leaves no shovel; grant it now and show its popup.
            if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("TreasurePhotos") == 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Shovel") == 0)
            {
                // Adding the item first lets WaitForShovel pass its wait at once and show the
                // popup.
                PseudoSingleton<Helpers>.instance.AddPlayerItem("Shovel", 1);

                StartCoroutine("WaitForShovel");
            }

            // This also holds right after the grant above, so a resume with no shovel ends up
            // running both WaitForShovel and WaitForTreasurePhotos.
            if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("TreasurePhotos") == 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Shovel") > 0)
            {
                // Only arrows over holes that are not yet used are shown again; each arrow's
                // parent needs a DigHole for the HoleUsed call.
                foreach(GameObject g in digTutorialArrows)
                    if(!g.transform.parent.GetComponent<DigHole>().HoleUsed())
                        g.SetActive(true);

                // Time stays frozen until WaitForTreasurePhotos finishes; no other place in this
                // class clears this flag.
                PseudoSingleton<LevelController>.instance.dontPassTime = true;

                StartCoroutine("WaitForTreasurePhotos");
            }
            
            yield break;
        }
        else
            myNPC.interactionTrigger.gameObject.SetActive(false);

        PseudoSingleton<LevelController>.instance.dontPassTime = true;

        // Polls every 0.25 s until no cutscene runs and the nearest player is within 9 units of
        // the NPC; a player 9.5 units away keeps it waiting.
        do
            yield return gameTime.WaitForSeconds(0.25f);
        while(PlayerInfo.cutscene || Vector3.Distance(PseudoSingleton<Helpers>.instance.GetNearestPlayer(myNPC.transform.position).transform.position, myNPC.transform.position) > 9);

        // Saved before the cutscene so that leaving partway sends the next Start into the resume
        // branch instead of replaying the welcome.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NPCWelcome" + myNPC.npcName);

        StartCoroutine("NPCWelcome");
    }

    /// <summary>
    /// Full first-meeting scene: dialogue, shovel handover, pan to the dig arrows, then a hand-off
    /// to WaitForTreasurePhotos. Each dialogue step is awaited, so the lines play strictly in
    /// order.
    /// </summary>
    IEnumerator NPCWelcome()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        Time.timeScale = 1;

        PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met = true;

        myNPC.duringInteraction = true;

        myNPC.FacePlayer();

        // By default the NPC portrait sits right and almaPortraitType left; both swap when
        // myNPC.lookingRight is set.
        PortraitType myNPCPortraitType = PortraitType.RightPortrait, almaPortraitType = PortraitType.LeftPortrait;

        if(myNPC.lookingRight)
        {
            myNPCPortraitType = PortraitType.LeftPortrait;
            almaPortraitType = PortraitType.RightPortrait;
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        Vector3 oldCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        // Pans to the NPC over 1 s, pulled back 15 units along z and passed through ClampPosition;
        // the 1 s wait below matches the tween length.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15f), 1).SetEase(Ease.InOutSine);

        // Starting dialogue...
        StartCoroutine("SkipCutsceneInput");
        
        // SkipCutsceneInput, started just above, runs alongside the dialogue until it is stopped
        // for the handover.
        yield return gameTime.WaitForSeconds(1);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Frames the midpoint of the NPC and the first alive player, 15 units back. An NPC at x 0
        // and a player at x 6 centre the camera at x 3. This target is not clamped.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove((myNPC.transform.position + PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position) * 0.5f - Vector3.forward * 15f, 0.5f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma", gameObject, almaPortraitType, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome2", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma2", gameObject, almaPortraitType, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome3", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma3", gameObject, almaPortraitType, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome4", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Giving shovel...
        StopCoroutine("SkipCutsceneInput");

        // Skip input is stopped just before this point, so the handover below plays in full; it
        // restarts before the next dialogue.
        shovelIcon.gameObject.SetActive(true);
        // The icon starts at zero scale on its parent's origin, then grows to full size while
        // rising 4.5 units with an overshoot over 0.45 s.
        shovelIcon.transform.localScale = Vector3.zero;
        shovelIcon.transform.localPosition = Vector3.zero;

        shovelIcon.transform.DOScale(Vector3.one, 0.45f).SetEase(Ease.OutBack);
        shovelIcon.transform.DOLocalMoveY(4.5f, 0.45f).SetEase(Ease.OutBack);

        yield return gameTime.WaitForSeconds(1);

        string newItemMessage = PseudoSingleton<Helpers>.instance.GetNewItemText("Shovel");

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);

        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, newItemMessage);

        // One frame passes before currentPopups is polled, so the count is not read in the same
        // frame the popup was requested.
        yield return null;

        while(PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            yield return null;

        // The shovel enters the inventory only after every popup has closed.
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Shovel", 1);

        // Swaps to the flash material before shrinking the icon away; the 0.6 s wait covers the
        // 0.45 s shrink.
        shovelIcon.GetComponent<SpriteRenderer>().material = PseudoSingleton<Lists>.instance.flashMaterial;

        shovelIcon.transform.DOScale(Vector3.zero, 0.45f).SetEase(Ease.InBack);

        yield return gameTime.WaitForSeconds(0.6f);

        StartCoroutine("SkipCutsceneInput");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma4", gameObject, almaPortraitType, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome5", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Pans to targetCameraPos, 15 units back and clamped, before the dig arrows are enabled.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(targetCameraPos.position + Vector3.forward * -15f), 1).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1);

        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(digTutorialArrows, true);

        yield return gameTime.WaitForSeconds(0.3f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome6", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma5", gameObject, almaPortraitType, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Hands back the camera, cutscene mode and time scale, while dontPassTime stays set until
        // the closing scene ends.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        Time.timeScale = 1;

        StopCoroutine("SkipCutsceneInput");

        // Shows the dig tutorial with argument 12; WaitForTreasurePhotos hides it again when its
        // own scene starts.
        PseudoSingleton<TutorialController>.instance.ShowTutorial("Terms", "DigTutorial", 12);

        myNPC.duringInteraction = false;

        myNPC.interactionTrigger.gameObject.SetActive(true);

        // Chains into the closing scene, which waits for TreasurePhotos.
        StartCoroutine("WaitForTreasurePhotos");
    }

    /// <summary>
    /// Closing scene that plays once TreasurePhotos is owned; it repeats the camera moves of
    /// NPCWelcome and then releases the frozen time.
    /// </summary>
    IEnumerator WaitForTreasurePhotos()
    {
        // Polls every 0.3 s and needs both an owned TreasurePhotos and no running cutscene, so it
        // does not start on top of another cutscene.
        while(PseudoSingleton<Helpers>.instance.PlayerHaveItem("TreasurePhotos") == 0 || PlayerInfo.cutscene)
            yield return gameTime.WaitForSeconds(0.3f);

        PseudoSingleton<TutorialController>.instance.HideTutorial(true);

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        Time.timeScale = 1;

        PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met = true;

        myNPC.duringInteraction = true;

        myNPC.FacePlayer();

        PortraitType myNPCPortraitType = PortraitType.RightPortrait, almaPortraitType = PortraitType.LeftPortrait;

        if(myNPC.lookingRight)
        {
            myNPCPortraitType = PortraitType.LeftPortrait;
            almaPortraitType = PortraitType.RightPortrait;
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        Vector3 oldCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15f), 1).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome7", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove((myNPC.transform.position + PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position) * 0.5f - Vector3.forward * 15f, 0.5f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma6", gameObject, almaPortraitType, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome8", gameObject, myNPCPortraitType, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma7", gameObject, almaPortraitType, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        Time.timeScale = 1;

        PseudoSingleton<TutorialController>.instance.ShowTutorial("Terms", "TreasurePhotosTutorial", 12);

        // Time is allowed to pass again here after the welcome or resume path froze it.
        PseudoSingleton<LevelController>.instance.dontPassTime = false;

        myNPC.duringInteraction = false;

        myNPC.interactionTrigger.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops every coroutine on this component, including NPCWelcome, SkipCutsceneInput and any
    /// wait loops, before calling the base, then puts the scene into its state after the handover.
    /// </summary>
    public override void ActivateBools()
    {
        StopAllCoroutines();

        base.ActivateBools();

        myNPC.duringInteraction = false;

        myNPC.interactionTrigger.gameObject.SetActive(true);

        // Grants the shovel only if it is missing; WaitForShovel then sees it at once and plays
        // the popup and dig tutorial.
        if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Shovel") == 0)
        {
            PseudoSingleton<Helpers>.instance.AddPlayerItem("Shovel", 1);

            StartCoroutine("WaitForShovel");
        }

        // Unlike the resume path in Start, every arrow is enabled here, whether or not its hole is
        // used.
        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(digTutorialArrows, true);

        // Restarted because StopAllCoroutines above also ended any earlier wait.
        StartCoroutine("WaitForTreasurePhotos");
    }

    /// <summary>
    /// Only plays the shovel popup and the dig tutorial and never adds the item itself, so the
    /// shovel must be granted elsewhere or obtained by the player.
    /// </summary>
    IEnumerator WaitForShovel()
    {
        while(PseudoSingleton<Helpers>.instance.PlayerHaveItem("Shovel") == 0 || PlayerInfo.cutscene)
            yield return gameTime.WaitForSeconds(0.3f);

        PseudoSingleton<TutorialController>.instance.HideTutorial(true);

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        Time.timeScale = 1;

        // Giving shovel...
        yield return gameTime.WaitForSeconds(0.7f);

        string newItemMessage = PseudoSingleton<Helpers>.instance.GetNewItemText("Shovel");

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);

        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, newItemMessage);

        yield return null;

        while(PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            yield return null;

        // Arrows are enabled only after the popup has been dismissed.
        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(digTutorialArrows, true);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        Time.timeScale = 1;

        PseudoSingleton<TutorialController>.instance.ShowTutorial("Terms", "DigTutorial", 12);

        myNPC.duringInteraction = false;

        myNPC.interactionTrigger.gameObject.SetActive(true);
    }
}
