/*
 * Drives a shop NPC whose remaining time counts down. NPCBehaviour wanders among three idle points
 * and moves to a near-death spot when fewer than 24 remain. It runs the transformation cutscene
 * when the time reaches zero. Interaction routes to the shop or the near-death dialogue, and the
 * first time the shop closes a camera tour of a computer screen follows. Giving meteor dust adds
 * 25 hours and one affinity, and reaching affinity 4 plays a gift scene once. duringInteraction
 * freezes wandering during a talk, and UnpauseGame clears it only after every popup has closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using XInputDotNetPure;
using TMPro;

public class ChipNPC : StoreNPC
{
    /// <summary>
    /// Wander targets: only idlePosition1 is faced rightward on arrival, and idlePosition3 keeps
    /// whatever facing the walk left.
    /// </summary>
    public Transform idlePosition1;

    public Transform idlePosition2;

    public Transform idlePosition3;

    /// <summary>
    /// Where the NPC stands while near death or once time is up; within 0.3 units of it, the
    /// dialogues skip FacePlayer.
    /// </summary>
    public Transform nearDeathPosition;

    /// <summary>
    /// nextPosition and lastPosition both start null, so the first pick loop in NPCBehaviour runs
    /// until a spot is chosen; after that they stop the same spot being picked twice in a row.
    /// </summary>
    private Transform nextPosition;

    private Transform lastPosition;

    /// <summary>
    /// Facing to apply at nextPosition, set together with it in NPCBehaviour.
    /// </summary>
    private bool lookRightNext;

    public Transform chipScreenPos;

    public GameObject computerArrow;

    /// <summary>
    /// Held only on this instance, not saved, so "Hi" plays on the first shop talk after the
    /// component is created.
    /// </summary>
    private bool interactedOnce;

    public override void OnEnable()
    {
        base.OnEnable();
        // Stops any eye-following coroutine by name before a state is chosen.
        StopCoroutine("FollowPlayerWithEye");
        // timesUp also disables the interaction trigger when time is out, so this check has that
        // effect too.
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
        }
        else
        {
            if (nearDeath())
            {
                myAnimator.PlayAnimationLoop("NearDeath");
                LookLeft();
                transform.position = nearDeathPosition.position;
            }
            // NPCBehaviour runs in both non-expired cases and handles the near-death state itself.
            StartCoroutine(NPCBehaviour());
        }
    }

    /// <summary>
    /// Swaps the dialogue for the shop popup, then waits until every popup is gone before the
    /// one-time tutorial and the unpause.
    /// </summary>
    public override IEnumerator OpenShopWindow()
    {
        PseudoSingleton<PopupManager>.instance.ClosePopup();
        StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Waits one frame after closing, so the new popup is added on a later frame.
        yield return null;
        PseudoSingleton<PopupManager>.instance.AddPopup(shopPopupPrefab, this.gameObject);
        // Assumes the new popup is the last entry of currentPopups, so AddPopup must append it.
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<ShopPopup>().GenerateShopWindow(npcName, !dontFlipShopPortrait, shopPortraitAddedXPosition);
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ChipNPCComputerTutorial"))
        {
            // The tutorial key is stored before the tour starts, so the tour plays at most once
            // per save even if this coroutine is cut short.
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ChipNPCComputerTutorial");
            yield return gameTime.IndependentWaitSeconds(0.25f);
            // scriptedMovement stays true for the whole tour and is set back to false only after
            // the arrow is hidden.
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            var startingPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            // Moves the camera to the screen position offset (0, 0, -15) over 1.25 seconds,
            // matching the wait that follows.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(chipScreenPos.transform.position + Vector3.forward * -15f, 1.25f).SetEase(Ease.InOutSine);
            computerArrow.gameObject.SetActive(true);
            yield return gameTime.IndependentWaitSeconds(1.25);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "ComputerHint", this.gameObject, PortraitType.RightPortrait, portraitPrefab, "Laugh", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            yield return gameTime.IndependentWaitSeconds(0.5);
            computerArrow.gameObject.SetActive(false);
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        }
        // UnpauseGame resumes only with no popups open, which the wait loop above already
        // guarantees.
        UnpauseGame();
    }

    /// <summary>
    /// Plays an exchange with Alma, whose portrait takes the side opposite the NPC's, then the same
    /// computer camera tour as the shop tutorial, without storing the tutorial key.
    /// </summary>
    public IEnumerator AskedAboutChips()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
        // Facing right swaps both sides: the NPC's portrait goes left and Alma's goes right.
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskedAboutChips", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskedAboutChipsAlma", this.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskedAboutChips2", this.gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskedAboutChipsAlma2", this.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskedAboutChipsAlma3", this.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Happy", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.IndependentWaitSeconds(0.25f);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        var startingPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(chipScreenPos.transform.position + Vector3.forward * -15f, 1.25f).SetEase(Ease.InOutSine);
        computerArrow.gameObject.SetActive(true);
        yield return gameTime.IndependentWaitSeconds(1.25);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "ComputerHint", this.gameObject, PortraitType.RightPortrait, portraitPrefab, "Laugh", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.IndependentWaitSeconds(0.5);
        computerArrow.gameObject.SetActive(false);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        UnpauseGame();
    }

    /// <summary>
    /// Loops until time runs out, switching between wandering and near-death waiting, then plays
    /// the transformation cutscene once.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        while (!timesUp())
        {
            if (!timesUp() && !nearDeath())
            {
                yield return null;
                while (!timesUp() && !nearDeath())
                {
                    // Integer Random.Range excludes the maximum, so each round visits 1 or 2 spots
                    // before the outer condition is checked again.
                    int numberOfTimes = UnityEngine.Random.Range(1, 3);
                    for (int i = 0; i < numberOfTimes; i++)
                    {
                        // Each branch rolls a fresh Range(0, 3), so a pass picks spot 1, 2 or 3
                        // with chances 1/3, 2/9 and 4/27; the remaining 8/27 picks nothing, and
                        // the loop simply tries again.
                        while (nextPosition == lastPosition)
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
                        // Yielding the IEnumerator runs IdleCoroutine nested, so this step waits
                        // for the walk and the idle time to end.
                        yield return IdleCoroutine(nextPosition.position, lookRightNext);
                        // Leaves the round early so that near death or time out is handled at
                        // once.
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
            else if (nearDeath() && !timesUp())
            {
                // BasicAnimations is restarted before each MoveTo and stopped on arrival, so it
                // runs only during the walk.
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(nearDeathPosition.transform.position);
                StopCoroutine("BasicAnimations");
                LookLeft();
                myAnimator.PlayAnimationLoop("NearDeath");
                // Checks once per gameTime second until the NPC is no longer near death or its
                // time runs out.
                while (nearDeath() && !timesUp())
                {
                    yield return gameTime.WaitForSeconds(1);
                }
                // On leaving near death, it idles for one second and then the outer loop resumes
                // wandering.
                if (!nearDeath() && !timesUp())
                {
                    StopCoroutine("BasicAnimations");
                    myAnimator.PlayAnimationLoop("Idle");
                    yield return gameTime.WaitForSeconds(1);
                }
            }
        }
        yield return TransformationCutscene();
    }

    /// <summary>
    /// Walks to the spot and turns as asked, except at idlePosition3. It then idles for 2 or 3
    /// seconds, holding still for as long as duringInteraction is set.
    /// </summary>
    IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
    {
        // Integer Range(2, 4) returns 2 or 3, which is stored as the float duration.
        Single duration = UnityEngine.Random.Range(2, 4);
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(position);
        StopCoroutine("BasicAnimations");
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
                // After a talk, the start is moved back 2 seconds: a 3-second duration leaves
                // about 1 second of idling, and a 2-second duration ends at the next check.
                startingTime = Time.time - 2;
            }

            if (timesUp() || nearDeath())
            {
                break;
            }
        }
    }

    /// <summary>
    /// The test is strict, so a remaining time of exactly 24 is not near death.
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
    /// Zero or below counts as expired, and each true result disables the interaction trigger
    /// again, including every poll from the loops.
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
    /// Skips while any popup is open, so a dialogue that leads into the shop keeps the game paused
    /// and duringInteraction set until the popup closes.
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
    /// Records the menu player and marks the NPC as met, then starts the near-death or shop
    /// dialogue by name. duringInteraction stays set, which holds IdleCoroutine still.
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

    /// <summary>
    /// Greets only on first use, and adds a friend line at affinity 2 or more once dust has been
    /// given. It ends on the choices dialogue, leaving the box open and the game paused.
    /// </summary>
    public IEnumerator ShopInteraction()
    {
        duringInteraction = true;
        // Skips turning within 0.3 units of the near-death spot, which keeps the NPC facing as it
        // was set there.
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
        if (!interactedOnce)
        {
            interactedOnce = true;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "Hi", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
        }
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 2 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "HiFriend", this.gameObject, currentPortraitDirection, portraitPrefab, "Laugh", true, flipPortrait, false, ""));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
    }

    /// <summary>
    /// Same setup as ShopInteraction, but shows only the near-death line.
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
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath", this.gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
    }

    /// <summary>
    /// Shows one line, closes the box and unpauses, with the usual popup check.
    /// </summary>
    public IEnumerator AskedAbout()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout", this.gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        UnpauseGame();
    }

    /// <summary>
    /// Rewards a meteor dust gift by recording it and unlocking the achievement. It consumes one
    /// dust, adds 25 remaining hours and raises affinity by one.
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
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Guarded so the gift key is stored only once, however many times dust is given.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("gaveDustTo" + npcName))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("gaveDustTo" + npcName);
        }
        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
        PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity += 1;
        // With one affinity per gift, the scene first fires on the gift that reaches 4, for
        // example the fourth gift from zero; the MaxHearts key stops it from repeating.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem2", this.gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem3", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem4", this.gameObject, currentPortraitDirection, portraitPrefab, "Sad", true, flipPortrait, false, ""));
            // Alma's lines pass false for the flip where the NPC's lines pass flipPortrait.
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma", this.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad", true, false, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem5", this.gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem6", this.gameObject, currentPortraitDirection, portraitPrefab, "Laugh", true, flipPortrait, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma2", this.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad", true, false, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItemAlma3", this.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, ""));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            // ChipBoard is given only after the scene's dialogue box has closed.
            yield return GiveItem("ChipBoard");
        }
        UnpauseGame();
    }
}
