/*
 * Plays a one-time scripted conversation between Olga and the blacksmith once either of them is
 * low on remaining NPC time, then records the outcome in player data. Start runs as a coroutine
 * for the life of the component. It polls every game-second, waits out any other cutscene, and
 * fires only while canPlayCutscene is set and both NPCs are active. Both the dialogue chosen and
 * the outcome flag written depend on comparing the two NPCs' remaining times. Afterwards
 * canPlayCutscene is cleared, so the loop keeps polling but never replays.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;


public partial class OlgaRobotInteractionCutscene : MonoBehaviour
{
    public OlgaNPC olgaNPC;

    public BlacksmithNPC blacksmithNPC;

    /// <summary>
    /// Cleared once the cutscene has played; the loop in Start checks it on every pass, so it
    /// blocks replays for as long as this component lives.
    /// </summary>
    public bool canPlayCutscene;

    public GameObject blacksmithPortrait;

    public GameObject olgaPortrait;

    private IEnumerator Start()
    {
        canPlayCutscene = true;
        // With five or more meteor shards and no crafted meteor weapon recorded, the coroutine
        // ends here, so the cutscene cannot play until the component starts again.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") >= 5 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon")) 
        {
            yield break;
        }
        // The loop's trigger rule (blacksmith under 2 or Olga under 24 remaining) is checked once
        // at load. If it already holds and both NPCs are active, Olga's dontSleep is set before
        // the first poll.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") < 2 || PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") < 24)
        {
            if (this.canPlayCutscene && this.olgaNPC.gameObject.activeInHierarchy && this.blacksmithNPC.gameObject.activeInHierarchy)
            {
                this.olgaNPC.dontSleep = true;
            }
        }
        yield return gameTime.WaitForSeconds(2.0);
        for (; ; )
        {
            // If another cutscene is in progress, this one waits; the trigger is re-checked only
            // after that cutscene ends.
            while (PlayerInfo.cutscene)
            {
                yield return gameTime.WaitForSeconds(1.0);
            }
            if ((PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") < 2 || PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") < 24) && this.canPlayCutscene && this.olgaNPC.gameObject.activeInHierarchy && this.blacksmithNPC.gameObject.activeInHierarchy)
            {
                PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
                PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
                // Cutscene mode and the player stop come first, then the time scale is forced to 1
                // so the camera tween below runs at normal speed.
                Time.timeScale = 1f;
                this.olgaNPC.duringInteraction = true;
                this.blacksmithNPC.duringInteraction = true;
                this.olgaNPC.LookRight();
                if (!this.blacksmithNPC.working)
                {
                    this.blacksmithNPC.LookLeft();
                }
                PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
                // Tweens the camera over 1 second to the midpoint of the two NPCs, pulled 15 units
                // back along z and passed through ClampPosition. The one-second wait that follows
                // matches the tween length.
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition((this.olgaNPC.transform.position + this.blacksmithNPC.transform.position) * 0.5f + Vector3.forward * -15f), 1f, false).SetEase<Tweener>(Ease.InOutSine);
                yield return gameTime.WaitForSeconds(1.0);
                this.olgaNPC.LookRight();
                // The OlgaLowAnima set (5 lines) plays when the blacksmith has at least 2 left and
                // at least as much as Olga; otherwise the BlacksmithLowAnima set (9 lines) plays.
                // Example: blacksmith 30 and Olga 20 gives OlgaLowAnima; blacksmith 10 and Olga 20
                // gives BlacksmithLowAnima, because 10 < 20.
                if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") >= 2 && PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") >= PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaLowAnima", "Blacksmith1", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaLowAnima", "Olga1", base.gameObject, PortraitType.LeftPortrait, this.olgaPortrait, "Sad", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaLowAnima", "Blacksmith2", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaLowAnima", "Olga2", base.gameObject, PortraitType.LeftPortrait, this.olgaPortrait, "Sad", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("OlgaLowAnima", "Blacksmith3", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
                else
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Blacksmith1", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Olga1", base.gameObject, PortraitType.LeftPortrait, this.olgaPortrait, "Curious", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Blacksmith2", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Olga2", base.gameObject, PortraitType.LeftPortrait, this.olgaPortrait, "Sad", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Blacksmith3", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Olga3", base.gameObject, PortraitType.LeftPortrait, this.olgaPortrait, "Sad", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Blacksmith4", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Olga4", base.gameObject, PortraitType.LeftPortrait, this.olgaPortrait, "Sad", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BlacksmithLowAnima", "Blacksmith5", base.gameObject, PortraitType.RightPortrait, this.blacksmithPortrait, "Idle", true, false, false, "", 0));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
                // Undoes the cutscene setup, then applies lasting effects: the blacksmith is
                // marked near death with speed 4, and the static OlgaNPC.superSad is set for every
                // Olga instance.
                PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
                PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
                Time.timeScale = 1f;
                this.olgaNPC.duringInteraction = false;
                this.blacksmithNPC.duringInteraction = false;
                this.blacksmithNPC.nearDeath = true;
                this.blacksmithNPC.speed = 4f;
                OlgaNPC.superSad = true;
                // The remaining times are read again here and split the same way as the dialogue.
                // The first branch is exactly the BlacksmithLowAnima condition, so blacksmith 10
                // and Olga 20 records BlacksmithEscaped. The else-if needs Olga under 24, so
                // blacksmith 30 and Olga 20 records BlacksmithTryingToSaveOlga and also disables
                // his interaction trigger. Both branches clear his stored location.
                if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") < 2 || PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") < PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC"))
                {
                    PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("BlacksmithEscaped");
                    PseudoSingleton<Helpers>.instance.GetNPCData("BlacksmithNPC").location = "";
                }
                else if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") < 24)
                {
                    PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("BlacksmithTryingToSaveOlga");
                    PseudoSingleton<Helpers>.instance.GetNPCData("BlacksmithNPC").location = "";
                    this.blacksmithNPC.interactionTrigger.gameObject.SetActive(false);
                }
                // Set even when neither outcome branch matched, so this component never plays the
                // cutscene twice.
                this.canPlayCutscene = false;
            }
            yield return gameTime.WaitForSeconds(1.0);
        }
    }
}
