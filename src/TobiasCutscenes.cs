/*
 * Picks at most one of Tobias's scripted scenes when the object starts, and plays it as a
 * coroutine. Start waits until no other cutscene is running. It then checks the NPC's remaining
 * time, its met flag, the count from NumberOfDogsRescued and marker strings in the player's
 * dataStrings, and launches the matching scene by its method name. The markers are written just
 * before a scene launches or inside the scene, so the same scene does not come back for the same
 * dog count. Each scene enters cutscene mode, stops players, tweens the camera to the NPC, runs
 * awaited dialogue, then releases the camera, the cutscene mode and the NPC; each dog scene also
 * grants a Bolts4 item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

/// <summary>
/// Belongs on the same setup as a TobiasNPC that is assigned to myNPC. Every path in Start reads
/// myNPC.npcName, and every scene reads the NPC's transform, so an unassigned field fails at the
/// first lookup. The scene coroutines are private and only reached through the string-based
/// StartCoroutine calls in Start. Renaming one of them without changing the matching string stops
/// that scene from running.
/// </summary>
public class TobiasCutscenes : MonoBehaviour
{
    /// <summary>
    /// FMOD event path, chosen in the inspector through the EventRef attribute. Passed to
    /// AudioController.Play at the moment Tobias jumps in surprise in every dog scene. The death
    /// scene does not use it.
    /// </summary>
    [EventRef] public string jumpSound;

    /// <summary>
    /// The NPC these scenes act on. Its npcName keys the time and met lookups in Helpers. Its
    /// portraitPrefab is shown for Tobias's lines. Its renderer, exclamation sign and facing are
    /// animated. Its duringInteraction flag is raised for the length of a scene and cleared at the
    /// end.
    /// </summary>
    public TobiasNPC myNPC;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine once for this component, so the choice below
    /// is made once per scene load. The checks are ordered, and the first that matches launches its
    /// scene and ends Start. The death checks come first, then the three all-dogs and not-yet-met
    /// cases, and last the met cases keyed to exact dog counts. No check after the wait loop
    /// yields, so the dog count and flags cannot change while they are compared.
    /// </summary>
    IEnumerator Start()
    {
        // A do-while, so there is always at least one 0.5 second wait, even when no cutscene is
        // running. After that the loop checks again every 0.5 seconds while PlayerInfo.cutscene is
        // set. This keeps a Tobias scene from starting on top of another cutscene that is already
        // playing.
        do { yield return gameTime.WaitForSeconds(0.5f); } while (PlayerInfo.cutscene);
        // A remaining time of zero or below counts as expired. Every path inside this block ends
        // Start, so once time is out none of the dog scenes can play, whatever the dog count.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(myNPC.npcName) <= 0)
        {
            // No death scene if the NPC was taken by the grim reaper, or if the TobiasDeadCutscene
            // marker is already present. TobiasDeadCutscene adds that marker itself, so the scene
            // plays at most once for this player data.
            if (PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).killedByGrimReaper ||
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TobiasDeadCutscene"))
                yield break;
            // The death scene plays only for a Tobias the player has met. If he was never met,
            // Start ends here and nothing plays.
            if (PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met)
            {
                //Play Tobias Death Cutscene
                StartCoroutine("TobiasDeadCutscene");
            }
            yield break;
        }
        // All dogs gathered before ever meeting Tobias. For example, with 4 dogs counted, met
        // false and no "DogCutscene4" string, this branch runs. The key is built from the live
        // count, so each count gets its own marker.
        if (NumberOfDogsRescued() >= 4 && !PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met &&
            !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DogCutscene" + NumberOfDogsRescued()))
        {
            // The markers and the met flag are written before the scene starts rather than at its
            // end. Later Start runs then see the scene as done even if it is left partway.
            // DogCutsceneFirst also stops the first-dog check in the met block from firing later.
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutsceneFirst");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutscene" + NumberOfDogsRescued());
            PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met = true;
            // The string must match a method name of this class exactly; StartCoroutine looks the
            // method up by that name.
            StartCoroutine("GotAllDogsBeforeMet");
            yield break;
        }
        // Met already, at least 4 dogs, and the arm explanation never given. The explanation is
        // recorded only by GotOneDogBeforeMet and GotFirstDog. So this covers a met player who
        // reached 4 dogs without seeing either single-dog scene. A met player who has heard it
        // falls through to the count-specific checks below.
        if (NumberOfDogsRescued() >= 4 && PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met &&
            !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TobiasExplainedAboutArm") &&
            !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DogCutscene" + NumberOfDogsRescued()))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutsceneFirst");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutscene" + NumberOfDogsRescued());
            // Met is already true on this path; setting it again leaves the state unchanged.
            PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met = true;
            StartCoroutine("GotAllDogsAfterMet");
            yield break;
        }
        // Some dogs, never met. Counts of 4 or more were taken by the first check, so in practice
        // this is 1 to 3 dogs. For example, 2 dogs and met false add "DogCutscene2" and play the
        // single-dog introduction. That scene also records the arm explanation, which unlocks the
        // later count scenes.
        if (NumberOfDogsRescued() > 0 && !PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met &&
            !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DogCutscene" + NumberOfDogsRescued()))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutsceneFirst");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutscene" + NumberOfDogsRescued());
            PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met = true;
            StartCoroutine("GotOneDogBeforeMet");
            yield break;
        }
        // Only met players reach the scenes below. Not met with zero dogs matches nothing, and
        // Start ends without a scene.
        if (PseudoSingleton<Helpers>.instance.GetNPCData(myNPC.npcName).met)
        {
            // Fires while DogCutsceneFirst is absent, which means no earlier dog scene has run. It
            // adds only DogCutsceneFirst and no count key. For example, met with 3 dogs and no dog
            // scene yet plays GotFirstDog now. On the next load DogCutsceneFirst and
            // TobiasExplainedAboutArm are both present and "DogCutscene3" is not, so GotThreeDogs
            // plays then.
            if (NumberOfDogsRescued() >= 1 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DogCutsceneFirst"))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutsceneFirst");
                StartCoroutine("GotFirstDog");
                yield break;
            }
            // Exact count of 2, and it needs the arm explanation first. A count that skipped 2,
            // for example going from 1 straight to 3, never plays this scene, because the test is
            // equality and not "at least".
            if (NumberOfDogsRescued() == 2 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TobiasExplainedAboutArm") &&
                !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DogCutscene" + NumberOfDogsRescued()))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutsceneFirst");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutscene" + NumberOfDogsRescued());
                StartCoroutine("GotSecondDog");
                yield break;
            }
            // Same rule for exactly 3 dogs, keyed by the "DogCutscene3" marker.
            if (NumberOfDogsRescued() == 3 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TobiasExplainedAboutArm") &&
                !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DogCutscene" + NumberOfDogsRescued()))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutsceneFirst");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutscene" + NumberOfDogsRescued());
                StartCoroutine("GotThreeDogs");
                yield break;
            }
            // Same rule for exactly 4 dogs. With met set, the explanation heard and
            // DogCutsceneFirst present, a count above 4 matches none of the checks in this block,
            // and no scene plays.
            if (NumberOfDogsRescued() == 4 && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TobiasExplainedAboutArm") &&
                !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DogCutscene" + NumberOfDogsRescued()))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutsceneFirst");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DogCutscene" + NumberOfDogsRescued());
                StartCoroutine("GotFourDogs");
                yield break;
            }
        }
    }

    /// <summary>
    /// Plays when Tobias's time has run out after the player met him. It is dialogue only, with no
    /// item reward. It is the one scene that moves the camera back to where it started before
    /// giving control back.
    /// </summary>
    IEnumerator TobiasDeadCutscene()
    {
        // Entering cutscene mode and stopping the players come first, so no input moves anyone
        // during the camera tween. The time scale is forced to 1 so the tweens and timed waits run
        // at normal speed.
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        // Recorded as soon as the scene begins, so the check in Start skips it from then on, even
        // if this run never reaches its end.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TobiasDeadCutscene");
        PortraitType almaPortraitPosition = PortraitType.LeftPortrait;
        // Hands the camera over to the tween below. It must be cleared at the end, or the camera
        // system stays in scripted mode.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // Saved so the camera can be tweened back after the dialogue.
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The target is the NPC's position pulled 15 units back on z, passed through
        // ClampPosition, and reached over 1 second with a sine ease. For example, an NPC at (10,
        // 2, 0) gives (10, 2, -15) before clamping.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        // The 1 second wait matches the tween length, so the dialogue opens once the camera has
        // arrived.
        yield return gameTime.WaitForSeconds(1);

        // Each dialogue step is awaited with yield return StartCoroutine, so the box opens fully
        // before the first line and the lines play strictly in order.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // The last string names the portrait expression. Every line in this scene uses the left
        // portrait slot held in almaPortraitPosition.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDead", "Alma", gameObject, almaPortraitPosition,
                    PseudoSingleton<Lists>.instance.almaPortrait, "SilenceCry"));
        // The extra line from Iris plays only when the "Iris" marker is in the player's
        // dataStrings.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDead", "Iris", gameObject, almaPortraitPosition,
                    PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDead", "Alma2", gameObject, almaPortraitPosition,
                    PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // Goes back to the saved position over 1 second, passing it through ClampPosition again.
        // The wait below matches that length.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(originalCameraPosition),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        // Releases the camera and cutscene mode, resets the time scale, and frees the NPC. The
        // scene is then fully undone.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// Plays when all dogs were found before Tobias was ever met. Start has already set met and the
    /// markers. Alma speaks first. Then Tobias jumps in surprise, the dialogue goes on, Bolts4 is
    /// granted, and the closing lines play. The camera stays wherever the tween left it.
    /// </summary>
    IEnumerator GotAllDogsBeforeMet()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        // In the dog scenes, Tobias's lines are passed almaPortraitPosition, which holds the right
        // slot. Alma's lines are passed tobiasPortraitPosition, which holds the left slot.
        PortraitType almaPortraitPosition = PortraitType.RightPortrait;
        PortraitType tobiasPortraitPosition = PortraitType.LeftPortrait;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Alma", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Marks the NPC as busy for the rest of the scene. It turns him to face the player and
        // shows the exclamation sign before the jump.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();
        myNPC.exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound);
        // DOLocalMoveY goes to local y 1.5 in 0.15 seconds. Two yoyo loops bring it back down, so
        // the hop lasts 0.3 seconds.
        myNPC.myRenderer.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.InQuad).SetLoops(2,
            LoopType.Yoyo);
        // The 0.6 second wait covers the 0.3 second hop plus a pause before the next dialogue box
        // opens.
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Alma2", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias3", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Shy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // The reward text is built before the popup is shown. The item itself is added only after
        // the popup closes.
        string playerItem2 = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts4", true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        // Set to the first alive player's number before the popup opens, and set again after it
        // closes. It then names whoever is first alive at each of those two points.
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, playerItem2, false);
        // One frame passes before the list is polled. Then the loop waits frame by frame until
        // PopupManager has no open popups, which holds the scene until the message is dismissed.
        yield return null;
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        // Added only after the popup is gone, so the inventory change follows the message the
        // player has already read.
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts4");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasNPC",
            "TakeThemForAWalk", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias4", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Releases the camera system and cutscene mode and resets the time scale. The camera is
        // not moved back here. The NPC is freed last.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// The same reward flow as GotAllDogsBeforeMet, for a Tobias who was already met. There is no
    /// opening line from Alma: the hop comes right after the camera arrives, and Alma's reply uses
    /// the "Alma2Alt" line. This scene does not record the arm explanation.
    /// </summary>
    IEnumerator GotAllDogsAfterMet()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        PortraitType almaPortraitPosition = PortraitType.RightPortrait;
        PortraitType tobiasPortraitPosition = PortraitType.LeftPortrait;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        // The NPC is marked busy before the hop, and stays busy until the final reset below.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();
        myNPC.exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound);
        myNPC.myRenderer.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.InQuad).SetLoops(2,
            LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Alma2Alt", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias3", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Shy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Reward and popup steps are the same as in the other dog scenes: text first, then the
        // jingle, then a wait until the popup closes, then AddPlayerItem.
        string playerItem2 = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts4", true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, playerItem2, false);
        yield return null;
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts4");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasNPC",
            "TakeThemForAWalk", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasEveryDogAtOnce",
            "Tobias4", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same release order as the other scenes. Camera control and cutscene mode are handed back
        // before the NPC's busy flag is cleared.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// The first meeting with at least one dog. Alma speaks, with an extra line when the "Iris"
    /// marker is present. Tobias hops and gives the TobiasDog1 lines, Bolts4 is granted, and then
    /// he gives the arm explanation.
    /// </summary>
    IEnumerator GotOneDogBeforeMet()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        PortraitType almaPortraitPosition = PortraitType.RightPortrait;
        PortraitType tobiasPortraitPosition = PortraitType.LeftPortrait;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasMeetFalseDogTrue",
            "Alma", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        // The extra "AlmaIris" line depends only on the "Iris" marker in the player's dataStrings.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasMeetFalseDogTrue",
            "AlmaIris", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        }
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // From here on the NPC is busy: he faces the player, shows the exclamation sign, plays the
        // jump sound and hops.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();
        myNPC.exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound);
        myNPC.myRenderer.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.InQuad).SetLoops(2,
            LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog1",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog1",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same reward step as the other dog scenes. The item is added only once every popup has
        // closed.
        string playerItem2 = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts4", true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, playerItem2, false);
        yield return null;
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts4");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // Written without a check and before the explanation lines. Once it is set, the
        // count-specific scenes for 2, 3 and 4 dogs can pass their guards in Start.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TobiasExplainedAboutArm");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
            "Alma", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
            "Tobias3", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        // The closing line from the "TobiasTakeCareOfDog" table is the same one GotFirstDog ends
        // on.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasTakeCareOfDog", "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// First dog scene for a Tobias who was already met. It opens with the hop and the TobiasDog1
    /// lines and grants Bolts4. It gives the arm explanation only if that has not been recorded,
    /// then closes with the take-care line.
    /// </summary>
    IEnumerator GotFirstDog()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        PortraitType almaPortraitPosition = PortraitType.RightPortrait;
        PortraitType tobiasPortraitPosition = PortraitType.LeftPortrait;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        // The hop starts right after the camera tween, with no lines from Alma first.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();
        myNPC.exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound);
        myNPC.myRenderer.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.InQuad).SetLoops(2,
            LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog1",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog1",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same reward step as the other dog scenes. The inventory change waits until the popup
        // closes.
        string playerItem2 = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts4", true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, playerItem2, false);
        yield return null;
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts4");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // The explanation plays only once per player data. The marker is added before the lines,
        // the same way as in GotOneDogBeforeMet.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("TobiasExplainedAboutArm"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("TobiasExplainedAboutArm");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
                "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
                "Alma", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
                "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasProjectExplain",
                "Tobias3", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        }
        // Plays on both paths, whether or not the explanation was given above.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasTakeCareOfDog", "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// Scene for exactly two dogs. The hop leads into the TobiasDog2 lines, then a line reused from
    /// TobiasDog1. Bolts4 is granted, then the shared "TakeThemForAWalk" line closes it with an
    /// Idle expression.
    /// </summary>
    IEnumerator GotSecondDog()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        PortraitType almaPortraitPosition = PortraitType.RightPortrait;
        PortraitType tobiasPortraitPosition = PortraitType.LeftPortrait;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        // The NPC is marked busy, turns to the player and hops before any dialogue opens.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();
        myNPC.exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound);
        myNPC.myRenderer.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.InQuad).SetLoops(2,
            LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog2",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog2",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        // A line from the TobiasDog1 table, reused here with an Idle expression.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog1",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same reward step as the other dog scenes.
        string playerItem2 = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts4", true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, playerItem2, false);
        yield return null;
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts4");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasNPC",
            "TakeThemForAWalk", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same release order as the other scenes, with the NPC's busy flag cleared last.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// Scene for exactly three dogs. Alma speaks before the hop. A long exchange follows in which
    /// the two portraits take turns, ending on a TobiasDog1 line. Bolts4 is granted, then the
    /// "TakeThemForAWalk" line closes it.
    /// </summary>
    IEnumerator GotThreeDogs()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        PortraitType almaPortraitPosition = PortraitType.RightPortrait;
        PortraitType tobiasPortraitPosition = PortraitType.LeftPortrait;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // Alma's line comes before Tobias is made busy or turned toward the player.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // The hop sequence plays only after the first dialogue box has closed.
        myNPC.duringInteraction = true;
        myNPC.FacePlayer();
        myNPC.exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound);
        myNPC.myRenderer.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.InQuad).SetLoops(2,
            LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma2", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        // Line keys are read as plain strings, so "Tobias25" is just another key in the TobiasDog3
        // table.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias25", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma3", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias3", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias4", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Cry"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma4", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias5", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Cry"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma5", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma6", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "EyesClosed"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma7", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias6", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Cry"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma8", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Alma9", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog3",
            "Tobias7", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Shy"));
        // Reuses the same TobiasDog1 line that GotSecondDog ends its dialogue with.
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog1",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same reward step as the other dog scenes.
        string playerItem2 = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts4", true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, playerItem2, false);
        yield return null;
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts4");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasNPC",
            "TakeThemForAWalk", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same release order as the other scenes.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// Scene for exactly four dogs after the arm explanation. Tobias is made busy and turned right
    /// before the camera moves. A first exchange closes, then he faces the player, hops, and a
    /// longer exchange follows. Bolts4 is granted and the "TakeThemForAWalk" line closes it.
    /// </summary>
    IEnumerator GotFourDogs()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        // Set here, before the camera tween. It is set again before the hop, which leaves it
        // unchanged.
        myNPC.duringInteraction = true;
        // He looks right during the opening lines. FacePlayer turns him toward the player before
        // the hop.
        myNPC.LookRight();
        PortraitType almaPortraitPosition = PortraitType.RightPortrait;
        PortraitType tobiasPortraitPosition = PortraitType.LeftPortrait;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 originalCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(
            PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position + Vector3.forward * -15),
            1).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Cry"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Alma", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        myNPC.duringInteraction = true;
        // After the first dialogue box closes, the usual surprise sequence plays: face the player,
        // show the exclamation sign, play the jump sound, hop.
        myNPC.FacePlayer();
        myNPC.exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound);
        myNPC.myRenderer.transform.DOLocalMoveY(1.5f, 0.15f).SetEase(Ease.InQuad).SetLoops(2,
            LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias2", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Surprised"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Alma2", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias3", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Alma3", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias4", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Worried"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias5", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Cry"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias6", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Alma4", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Alma5", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Alma6", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "EyesClosed"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias7", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Shy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias8", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Cry"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Alma7", gameObject, tobiasPortraitPosition, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasDog4",
            "Tobias9", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same reward step as the other dog scenes. The inventory change waits until every popup
        // has closed.
        string playerItem2 = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts4", true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, playerItem2, false);
        yield return null;
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0) { yield return null; }
        TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts4");
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("TobiasNPC",
            "TakeThemForAWalk", gameObject, almaPortraitPosition, myNPC.portraitPrefab, "Happy"));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        // Same release order as the other scenes.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        myNPC.duringInteraction = false;
    }

    /// <summary>
    /// Counts the rescued dogs in the player's data, and skips the entry whose dogID is 4. Start
    /// calls this many times. Each call walks the list again, but the result cannot change between
    /// those calls because none of them yield.
    /// </summary>
    public int NumberOfDogsRescued()
    {
        int numRescued = 0;
        // A missing dog list counts as zero rescued. With zero dogs, none of the dog checks in
        // Start can match.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs == null)
        {
            return 0;
        }
        // Counts only entries that are rescued and whose dogID is not 4. For example, five entries
        // with IDs 0 to 4, all rescued, give 4. The same list with dog 2 not rescued gives 3. An
        // empty list gives 0.
        foreach (PlayerDogData dog in PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs)
            if (dog.dogID != 4 && dog.rescued)
                numRescued++;
        return numRescued;
    }
}
