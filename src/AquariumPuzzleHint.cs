/*
 * Plays a lore dialogue when the player interacts, and on the first visits also plays a second
 * dialogue and a map popup that highlights six hint entries. Interaction lifts the trigger out of
 * reach, and the coroutine puts it back only after cutscene mode has ended. The follow-up and the
 * map are skipped once either "AquariumGates" or "PuzzleHint1IconActivated" is in the save data.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AquariumPuzzleHint : MonoBehaviour
{
    public GameObject interactionTrigger;
    public GameObject mapPopup;

    public void Interaction(PlayerInfo targetPlayer)
    {
        targetPlayer.myCharacter.nearNPC = false;
        StartCoroutine("MapTerminalCoroutine");
        // Moves the trigger 355 units up so it cannot fire again while the dialogue runs. The
        // coroutine subtracts the same amount at its end.
        interactionTrigger.transform.position += Vector3.up * 355;
    }

    IEnumerator MapTerminalCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        // Restores the default time scale before the dialogue coroutines run.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AquariumLore", "PuzzleLog", gameObject, PortraitType.LeftPortrait));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumGates") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("PuzzleHint1IconActivated"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AquariumLore", "PuzzleLog2", gameObject, PortraitType.LeftPortrait));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            yield return MapCutscene();
        }
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        // The short wait lets cutscene mode end before the trigger returns, so the same key press
        // cannot reopen the dialogue.
        yield return gameTime.WaitForSeconds(0.1f);
        interactionTrigger.transform.position -= Vector3.up * 355;
    }

    public IEnumerator MapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(mapPopup, gameObject);
        // Takes the last entry in currentPopups to be the popup added on the line above.
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(new string[] { "PuzzleHint1", "PuzzleHint2", "PuzzleHint3", "PuzzleHint4", "PuzzleHint5", "PuzzleHint6"});
        yield return gameTime.IndependentWaitSeconds(0.2f);
        // Polls every 0.1 seconds and returns only after every open popup has closed, not just the
        // map.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
        Debug.Log("Fechou!");
    }
}
