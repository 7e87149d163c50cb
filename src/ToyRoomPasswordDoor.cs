/*
 * Manages a door that opens when the player enters a password. Start restores the opened or closed
 * layout from the myData flag in dataStrings. Interaction runs PasswordGateCoroutine, which shows
 * a dialogue, feeds PasswordPopup's static fields and then waits for every popup to close. On a
 * correct entry, OpenGates records the flag, swaps the colliders and slides the door aside. Extra
 * Iris lines depend on the "Iris" and "ReadCrystalLog" flags.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class ToyRoomPasswordDoor : MonoBehaviour
{
    public GameObject passwordPopup;
    public InteractionTrigger myInteractionTrigger;
    public string myData;
    public string password;
    public Transform doorTransform;
    public GameObject doorCollider;
    public GameObject wallCollider;

    public void Start()
    {
        // When the flag is saved, the door is shown as already open: the door collider is on, the
        // wall collider and interaction trigger are off, and the door visual is hidden.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(myData))
        {
            doorCollider.gameObject.SetActive(true);
            wallCollider.gameObject.SetActive(false);
            doorTransform.gameObject.SetActive(false);
            myInteractionTrigger.gameObject.SetActive(false);
        }
        else
        {
            doorCollider.gameObject.SetActive(false);
            wallCollider.gameObject.SetActive(true);
            myInteractionTrigger.gameObject.SetActive(true);
        }
    }

    public void Interaction(PlayerInfo targetPlayer)
    {
        // Started by name, so renaming PasswordGateCoroutine breaks this call without a compile
        // error.
        StartCoroutine("PasswordGateCoroutine");
    }

    public IEnumerator PasswordGateCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(myData))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PasswordGate", "Closed", this.gameObject, PortraitType.LeftPortrait, null, "Sad"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            // PasswordPopup's result is kept in static fields. They are set before the popup is
            // added and read after it closes, so only one password popup can be in use at a time.
            PasswordPopup.currentPassword = password;
            PasswordPopup.correctPassword = false;
            PseudoSingleton<PopupManager>.instance.AddPopup(passwordPopup, gameObject);

            // Waits until the popup manager has no popups at all, not just this one, checking once
            // per frame.
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                yield return null;

            // When pressedConfirm is false, no branch runs and the coroutine goes straight to the
            // shared cleanup.
            if (PasswordPopup.pressedConfirm)
            {
                if (PasswordPopup.correctPassword)
                {
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound);
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.barrierDoorLowering);
                    OpenGates();
                    // The 0.5 s wait matches the 0.5 s door slide started in OpenGates, so the
                    // Iris line appears after the door has moved.
                    yield return gameTime.WaitForSeconds(0.5f);

                    // Iris comments on the right password only before "ReadCrystalLog" is
                    // recorded, and on a wrong one only after it.
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("NearLab", "IrisPasswordRight", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }
                }
                else
                {
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.negativeSound);

                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PasswordGate", "WrongPassword", this.gameObject, PortraitType.LeftPortrait, null, ""));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("NearLabWrongPassword", "Iris", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }
                }
            }
        }
        else
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("PasswordGate", "Opened", this.gameObject, PortraitType.LeftPortrait, null, "Sad"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        // RestoreTrigger runs on every path, including after OpenGates has deactivated the
        // trigger's GameObject.
        myInteractionTrigger.RestoreTrigger();
    }

    public void OpenGates()
    {
        // The flag is added without a Contains check, so this method is meant to be reached only
        // while the flag is absent, as the coroutine's outer branch ensures.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(myData);
        myInteractionTrigger.gameObject.SetActive(false);
        doorCollider.gameObject.SetActive(true);
        wallCollider.gameObject.SetActive(false);
        // Slides the door 2.5 units left over 0.5 seconds, relative to wherever it stands when
        // called.
        doorTransform.DOMoveX(doorTransform.position.x - 2.5f, 0.5f);
    }
}
