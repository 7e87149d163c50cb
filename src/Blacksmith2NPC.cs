/*
 * Drives a blacksmith shop NPC whose behaviour depends on the time it has left, as reported by
 * Helpers.GetRemainingNPCTime. While time remains above the near-death threshold, NPCBehaviour
 * loops through idling, watching the TV and hammering at the anvil. Once near death it walks to a
 * fixed spot and waits, and when time runs out it plays the transformation. Interaction, its
 * dialogue coroutines and OpenUpgradeWindow share the duringInteraction flag, which pauses the
 * routines mid-step. UnpauseGame clears that flag only once no popup remains open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Blacksmith2NPC : StoreNPC
{
    //Referenced for tween & Animation
    public SpriteAnimator blacksmithTv;
    public Transform workingPosition;
    public Transform tvPosition;
    public Transform idlePosition;
    public Transform nearDeathPosition;

    [FMODUnity.EventRef]
    public string anvilSwingSound;
    [FMODUnity.EventRef]
    public string anvilHitSound;

    public void PlayAnvilSound()
    {
        // Anvil sounds are muted while a cutscene is running.
        if (!PlayerInfo.cutscene)
        {
            AudioController.Play(anvilHitSound);
        }
    }

    public void PlaySwingSound()
    {
        if (!PlayerInfo.cutscene)
        {
            AudioController.Play(anvilSwingSound);
        }
    }

    /// <summary>
    /// True only while Work is in its hammering loop. Interaction reads it to keep the speech
    /// bubble's side without turning the sprite.
    /// </summary>
    public bool working = false;
    /// <summary>
    /// Once set, later visits in this instance skip the "HiAlreadyMet" greeting and go straight to
    /// the choices. No shown code resets it.
    /// </summary>
    public bool alreadyInteracted = false;

    public bool nearDeath()
    {
        // Near death means less than 24 of remaining time, and that includes zero or negative
        // values. So whenever timesUp is true, this is true as well.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24)
        {
            return true;
        }
        return false;
    }

    public bool timesUp()
    {
        // Disabling the interaction trigger is a side effect of every check, so any call that
        // finds time at or below zero makes the NPC non-interactive.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the starting state from the remaining time before any routine runs. The eye-follow
    /// coroutine is stopped by name here.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        movementString = "Idle";
        StopCoroutine("FollowPlayerWithEye");

        // If time is already up, the NPC is placed at the near-death spot and starts
        // WaitForTransformation, and NPCBehaviour is never started.
        if (timesUp())
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(npcName + "unsighted"))
            {
                transform.position = nearDeathPosition.transform.position;
            }
            else
            {
                transform.position = nearDeathPosition.position;
            }
            myAnimator.PlayAnimationLoop("Idle");
            LookLeft(); StartCoroutine(WaitForTransformation());
            return;
        }
        else if (nearDeath())
        {
            myAnimator.PlayAnimationLoop("Idle");
            LookLeft();
            transform.position = nearDeathPosition.transform.position;
        }



        StartCoroutine(NPCBehaviour());
    }



    IEnumerator IdleCoroutine()
    {
        // Pause length is a random float between 2 and 4, drawn before the walk and used only
        // after arriving.
        float duration = Random.Range(2f, 4f);

        // BasicAnimations is started by name so that the string StopCoroutine can end it once
        // MoveTo finishes. Unity's string form only stops coroutines started by name.
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(idlePosition.transform.position);
        StopCoroutine("BasicAnimations");

        LookLeft();
        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(duration);

        //If there is interaction, wait indefinitely
        if (duringInteraction)
        {
            // The wait ends when the conversation ends or when the NPC becomes near death, so
            // NPCBehaviour can move it to the near-death spot.
            while (duringInteraction && !nearDeath())
            {
                yield return gameTime.WaitForSeconds(.3f);
            }
        }
    }

    IEnumerator LookAtTv()
    {
        float duration = Random.Range(2f, 4f);

        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(tvPosition.transform.position);
        StopCoroutine("BasicAnimations");

        LookRight();
        myAnimator.PlayAnimationLoop("Idle");
        // The TV stays on for the whole visit, including any conversation, and is turned off only
        // at the end.
        blacksmithTv.PlayAnimationOnce("TurnOn");
        yield return gameTime.WaitForSeconds(duration);

        //If there is interaction, wait indefinitely
        if (duringInteraction)
        {
            while (duringInteraction && !nearDeath())
            {
                yield return gameTime.WaitForSeconds(.3f);
            }

            //After the interaction, look right towards the tv again
            LookRight();
            myAnimator.PlayAnimationLoop("Idle");
            yield return gameTime.WaitForSeconds(1);
        }

        blacksmithTv.PlayAnimationOnce("TurnOff");
        yield return gameTime.WaitForSeconds(1);
    }

    IEnumerator Work()
    {
        // Random.Range with ints excludes the upper bound, so the NPC hammers 6 to 10 times unless
        // it is cut short.
        int times = Random.Range(6, 11);


        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(workingPosition.transform.position);
        StopCoroutine("BasicAnimations");

        LookLeft();
        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(1);

        working = true;
        // Each pass plays one "Working" animation to completion. The loop also stops early once
        // near death, and nearDeath covers timesUp as well.
        while (times != 0 && !nearDeath())
        {
            LookLeft();
            myAnimator.StopAllAnimations();
            yield return myAnimator.PlayAnimation("Working");
            //1 in 3 chance to pause
            if (Random.Range(0, 3) == 0 && !duringInteraction)
            {
                myAnimator.PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(.5f);
            }

            //Stop work to look at the player / interact
            if (duringInteraction)
            {
                FacePlayer();
                myAnimator.PlayAnimationLoop("Idle");
                // Unlike the idle and TV waits, this wait does not check nearDeath. Hammering
                // stays paused until the conversation ends.
                while (duringInteraction)
                {
                    yield return gameTime.WaitForSeconds(1);
                }
            }

            //After finishing any hits, if time is over or nearDeath, stop working and go to nearDeath
            if (timesUp() || nearDeath())
            {
                break;
            }

            times--;
        }
        // The flag is cleared on both normal completion and an early break, so Interaction turns
        // the sprite again afterwards.
        working = false;
        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(1);
    }

    IEnumerator NPCBehaviour()
    {
        while (true)
        {
            //Wait a frame before resuming the routine
            if (!timesUp() && !nearDeath())
            {
                yield return null;
            }

            //Execute loop while time isn't up or isn't near death
            while (!timesUp() && !nearDeath())
            {
                // 0 runs idle, TV, work, TV; 1 runs work, TV, idle. After each step the state is
                // checked again, so a change breaks out right after the current step.
                int random = Random.Range(0, 2);
                if (random == 0)
                {
                    yield return IdleCoroutine();
                    if (timesUp() || nearDeath()) { break; }

                    yield return LookAtTv();
                    if (timesUp() || nearDeath()) { break; }

                    yield return Work();
                    if (timesUp() || nearDeath()) { break; }

                    yield return LookAtTv();
                    if (timesUp()) { break; }
                    if (nearDeath()) { break; }
                }
                else if (random == 1)
                {
                    yield return Work();
                    if (timesUp() || nearDeath()) { break; }

                    yield return LookAtTv();
                    if (timesUp() || nearDeath()) { break; }

                    yield return IdleCoroutine();
                    if (timesUp() || nearDeath()) { break; }
                }
            }
            //If it is near death, go to that position; after that wait indefinitely
            if (nearDeath() && !timesUp())
            {
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(nearDeathPosition.position);
                StopCoroutine("BasicAnimations");

                LookLeft();
                myAnimator.PlayAnimationLoop("Idle");
                while (nearDeath() && !timesUp())
                {
                    yield return gameTime.WaitForSeconds(1);
                }

                //Check if it's no longer near death and the time isn't up
                if (!nearDeath() && !timesUp())
                {
                    StopCoroutine("BasicAnimations");
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(1);
                    continue;
                }
            }

            //If time is up, start transformation, and loop will stop
            if (timesUp())
            {
                yield return TransformationCutscene();
                break;
            }
        }
    }





    public override void Interaction(PlayerInfo currentChar) //Starts the dialogue
    {
        // Dialogue navigation input is routed to the player who started the interaction.
        TButtonNavigation.myPlayer = currentChar.playerNum;

        //Face the player
        if (!working)
        { FacePlayer(); }

        //When he's working, his speech bubble shouldn't change direction
        if (working)
        {
            // Sets only the facing flag from the nearest player's side, so portraits and the
            // bubble pick the right side while the hammering sprite keeps facing left.
            lookingRight = true;
            if (PseudoSingleton<PlayersManager>.instance.nearestPlayer(transform.position).transform.position.x < transform.position.x)
             { lookingRight = false; }
        }
        //If it's near death show this dialogue
        if (nearDeath() && PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met)
        { StartCoroutine("NearDeathDialogue"); return; }

        StartCoroutine("InteractionCoroutine");
    }

    public IEnumerator InteractionCoroutine()
    {
        // Portraits sit opposite the NPC's facing: when lookingRight, the NPC's portrait goes left
        // and Alma's goes right.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight) { currentPortraitDirection = PortraitType.LeftPortrait; almaPortraitDirection = PortraitType.RightPortrait; }



        // Set before the box opens so the behaviour coroutines pause at their next check.
        duringInteraction = true;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));

        //Just if it's the first time
        if (!PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met)
        {
            // Marked as met before the dialogue plays, so the introduction is not repeated even if
            // the sequence is cut off.
            PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiAlma2", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi3", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            // The introduction closes its own box and unpauses. The choice menu is not shown on a
            // first meeting.
            UnpauseGame();
            yield break;
        }

        if (!alreadyInteracted)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiAlreadyMet", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }

        alreadyInteracted = true;
        // The box is left open and duringInteraction stays true here. AskedAbout and
        // OpenUpgradeWindow both close the box and end in UnpauseGame.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
    }

    public IEnumerator NearDeathDialogue()
    {
        //Face the player
        duringInteraction = true;
        // At the near-death spot, within 0.3 units, the NPC keeps its left-facing pose instead of
        // turning to the player.
        if (Vector3.Distance(nearDeathPosition.position, this.transform.position) > .3f)
        { FacePlayer(); }

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight) { currentPortraitDirection = PortraitType.LeftPortrait; }

        // The players are stopped before the dialogue starts. This coroutine leaves the box open
        // and does not unpause.
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
    }

    public IEnumerator AskedAbout()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight) { currentPortraitDirection = PortraitType.LeftPortrait; }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        UnpauseGame();
    }

    public override IEnumerator MeteorDustGivenCoroutine()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight) { currentPortraitDirection = PortraitType.LeftPortrait; almaPortraitDirection = PortraitType.RightPortrait; }


        // The jingle plays before the thank-you dialogue. The dust is consumed only after that
        // dialogue closes.
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);


        // Adding 25 extends the remaining time enough to push a near-death NPC back over the
        // threshold of 24, starting from any value of zero or more.
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity++;

        //If affinity reaches 4, give the special item
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            //Ends with item given notification
            yield return GiveItem("PortableBlacksmith");

            //Continue dialogue
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Happy", true, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            
            //Tutorial popup
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "PortableBlacksmithTutorial", false), true);
            yield return null;
            // After one frame, the coroutine waits until every popup, including the tutorial
            // message, has been dismissed before unpausing.
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }
        }

        UnpauseGame();
    }

    public GameObject upgradePopupPrefab;

    public IEnumerator OpenUpgradeWindow()
    {
        PseudoSingleton<PopupManager>.instance.ClosePopup();
        // Closing the dialogue box is started but not awaited, and the popup is added one frame
        // later.
        StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());


        //Go to upgrade screen

        yield return null;
        PseudoSingleton<PopupManager>.instance.AddPopup(upgradePopupPrefab, this.gameObject);

        // Assumes the popup just added is the last entry in currentPopups, and sets up its upgrade
        // shop for this NPC.
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<UpgradeEquipmentPopup>().GenerateShopWindow(npcName, true);


        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }

        // Runs only after every popup has closed, so the check in UnpauseGame passes and the
        // interaction ends.
        UnpauseGame();
        yield break;
    }

    public override void UnpauseGame()
    {
        // While any popup is still open this does nothing. duringInteraction stays true and the
        // base unpause is skipped, so a caller must wait for the popups to close first.
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            duringInteraction = false;
            base.UnpauseGame();
        }
    }
}
