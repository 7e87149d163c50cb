/*
 * Drives a shop NPC that wanders between three idle spots until its remaining time runs out or a
 * hookshot delivery sends it away, and swaps itself for a replacement NPC once either has
 * happened. OnEnable uses saved flags and the NPC clock to choose one of two paths: deactivate and
 * enable the replacement, or start NPCBehaviour. NPCBehaviour repeatedly runs IdleCoroutine, which
 * walks to a spot and idles there, pausing its timer during any conversation. Interaction sets
 * duringInteraction and starts one of two dialogue coroutines by name. The hookshot dialogue sets
 * headingOut, which NPCBehaviour reads after each idle before walking out through two exit points
 * and deactivating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class GabiNPC : StoreNPC
{
    public Transform idlePosition1;
    public Transform idlePosition2;
    public Transform idlePosition3;
    public Transform nearDeathPosition;
    public Transform exitPos1;
    public Transform exitPos2;
    /// <summary>
    /// Enabled in place of this NPC by OnEnable when time is up or GabiReturned is saved. It may be
    /// left null, in which case this object is only deactivated.
    /// </summary>
    public GameObject replacementNPC;

    /// <summary>
    /// nextPosition is the spot being rolled for and lastPosition the spot most recently visited.
    /// Both start null, and NPCBehaviour never picks the same spot twice in a row.
    /// </summary>
    Transform nextPosition;
    Transform lastPosition;
    /// <summary>
    /// Facing chosen together with each spot: true only for idlePosition1.
    /// </summary>
    bool lookRightNext;
    bool interactedOnce;

    /// <summary>
    /// Set by HookshotInteraction. NPCBehaviour checks it only between idles, so the NPC finishes
    /// its current idle before walking out.
    /// </summary>
    public bool headingOut;

    public override void OnEnable()
    {
        base.OnEnable();

        // The GabiJoanaCutscene flag is added at most once, however often the object is
        // re-enabled.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GabiJoanaCutscene"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GabiJoanaCutscene");
        }

        // Stopping by string name only affects a FollowPlayerWithEye instance that was started by
        // name.
        StopCoroutine("FollowPlayerWithEye");

        // timesUp() also disables the interaction trigger when it returns true. Either condition
        // retires this NPC again on every later enable.
        if (timesUp() || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GabiReturned"))
        {
            // The SpawnedReplacementNPC flag makes the 350-hour reset of GhoulWeaponNPC happen
            // only on the first enable that takes this branch.
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SpawnedReplacementNPC"))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SpawnedReplacementNPC");
                PseudoSingleton<Helpers>.instance.GetNPCData("GhoulWeaponNPC").remainingHours = 350;
            }

            // SetActive(false) does not return from this method, so the replacement below is still
            // enabled.
            gameObject.SetActive(false);

            if (replacementNPC != null)
            {
                replacementNPC.gameObject.SetActive(true);
            }
        }
        else
        {
            StartCoroutine(NPCBehaviour());
        }
    }

    IEnumerator NPCBehaviour()
    {
        while (true)
        {
            // The int overload excludes the upper bound, so each batch visits 1 or 2 spots.
            int numberOfTimes = UnityEngine.Random.Range(1, 3);

            for (int i = 0; i < numberOfTimes; i++)
            {
                // Each branch draws a fresh Random.Range(0, 3), so this is not one three-way roll.
                // Spot 1 has chance 1/3, spot 2 has (2/3)(1/3) = 2/9, and spot 3 has
                // (2/3)(2/3)(1/3) = 4/27. With chance 8/27 nothing matches, and nextPosition keeps
                // its old value.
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
                    lookRightNext = false;
                }

                // Re-rolls while the pick equals the last visited spot. A roll that matched
                // nothing leaves nextPosition equal to lastPosition (both are null on the very
                // first pass), so that case also lands here and is retried until a different spot
                // comes up.
                while(nextPosition == lastPosition)
                {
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
                        lookRightNext = false;
                    }
                }

                lastPosition = nextPosition;

                // Runs the idle inline. Control returns here once the NPC has walked to the spot
                // and its 2 to 3 second wait has elapsed, or the clock check has cut it short.
                yield return IdleCoroutine(nextPosition.position, lookRightNext);

                // Ending the batch early on timesUp or nearDeath does not stop the outer loop, so
                // the NPC keeps choosing spots. IdleCoroutine then breaks at its first 0.3 second
                // check, so each spot is barely idled at.
                if (timesUp() || nearDeath() || headingOut)
                {
                    break;
                }
            }

            // The exit path disables the trigger so no new conversation can start and restarts
            // BasicAnimations before moving. It then visits the two exit points in order and
            // deactivates the object, which ends this coroutine.
            if (headingOut)
            {
                interactionTrigger.gameObject.SetActive(false);
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(exitPos1.transform.position);
                yield return MoveTo(exitPos2.transform.position);
                gameObject.SetActive(false);
                yield break;
            }
            yield return gameTime.WaitForSeconds(0.1f);
        }
    }

    IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
    {
        // Both arguments are ints, so the int overload is used and duration is 2 or 3 seconds,
        // never fractional.
        float duration = UnityEngine.Random.Range(2, 4);
        // Stopping before starting keeps a single BasicAnimations instance running during MoveTo.
        // It is stopped again on arrival, before Idle is played.
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");

        yield return MoveTo(position);

        StopCoroutine("BasicAnimations");

        // At idlePosition3 the NPC keeps whatever facing it arrived with. lookRight is false for
        // that spot anyway.
        if (position != idlePosition3.position)
        {
            if (lookRight)
            {
                LookRight();
            }
            else
            {
                LookLeft();
            }
        }

        myAnimator.PlayAnimationLoop("Idle");

        float startingTime = Time.time;

        // Polls every 0.3 seconds, so the idle can overrun duration by up to about 0.3 seconds.
        while (Time.time < startingTime + duration)
        {
            yield return gameTime.WaitForSeconds(0.3f);

            // While a conversation is open, the idle timer is held. The loop waits the
            // conversation out, then restores Idle and the spot's facing (applied here even at
            // idlePosition3), since FacePlayer may have turned the NPC.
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

                // Backdating the start by 2 seconds leaves duration minus 2 seconds of idle time.
                // With duration 2 the loop ends at the next check; with duration 3 it idles about
                // one more second.
                startingTime = Time.time - 2;
            }
                        
            if (timesUp() || nearDeath())
            {
                break;
            }
        }
    }

    /// <summary>
    /// True below 24 remaining, so it is also true whenever timesUp is. Unlike timesUp, it has no
    /// side effect.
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
    /// True at zero or below. Every true call also disables the interaction trigger, so merely
    /// checking the clock shuts off conversation.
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
    /// Only takes effect once no popups remain open. While a popup is still open, duringInteraction
    /// stays true, which keeps IdleCoroutine waiting.
    /// </summary>
    public override void UnpauseGame()
    {
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            base.UnpauseGame();
            duringInteraction = false;
        }
    }

    public override void Interaction(PlayerInfo currentChar)
    {
        TButtonNavigation.myPlayer = currentChar.playerNum;

        // Near death the NPC does not turn toward the player here, although both dialogue
        // coroutines call FacePlayer themselves.
        if (!nearDeath())
        {
            FacePlayer();
        }

        duringInteraction = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // Holding at least one Hookshot1Blueprint always takes the hookshot branch. Both
        // coroutines are started by name, so they can also be stopped by name.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot1Blueprint") > 0)
        {
            StartCoroutine("HookshotInteraction");
        }
        else
        {
            StartCoroutine("ShopInteraction");
        }
    }

    public IEnumerator HookshotInteraction()
    {
        duringInteraction = true;
        FacePlayer();
        // Gabi's portrait goes on the right and Alma's on the left, swapped when the NPC is
        // looking right, so the two speakers always sit on opposite sides.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        // GabiReturned makes the next OnEnable retire this NPC in favour of the replacement.
        // GhoulWeaponNPC gets its 350 hours here, and can get them again in that branch.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GabiReturned");
        PseudoSingleton<Helpers>.instance.GetNPCData("GhoulWeaponNPC").remainingHours = 350;

        // Joana's data is changed only while she still has time left. Gabi's affinity is raised to
        // 4 only in that case, but Gabi's location is cleared either way.
        if (PseudoSingleton<Helpers>.instance.GetNPCData("JoanaNPC").remainingHours > 0)
        {
            PseudoSingleton<Helpers>.instance.GetNPCData("JoanaNPC").affinity = 4;
            PseudoSingleton<Helpers>.instance.GetNPCData("GabiNPC").affinity = 4;
            PseudoSingleton<Helpers>.instance.GetNPCData("JoanaNPC").location = "";
        }
        PseudoSingleton<Helpers>.instance.GetNPCData("GabiNPC").location = "";

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        // Each dialogue step is awaited, so the lines play strictly in order: Gabi, Alma, Gabi.
        // The box then closes before the item is given.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(gameObject.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hookshot", this.gameObject, currentPortraitDirection,
            portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HookshotAlma", this.gameObject, almaPortraitDirection,
            PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hookshot2", this.gameObject, currentPortraitDirection,
            portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // The item is given while the box is closed, and a new box is opened for the final line.
        yield return GiveItem("Bolts4");

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(gameObject.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hookshot3", this.gameObject, currentPortraitDirection,
            portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // headingOut and the disabled trigger take effect before unpausing. This blocks a second
        // conversation and lets NPCBehaviour walk the NPC out after its current idle.
        headingOut = true;
        interactionTrigger.gameObject.SetActive(false);

        UnpauseGame();
    }

    public IEnumerator ShopInteraction()
    {
        duringInteraction = true;
        FacePlayer();
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(gameObject.transform.position));

        // The story block plays only on the first shop visit, tracked by GabiIndustriesStory. The
        // met flag chooses between the first-meeting greeting and the returning one, so a player
        // already marked as met gets HiMetAlready before the story.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GabiIndustriesStory"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GabiIndustriesStory");

            if (!PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met)
            {
                PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiMetFirstTime", this.gameObject, currentPortraitDirection,
                portraitPrefab, "Idle", true, flipPortrait));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiMetFirstTimeAlma", this.gameObject, almaPortraitDirection,
                PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, flipPortrait));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiMetFirstTime2", this.gameObject, currentPortraitDirection,
                portraitPrefab, "Idle", true, flipPortrait));
            }
            else
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiMetAlready", this.gameObject, currentPortraitDirection,
                portraitPrefab, "Idle", true, flipPortrait));
            }
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Story", this.gameObject, currentPortraitDirection,
                portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "StoryAlma", this.gameObject, almaPortraitDirection,
                PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, flipPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Story2", this.gameObject, currentPortraitDirection,
                portraitPrefab, "Idle", true, flipPortrait));
        }

        // Every visit ends on the choices line. Unlike the other dialogue coroutines here, this
        // one neither closes the box nor calls UnpauseGame.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", this.gameObject, currentPortraitDirection,
            portraitPrefab, "Idle", true, flipPortrait));
    }

    public override IEnumerator MeteorDustGivenCoroutine()
    {
        // Only Gabi speaks here, so only her portrait side is computed, using the same rule as the
        // other dialogues but with the Happy expression instead of Idle.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(gameObject.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", this.gameObject, currentPortraitDirection,
            portraitPrefab, "Happy", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        UnpauseGame();
    }
}
