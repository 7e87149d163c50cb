/*
 * Drives a shop NPC whose behaviour follows its remaining NPC time. With 24 or more hours it
 * wanders between three idle spots and a polishing spot. Below 24 it stands posed at the
 * near-death spot, and at zero or less it plays the transformation. OnEnable places the NPC and
 * starts NPCBehaviour, which loops IdleCoroutine and PolishingCoroutine while polling nearDeath
 * and timesUp. Interaction opens the shop or the near-death dialogue, and the idle and polishing
 * timers hold while duringInteraction is set. Each gift of meteor dust adds hours and affinity,
 * and high affinity grants a blade once.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using DG.Tweening;
public class WeaponShopNPC : StoreNPC
{
    public Transform idlePosition1;
    public Transform idlePosition2;
    public Transform idlePosition3;
    public Transform polishingPos;
    public Transform nearDeathPosition;
    /// <summary>
    /// Idle spot for the next walk; it is compared with lastPosition so the same spot is not picked
    /// twice in a row. Both start null, so the first pick always enters the choosing loop.
    /// </summary>
    Transform nextPosition;
    Transform lastPosition;
    /// <summary>
    /// Facing that goes with the chosen idle spot: right for spots 1 and 3, left for spot 2.
    /// </summary>
    bool lookRightNext;
    /// <summary>
    /// Kept only on this component and not in player data, so the "Hi" line plays once per instance
    /// of the NPC.
    /// </summary>
    bool interactedOnce = false;

    /// <summary>
    /// timesUp is tested before nearDeath because zero or less also counts as near death. When time
    /// is up, the NPC is placed at the near-death spot and only WaitForTransformation runs, so
    /// NPCBehaviour is not started.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        StopCoroutine("FollowPlayerWithEye");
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
            myAnimator.PlayAnimationLoop("NearDeath");
            LookLeft();
            StartCoroutine(WaitForTransformation());
            return;
        }
        // Near death but not out of time: the NPC snaps to the near-death spot and pose instead of
        // walking there. NPCBehaviour still starts and keeps it posed.
        if (nearDeath())
        {
            myAnimator.PlayAnimationLoop("NearDeath");
            LookLeft();
            transform.position = nearDeathPosition.transform.position;
        }
        StartCoroutine(NPCBehaviour());
    }
    /// <summary>
    /// The outer loop switches between the wander/polish phase and the near-death phase until time
    /// runs out, then plays the transformation. Both predicates are re-checked after every
    /// sub-coroutine, so a change in remaining time is noticed within one idle or polish step.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        // Random start. True means the first cycle wanders before polishing; false means it
        // polishes first. After the first polish it is always true.
        bool playIdle = PseudoSingleton<Helpers>.instance.RandomBool();
        while (true)
        {
            if (!timesUp() && !nearDeath())
            {
                yield return null;
                while (!timesUp() && !nearDeath())
                {
                    if (playIdle)
                    {
                        // The integer Random.Range excludes its max, so the NPC makes 1 or 2 walks
                        // before polishing.
                        int numberOfTimes = Random.Range(1, 3);
                        for (int i = 0; i < numberOfTimes; i++)
                        {
                            // Each branch rolls a fresh number from 0 to 2, so a pass can match
                            // none of them. The loop keeps rolling until a spot different from
                            // lastPosition is set.
                            while (nextPosition == lastPosition)
                            {
                                if (Random.Range(0, 3) == 0)
                                {
                                    nextPosition = idlePosition1;
                                    lookRightNext = true;
                                }
                                else if (Random.Range(0, 3) == 1)
                                {
                                    nextPosition = idlePosition2;
                                    lookRightNext = false;
                                }
                                else if (Random.Range(0, 3) == 2)
                                {
                                    nextPosition = idlePosition3;
                                    lookRightNext = true;
                                }
                            }
                            lastPosition = nextPosition;
                            yield return IdleCoroutine(nextPosition.position, lookRightNext);
                            if (timesUp() || nearDeath())
                            {
                                break;
                            }
                        }
                    }
                    if (timesUp() || nearDeath())
                    {
                        break;
                    }
                    // Polishing follows every wander phase, or runs alone on the first cycle when
                    // playIdle started false.
                    yield return PolishingCoroutine();
                    playIdle = true;
                    if (timesUp() || nearDeath())
                    {
                        break;
                    }
                }
                continue;
            }
            // Walks to the near-death spot with the walking animation, then holds the pose. It
            // polls once a second until time is added back or runs out.
            if (nearDeath() && !timesUp())
            {
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(nearDeathPosition.transform.position);
                StopCoroutine("BasicAnimations");
                LookLeft();
                myAnimator.PlayAnimationLoop("NearDeath");
                while (nearDeath() && !timesUp())
                {
                    yield return gameTime.WaitForSeconds(1);
                }
                // Time was added back, so the NPC settles in Idle for a second. The outer loop
                // then returns to wandering.
                if (!nearDeath() && !timesUp())
                {
                    StopCoroutine("BasicAnimations");
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(1);
                }
            }
            if (timesUp())
            {
                break;
            }
        }
        // Reached only after timesUp has returned true.
        yield return TransformationCutscene();
        yield break;
    }
    /// <summary>
    /// Walks to position with BasicAnimations running, faces the given way and idles for 2 or 3
    /// seconds (integer Random.Range, max excluded). While duringInteraction is set the timer is
    /// held. Afterwards the pose and facing are restored, because Interaction may have turned the
    /// NPC toward the player.
    /// </summary>
    IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
    {
        float duration = Random.Range(2, 4);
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
        float startingTime = Time.time;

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
                if (lookRight)
                {
                    LookRight();
                }
                else
                {
                    LookLeft();
                }
                // Leaves duration minus 2 seconds after an interaction. With duration 3 the NPC
                // idles about 1 more second; with 2 it stops at the next check.
                startingTime = Time.time - 2;
            }
            if (timesUp() || nearDeath())
            {
                break;
            }
        }
        yield break;
    }
    /// <summary>
    /// Polishes for 2 to 5 seconds at the polishing spot, facing right. It switches to Idle while
    /// the player is talking and back to Polishing afterwards. It always ends with a 1-second Idle
    /// before the caller picks the next move.
    /// </summary>
    IEnumerator PolishingCoroutine()
    {
        float duration = Random.Range(2, 6);
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(polishingPos.transform.position);
        StopCoroutine("BasicAnimations");
        myAnimator.PlayAnimationLoop("Polishing");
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
                myAnimator.PlayAnimationLoop("Polishing");
                LookRight();
                // Same reset as in IdleCoroutine: with duration 5 the NPC polishes about 3 more
                // seconds after the talk.
                startingTime = Time.time - 2;
            }
            if (timesUp() || nearDeath())
            {
                break;
            }
        }
        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(1);
        yield break;
    }
    /// <summary>
    /// Below 24 remaining hours counts as near death. This includes zero and below, so callers test
    /// timesUp first wherever both cases matter.
    /// </summary>
    public bool nearDeath()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// At zero or less this also hides the interaction trigger, so every poll after time runs out
    /// keeps the NPC unreachable.
    /// </summary>
    public bool timesUp()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Resumes only when no popup is open. While any popup is open the game stays paused, and
    /// duringInteraction stays set, which holds the idle and polishing timers.
    /// </summary>
    public override void UnpauseGame()
    {
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            base.UnpauseGame();

            duringInteraction = false;
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        }
    }
    /// <summary>
    /// Records which player's buttons navigate the menus and marks the NPC as met. It then starts
    /// one of the two dialogues by name. The duringInteraction flag set here stays on until
    /// UnpauseGame clears it.
    /// </summary>
    public override void Interaction(PlayerInfo currentChar)
    {
        TButtonNavigation.myPlayer = currentChar.playerNum;
        if (!nearDeath())
        {
            FacePlayer();
        }
        duringInteraction = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;
        if (nearDeath())
        {
            StartCoroutine("NearDeathDialogue");
        }
        else
        {
            StartCoroutine("ShopInteraction");
        }
    }

    public IEnumerator ShopInteraction()
    {
        duringInteraction = true;
        // Turns to the player only when more than 0.3 units away from the near-death spot, which
        // keeps the near-death facing.
        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }
        // The portrait goes on the side opposite the NPC's facing: looking right puts it on the
        // left.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }   
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        if (!interactedOnce)
        {
            interactedOnce = true;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        // The extra greeting needs both affinity 2 or more and the dust flag written by
        // MeteorDustGivenCoroutine.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 2 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiFriend", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        
        yield break;
    }

    /// <summary>
    /// Same setup as ShopInteraction, but it always plays the NearDeath line with the Sad
    /// expression.
    /// </summary>
    public IEnumerator NearDeathDialogue()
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
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));

        

        yield break;
    }

    /// <summary>
    /// Three lines of conversation; then it closes the box and calls UnpauseGame itself.
    /// </summary>
    public IEnumerator AskedAbout()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout2", gameObject, currentPortraitDirection, portraitPrefab, "EyesClosed", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout3", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        UnpauseGame();
        yield break;
    }
    public override IEnumerator MeteorDustGivenCoroutine()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        // Alma's portrait goes on the side opposite the NPC's.
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        // The extra lines depend on a different NPC, VanaNPC, having more than 3 hours left.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("VanaNPC") > 3)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust2", gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust3", gameObject, currentPortraitDirection, portraitPrefab, "EyesClosed", true, flipPortrait));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Added at most once, so repeated gifts do not duplicate the entry.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("gaveDustTo" + npcName);
        }
        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust");
        // Each gift adds 25 hours and one affinity point. Affinity 2 unlocks the HiFriend greeting
        // in ShopInteraction, and 4 unlocks the one-time blade below.
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity++;
        // The MaxHearts entry is written before the dialogue, so the blade is given only once even
        // as affinity keeps rising.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
        {
           
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma", gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Happy", true, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            yield return GiveItem("ElementalBlade");
        }

        UnpauseGame();
        yield break;
    }
}
