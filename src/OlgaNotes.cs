/*
 * Plays a short cutscene when the player interacts with these notes, and branches on whether the
 * player data holds the "CraftedMeteorWeapon" string. If it does, one voice-only dialogue plays.
 * If not, the dialogue is followed by a camera pan to the furnace and back, and then a line from
 * Alma. Both paths then release the camera, leave cutscene mode and restore the interaction
 * trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class OlgaNotes : MonoBehaviour
{
    public Transform furnacePosition;

    public InteractionTrigger myInteractionTrigger;

    public GameObject olgaPortrait;

    public void Interaction(PlayerInfo targetPlayer)
    {
        // The coroutine is started by its string name rather than by an IEnumerator reference.
        StartCoroutine("OlgaNotesCoroutine");
    }

    public IEnumerator OlgaNotesCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        // Time scale is forced to 1 so the scene runs at normal speed, and it is set again before
        // the trigger is restored.
        Time.timeScale = 1f;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            // Set before ShowDialogue so the "Notes" speaker shows Olga's portrait.
            PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = olgaPortrait;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("MeteorBladeCutsceneOlgaNotesAfter", "Notes", gameObject, PortraitType.LeftPortrait, null, "Sad", true, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        else
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = olgaPortrait;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("MeteorBladeCutsceneOlgaNotes", "Notes", gameObject, PortraitType.LeftPortrait, null, "Sad", true, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            // Stays set while DOTween moves the camera, and is cleared after both branches.
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;

            Vector3 originalCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

            // The target is the furnace position moved 15 units along negative Z, passed through
            // ClampPosition and eased over 1 second.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(furnacePosition.position + (Vector3.forward * -15f)), 1f).SetEase(Ease.InOutSine);

            // The wait is 2.5 seconds: 1 second of travel plus 1.5 seconds looking at the furnace.
            yield return gameTime.WaitForSeconds(2.5f);

            // Returns to the camera position stored before the pan, which also takes 1 second.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(originalCamPos), 1f).SetEase(Ease.InOutSine);

            // This 1-second wait lets the return tween finish before the next dialogue box opens.
            yield return gameTime.WaitForSeconds(1);

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

            // Alma replies with the same dialogue key, using her own portrait and the "Bummer"
            // expression.
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("MeteorBladeCutsceneOlgaNotes", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Bummer"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        Time.timeScale = 1f;
        // The trigger is restored now, again after 0.1 seconds, and a third time after a further
        // 0.3 seconds.
        myInteractionTrigger.RestoreTrigger();
        yield return gameTime.WaitForSeconds(0.1f);

        myInteractionTrigger.RestoreTrigger();
        yield return gameTime.WaitForSeconds(0.3f);

        myInteractionTrigger.RestoreTrigger();
    }
}
