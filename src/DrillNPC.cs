/*
 * Drives a shop NPC whose behaviour depends on how much NPC time it has left. OnEnable picks the
 * starting state: once time has run out it parks the NPC at nearDeathPosition and starts
 * WaitForTransformation. Otherwise NPCBehaviour cycles random idle stops until time drops below
 * 24, then holds at nearDeathPosition until time reaches zero and TransformationCutscene plays.
 * Interaction branches into either a dig tutorial or the shop dialogue. Idle waits pause while
 * duringInteraction is set, and UnpauseGame clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrillNPC : StoreNPC
{
    /// <summary>
    /// The three random idle stops; stop 3 keeps whatever facing the NPC arrived with.
    /// </summary>
    public Transform idlePosition1;
    public Transform idlePosition2;
    public Transform idlePosition3;

    public Transform nearDeathPosition;

    /// <summary>
    /// nextPosition and lastPosition both start null, so the first selection loop always runs at
    /// least once.
    /// </summary>
    Transform nextPosition;
    Transform lastPosition;

    /// <summary>
    /// Facing to use at the chosen stop: right only for idlePosition1.
    /// </summary>
    bool lookRightNext;

    /// <summary>
    /// Per-instance flag, so the "Hi" line plays only on the first shop visit during this object's
    /// lifetime.
    /// </summary>
    bool interactedOnce;

    public override void OnEnable()
    {
        base.OnEnable();
        StopCoroutine("FollowPlayerWithEye");
        // timesUp is checked before nearDeath because zero remaining time also satisfies
        // nearDeath's below-24 test.
        if(timesUp())
        {
            // Both branches place the NPC at nearDeathPosition.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(npcName + "unsighted"))
            {
                transform.position = nearDeathPosition.transform.position;
            }
            else
                transform.position = nearDeathPosition.position;
            myAnimator.PlayAnimationLoop("Idle");
            LookRight();
            StartCoroutine(WaitForTransformation());
            // Returning here keeps NPCBehaviour from starting once time is up.
            return;
        }
        else if (nearDeath())
        {
            myAnimator.PlayAnimationLoop("Idle");
            LookRight();
            transform.position = nearDeathPosition.transform.position;
        }
        StartCoroutine(NPCBehaviour());
    }

    IEnumerator NPCBehaviour()
    {
        do
        {
            //some idling loop
            while (!timesUp() && !nearDeath())
            {
                yield return null;
                // The integer overload excludes the upper bound, so each pass visits 1 or 2 stops.
                int numberOfTimes = Random.Range(1, 3);
                for (int i = 0; i < numberOfTimes; i++)
                {
                    // Each else-if draws a fresh number, so a pass can match no branch and simply
                    // retry. The loop ends only when a stop differs from the previous one, which
                    // keeps the NPC from picking the same stop twice in a row.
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
                            lookRightNext = false;
                        }
                    }
                    lastPosition = nextPosition;

                    yield return IdleCoroutine(nextPosition.position, lookRightNext);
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

            // Reached when idling broke out because time fell below 24 but has not yet hit zero.
            if (nearDeath() && !timesUp())
            {
                yield return MoveTo(nearDeathPosition.transform.position);
                LookRight();
                myAnimator.PlayAnimationLoop("Idle");
                while (nearDeath() && !timesUp())
                {
                    yield return gameTime.WaitForSeconds(1);
                }
                // If the remaining time rises back to 24 or more, the NPC rests one second and the
                // outer do-while resumes idling.
                if(!nearDeath() && !timesUp())
                {
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(1);
                }
                
            }
        }
        while (!timesUp());

        // Runs only after the remaining time has reached zero.
        yield return TransformationCutscene();
    }

    IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
    {
        // Integer arguments give a duration of 2 or 3 whole seconds.
        float duration = Random.Range(2, 4);

        // Started and stopped by name because StopCoroutine with a string only halts coroutines
        // that were started with that same string.
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(position);
        StopCoroutine("BasicAnimations");

        // Arriving at idlePosition3 leaves the facing unchanged.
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
        while (Time.time < startingTime + duration)
        {
            yield return gameTime.WaitForSeconds(.3f);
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
                // Rewinds the clock so that after an interaction only 0 to 1 second of the 2–3
                // second idle remains. For example, with duration 3 the NPC idles about 1 more
                // second.
                startingTime = Time.time - 2;
            }
            if (timesUp() || nearDeath())
                break;
        }
    }

    public bool nearDeath()
    {
        // Counts as near death whenever the remaining time is under 24, including zero or negative
        // values.
        if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24)
            return true;

        return false;
    }

    public bool timesUp()
    {
        // Besides answering, this check disables the interaction trigger as a side effect, so any
        // poll that finds time up also ends interaction.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);
            return true;
        }

        return false;
    }

    public override void UnpauseGame()
    {
        // Unpausing and clearing duringInteraction are skipped while any popup remains open.
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
        {
            base.UnpauseGame();
            duringInteraction = false;
        }
    }

    public override void Interaction(PlayerInfo currentChar)
    {
        TButtonNavigation.myPlayer = currentChar.playerNum;
        // Near death, the NPC keeps its fixed facing instead of turning toward the player.
        if (!nearDeath())
            FacePlayer();
        duringInteraction = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

        // The tutorial is chosen when the player owns a Shovel but has no TreasurePhotos; every
        // other case opens the shop.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("TreasurePhotos") == 0 
            && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Shovel") > 0)
        {
            StartCoroutine("TutorialDialogue");
        }
        else
        {
            StartCoroutine("ShopInteraction");
        }
    }

    IEnumerator TutorialDialogue()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        // The portrait sits on the side opposite the NPC's facing: facing right puts it on the
        // left.
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Welcome6", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        UnpauseGame();

        // The tutorial appears only after the dialogue box has closed and the game has been
        // unpaused.
        PseudoSingleton<TutorialController>.instance.ShowTutorial("Terms", "DigTutorial", 12);
    }

    public IEnumerator ShopInteraction()
    {
        duringInteraction = true;

        FacePlayer();

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        if(!interactedOnce)
        {
            interactedOnce = true;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
        }

        // The dialogue box is not closed here, and UnpauseGame is not called.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
    }

    /// <summary>
    /// Uses the same open, show, close and unpause sequence as the tutorial dialogue, but does not
    /// stop the players first.
    /// </summary>
    public override IEnumerator MeteorDustGivenCoroutine()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        UnpauseGame();
    }
}
