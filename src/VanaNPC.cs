/*
 * Drives one NPC's daily routine from the game clock and from her remaining time. A long-running
 * coroutine started in OnEnable moves her between punching, tired and sleeping spots. When her
 * time runs low it walks her along a waypoint route to a near-death pose, and once time reaches
 * zero it plays the transformation. Hits on her punching bag and broken crates trigger scolding
 * cutscenes, and talking to her opens dialogue chosen by her state. Interaction, the crate warning
 * and the training interruption set duringInteraction, which the routine polls to pause punching
 * or the tired pose; UnpauseGame clears it. Giving meteor dust adds hours and affinity, which can
 * pull her out of the near-death state and unlock a reward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TMPro;
using DG.Tweening;

public class VanaNPC : NPCCharacter
{
    public bool tired;
    public bool sleeping;


    /// <summary>
    /// Spots for each phase. OnEnable snaps her straight to the one matching the current state,
    /// while NPCBehaviour walks her there with MoveTo.
    /// </summary>
    public Transform punchingPosition;
    public Transform tiredPosition;
    public Transform nearDeathPosition;
    public Transform sleepPosition;

    /// <summary>
    /// Shown only while she sleeps: StartSleeping enables it and StopSleeping disables it.
    /// </summary>
    public GameObject sleepParticles;

    /// <summary>
    /// Waypoints of the walk to and from nearDeathPosition, taken 1-2-3 on the way in and 3-2-1 on
    /// the way out. The x of nearDeathPath2 also decides whether she takes this route at all.
    /// </summary>
    public Transform nearDeathPath1;
    public Transform nearDeathPath2;
    public Transform nearDeathPath3;


    /// <summary>
    /// Crates watched by CheckForCrates; a crate counts as broken once it is inactive in the
    /// hierarchy.
    /// </summary>
    public List<GameObject> boxList;

    /// <summary>
    /// Crates already reported as broken, so each crate can trigger at most one warning.
    /// </summary>
    public List<GameObject> brokenCrates;

    /// <summary>
    /// Its hitDelegate is hooked to BagHit in OnEnable.
    /// </summary>
    public EnemyHitBox bagHitBox;

    /// <summary>
    /// Set after the first crate warning. From then on the warning runs only when the player has
    /// the VanaAdvice flag, and it ends in TeleportToVillage instead of the dialogue.
    /// </summary>
    bool alreadyWarnedOnce = false;

    /// <summary>
    /// Raised by crate warnings. While a warning runs, the tired loop keeps her shifted 0.3 units
    /// right of the tired spot, and it snaps her back once the warning is over.
    /// </summary>
    [HideInInspector]
    public bool warnedAboutCratesDuringTired = false;

    /// <summary>
    /// Bag hits counted toward the next interruption; it resets to 0 on every third hit.
    /// </summary>
    int numberOfHits = 0;

    /// <summary>
    /// Set after the first training interruption; later interruptions play the teleport instead of
    /// the training dialogue.
    /// </summary>
    bool interruptedTrainingOnce = false;

    /// <summary>
    /// True while the punching animation is running; NPCBehaviour toggles it around player
    /// conversations.
    /// </summary>
    public bool punching;

    public GameObject transitionDown;

    bool interactedOnce = false;

    /// <summary>
    /// Set when meteor dust is given; while it is true, SleepHours always returns false.
    /// </summary>
    public bool justRecievedDust = false;

    /// <summary>
    /// True when fewer than 24 hours remain. This includes the case where time has run out, so
    /// callers that mean only the near-death phase also check timesUp.
    /// </summary>
    public bool nearDeath()
    {
        if (Helpers.instance.GetRemainingNPCTime("VanaNPC") < 24)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True once remaining time is 0 or less. As a side effect it disables the interaction trigger,
    /// so any poll at that point turns off talking.
    /// </summary>
    public bool timesUp()
    {
        if (Helpers.instance.GetRemainingNPCTime("VanaNPC") <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Places her at once for the current state, so she does not start walking from a stale
    /// position.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();


        // With time already up she skips the routine and the bag hook, and only poses for the
        // transformation.
        if (timesUp())
        {


            transform.position = nearDeathPosition.position;
            myAnimator.PlayAnimationLoop("NearDeath");
            LookLeft();
            StartCoroutine(WaitForTransformation());
        }
        else
        {

            if (nearDeath())
            {
                transform.position = nearDeathPosition.transform.position;
            }
            else
            {
                // The tired and sleep windows do not overlap, so at most one of these moves
                // applies.
                if (TiredHours())
                {
                    transform.position = tiredPosition.transform.position;
                }

                if (SleepHours())
                {
                    transform.position = sleepPosition.transform.position;
                }
            }

            StartCoroutine(NPCBehaviour());

            // The bag hook is added only in the branch where time is not up.
            bagHitBox.hitDelegate += BagHit;
        }
    }

    /// <summary>
    /// Main state machine. Each outer pass picks one phase, walks to its spot, then polls until the
    /// phase ends; the final break leads into TransformationCutscene. BasicAnimations is started
    /// and stopped by name because StopCoroutine with a string only stops coroutines started with
    /// the string overload. Stopping before starting keeps a single instance running during each
    /// walk.
    /// </summary>
    IEnumerator NPCBehaviour()
    {


        while (true)
        {
            if (timesUp() == false && nearDeath() == false)
            {
                // Makes every pass of the outer loop yield at least one frame before it picks a
                // phase.
                yield return null;
                if (TiredHours() == false && SleepHours() == false && timesUp() == false && nearDeath() == false)
                {
                    StopCoroutine("BasicAnimations");
                    StartCoroutine("BasicAnimations");
                    // Walks to the punching spot with BasicAnimations running, then stops it
                    // before the Punching loop takes over.
                    yield return StartCoroutine(MoveTo(punchingPosition.transform.position));
                    StopCoroutine("BasicAnimations");
                    StartPunching();

                    // Every 0.1 game seconds it stops punching while the player talks to her and
                    // resumes once the talk ends. It leaves as soon as the near-death or
                    // transformation phase starts.
                    while (TiredHours() == false && SleepHours() == false)
                    {
                        yield return gameTime.WaitForSeconds(0.1f);

                        if (duringInteraction && punching)
                        {
                            StopPunching();
                        }

                        if (duringInteraction == false && punching == false)
                        {
                            StartPunching();
                        }

                        if (timesUp() == true)
                        {
                            break;
                        }
                        if (nearDeath() == true)
                        {
                            break;
                        }
                    }
                }
                else if (TiredHours() == true && timesUp() == false && nearDeath() == false)
                {
                    StopCoroutine("BasicAnimations");
                    StartCoroutine("BasicAnimations");
                    yield return StartCoroutine(MoveTo(tiredPosition.transform.position));
                    StopCoroutine("BasicAnimations");


                    LookRight();
                    myAnimator.PlayAnimationLoop("Tired");

                    // Polls every 0.2 game seconds. During a conversation she switches to Idle and
                    // waits frame by frame, then returns to the tired pose facing right.
                    while (TiredHours() == true && SleepHours() == false)
                    {

                        if (duringInteraction)
                        {
                            myAnimator.PlayAnimationLoop("Idle");


                            while (duringInteraction)
                            {
                                yield return null;
                            }

                            myAnimator.PlayAnimationLoop("Tired");
                            LookRight();
                        }

                        yield return gameTime.WaitForSeconds(0.2f);

                        // A crate warning that has finished moves her back and clears the flag. A
                        // warning still running keeps her 0.3 units right of the tired spot.
                        if (warnedAboutCratesDuringTired == true && duringInteraction == false)
                        {
                            transform.position = tiredPosition.transform.position;
                            myAnimator.PlayAnimationLoop("Tired");
                            LookRight();
                            warnedAboutCratesDuringTired = false;
                        }

                        if (warnedAboutCratesDuringTired == true)
                        {
                            transform.position = tiredPosition.transform.position + Vector3.right * 0.3f;
                        }


                        if (timesUp() == true)
                        {
                            break;
                        }

                        if (nearDeath() == true)
                        {
                            break;
                        }


                    }
                }
                else if (SleepHours() == true && timesUp() == false && nearDeath() == false)
                {
                    StopCoroutine("BasicAnimations");
                    StartCoroutine("BasicAnimations");
                    // BasicAnimations is not stopped here because StartSleeping stops it.
                    yield return StartCoroutine(MoveTo(sleepPosition.transform.position));
                    StartSleeping();

                    // Sleeps until the sleep window ends, waking early if the near-death or
                    // transformation phase starts.
                    while (SleepHours() == true)
                    {
                        yield return gameTime.WaitForSeconds(0.2f);
                        if (nearDeath() == true || timesUp() == true)
                        {

                            StopSleeping();
                            break;
                        }
                    }
                }

                // Runs after every phase branch, so the particles are cleared and Idle plays
                // before the next pass chooses a phase.
                StopSleeping();
                continue;
            }


            // Near-death phase, taken when under 24 hours remain but time is not yet up.
            if (nearDeath() == true && timesUp() == false)
            {

                // If her x is already greater than nearDeathPath2's, she walks straight to the
                // pose. Otherwise she follows the three waypoints with the interaction trigger
                // off, so the player cannot start a conversation mid-route, and the trigger is
                // turned back on once she arrives.
                if (transform.position.x > nearDeathPath2.transform.position.x)
                {
                    StopCoroutine("BasicAnimations");
                    StartCoroutine("BasicAnimations");
                    yield return StartCoroutine(MoveTo(nearDeathPosition.position));
                    StopCoroutine("BasicAnimations");
                }
                else
                {

                    interactionTrigger.gameObject.SetActive(false);
                    StopCoroutine("BasicAnimations");
                    StartCoroutine("BasicAnimations");
                    yield return StartCoroutine(MoveTo(nearDeathPath1.position));
                    yield return StartCoroutine(MoveTo(nearDeathPath2.position));
                    yield return StartCoroutine(MoveTo(nearDeathPath3.position));
                    yield return StartCoroutine(MoveTo(nearDeathPosition.position));
                    StopCoroutine("BasicAnimations");

                    interactionTrigger.gameObject.SetActive(true);
                }

                LookLeft();
                myAnimator.PlayAnimationLoop("NearDeath");

                // Checks once per game second. Meteor dust adding 25 hours can lift remaining time
                // back to 24 or more and end this wait.
                while (nearDeath() == true && timesUp() == false)
                {
                    yield return gameTime.WaitForSeconds(1f);
                }


                // Recovered, so she walks the waypoints in reverse and the next pass starts its
                // walk from nearDeathPath1.
                if (timesUp() == false)
                {

                    StopCoroutine("BasicAnimations");
                    StartCoroutine("BasicAnimations");
                    yield return StartCoroutine(MoveTo(nearDeathPath3.position));
                    yield return StartCoroutine(MoveTo(nearDeathPath2.position));
                    yield return StartCoroutine(MoveTo(nearDeathPath1.position));
                    StopCoroutine("BasicAnimations");
                }

            }

            // Leaves the loop only when time is up; otherwise the next pass picks the phase again.
            if (timesUp() == true)
            {

                break;
            }
        }

        yield return StartCoroutine(TransformationCutscene());
    }

    /// <summary>
    /// After a 0.1 second delay, polls boxList every half game second and adds newly inactive
    /// crates to brokenCrates. If any new crate appeared while she is awake, not talking and not
    /// near death, she turns to the player and plays BreakCrateWarning.
    /// </summary>
    IEnumerator CheckForCrates()
    {


        yield return gameTime.WaitForSeconds(0.1f);
        while (true)
        {
            bool somethingBroken = false;

            for (int i = 0; i < boxList.Count; i++)
            {
                GameObject box = boxList[i];
                if (box.activeInHierarchy == false && brokenCrates.Contains(box) == false)
                {
                    brokenCrates.Add(box);
                    somethingBroken = true;
                }
            }


            // After the first warning the check repeats only when the player has VanaAdvice;
            // without it only the first break is answered.
            if (duringInteraction == false && somethingBroken == true && sleeping == false && nearDeath() == false && timesUp() == false)
            {
                if (alreadyWarnedOnce == false || Helpers.instance.GetPlayerData().dataStrings.Contains("VanaAdvice"))
                {
                    duringInteraction = true;
                    warnedAboutCratesDuringTired = true;

                    myAnimator.PlayAnimationLoop("Idle");
                    FacePlayer();
                    // Waits on PlayerInfo.cutscene so that any cutscene still playing finishes
                    // before the warning starts its own.
                    yield return gameTime.WaitForSeconds(0.5f);

                    while (PlayerInfo.cutscene == true)
                    {
                        yield return null;
                    }

                    yield return StartCoroutine(BreakCrateWarning());

                    // Rescans after the warning, so crates broken while it played are recorded now
                    // and do not trigger a second warning on the next pass.
                    for (int i = 0; i < boxList.Count; i++)
                    {
                        GameObject box = boxList[i];
                        if (box.activeInHierarchy == false && brokenCrates.Contains(box) == false)
                        {
                            brokenCrates.Add(box);
                            somethingBroken = true;
                        }
                    }


                }
            }

            yield return gameTime.WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Freezes the players and moves the camera to frame her over 0.3 seconds before she speaks.
    /// </summary>
    IEnumerator BreakCrateWarning()
    {
        duringInteraction = true;
        warnedAboutCratesDuringTired = true;

        myAnimator.PlayAnimationLoop("Idle");
        FacePlayer();

        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);
        Time.timeScale = 1f;
        CameraSystem.instance.scriptedMovement = true;
        // The camera target is her position pulled 15 units back on z, then passed through
        // ClampPosition.
        CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.ClampPosition(transform.position + Vector3.forward * -15f), 0.3f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(0.3f);

        // On a repeat warning the coroutine ends after TeleportToVillage, so the restore steps
        // below run only on the first warning.
        if (alreadyWarnedOnce == true)
        {
            yield return TeleportToVillage();
            yield break;
        }

        // The portrait goes on the side opposite her facing, so looking right selects the left
        // portrait; the same choice recurs in each dialogue coroutine below.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "DestroyStuff", gameObject, currentPortraitDirection, portraitPrefab, "Angry", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());


        alreadyWarnedOnce = true;

        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();
        Time.timeScale = 1f;

        duringInteraction = false;
    }

    /// <summary>
    /// Counts a bag hit only during the punching phase and outside any interaction. The third
    /// counted hit resets the counter to 0 and starts the interruption. After the first
    /// interruption, hits count only if the player has VanaAdvice.
    /// </summary>
    public void BagHit(Atributes hitObject)
    {
        if (TiredHours() == false && SleepHours() == false && timesUp() == false && nearDeath() == false && duringInteraction == false)
        {
            if (interruptedTrainingOnce == false || Helpers.instance.GetPlayerData().dataStrings.Contains("VanaAdvice"))
            {
                numberOfHits++;

                if (numberOfHits == 3)
                {
                    numberOfHits = 0;
                    StartCoroutine(InterruptedTrainingCoroutine());
                }
            }
        }
    }

    /// <summary>
    /// Uses the same cutscene setup as the crate warning. The first time it plays the two training
    /// lines; later times go through TeleportToVillage. Either way it then restores the camera,
    /// cutscene mode and time scale.
    /// </summary>
    IEnumerator InterruptedTrainingCoroutine()
    {

        duringInteraction = true;

        myAnimator.PlayAnimationLoop("Idle");

        FacePlayer();

        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);
        Time.timeScale = 1f;
        CameraSystem.instance.scriptedMovement = true;
        CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.ClampPosition(transform.position + Vector3.forward * -15f), 0.3f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(0.3f);

        if (interruptedTrainingOnce == true)
        {
            yield return TeleportToVillage();
        }
        else
        {
            PortraitType currentPortraitDirection = PortraitType.RightPortrait;

            if (lookingRight == true)
            {
                currentPortraitDirection = PortraitType.LeftPortrait;
            }

            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Training", gameObject, currentPortraitDirection, portraitPrefab, "Angry", true, flipPortrait));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Training1", gameObject, currentPortraitDirection, portraitPrefab, "Angry", true, flipPortrait));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }

        // Set after both branches, so only the first interruption ever plays the training lines.
        interruptedTrainingOnce = true;

        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
        duringInteraction = false;
    }

    /// <summary>
    /// Tired windows are hours above 18 up to 22 and above 12 up to 14, and they apply only once
    /// the player has VanaAdvice. For example, hour 13 or 22 counts as tired, while hour 12 or 18
    /// does not.
    /// </summary>
    public bool TiredHours()
    {
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("VanaAdvice") == false)
        {
            return false;
        }

        if (Helpers.instance.GetCurrentTimeData().inGameHours > 18 && Helpers.instance.GetCurrentTimeData().inGameHours <= 22)
        {
            return true;
        }


        if (Helpers.instance.GetCurrentTimeData().inGameHours > 12 && Helpers.instance.GetCurrentTimeData().inGameHours <= 14)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The sleep window is hours above 22 or below 4, so 23 and 0 through 3 count, while 4 and 22
    /// do not. It also needs VanaAdvice and is suppressed after meteor dust.
    /// </summary>
    public bool SleepHours()
    {

        if (Helpers.instance.GetPlayerData().dataStrings.Contains("VanaAdvice") == false)
        {
            return false;
        }

        if (justRecievedDust == true)
        {
            return false;
        }

        if (Helpers.instance.GetCurrentTimeData().inGameHours > 22 || Helpers.instance.GetCurrentTimeData().inGameHours < 4)
        {
            return true;
        }

        return false;

    }



    /// <summary>
    /// Also sets the flag the punching loop reads to decide whether to resume after a conversation.
    /// </summary>
    public void StartPunching()
    {
        punching = true;
        LookRight();
        myAnimator.PlayAnimationLoop("Punching");
    }

    /// <summary>
    /// Turns her to the player with an Idle loop and clears the flag, so the loop restarts punching
    /// once the talk ends.
    /// </summary>
    public void StopPunching()
    {
        FacePlayer();
        myAnimator.PlayAnimationLoop("Idle");
        punching = false;
    }

    /// <summary>
    /// Uses the NearDeath loop as the lying pose, and stops BasicAnimations so that coroutine
    /// cannot replace the pose.
    /// </summary>
    public void StartSleeping()
    {

        LookLeft();

        sleepParticles.gameObject.SetActive(true);
        StopCoroutine("BasicAnimations");
        myAnimator.PlayAnimationLoop("NearDeath");
        sleeping = true;
    }

    public void StopSleeping()
    {

        sleepParticles.gameObject.SetActive(false);
        StopCoroutine("BasicAnimations");
        myAnimator.PlayAnimationLoop("Idle");
        sleeping = false;
    }


    /// <summary>
    /// Plays the angry line, clears PlayerInfo.cutscene and sets transitionDown's scale to 200,
    /// then waits one game second before returning to its caller.
    /// </summary>
    public IEnumerator TeleportToVillage()
    {

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Angry", gameObject, currentPortraitDirection, portraitPrefab, "Angry", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        PlayerInfo.cutscene = false;

        transitionDown.transform.localScale = Vector3.one * 200;
        yield return gameTime.WaitForSeconds(1f);
    }

    /// <summary>
    /// Entry point for talking: she faces the player unless near death, is marked as met, and the
    /// dialogue coroutine for her state is started by name. Near death is checked first, so it
    /// takes priority over sleeping.
    /// </summary>
    public void Interaction()
    {

        if (nearDeath() == false)
        {
            FacePlayer();
        }

        duringInteraction = true;

        CameraSystem.instance.scriptedMovement = true;
        Helpers.instance.GetNPCData(npcName).met = true;

        if (nearDeath() == true)
        {
            StartCoroutine("NearDeathDialogue");
        }
        else
        {
            if (sleeping == true)
            {
                StartCoroutine("SleepInteraction");
            }
            else
            {
                StartCoroutine("NormalInteraction");
            }
        }
    }

    /// <summary>
    /// Her eyes-closed line, then a reply shown with almaPortrait on the opposite side, then
    /// UnpauseGame clears duringInteraction.
    /// </summary>
    IEnumerator SleepInteraction()
    {


        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;

        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        PlayersManager.instance.StopAllPlayers(false);


        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Sleep", gameObject, currentPortraitDirection, portraitPrefab, "EyesClosed", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "SleepAlma", gameObject, almaPortraitDirection, Lists.instance.almaPortrait, "Idle", true, false));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        UnpauseGame();


    }



    /// <summary>
    /// Skips turning to the player when within 0.3 units of nearDeathPosition, which keeps her
    /// lying pose facing left. Unlike SleepInteraction, it neither closes the dialogue box nor
    /// calls UnpauseGame, so duringInteraction is still true when it returns.
    /// </summary>
    public IEnumerator NormalInteraction()
    {
        duringInteraction = true;

        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }


        PlayersManager.instance.StopAllPlayers(false);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Hello", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

    }

    /// <summary>
    /// Same distance rule and open-ended finish as NormalInteraction, but with the NearDeath line.
    /// </summary>
    public IEnumerator NearDeathDialogue()
    {


        duringInteraction = true;

        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }


        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }


        PlayersManager.instance.StopAllPlayers(false);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Facepalm", true, flipPortrait));

    }

    /// <summary>
    /// Clears duringInteraction first, so the polling loops in NPCBehaviour resume punching or the
    /// tired pose.
    /// </summary>
    public override void UnpauseGame()
    {
        duringInteraction = false;

        base.UnpauseGame();
    }


    /// <summary>
    /// Closes its own dialogue box and calls UnpauseGame, which ends the interaction.
    /// </summary>
    public IEnumerator AskedAbout()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Facepalm", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        UnpauseGame();
    }

    /// <summary>
    /// Picks one hint by walking the progression checks in order and using the first one that is
    /// unmet. For example, with JumpBoots owned and GardenBossCrystalCollected set but
    /// MuseumBossCrystalCollected missing, she gives the Museum line. With every check met, she
    /// gives CraterTower.
    /// </summary>
    public IEnumerator Advice()
    {


        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));

        if (Helpers.instance.PlayerHaveItem("JumpBoots") == 0)
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Joanna", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        else if (Helpers.instance.GetPlayerData().dataStrings.Contains("GardenBossCrystalCollected") == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Caves", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        }
        else if (Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumBossCrystalCollected") == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Museum", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        else if (Helpers.instance.GetPlayerData().dataStrings.Contains("AquariumBossCrystalCollected") == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Aquarium", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        else if (Helpers.instance.GetPlayerData().dataStrings.Contains("HighwayBossCrystalCollected") == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Highways", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        else if (Helpers.instance.GetPlayerData().dataStrings.Contains("FactoryBossCrystalCollected") == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Factory", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        else if (Helpers.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon") == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "MeteorBlade", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        else
        {
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "CraterTower", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }


        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        UnpauseGame();
    }

    /// <summary>
    /// Plays the jingle and thanks, then unlocks the GiveDust achievement, consumes one MeteorDust,
    /// and adds 25 hours and 1 affinity. For example, 10 remaining hours become 35, which is at
    /// least 24, so the near-death wait ends and she walks back.
    /// </summary>
    public override IEnumerator MeteorDustGivenCoroutine()
    {


        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight == true)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Surprised", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "MeteorDust2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());



        AchievementUnlockedPopup.instance.AddAchievement("GiveDust");

        Helpers.instance.ConsumeItem("MeteorDust", 1);
        Helpers.instance.GetNPCData(npcName).remainingHours += 25;
        Helpers.instance.GetNPCData(npcName).affinity += 1;

        // Keeps her out of the sleep phase from now on.
        justRecievedDust = true;

        // The MaxHearts flag is added before the scene plays, so the special dialogue and the
        // DoctorsGun reward happen only once. Reaching affinity 4, for example by going up from 3,
        // triggers them.
        if (Helpers.instance.GetNPCData(npcName).affinity >= 4 && Helpers.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName) == false)
        {
            Helpers.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);

            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "HappySad", true, flipPortrait));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "SpecialItemAlma", gameObject, almaPortraitDirection, Lists.instance.almaPortrait, "Surprised", true, false));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "SpecialItem2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "SpecialItemAlma2", gameObject, almaPortraitDirection, Lists.instance.almaPortrait, "Idle", true, false));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

            yield return GiveItem("DoctorsGun");
        }

        // UnpauseGame runs on both paths and ends the interaction.
        UnpauseGame();
    }
}
