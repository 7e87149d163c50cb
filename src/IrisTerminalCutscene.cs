/*
 * Plays a one-time terminal cutscene. Start hides the object once the loaded save slot already
 * holds "IrisTerminal". RobotCall runs only when the player data from Helpers holds "Iris" but not
 * yet "IrisTerminal"; it records that flag and then starts the coroutine. The coroutine stops the
 * players, pans the camera to the terminal, shows one dialogue line with a left portrait, closes
 * the box, pans back, and then releases the camera and the cutscene flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class IrisTerminalCutscene : MonoBehaviour {

    public Transform terminalTransform;
    public GameObject portraitPrefab;

    public void Start() {

        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("IrisTerminal")) {
            gameObject.SetActive(false);
        }
    }

    public void RobotCall() {

        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris")) {
            return;
        }

        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("IrisTerminal")) {
            return;
        }

        // The flag is added before the coroutine starts, so a second RobotCall during the cutscene
        // already returns at the check above.
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add("IrisTerminal");
        StartCoroutine("RobotCallCoroutine");
    }

    IEnumerator RobotCallCoroutine() {

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        // Places the camera 15 units back along z from the terminal, then passes that point
        // through ClampPosition before tweening.
        Vector3 newPosition = terminalTransform.position + Vector3.forward * -15f;
        newPosition = PseudoSingleton<CameraSystem>.instance.ClampPosition(newPosition);
        // SetUpdate(true) makes the DOTween move ignore Unity's time scale.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(newPosition, 0.5f, false).SetEase(Ease.InOutSine).SetUpdate(true);

        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(
            "IrisTerminal",
            "1",
            base.gameObject,
            PortraitType.LeftPortrait,
            portraitPrefab,
            "Idle",
            true,
            false,
            false,
            "",
            0));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Returns to the position saved before the first pan, using the same 0.5 s ease.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalCameraPosition,0.5f, false).SetEase(Ease.InOutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PlayerInfo.cutscene = false;
    }

}
