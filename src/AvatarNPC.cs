/*
 * Runs a trainer NPC whose life is driven by a remaining-time counter read from Helpers. While
 * time is plentiful, a coroutine loop wanders between idle and two training spots; under 24 it
 * walks to a near-death spot and waits; at zero or below it plays the transformation cutscene.
 * Talking to it sets duringInteraction, which every behaviour loop polls so the NPC freezes in
 * place until UnpauseGame clears it. Dialogue coroutines branch on flags in the player's
 * dataStrings, move the players into or out of an arena behind a screen transition, and start the
 * gym minigame's coroutines.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarNPC : NPCCharacter
{
    [FMODUnity.EventRef]
    public string dashSound;

    [FMODUnity.EventRef]
    public string weaponSpinSound;

    [FMODUnity.EventRef]
    public string weaponAttackSound;

    /// <summary>
    /// Length of one training pass; each training visit runs this 1 or 2 times.
    /// </summary>
    public float combatAnimationDuration = 1;
    public Transform idlePosition;
    public Transform trainingLeftPosition;
    public Transform trainingRightPosition;
    public Transform nearDeathPosition;
    /// <summary>
    /// Static handle to the enabled NPC's GameObject, set in OnEnable and cleared in OnDisable, so
    /// it is null whenever no AvatarNPC is enabled.
    /// </summary>
    public static GameObject instance;
    /// <summary>
    /// Set by Train or YesTrain and read by Train once the confirmation popup has closed.
    /// </summary>
    public bool trainConfirm;
    public Transform arenaPosition;
    public Transform outOfArenaPosition;
    public GymMinigame gymMinigame;
    public GameObject gymMinigameText;

    /// <summary>
    /// Skips the sound while no camera renders the sprite or while a gym minigame is running; a
    /// missing GymMinigame counts as not running.
    /// </summary>
    public void PlayWeaponSpinSound()
    {
        if(myAnimator.mySpriteRenderer.isVisible && (PseudoSingleton<GymMinigame>.instance == null || !PseudoSingleton<GymMinigame>.instance.duringMinigame))
        AudioController.Play(weaponSpinSound, 0.1f);
    }

    public void PlayWeaponAttackSound()
    {
        if (myAnimator.mySpriteRenderer.isVisible && (PseudoSingleton<GymMinigame>.instance == null || !PseudoSingleton<GymMinigame>.instance.duringMinigame))
            AudioController.Play(weaponAttackSound, 0.2f);
    }

    /// <summary>
    /// True below 24 and therefore also whenever timesUp is true. With 30 left it is false; with 20
    /// left it is true while timesUp is false; with 0 left both are true.
    /// </summary>
    public bool nearDeath()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("AvatarNPC") < 24)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Has a side effect on every call: once time runs out it hides the interaction trigger, so the
    /// NPC can no longer be talked to.
    /// </summary>
    public bool timesUp()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("AvatarNPC") <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);

            return true;
        }
        else
            return false;
    }

    public override void OnEnable()
    {
        // Assigned before base.OnEnable so the static handle is already set while the base class
        // enables.
        instance = gameObject;
        base.OnEnable();

        // With time already up, the NPC is placed straight at the near-death spot and the
        // behaviour loop never starts; WaitForTransformation takes over instead.
        if(timesUp())
        {
            transform.position = nearDeathPosition.position;

            myAnimator.PlayAnimationLoop("NearDeath");
            LookRight();

            StartCoroutine(WaitForTransformation());
            return;
        }

        if(nearDeath())
        {
            // Snaps to the near-death spot on enable so the NPC does not visibly walk there;
            // NPCBehaviour still calls MoveTo on this same point, which leaves it in place.
            transform.position = nearDeathPosition.transform.position;
        }

        StartCoroutine(NPCBehaviour());
    }

    IEnumerator IdleCoroutine()
    {
        // The float overload returns a value from 2 to 4 seconds.
        float duration = Random.Range(2f,4f);

        LookRight();
        myAnimator.PlayAnimationLoop("Idle");

        float startingTime = Time.time;

        while (Time.time < startingTime + duration)
        {
            yield return gameTime.WaitForSeconds(0.3f);

            if (duringInteraction == true)
            {
                while (duringInteraction == true)
                {
                    yield return gameTime.WaitForSeconds(0.3f);
                }
                myAnimator.PlayAnimationLoop("Idle");
                LookRight();
                // Pushing the start two seconds back leaves duration minus 2 of idling after a
                // conversation, e.g. 3.5 gives 1.5 more seconds.
                startingTime = Time.time - 2;
            }

            // Leaving early lets NPCBehaviour react to the time state within one 0.3 second poll.
            if ((timesUp() == true || nearDeath() == true))
                break;
        }
    }

    IEnumerator TraingLeftCoroutine()
    {
        // The int overload excludes the upper bound, so times is 1 or 2.
        int times = Random.Range(1, 3);

        // Stopping by name before starting keeps a single BasicAnimations instance running for the
        // walk; stopping by string only affects coroutines that were started by string, which is
        // why both calls use the name.
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");

        yield return MoveTo(trainingLeftPosition.transform.position);

        StopCoroutine("BasicAnimations");

        myAnimator.PlayAnimationLoop("Training");
        LookLeft();

        float startingTime = 0f;
        // Time is counted in 0.3 steps rather than read from a clock. With combatAnimationDuration
        // 1 and times 1, the sums 0.3, 0.6, 0.9, 1.2 give four waits; with times 2 the loop ends
        // at 2.1 after seven waits.
        while (startingTime < combatAnimationDuration * times)
        {
            yield return gameTime.WaitForSeconds(0.3f);
            startingTime += 0.3f;

            if (duringInteraction == true)
            {
                myAnimator.PlayAnimationLoop("Idle");

                while (duringInteraction == true)
                {
                    yield return gameTime.WaitForSeconds(0.3f);
                }

                myAnimator.PlayAnimationLoop("Training");
                LookLeft();
                // A conversation restarts the whole training pass rather than resuming the
                // remaining part.
                startingTime = 0f;
            }

            if ((timesUp() == true || nearDeath() == true))
                break;
        }

        myAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(1f);
    }
    IEnumerator TrainingRightCoroutine()
    {
        int times = Random.Range(1, 3);

        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");

        yield return MoveTo(trainingRightPosition.transform.position);

        StopCoroutine("BasicAnimations");

        myAnimator.PlayAnimationLoop("Training");
        LookRight();

        float startingTime = 0f;
        // Same counting as the left-side pass: four 0.3 waits for one pass, seven for two, when
        // combatAnimationDuration is 1.
        while (startingTime < combatAnimationDuration * times)
        {
            yield return gameTime.WaitForSeconds(0.3f);
            startingTime += 0.3f;

            if (duringInteraction == true)
            {
                myAnimator.PlayAnimationLoop("Idle");

                while (duringInteraction == true)
                {
                    yield return gameTime.WaitForSeconds(0.3f);
                }

                myAnimator.PlayAnimationLoop("Training");
                LookRight();
                startingTime = 0f;
            }

            if ((timesUp() == true || nearDeath() == true))
                break;
        }

        myAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(1f);
    }
    /// <summary>
    /// Runs until timesUp and then hands over to TransformationCutscene, so the NPC ends either
    /// here or, if enabled after time ran out, through the path in OnEnable.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        while(timesUp() == false)
        {
            if (nearDeath() == false)
            {
                // Yields a frame first so that, when the NPC has just recovered from near death,
                // the routine choice starts on a fresh frame.
                yield return null;

                while (timesUp() == false && nearDeath() == false)
                {
                    // Range(0, 3) yields 0, 1 or 2, picking one of three fixed orders of idle and
                    // training visits; each visit is followed by a time check so a state change
                    // ends the sequence early.
                    int randomizer = Random.Range(0, 3);

                    if(randomizer == 0)
                    {
                        yield return IdleCoroutine();
                        if (timesUp() == true || nearDeath() == true)
                            break;

                        yield return TraingLeftCoroutine();
                        if (timesUp() == true || nearDeath() == true)
                            break;

                        yield return TrainingRightCoroutine();
                        if (timesUp() == true)
                            break;

                        if (nearDeath() == true)
                            break;

                    }
                    else if(randomizer == 1)
                    {
                        yield return TraingLeftCoroutine();
                        if (timesUp() == true || nearDeath() == true)
                            break;

                        yield return IdleCoroutine();
                        if (timesUp() == true)
                            break;

                        if (nearDeath() == true)
                            break;
                    }
                    else if (randomizer == 2)
                    {
                        yield return TrainingRightCoroutine();
                        if (timesUp() == true || nearDeath() == true)
                            break;

                        yield return TraingLeftCoroutine();
                        if (timesUp() == true)
                            break;

                        if (nearDeath() == true)
                            break;
                    }

                }
            }

            // The inner loop only exits with nearDeath false when timesUp is true, so this
            // continue leads back to the outer check, which then stops the loop.
            if(nearDeath() == false)
            {
                continue;
            }

            if (nearDeath() == true && timesUp() == false)
            {
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");

                yield return MoveTo(nearDeathPosition.transform.position);

                StopCoroutine("BasicAnimations");

                LookLeft();
                myAnimator.PlayAnimationLoop("NearDeath");

                // Holds the near-death pose until time runs out or something raises the remaining
                // time above the threshold.
                while (nearDeath() == true && timesUp() == false)
                {
                    yield return gameTime.WaitForSeconds(0.3f);
                }

                // On recovery, a short pause comes before the outer loop restarts normal
                // behaviour.
                if(nearDeath() == false && timesUp() == false)
                    yield return gameTime.WaitForSeconds(0.3f);
            }
        }

        yield return TransformationCutscene();
    }

    /// <summary>
    /// Does nothing while any popup is open, so duringInteraction stays set and the game stays
    /// paused until the last popup has closed.
    /// </summary>
    public override void UnpauseGame()
    {
        if(PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            duringInteraction = false;
            base.UnpauseGame();
        }
    }

    public void OnDisable()
    {
        instance = null;
    }

    /// <summary>
    /// Sets the flags before choosing a dialogue so the behaviour loops freeze on their next poll.
    /// </summary>
    public void Interaction()
    {
        duringInteraction = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        if (nearDeath() == true)
        {
            // Marks the NPC as met here as well, since a player whose first visit falls in the
            // near-death window never reaches the Welcome branch.
            PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;
            StartCoroutine("NearDeathDialogue");
        }
        else
            StartCoroutine("NormalInteraction");
    }
    public IEnumerator NormalInteraction()
    {
        duringInteraction = true;

        // Only turns toward the player when away from the near-death spot, so the near-death pose
        // keeps its facing.
        if(Vector3.Distance(nearDeathPosition.transform.position, transform.position) > 0.3f)
            FacePlayer();

        // The portrait faces the opposite side from the NPC's own facing.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
            currentPortraitDirection = PortraitType.LeftPortrait;

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        // Branch order matters: the first-ever talk wins over the weapon check, and the weapon
        // check wins over the training branches.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TalkedWithAvatarNPC") == false)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TalkedWithAvatarNPC");
            PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Welcome", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            UnpauseGame();
        }
        else if(PlayerIsNotUsingSword() == true)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NoWeapon", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            UnpauseGame();
        }
        else if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedParryTraining") == false)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "tutorial", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        }
        else
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        }
    }

    public bool PlayerIsNotUsingSword()
    {
        var player = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position);

        if (player.PlayerHaveMeleeWeapon() == false)
            return true;
        else
            return false;
    }

    public void YesTrain()
    {
        trainConfirm = true;
    }

    /// <summary>
    /// The first training session runs without confirmation, because trainConfirm stays true when
    /// FinishedParryTraining is absent; repeat sessions reset it and rely on YesTrain to set it
    /// again.
    /// </summary>
    public IEnumerator Train()
    {
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        trainConfirm = true;
        
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedParryTraining") == true)
        {
            trainConfirm = false;

            var dialogue = TranslationSystem.FindTerm("Terms", "TrainConfirmation", false);

            // The confirmation popup receives this object and the method name "YesTrain";
            // trainConfirm stays false unless that method runs before the popup closes.
            PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "YesTrain", dialogue);

           // One frame passes before the popup count is polled.
           yield return null;

            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                yield return null;
        }

        if (trainConfirm == true)
        {
            yield return PositionPlayerOnArena();

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "train1", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true, flipPortrait));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            // The two translated halves are joined with a newline into a single message popup.
            var dialogue = TranslationSystem.FindTerm("Terms", "ParryTrainingWindow1", false);
            dialogue += "\n";
            dialogue += TranslationSystem.FindTerm("Terms", "ParryTrainingWindow2", false);

            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, dialogue);

            yield return null;

            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                yield return null;

            // Unpausing comes after the message closes, so UnpauseGame sees no popups and takes
            // effect.
            UnpauseGame();

            // The minigame object is activated first because Unity cannot start a coroutine on an
            // inactive GameObject.
            gymMinigame.gameObject.SetActive(true);
            gymMinigame.StartCoroutine("TrainingCoroutine");
        }
        else
        {
            UnpauseGame();
        }
    }

    /// <summary>
    /// Adding FinishedParryTraining sends later talks to the Hi branch and makes Train ask for
    /// confirmation.
    /// </summary>
    public IEnumerator SkipTrain()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
            currentPortraitDirection = PortraitType.LeftPortrait;

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FinishedParryTraining");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "skipTrain", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        UnpauseGame();
    }

    /// <summary>
    /// Same flow as a confirmed Train, but it always runs and starts the endurance minigame instead
    /// of the parry training.
    /// </summary>
    public IEnumerator Challenge()
    {
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        yield return PositionPlayerOnArena();

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Challenge", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true, flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        var dialogue = TranslationSystem.FindTerm("Terms", "EnduranceTrainingWindow1", false);
        dialogue += "\n";
        dialogue += TranslationSystem.FindTerm("Terms", "EnduranceTrainingWindow2", false);

        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, dialogue);

        yield return null;

        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            yield return null;

        UnpauseGame();

        gymMinigame.gameObject.SetActive(true);
        gymMinigame.StartCoroutine("EnduranceMinigame");
    }


    /// <summary>
    /// The transition in covers the teleport. The second player stands 2 units right of the first
    /// and the Iris bot 1 unit left. After a 0.1 second wait the camera is placed 1 unit up and 15
    /// units back from the arena point before the transition out.
    /// </summary>
    public IEnumerator PositionPlayerOnArena()
    {
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);

        PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = arenaPosition.position;
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = arenaPosition.position + Vector3.right * 2;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") == true)
            PseudoSingleton<LevelController>.instance.EnableIrisBot(arenaPosition.position + Vector3.left);

        yield return gameTime.WaitForSeconds(0.1f);

        PseudoSingleton<CameraSystem>.instance.transform.position = arenaPosition.position + Vector3.up + Vector3.forward * -15;

        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);
    }
    /// <summary>
    /// Mirrors PositionPlayerOnArena but clamps the camera position. It then clears duringMinigame,
    /// which also lets the weapon sounds play again, and restores the room music.
    /// </summary>
    public IEnumerator PositionPlayerOutOfArena()
    {
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);

        PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = outOfArenaPosition.position;
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = outOfArenaPosition.position + Vector3.right * 2;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") == true)
            PseudoSingleton<LevelController>.instance.EnableIrisBot(outOfArenaPosition.position + Vector3.left);

        yield return gameTime.WaitForSeconds(0.1f);

        PseudoSingleton<CameraSystem>.instance.transform.position = PseudoSingleton<CameraSystem>.instance.ClampPosition(outOfArenaPosition.position + Vector3.up + Vector3.forward * -15);

        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);

        PseudoSingleton<GymMinigame>.instance.duringMinigame = false;

        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
    }

    /// <summary>
    /// Leaves the dialogue box open and duringInteraction set; nothing here closes the box or
    /// unpauses.
    /// </summary>
    public IEnumerator NearDeathDialogue()
    {
        duringInteraction = true;

        if (Vector3.Distance(nearDeathPosition.transform.position, transform.position) > 0.3f)
            FacePlayer();

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
            currentPortraitDirection = PortraitType.LeftPortrait;

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
    }

    /// <summary>
    /// Unlike NearDeathDialogue, this closes its box and unpauses.
    /// </summary>
    public IEnumerator AskedAbout()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
            currentPortraitDirection = PortraitType.LeftPortrait;

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        UnpauseGame();
    }

    /// <summary>
    /// Each gift consumes one MeteorDust, adds 25 to the NPC's remainingHours and 1 to its
    /// affinity.
    /// </summary>
    public override IEnumerator MeteorDustGivenCoroutine()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
            currentPortraitDirection = PortraitType.LeftPortrait;

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust");
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;

        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity += 1;

        // The MaxHearts flag makes the reward a one-time event: affinity going from 3 to 4 gives
        // the chip, while later gifts at 5 or more find the flag and skip it.
        if(PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName) == false)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            yield return GiveItem("ParryMasterChip");
        }

        // Runs after the optional reward so the game stays paused through both dialogues and the
        // item hand-over.
        UnpauseGame();
    }
}
