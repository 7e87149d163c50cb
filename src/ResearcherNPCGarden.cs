/*
 * A garden NPC that exists only after "ResearcherQuestComplete" and whose state follows the NPC's
 * remaining time: below 24 it is near death, and at 0 or less time is up. OnEnable places the NPC
 * by that state and starts either the wander loop or the wait for transformation. Interaction
 * picks the normal or near-death dialogue. The meteor dust purchase passes through a confirmation
 * popup whose callback name is "MeteorDustConfirm", and giving dust adds 25 hours, which can lift
 * the NPC out of the near-death state. The flags duringInteraction and
 * CameraSystem.scriptedMovement are shared with the base class and are cleared together by
 * UnpauseGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using XInputDotNetPure;
using Galaxy.Api;

public class ResearcherNPCGarden : NPCCharacter
{
    public Transform idlePosition;
    public Transform nearDeathPosition;
    private PortraitType currentPortraitDirection;

    public override void OnEnable() 
    {
        // Deactivating here does not end this call: base.OnEnable and the positioning below still
        // run for this activation.
        if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearcherQuestComplete"))
        {
            gameObject.SetActive(false);
        }

        base.OnEnable();

        // Calling timesUp also disables the interaction trigger once time has run out, so the NPC
        // can no longer be talked to.
        if(timesUp()){
            
            if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(npcName+"unsighted")){
                transform.position = nearDeathPosition.transform.position;
            }else{
                transform.position = nearDeathPosition.position;
            }
            myAnimator.PlayAnimationLoop("NearDeath");
            LookRight();
            StartCoroutine(WaitForTransformation());
        }else if(nearDeath()){
            transform.position = nearDeathPosition.transform.position;
            
            StartCoroutine(NPCBehaviour());

        }else{
            transform.position = idlePosition.transform.position;
            
            StartCoroutine(NPCBehaviour());

        }

    }

    /// <summary>
    /// A state loop driven by remaining time. For example, at 30 hours the NPC idles. When the time
    /// drops to 20 it walks to nearDeathPosition and checks once per second. If dust then adds 25
    /// hours (20 → 45), it plays Idle, waits 1 s and goes back to idling. When the time reaches 0
    /// the loop breaks and the transformation cutscene plays.
    /// </summary>
    IEnumerator NPCBehaviour(){
        while(true){

            if(!timesUp() && !nearDeath()){
                // Waits one frame before idling, so the loop cannot spin within a single frame.
                yield return null;
                while(!timesUp() && !nearDeath()){
                    yield return IdleCoroutine();
                }
            }

            if(nearDeath() && !timesUp()){

                // BasicAnimations is started by name so that StopCoroutine with the same string
                // can end it once MoveTo finishes.
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(nearDeathPosition.transform.position);
                StopCoroutine("BasicAnimations");
            
        
                LookRight();
                myAnimator.PlayAnimationLoop("NearDeath");
                while(nearDeath() && !timesUp()){
                    yield return gameTime.WaitForSeconds(1);
                }

                if(!nearDeath() && !timesUp()){

                    StopCoroutine("BasicAnimations");
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(1f);
                }
            }

            if(timesUp()){
                break;
            }
        } 

        yield return TransformationCutscene();
    }
    
    IEnumerator IdleCoroutine(){
        // The integer overload of Random.Range excludes its maximum, so the duration is 2 or 3
        // seconds.
        float duration = Random.Range(2, 4);

        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(idlePosition.transform.position);
        StopCoroutine("BasicAnimations");
        
        LookLeft();
        myAnimator.PlayAnimationLoop("Idle");
        float startingTime = Time.time;
        while(Time.time < startingTime+duration){
            yield return gameTime.WaitForSeconds(0.3f);
            // Idling pauses while a conversation runs, then restores the Idle animation and the
            // left-facing direction.
            if(duringInteraction)
            {
                while(duringInteraction){
                    yield return gameTime.WaitForSeconds(0.3f);
                }
                myAnimator.PlayAnimationLoop("Idle");
                LookLeft();
                // Moves the start time back 2 s, so only duration minus 2 seconds of idling
                // remain. For example, with a 3 s duration, about 1 s is left after the talk ends.
                startingTime = Time.time-2f;
            }

            if(timesUp() || nearDeath()){
                break;
            }
        }


    }

    /// <summary>
    /// Holds for any value below 24, including values at or below 0, so callers also test timesUp
    /// to tell the two states apart.
    /// </summary>
    public bool nearDeath() {
        if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24){
            return true;
        }
        return false;
    }
    /// <summary>
    /// Besides returning the result, this disables the interaction trigger every time it returns
    /// true. The loops above call it often, so the trigger stays off.
    /// </summary>
    public bool timesUp() {
        if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);
            
            return true;
        }
        return false;
    }

    /// <summary>
    /// Undoes what Interaction set up: it releases the scripted camera and clears the conversation
    /// flag that IdleCoroutine waits on.
    /// </summary>
    public override void UnpauseGame()
    {
        base.UnpauseGame();

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        base.duringInteraction = false;
        
    }

    /// <summary>
    /// The do-while always waits at least one frame, so a popup opened in the same frame is already
    /// counted before the check.
    /// </summary>
    IEnumerator UnpauseIfNoPopup(){
        do {
            yield return null;
        } while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);

        UnpauseGame();

    }

    public void Interaction()
    {
        // Marks the NPC data stored under the fixed key "ClaraNPC" as met, not the entry for
        // npcName.
        PseudoSingleton<Helpers>.instance.GetNPCData("ClaraNPC").met = true;
        
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        if(nearDeath()){
            StartCoroutine("ResearcherNearDeathDialogue");
        }else{
            StartCoroutine("ResearcherGardenDialogue");
        }
    }

    public IEnumerator ResearcherGardenDialogue(){
        duringInteraction = true;

        // A near-death NPC does not turn to face the player.
        if(!nearDeath()){
            FacePlayer();
        }


        // The portrait goes on the side opposite the way the NPC faces: facing right puts it on
        // the left.
        currentPortraitDirection = PortraitType.RightPortrait;
        if(lookingRight){
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "GearVillage", gameObject, currentPortraitDirection, portraitPrefab, "Happy", true, flipPortrait, false, "", 0));

        // The explanation plays only on the first visit. The flag is added before the dialogue, so
        // it will not repeat even if that dialogue is cut short.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearcherExplainedDust"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ResearcherExplainedDust");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "GearVillage1", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
        }

        // The dialogue box is left open here, and how the conversation ends is decided by the
        // choices dialogue.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));

    }

    /// <summary>
    /// Closes the dialogue and asks for confirmation with the callback name "MeteorDustConfirm".
    /// UnpauseIfNoPopup then restores control if the popup closes without confirmation.
    /// </summary>
    public IEnumerator GenerateMeteorDust()
    {
        //Coroutine Fail-Safe
        yield return null;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "MeteorDustConfirm", TranslationSystem.FindTerm("Terms", "GenerateMeteorDust", false), false, false, null, true, "");

        StartCoroutine("UnpauseIfNoPopup");
    }

    public IEnumerator MeteorDustConfirm(){

        // Stops the pending unpause so that UnpauseGame runs only at the end of this coroutine.
        StopCoroutine("UnpauseIfNoPopup");

        duringInteraction = true;
        PlayerInfo.cutscene = true;

        // The same price is checked and then passed to MoneyTransaction. If the player cannot
        // afford it, the NPC explains instead and nothing is bought.
        if(PseudoSingleton<Helpers>.instance.PlayerHaveMoney(PseudoSingleton<Helpers>.instance.GetMeteorDustPrice())){
            PseudoSingleton<Helpers>.instance.AddPlayerItem("MeteorDust", 1, false ,false);
            PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().MoneyTransaction(PseudoSingleton<Helpers>.instance.GetMeteorDustPrice());

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);


            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, PseudoSingleton<Helpers>.instance.GetNewItemText("MeteorDust"), false);

            PseudoSingleton<Helpers>.instance.GetPlayerData().meteorDustBought++;
        }else{
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "NotEnoughBolts", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, "", 0));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        // Keeps the game paused until the item message popup, and any other popup, has closed.
        do {
            yield return null;
        } while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);

        UnpauseGame();
    }

    public IEnumerator ResearcherNearDeathDialogue(){
        duringInteraction = true;
        
        // Turns to face the player only when more than 0.3 units away from the near-death spot.
        // This local variable hides the field of the same name.
        if(Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if(lookingRight){
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "VerySad", true, flipPortrait, false, "", 0));

    }

    /// <summary>
    /// Unlike the garden dialogue, this one closes its own box and unpauses the game.
    /// </summary>
    public IEnumerator AskedAbout(){
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if(lookingRight){
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "VerySad", true, flipPortrait, false, "", 0));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        UnpauseGame();

    }

    
    /// <summary>
    /// Consumes one dust, adds 25 hours and raises affinity by 1. The first time affinity reaches 4
    /// or more, the "MaxHeartsClaraNPC" flag is set, an extra exchange with Alma plays and
    /// "AnimaChip" is given. The flag is what stops this reward from repeating.
    /// </summary>
    public override IEnumerator MeteorDustGivenCoroutine(){

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        // Alma's portrait always sits on the side opposite the NPC's.
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if(lookingRight){
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);


        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Shock", true, flipPortrait, false, "", 0));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);

        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;

        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity++;

        if(PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHeartsClaraNPC")){
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHeartsClaraNPC");
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Happy", true, flipPortrait, false, "", 0));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ResearcherNPC", "SpecialItemAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            yield return GiveItem("AnimaChip");

        }

        UnpauseGame();
    }



}
