/*
 * Drives a shop NPC whose behaviour depends on the time it has left. With 24 or more remaining it
 * wanders between three idle spots. Below 24 it walks to a near-death spot and stays there. At
 * zero or less it ends in its transformation. OnEnable places the NPC for its current state and
 * starts NPCBehaviour, which polls nearDeath and timesUp to switch phases and hands each idle stop
 * to IdleCoroutine. Interaction starts the shop or near-death dialogue, both of which set
 * duringInteraction; IdleCoroutine pauses its timer on that flag, and UnpauseGame clears it once
 * no popup is left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneralShopNPC : StoreNPC
{

    /// <summary>
    /// Three spots NPCBehaviour picks from at random while the NPC is healthy; the spot just used
    /// is never picked twice in a row.
    /// </summary>
    public Transform idlePosition1;
    public Transform idlePosition2;
    public Transform idlePosition3;
    /// <summary>
    /// Where the NPC stands once nearDeath or timesUp holds; ShopInteraction and the near-death
    /// dialogue also measure distance to it to decide whether to turn toward the player.
    /// </summary>
    public Transform nearDeathPosition;

    /// <summary>
    /// Both start null; the pick loop compares them so that a spot is not repeated.
    /// </summary>
    Transform nextPosition;
    Transform lastPosition;
    /// <summary>
    /// Facing applied after reaching nextPosition: right for spots 1 and 3, left for spot 2.
    /// </summary>
    bool lookRightNext;

    /// <summary>
    /// Plain field, not stored in player data, so the first greeting plays once per instance of
    /// this component.
    /// </summary>
    bool interactedOnce;

    public override void OnEnable()
    {
        base.OnEnable();

        // Stops any coroutine running under that name before the NPC's own facing is set below.
        StopCoroutine("FollowPlayerWithEye");

        // Out of time: the NPC is parked at the near-death spot and WaitForTransformation takes
        // over, so NPCBehaviour is never started. Calling timesUp here also hides the interaction
        // trigger.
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
            //start the animations
            myAnimator.PlayAnimationLoop("NearDeath");
            LookLeft();
            StartCoroutine(WaitForTransformation());
            return;
        }

        // Below 24 hours but not out: snap straight to the near-death spot. NPCBehaviour still
        // starts and, finding nearDeath true, skips wandering and only walks the zero distance to
        // this spot.
        if (nearDeath())
        {
            myAnimator.PlayAnimationLoop("NearDeath");
            LookLeft();
            transform.position = nearDeathPosition.transform.position;

        }
        //start the animation coroutine for the NPC
        StartCoroutine(NPCBehaviour());
    }


    /// <summary>
    /// Cycles between wandering and near-death phases until timesUp holds, then plays the
    /// transformation cutscene. Both phases re-check the state on each pass, so an NPC that regains
    /// time goes back to wandering.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        do
        {
            // Both loop layers test the same condition. The inner one yields a frame, then runs
            // rounds of 1 or 2 idle stops, because Random.Range with ints excludes the max.
            while (timesUp() == false && nearDeath() == false)
            {
                yield return null;
                while (timesUp() == false && nearDeath() == false)
                {
                    int numberOfTimes = UnityEngine.Random.Range(1, 3);
                    for (int i = 0; i < numberOfTimes; i++)
                    {
                        //CHOOSE A NEXT POSITION
                        do
                        {
                            // Each branch draws a fresh number, so the odds are not a third each.
                            // Spot 1 gets 1/3, spot 2 gets 2/3 × 1/3 = 2/9, and spot 3 gets 2/3 ×
                            // 2/3 × 1/3 = 4/27. The other 8/27 of passes leave nextPosition
                            // unchanged, equal to lastPosition, so the do-while draws again. On
                            // the very first pass both are null, which also repeats.
                            if (UnityEngine.Random.Range(0, 3) == 0)
                            {
                                nextPosition = idlePosition1;
                                lookRightNext = true;
                            }
                            else if (UnityEngine.Random.Range(0, 3) == 1)
                            {
                                nextPosition = idlePosition2;
                                lookRightNext = false;
                            }
                            else if (UnityEngine.Random.Range(0, 3) == 2)
                            {
                                nextPosition = idlePosition3;
                                lookRightNext = true;
                            }
                        } while (nextPosition == lastPosition);

                        // Remembered so the next pick must differ.
                        lastPosition = nextPosition;

                        yield return IdleCoroutine(nextPosition.position, lookRightNext);
                        // Checked after each stop so a state change ends the round without
                        // starting another walk.
                        if (timesUp() || nearDeath())
                        {
                            break;
                        }
                    }
                    if (timesUp() || nearDeath())
                    {
                        break;
                    }
                }
            }

            // Near-death phase: walk to the near-death spot with BasicAnimations playing, face
            // left and loop the NearDeath animation.
            if (nearDeath() && timesUp() == false)
            {
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(nearDeathPosition.transform.position);
                StopCoroutine("BasicAnimations");

                //stop
                LookLeft();

                myAnimator.PlayAnimationLoop("NearDeath");
                // Stays here until the NPC regains time or runs out; the one-second poll means a
                // change is noticed up to a second late.
                while (nearDeath() == true && timesUp() == false)
                {
                    yield return gameTime.WaitForSeconds(1f);
                }

                // Recovered: switch to Idle and pause a second before the outer loop resumes
                // wandering.
                if (nearDeath() == false && timesUp() == false)
                {
                    StopCoroutine("BasicAnimations");
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(1f);
                }
            }
        } while (timesUp() == false);

        // Reached only once timesUp holds.
        yield return TransformationCutscene();
    }


    //helper function for the various animations, so that it doesnt rely on that much repeated code
    IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
    {
        // Integer overload, so duration is 2 or 3 seconds.
        float duration = UnityEngine.Random.Range(2, 4);

        // Restarted by name around MoveTo so the walking animation plays only while moving; the
        // stop before the start keeps two copies from running.
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(position);
        StopCoroutine("BasicAnimations");

        if (lookRight)
        {
            LookRight();
        }
        else
        {
            LookLeft();
        }
        myAnimator.PlayAnimationLoop("Idle");

        // The timer uses Time.time while the waits use gameTime and are checked every 0.3 s, so a
        // stop can run a little past duration.
        float startingTime = Time.time;
        while (Time.time < startingTime + duration)
        {
            yield return gameTime.WaitForSeconds(.3f);
            // While an interaction runs, the timer is held. Afterwards the Idle loop and facing
            // are restored, since FacePlayer may have turned the NPC.
            if (duringInteraction)
            {
                while (duringInteraction)
                {
                    yield return gameTime.WaitForSeconds(.3f);
                }
                myAnimator.PlayAnimationLoop("Idle");
                if (lookRight)
                {
                    LookRight();
                }
                else
                {
                    LookLeft();
                }
                // Leaves only duration − 2 seconds: with 2 the stop ends at the next check, with 3
                // about one more second.
                startingTime = Time.time - 2;
            }

            // Ends the stop early so NPCBehaviour can react to the new state.
            if (timesUp() || nearDeath())
            {
                break;
            }
        }
    }

    /// <summary>
    /// True below 24 remaining, which includes the timesUp range of 0 and below; that is why the
    /// callers test timesUp alongside it.
    /// </summary>
    public bool nearDeath()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Side effect: each call with no time left hides the interaction trigger, and the behaviour
    /// loops call this often.
    /// </summary>
    public bool timesUp()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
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
    /// Only resumes the game and releases the NPC's idle hold once every popup is closed; with one
    /// still open nothing changes.
    /// </summary>
    public override void UnpauseGame()
    {
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            base.UnpauseGame();
            duringInteraction = false;
        }
    }

    /// <summary>
    /// Records which player drives the menu buttons and turns toward them unless near death, where
    /// the NPC keeps facing left. It then starts the dialogue coroutine for the current state by
    /// name.
    /// </summary>
    public override void Interaction(PlayerInfo currentChar)
    {
        TButtonNavigation.myPlayer = currentChar.playerNum;
        if (nearDeath() == false)
        {
            FacePlayer();
        }
        duringInteraction = true;
        
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

        if (nearDeath())
        {
            StartCoroutine("GeneralShopNearDeathDialogue");
        }
        else
        {
            StartCoroutine("ShopInteraction");
        }
    }

    public IEnumerator ShopInteraction()
    {
        duringInteraction = true;
        // At the near-death spot the NPC keeps its facing; elsewhere it turns to the player.
        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }


        // The portrait goes on the side opposite the NPC's facing.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // The first greeting is shown once per instance. This coroutine never closes the box and
        // ends on the choices line.
        if (!interactedOnce)
        {
            interactedOnce = true;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, ""));
        }
        // The friend greeting needs both affinity of at least 2 and the saved flag that dust was
        // given at least once.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 2 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiFriend", gameObject, currentPortraitDirection, portraitPrefab, "Laugh", true, flipPortrait, false, ""));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, ""));
    }

    /// <summary>
    /// Same setup as ShopInteraction, but it shows only the near-death line.
    /// </summary>
    public IEnumerator GeneralShopNearDeathDialogue()
    {
        duringInteraction = true;
        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
    }

    /// <summary>
    /// Opens and closes its own box and ends with UnpauseGame, unlike the shop coroutines.
    /// </summary>
    public IEnumerator AskedAbout()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        UnpauseGame();
    }



    /// <summary>
    /// The NPC's portrait and the player character's portrait sit on opposite sides, swapped when
    /// the NPC faces right.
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

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Surprised", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust2", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Rewards follow the dialogue: an achievement, one dust consumed, 25 more remaining hours
        // and one affinity point.
        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);

        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity += 1;
        // The flag is added once however often dust is given; ShopInteraction checks it for the
        // friend greeting.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName) == false)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("gaveDustTo" + npcName);
        }

        // Fires on the gift that brings affinity to 4 or more, for example from 3 to 4. The
        // MaxHearts flag is added before the scene, so the heart chip is given only once.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName) == false)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem15", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide", true, false, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem2", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma2", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad", true, false, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma25", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, ""));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem3", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem4", gameObject, currentPortraitDirection, portraitPrefab, "Shy", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem5", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma3", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad", true, false, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            yield return GiveItem("BigHeartChip");
        }


        // Runs on every path, so the game resumes when no popup is still open.
        UnpauseGame();
    }
}
