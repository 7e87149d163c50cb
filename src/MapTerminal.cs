/*
 * Plays the map terminal interaction as a cutscene. Interaction starts MapTerminalCoroutine and
 * lifts the interaction trigger 355 units out of place; the coroutine lowers it back as its last
 * step. On first use, tracked by mapTerminalDataName in the player's dataStrings, it shows
 * dialogue, plays a charging shock animation with sounds, records the name, and shows a closing
 * line. Later uses show only dialogue line "3".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FMODUnity;

public class MapTerminal : MonoBehaviour {
    public string mapTerminalDataName;
    public SpriteAnimator myAnimator;
    public GameObject interactionTrigger;
    [EventRef]
    public string terminalChargeSound;
    [EventRef]
    public string completeChargeSound;

    public void Interaction(PlayerInfo targetPlayer) {
        targetPlayer.myCharacter.nearNPC = false;
        StartCoroutine("MapTerminalCoroutine");
        interactionTrigger.transform.position += Vector3.up * 355;
    }

    IEnumerator MapTerminalCoroutine() {
        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers();
        // Restores the default time scale before the dialogue and timed waits that follow.
        Time.timeScale = gameTime.instance.defaultTimeScale;
        if (Helpers.instance.GetPlayerData().dataStrings.Contains(mapTerminalDataName)) {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MapTerminal", "3", gameObject, PortraitType.LeftPortrait));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        } else {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MapTerminal", "1", gameObject, PortraitType.LeftPortrait));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            AudioController.Play(terminalChargeSound);
            myAnimator.PlayAnimationLoop("Shock");
            yield return gameTime.WaitForSeconds(2.3f);
            AudioController.Play(completeChargeSound);
            // The name is stored only after the 2.3 s charge has played, so an interrupted
            // sequence leaves the terminal unused.
            Helpers.instance.GetPlayerData().dataStrings.Add(mapTerminalDataName);
            myAnimator.PlayAnimationOnce("Idle");
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("MapTerminal", "2", gameObject, PortraitType.LeftPortrait));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }
        // Scripted camera movement is released before leaving cutscene mode, and the trigger
        // returns 0.1 s after control is given back.
        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();
        yield return gameTime.WaitForSeconds(0.1f);
        interactionTrigger.transform.position -= Vector3.up * 355;
    }
}
