/*
 * Runs a stationary NPC that turns left and right every two seconds until its remaining time drops
 * to 1 or below, then walks to finalPos and deactivates. Talking to it marks it met and plays a
 * single JoanaDead line. duringInteraction stops the turning but not the timer checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GabiSadNPC : StoreNPC
{
    public Transform finalPos;

    public override void OnEnable()
    {
        base.OnEnable();

        StopCoroutine("FollowPlayerWithEye");

        if (timesUp())
        {
            gameObject.SetActive(false);
        }
        StartCoroutine(NPCBehaviour());
    }

    IEnumerator NPCBehaviour()
    {
        // The inner loop exits only once timesUp is true, so the outer loop ends with it. A full
        // turn cycle takes about 4 seconds, and the check between the two turns lets the exit
        // start within 2 seconds of time running out.
        while (!timesUp())
        {
            yield return null;
            while (!timesUp())
            {
                // Idle is replayed on every turn. During a conversation the facing is left alone,
                // so the NPC stays turned as FacePlayer left it.
                myAnimator.PlayAnimationLoop("Idle");
                if (!duringInteraction)
                {
                    LookLeft();
                }
                yield return gameTime.WaitForSeconds(2);
                if (timesUp())
                {
                    break;
                }
                myAnimator.PlayAnimationLoop("Idle");
                if (!duringInteraction)
                {
                    LookRight();
                }
                yield return gameTime.WaitForSeconds(2);
            }
        }

        // The walk-out disables the trigger, restarts BasicAnimations and moves to finalPos before
        // deactivating.
        interactionTrigger.gameObject.SetActive(false);
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(finalPos.transform.position);
        gameObject.SetActive(false);
    }

    public bool timesUp()
    {
        // The threshold is 1 rather than 0, so this NPC leaves while 1 still remains. Every true
        // call also disables the interaction trigger.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 1)
        {
            interactionTrigger.gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears duringInteraction only once no popup is open.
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

        FacePlayer();

        duringInteraction = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;

        StartCoroutine("NearDeathDialogue");
    }

    public IEnumerator NearDeathDialogue()
    {
        duringInteraction = true;

        FacePlayer();
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(gameObject.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "JoanaDead", this.gameObject, currentPortraitDirection,
            portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        UnpauseGame();
    }
}
