/*
 * Plays a one-time lab cutscene with Elisa, or skips straight to showing her regular NPC. Start
 * runs as a coroutine that checks the NPC timer and player data flags, then waits for any running
 * cutscene to end. If the scene still needs to play, it pans the camera to cameraPos, runs
 * dialogue that branches on the "Iris" and "BlacksmithCutscene" flags, pans back and hands off to
 * the NPC. The "MetElisa" flag in the player data strings gates the sequence, so after it is set,
 * later runs take the skip path.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ElisaLabCutscene : MonoBehaviour
{
	/// <summary>
	/// Camera target for the pan; the camera goes to this point moved 15 units along negative z.
	/// </summary>
	public Transform cameraPos;

	public GameObject irisPortrait;

	public GameObject elisaPortrait;

	/// <summary>
	/// Sprite shown during the cutscene; its position and flipX are copied to the NPC at the end.
	/// </summary>
	public SpriteRenderer elisaSprite;

	/// <summary>
	/// Cutscene-only visuals, disabled whenever the regular NPC is shown.
	/// </summary>
	public GameObject cutsceneObject;

	/// <summary>
	/// Regular NPC, hidden while the cutscene plays.
	/// </summary>
	public GameObject elisaNPC;

    /// <summary>
    /// Unity runs Start as a coroutine because it returns IEnumerator.
    /// </summary>
    public IEnumerator Start()
    {
        // Below 24 remaining NPC time, both flags are added (each only if missing, so no
        // duplicates) and the NPC is shown; the MetElisa check that follows then exits early.
        // Example: a remaining time of 10 ends at the yield break below.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("ElisaNPC") < 24)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetElisa") == false)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MetElisa");
            }

            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ElisaLabIconActivated") == false)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ElisaLabIconActivated");
            }

            elisaNPC.gameObject.SetActive(true);
            cutsceneObject.gameObject.SetActive(false);
        }

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetElisa"))
        {
            elisaNPC.gameObject.SetActive(true);
            cutsceneObject.gameObject.SetActive(false);
            yield break;
        }

		// After a short delay, polls each frame until no other cutscene is active.
		yield return gameTime.WaitForSeconds(0.1f);

		while (PlayerInfo.cutscene)
		{
			yield return null;
		}

        // The flag is checked again after the wait; if it is present by then, the NPC is shown as
        // in the early path.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetElisa") == false)
        {
            elisaNPC.gameObject.SetActive(false);
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
            // Forces normal time scale so the scene runs at regular speed.
            Time.timeScale = 1f;
            elisaSprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
            elisaSprite.flipX = false;
            // Flags are recorded before the dialogue, so any later Start takes the skip path.
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MetElisa");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ElisaLabIconActivated");

            yield return gameTime.WaitForSeconds(1f);
        }
        else
        {
            elisaNPC.gameObject.SetActive(true);
            cutsceneObject.gameObject.SetActive(false);
            yield break;
        }

		// Marks the camera as script-driven for the pans; cleared only at the very end.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// Saved so the camera can return to where it was.
		Vector3 camStartPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

		// Example: cameraPos at (3,2,0) moves the camera to (3,2,-15) over 0.3 s, matched by the
		// wait below.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15f, 0.3f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(0.3f);

		// Elisa turns only after the camera has arrived.
		elisaSprite.flipX = true;

        yield return gameTime.WaitForSeconds(0.3f);

		// Each dialogue call is yielded so lines show strictly in order. Without "Iris", only
		// Elisa's first line plays.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Elisa1", gameObject, PortraitType.RightPortrait, elisaPortrait, "Idle", true, false, false));

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Iris1", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true, false, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Elisa2", gameObject, PortraitType.RightPortrait, elisaPortrait, "Idle", true, false, false));

            // Both branches continue the Iris conversation; the alternative is shorter and uses
            // the "Unhappy" expression.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("BlacksmithCutscene"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Iris2", gameObject, PortraitType.LeftPortrait, irisPortrait, "Doubt", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Elisa3", gameObject, PortraitType.RightPortrait, elisaPortrait, "Idle", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Iris3", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true, false, false));

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Elisa4", gameObject, PortraitType.RightPortrait, elisaPortrait, "Idle", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Iris4", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true, false, false));
            }
            else
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Iris2Alternative", gameObject, PortraitType.LeftPortrait, irisPortrait, "Unhappy", true, false, false));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Elisa3Alternative", gameObject, PortraitType.RightPortrait, elisaPortrait, "Idle", true, false, false));
            }

		    // The box is closed once, after whichever branch ran.
		    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else
		{
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("ElisaLabCutscene", "Elisa1", gameObject, PortraitType.RightPortrait, elisaPortrait, "Idle", true, false, false));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}

		// Returns the camera over 0.5 s; the wait matches the tween length.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(camStartPos, 0.5f).SetEase(Ease.InOutSine);

		yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        // The NPC takes the sprite's position and facing, true since the turn above, so the swap
        // is not visible.
        elisaNPC.transform.position = elisaSprite.transform.position;
        elisaNPC.gameObject.SetActive(true);
        elisaNPC.GetComponent<NPCCharacter>().myAnimator.GetComponent<SpriteRenderer>().flipX = elisaSprite.flipX;
        cutsceneObject.gameObject.SetActive(false);

        // Camera control is released last, after the return pan has finished.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
	}
}
