/*
 * Drives a researcher NPC whose behaviour depends on how many hours it has left and on flags in
 * the player's dataStrings. OnEnable picks a starting state from those hours, and the NPCBehaviour
 * coroutine then keeps cycling idle, left-work and right-work spots until the hours drop below 24
 * or reach 0. Interaction starts either the normal or the near-death dialogue. The normal dialogue
 * moves through a flag chain: MetResearcher, then ResearcherFlashbackCutscene with its staged
 * flashback and map pin, then ResearcherQuestComplete once the research item is handed over. Every
 * coroutine shares duringInteraction with the base class, so a conversation pauses the patrol
 * timers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResearcherNPC : NPCCharacter
{
    /// <summary>
    /// Spots the NPC walks to with MoveTo. Only their positions are read; nearDeathPosition is also
    /// where the NPC is placed while dying.
    /// </summary>
    public Transform idlePosition;
    public Transform workingLeftPosition;
    public Transform workingRightPosition;
    public Transform nearDeathPosition;
    /// <summary>
    /// Popup prefab handed to PopupManager in MapCutscene; the newest popup's MapPopupController is
    /// put into cutscene mode with iconList.
    /// </summary>
    public GameObject mapPopup;
    /// <summary>
    /// Prefab instantiated for the flashback in ResearchQuestCutscene. It must carry a
    /// ResearcherLabFlashback component exposing cameraPos and an "UnsightedAttack" coroutine.
    /// </summary>
    public GameObject researcherLabCutscene;
    /// <summary>
    /// Shown when the quest is complete (OnEnable and FoundResearch), or when time runs out and the
    /// target enemy's unsighted name is in the player flags.
    /// </summary>
    public GameObject rewardChest;
    public GameObject irisPortrait;
    /// <summary>
    /// Set at the start of ResearcherDialogue from lookingRight and read by Hi, HiForTheFirstTime,
    /// ResearchQuestCutscene and FoundResearch. The near-death, ask and meteor-dust coroutines
    /// declare a local of the same name instead, so they neither read nor change this field.
    /// </summary>
    PortraitType currentPortraitDirection;
    /// <summary>
    /// Held only on this component and not in player data, so it resets whenever the component is
    /// created again. Once set, the plain "InsideLab12" reply skips the Hi greeting.
    /// </summary>
    bool talkedAtLeastOnce = false;
    /// <summary>
    /// Icon keys passed to the map popup. It is overwritten just before each MapCutscene call, with
    /// "ResearchIcon" in the quest cutscene and "FactoryPin" after the quest ends.
    /// </summary>
    public string[] iconList;
    public override void OnEnable()
    {
        // RefillTime runs before any timesUp or nearDeath check, so an NPC the player has not met
        // yet is never judged by lowered hours.
        RefillTime(); // just in case yeah
        // A finished quest hides the NPC and shows the chest in its place; FoundResearch sets this
        // flag.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearcherQuestComplete")){
            gameObject.SetActive(false);
            rewardChest.gameObject.SetActive(true);
        }
        base.OnEnable();
        
        // When the hours are already at 0, the NPC skips the patrol entirely: it clears the
        // map-icon flags, is placed at the near-death spot in the NearDeath loop, and waits on
        // WaitForTransformation. Calling timesUp here also disables the interaction trigger as a
        // side effect.
        if (timesUp())
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearchIconActivated");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearcherPinIconActivated");
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(npcName+"unsighted")){
                transform.position = nearDeathPosition.transform.position;
            } else {
                transform.position = nearDeathPosition.position;
            }
            // The chest appears only if the player data holds the name that the target enemy's
            // EnemyController reports through GetNPCUnsightedName.
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(myTargetEnemy.GetComponent<EnemyController>().GetNPCUnsightedName())){
                rewardChest.gameObject.SetActive(true);
            }
            myAnimator.PlayAnimationLoop("NearDeath");
            LookLeft();
            StartCoroutine(WaitForTransformation());
        }
        else
        {
            // With hours left, the NPC starts at the spot that matches its state. For example, 10
            // hours means near death (below 24), so it starts at nearDeathPosition, while 30 hours
            // starts it at idlePosition.
            if (nearDeath())
            {
                transform.position = nearDeathPosition.transform.position;
            }
            else
            {
                transform.position = idlePosition.transform.position;
            }
            StartCoroutine(NPCBehaviour());
        }
    }

    /// <summary>
    /// Keeps the "ClaraNPC" entry at 250 hours or more until the player has either MetResearcher or
    /// AfterEagleBossCutscene. For example, 100 remaining becomes 250, while 300 is left alone.
    /// Once ResearcherDialogue adds MetResearcher, the refills stop and the hours can fall.
    /// </summary>
    public void RefillTime(){
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetResearcher")==false && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterEagleBossCutscene")==false && PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours<250){
            PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").remainingHours = 250;
        }
    }
    /// <summary>
    /// Main state loop, started from OnEnable while hours remain. It cycles through the patrol
    /// phases until the NPC is near death, waits out that state, and ends for good after the
    /// transformation cutscene once the hours reach 0.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        while (true)
        {
            // Patrol: idle, then left work spot, then right work spot, repeated. Hours are
            // refilled and both states are checked after each phase, so a change is noticed within
            // one phase rather than only at the end of a full cycle.
            if (timesUp() == false && nearDeath()== false){
                yield return null;
                while (timesUp() == false && nearDeath() == false)
                {            
                    yield return IdleCoroutine();
                    RefillTime();
                    if (timesUp() || nearDeath())
                    {
                        break;
                    }

                    yield return WorkLeftCoroutine();
                    RefillTime();
                    if (timesUp() || nearDeath())
                    {
                        break;
                    }

                    yield return WorkRightCoroutine();
                    RefillTime();
                    if (timesUp() || nearDeath())
                    {
                        break;
                    }
                }
                // Goes back to the top so the outer loop re-checks state before it takes the
                // near-death or times-up path.
                continue;
            }

            RefillTime();
            // Near death with time left. BasicAnimations runs only while walking and is stopped on
            // arrival, before the stationary NearDeath loop is chosen.
            if (nearDeath() && timesUp()==false)
            {
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(nearDeathPosition.transform.position);

                StopCoroutine("BasicAnimations");
                LookLeft();
                myAnimator.PlayAnimationLoop("NearDeath");
                // Polls once a second. If hours are added while the NPC waits here, for example
                // MeteorDust's +25 taking 10 to 35, the NPC goes back to Idle and the outer loop
                // resumes patrolling.
                while(nearDeath()&&timesUp()==false)
                {
                    yield return gameTime.WaitForSeconds(1);
                }
                if(nearDeath()==false && timesUp()==false){
                    StopCoroutine("BasicAnimations");
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(1);
                }
            }

            // Hours reached 0. The map-icon flags are dropped, the transformation plays, and the
            // break ends this coroutine with no return to patrol.
            if (timesUp())
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearchIconActivated");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearcherPinIconActivated");
                // TRANSFORMATION CUTSCENE
                yield return TransformationCutscene();
                break;
            }
        }
    }

    /// <summary>
    /// Walks to idlePosition, then stands facing left for 2 or 3 seconds. With int arguments
    /// Random.Range excludes its upper bound, so (2, 4) yields 2 or 3.
    /// </summary>
    IEnumerator IdleCoroutine()
    {
        float duration = Random.Range(2, 4);
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(idlePosition.transform.position);
        
        StopCoroutine("BasicAnimations");        
        LookLeft();
        myAnimator.PlayAnimationLoop("Idle");
        
        float startingTime = Time.time;
        // Checks every 0.3 seconds. A conversation freezes the countdown until duringInteraction
        // clears, and the loop also exits early if the NPC becomes near death or times out.
        while (Time.time < startingTime + duration)
        {
            yield return gameTime.WaitForSeconds(0.3f);
            if (duringInteraction)
            {
                while (duringInteraction)
                {
                    yield return gameTime.WaitForSeconds(0.3f);
                }
                myAnimator.PlayAnimationLoop("Idle");
                LookLeft();

                // Back-dates the start by 2 seconds, so after a conversation only duration minus 2
                // seconds remain. For example, a 3 second idle resumes with 1 second left, and a 2
                // second idle ends at the next check.
                startingTime = Time.time - 2;
            }

            if (timesUp() || nearDeath())
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same pattern as IdleCoroutine at workingLeftPosition facing left, with 2 to 5 seconds of
    /// "Working" (Random.Range(2, 6) on ints). During a conversation the NPC switches to Idle and
    /// switches back to Working afterwards.
    /// </summary>
    IEnumerator WorkLeftCoroutine()
    {

        float duration = Random.Range(2, 6);
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(workingLeftPosition.transform.position);

        StopCoroutine("BasicAnimations");
        myAnimator.PlayAnimationLoop("Working");
        LookLeft();

        float startingTime = Time.time;

        while (Time.time < startingTime + duration)
        {
            yield return gameTime.WaitForSeconds(0.3f);
            if (duringInteraction)
            {
                myAnimator.PlayAnimationLoop("Idle");
                while (duringInteraction)
                {
                    yield return gameTime.WaitForSeconds(0.3f);
                }
                myAnimator.PlayAnimationLoop("Working");
                LookLeft();

                startingTime = Time.time - 2;
            }

            if (timesUp() || nearDeath())
            {
                break;
            }
        }

        // Always ends in Idle with a one-second pause, including on an early exit, before the
        // caller checks state again.
        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(1);
    }

    /// <summary>
    /// Mirror of WorkLeftCoroutine at workingRightPosition, facing right after arrival and after
    /// each conversation.
    /// </summary>
    IEnumerator WorkRightCoroutine()
    {
        float duration = Random.Range(2, 6);
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(workingRightPosition.transform.position);

        StopCoroutine("BasicAnimations");
        myAnimator.PlayAnimationLoop("Working");
        LookRight();

        float startingTime = Time.time;
        while (Time.time < startingTime + duration)
        {
            yield return gameTime.WaitForSeconds(0.3f);
            if (duringInteraction)
            {
                myAnimator.PlayAnimationLoop("Idle");
                while (duringInteraction)
                {
                    yield return gameTime.WaitForSeconds(0.3f);
                }
                myAnimator.PlayAnimationLoop("Working");
                LookRight();

                startingTime = Time.time - 2;
            }
            if (timesUp() || nearDeath())
            {

                break;
            }
        }

        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(1);
    }

    /// <summary>
    /// True while this NPC's remaining hours are below 24. It also holds at 0 or less, so callers
    /// that mean dying but not yet transformed pair it with timesUp() == false.
    /// </summary>
    public bool nearDeath()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24)
        {
            return true;
        } else {

            return false;
        }

    }
    /// <summary>
    /// True at 0 hours or fewer. Each true call also disables interactionTrigger, so the patrol's
    /// polling switches interaction off as soon as time runs out.
    /// </summary>
    public bool timesUp()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);
            return true;
        } else
        {
            return false;
        }
    }

    /// <summary>
    /// Marks the "ClaraNPC" entry as met, then starts one of the two dialogue coroutines by name,
    /// chosen by nearDeath at the moment of interaction.
    /// </summary>
    public void Interaction()
    {   
        PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").met = true;
        if (nearDeath())
        {
            StartCoroutine("ResearcherNearDeathDialogue");
        } else 
        {
            StartCoroutine("ResearcherDialogue");
        }
    }

    /// <summary>
    /// Normal conversation. It locks players and enters cutscene mode, records MetResearcher (which
    /// stops RefillTime), then branches on flags. Without the flashback flag it plays the quest
    /// cutscene. With the flashback flag and ResearchCollected it finishes the quest, and with the
    /// flashback flag alone it gives a short "InsideLab12" reply.
    /// </summary>
    public IEnumerator ResearcherDialogue()
    {
        // Portrait side follows the NPC's facing: left portrait unless lookingRight.
        currentPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.RightPortrait;
        }

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        // Forces normal time scale so the scaled waits in the cutscene advance.
        Time.timeScale = 1;

        duringInteraction = true;
        if (nearDeath() == false)
        {
            FacePlayer();
        }

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetResearcher") == false)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MetResearcher");
        }
        
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearcherFlashbackCutscene") == false){
            // Before the AfterEagleBossCutscene flag exists in the loaded save slot, the
            // first-meeting greeting plays and the exposition lines are skipped. After that flag,
            // the plain greeting plays and ResearchQuestCutscene adds the exposition lines.
            if(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("AfterEagleBossCutscene") == false){
                yield return HiForTheFirstTime();
                yield return ResearchQuestCutscene(false);
            } else {
                yield return Hi();
                yield return ResearchQuestCutscene(true);
            }
        }else {
            // FoundResearch ends by deactivating this GameObject, which stops its coroutines. The
            // cleanup below then does not run on that path, which is why FoundResearch exits
            // cutscene mode and resets the camera itself.
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearchCollected")){
                yield return Hi();
                yield return FoundResearch();
            } else 
            {
                if(talkedAtLeastOnce == false){
                yield return Hi();
                }
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab12", this.gameObject, currentPortraitDirection , portraitPrefab, "Idle", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
        }
        // Cleanup for the paths that return here: leave cutscene mode, release the camera, resume
        // the patrol timers and restore the interaction trigger.
        talkedAtLeastOnce = true;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        duringInteraction = false;
        RestoreInteractionTrigger();
    }

/// <summary>
/// Besides the base unpause, clears duringInteraction so the idle and work loops stop waiting.
/// AskedAbout and MeteorDustGivenCoroutine call this when they finish.
/// </summary>
public override void UnpauseGame()
    {
        base.UnpauseGame();
        duringInteraction = false;        
    }

    /// <summary>
    /// Short greeting: opens the box, shows "InsideLab1" with the Happy expression, and closes the
    /// box.
    /// </summary>
    IEnumerator Hi()
    { 
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab1", this.gameObject, currentPortraitDirection , portraitPrefab, "Happy", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
    }

    /// <summary>
    /// First-meeting greeting of three lines in one box, moving through Shock, Happy and Sad
    /// expressions.
    /// </summary>
    IEnumerator HiForTheFirstTime()
    {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash0", this.gameObject, currentPortraitDirection , portraitPrefab, "Shock", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash3", this.gameObject, currentPortraitDirection , portraitPrefab, "Happy", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AfterCrash4", this.gameObject, currentPortraitDirection , portraitPrefab, "Sad", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
    }

    /// <summary>
    /// Quest exposition and staged flashback. The second speaker's portrait is placed on the side
    /// opposite the NPC's. When playInitialExposition is true, two extra lines come first.
    /// </summary>
    IEnumerator ResearchQuestCutscene(bool playInitialExposition)
    {
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if(currentPortraitDirection == PortraitType.LeftPortrait){
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        // The flag is added before anything plays, so every later ResearcherDialogue takes the
        // branch for an already seen flashback.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ResearcherFlashbackCutscene");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        if(playInitialExposition){
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab2", this.gameObject, currentPortraitDirection , portraitPrefab, "Sad", true, false, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab3", this.gameObject, currentPortraitDirection , portraitPrefab, "Sad", true, false, false));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLabAlma", this.gameObject, almaPortraitDirection , PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab4", this.gameObject, currentPortraitDirection , portraitPrefab, "Shock", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab5", this.gameObject, currentPortraitDirection , portraitPrefab, "Happy", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab6", this.gameObject, currentPortraitDirection , portraitPrefab, "VerySad", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // The screen is covered by the transition before the flashback set is spawned 500 units
        // above the NPC and the camera is moved to it, so the swap happens out of view.
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
            yield return gameTime.WaitForSeconds(.25f);
        PseudoSingleton<PopupManager>.instance.popupLetterbox.gameObject.SetActive(true);
        GameObject flashBackCutsceneInstance = Instantiate(researcherLabCutscene);
        flashBackCutsceneInstance.transform.position = transform.position + Vector3.up * 500;

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The camera position is saved here and restored after the flashback, once the screen is
        // covered again. scriptedMovement stays on until the dialogue cleanup or FoundResearch
        // turns it off.
        Vector3 prevCameraPos = PseudoSingleton<CameraSystem>.instance.transform.position;
        // The camera goes 15 units back along z from the flashback's cameraPos.
        PseudoSingleton<CameraSystem>.instance.transform.position =  (flashBackCutsceneInstance.GetComponent<ResearcherLabFlashback>().cameraPos.transform.position- Vector3.forward*15);
            yield return gameTime.WaitForSeconds(.25f);
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);

        yield return gameTime.WaitForSeconds(1f);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab7", this.gameObject, PortraitType.LeftPortrait , portraitPrefab, "Sad", true, false, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(1f);
        // Runs the flashback object's "UnsightedAttack" coroutine by name and waits for it before
        // the next line.
        yield return flashBackCutsceneInstance.GetComponent<ResearcherLabFlashback>().StartCoroutine("UnsightedAttack");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab8", this.gameObject, PortraitType.LeftPortrait , portraitPrefab, "VerySad", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            yield return gameTime.WaitForSeconds(.25f);
        // Covers the screen again, removes the letterbox and the flashback instance, puts the
        // camera back, then uncovers.
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
            yield return gameTime.WaitForSeconds(.25f);
        PseudoSingleton<PopupManager>.instance.popupLetterbox.gameObject.SetActive(false);
        Destroy(flashBackCutsceneInstance);
        PseudoSingleton<CameraSystem>.instance.transform.position = prevCameraPos;
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);
            yield return gameTime.WaitForSeconds(.5f);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab9", this.gameObject, currentPortraitDirection , portraitPrefab, "Sad", true, false, false));
            
            // If the player already holds the research, the quest finishes at once. Otherwise the
            // map cutscene shows the "ResearchIcon" location and a closing line follows.
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearchCollected")){
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab10alt1", this.gameObject, currentPortraitDirection , portraitPrefab, "Shock", true, false, false));
                yield return FoundResearch();
            } else
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab10", this.gameObject, currentPortraitDirection , portraitPrefab, "Idle", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return gameTime.WaitForSeconds(.25f);

                iconList = new string[]{"ResearchIcon"};
                yield return MapCutscene();

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab11", this.gameObject, currentPortraitDirection , portraitPrefab, "Idle", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
    }

    /// <summary>
    /// Completes the quest. It drops the pin flag, takes one "Research" item, sets
    /// ResearcherQuestComplete (which makes OnEnable hide the NPC from now on) and moves the
    /// "ClaraNPC" entry to "GardenVillage".
    /// </summary>
    IEnumerator FoundResearch()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearcherPinIconActivated");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab10alt2", this.gameObject, currentPortraitDirection , portraitPrefab, "Shock", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab10alt3", this.gameObject, currentPortraitDirection , portraitPrefab, "Happy", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "InsideLab10alt4", this.gameObject, currentPortraitDirection , portraitPrefab, "Idle", true, false, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<Helpers>.instance.ConsumeItem("Research",1);

        yield return gameTime.WaitForSeconds(0.5f);
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ResearcherQuestComplete");
        PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").location = "GardenVillage";
        // While the screen is covered, the chest appears and all child objects are disabled, so
        // the NPC seems to vanish and leave the chest behind.
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
        rewardChest.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(0.25f);
        Helpers.DisableAllChild(transform);
        yield return gameTime.WaitForSeconds(0.25f);
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);
        
        yield return gameTime.WaitForSeconds(.5f);
        // Until FactoryBossDefeated is set, the map is shown again with the "FactoryPin" icon. A
        // line spoken with irisPortrait comes first only if the "Iris" flag is present.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryBossDefeated") == false){
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")){
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "FactoryPin", this.gameObject, PortraitType.LeftPortrait , irisPortrait, "Idle", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            iconList = new string[]{"FactoryPin"};
            yield return MapCutscene();
        }
        // Done here rather than in ResearcherDialogue, because deactivating this object on the
        // next line stops the coroutine that called this one.
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Adds the map popup and takes the last entry of currentPopups as the one just added, then
    /// puts it into cutscene mode with iconList. After a 0.2 second wait it polls every 0.1 seconds
    /// until no popups remain, so it waits for every open popup to close, not only this one.
    /// </summary>
    public IEnumerator MapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(mapPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count-1].GetComponent<MapPopupController>().EnterCutsceneMode(iconList);
        yield return gameTime.IndependentWaitSeconds(0.2f);
        while(PseudoSingleton<PopupManager>.instance.currentPopups.Count>0){
            yield return gameTime.IndependentWaitSeconds(0.1f);
        };
        Debug.Log("Fechou!");
    }
    /// <summary>
    /// Conversation used while near death. The NPC turns toward the player only when standing more
    /// than 0.3 units from nearDeathPosition, so it keeps its pose when already lying at that spot.
    /// </summary>
    public IEnumerator ResearcherNearDeathDialogue()
    {
        duringInteraction = true;

        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }


        // Portrait side is the opposite of ResearcherDialogue's mapping: right unless
        // lookingRight. This local hides the field of the same name.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "NearDeath", this.gameObject, currentPortraitDirection, portraitPrefab, "VerySad", true, flipPortrait, false));



    }
    /// <summary>
    /// Plays the "AskAbout" line in one box, then unpauses through UnpauseGame, which also clears
    /// duringInteraction.
    /// </summary>
    public IEnumerator AskedAbout(){
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AskAbout", this.gameObject, currentPortraitDirection, portraitPrefab, "VerySad", true, flipPortrait, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        UnpauseGame();
    }
    /// <summary>
    /// Handles a meteor-dust gift. It plays the jingle and a line, unlocks the "GiveDust"
    /// achievement, consumes one MeteorDust, adds 25 hours and 1 affinity. A near-death NPC at 10
    /// hours goes to 35 and leaves the near-death state on the patrol's next one-second check.
    /// </summary>
    public override IEnumerator MeteorDustGivenCoroutine()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }
        
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "MeteorDust", this.gameObject, currentPortraitDirection, portraitPrefab, "Shock", true, flipPortrait, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity += 1;
        // One-time reward. Once affinity reaches 4 and the "MaxHearts" flag for this npcName is
        // missing, the flag is added, so later gifts with affinity 5 or more skip the special
        // lines and the "AnimaChip" item.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName) == false)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "SpecialItem", this.gameObject, currentPortraitDirection, portraitPrefab, "Happy", true, flipPortrait, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "SpecialItemAlma", this.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            yield return GiveItem("AnimaChip");
        }
                
        UnpauseGame();
    }
}
