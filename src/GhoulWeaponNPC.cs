/*
 * Drives a weapon-shop NPC that wanders between three idle spots until its remaining time runs
 * out. Its nearDeath always returns false, so it has no near-death phase. OnEnable either parks it
 * and waits for the transformation when time is already up, or starts NPCBehaviour, which uses
 * IdleCoroutine for each stop. Interaction always opens the shop dialogue, and duringInteraction
 * holds the idle timer until UnpauseGame clears it with no popups open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhoulWeaponNPC : StoreNPC
{
    public Transform idlePosition1;
    public Transform idlePosition2;
    public Transform idlePosition3;
    public Transform nearDeathPosition;

    Transform nextPosition;
    Transform lastPosition;
    bool lookRightNext;

    bool interactedOnce;

    public override void OnEnable()
    {
        base.OnEnable();

        StopCoroutine("FollowPlayerWithEye");

        if (timesUp())
        {
            // Out of time: parked at the near-death spot in the Idle loop, facing left, waiting
            // for the transformation; NPCBehaviour is not started.
            transform.position = nearDeathPosition.transform.position;

            //start the animations
            myAnimator.PlayAnimationLoop("Idle");
            LookLeft();
            StartCoroutine(WaitForTransformation());
            return;
        }

        StartCoroutine(NPCBehaviour());
    }


    /// <summary>
    /// Never ends by itself. Once timesUp holds, the inner loops exit and this yields one frame per
    /// pass, still calling timesUp every frame.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        while (true)
        {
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
                            // Chained fresh draws: spot 1 with 1/3, spot 2 with 2/9, spot 3 with
                            // 4/27, otherwise redraw; spots 2 and 3 both face left.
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
                        } while (nextPosition == lastPosition);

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
            }

            yield return null;
        }
    }

    //helper function for the various animations, so that it doesnt rely on that much repeated code
    IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
    {
        // Integer overload: 2 or 3 seconds.
        float duration = UnityEngine.Random.Range(2, 4);

        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(position);
        StopCoroutine("BasicAnimations");

        // At spot 3 the facing left over from the walk is kept instead of lookRightNext; after an
        // interaction, though, the facing below is still applied.
        if(position != idlePosition3.position)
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
                // Leaves duration − 2 seconds: none with 2, about one with 3.
                startingTime = Time.time - 2;
            }

            if (timesUp() || nearDeath())
            {
                break;
            }
        }
    }

    /// <summary>
    /// Always false, so Interaction always faces the player and the behaviour loops end only on
    /// timesUp.
    /// </summary>
    public bool nearDeath()
    {
        return false;
    }

    /// <summary>
    /// Side effect: hides the interaction trigger on each call with no time left.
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
    /// Resumes only once no popups remain, and only then releases the idle hold.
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
        if (nearDeath() == false)
        {
            FacePlayer();
        }
        duringInteraction = true;

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

        StartCoroutine("ShopInteraction");
    }

    public IEnumerator ShopInteraction()
    {
        duringInteraction = true;
        // Turns to the player with no distance check against the near-death spot.
        FacePlayer();

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // The first greeting is shown once per instance, then the choices line; this coroutine
        // does not close the box.
        if (!interactedOnce)
        {
            interactedOnce = true;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
    }

    /// <summary>
    /// Shows a single line read under a fixed NPC key rather than npcName, then unpauses. No item,
    /// hours or affinity change here.
    /// </summary>
    public override IEnumerator MeteorDustGivenCoroutine()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("JoanaNPC", "MeteorShard", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        UnpauseGame();
    }
}
