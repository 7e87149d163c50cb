/*
 * Picks this room's setup from flags in the loaded save slot, and plays a scripted scene when the
 * fire ability is present but the scene has not been seen. Start tests dataStrings.
 * "RoseCutscene1" or "CanJump" shows the second enemy set and the corpses. "CanFire" shows the
 * cutscene sprites and starts RoseCutscene. Any other save shows the first enemy set. The
 * coroutine freezes players, opens the key door and runs six dialogue lines across five
 * dialogue-box openings, with camera pans, sprite flips and Rose vanishing. It then saves
 * "RoseCutscene1", so later loads take Start's first branch, and turns on the cutscene enemies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RoseCutscene1 : MonoBehaviour
{
    public GameObject level1Enemies, level2Enemies, cutsceneEnemies;
    public Transform cameraTarget;
    public GameObject cutsceneSprites, corpseSprites;
    public KeyDoor myKeyDoor;
    public GameObject bunnyPortrait, rosePortrait;
    public SpriteRenderer roseSprite;
    public GameObject roseDisappearEffect;

    void Start() {
        // The order of checks matters. A save holding both "CanFire" and "RoseCutscene1" must
        // match here first, or the scene would replay.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("RoseCutscene1") || PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("CanJump")) {
            level2Enemies.gameObject.SetActive(true);
            corpseSprites.gameObject.SetActive(true);
        } else if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("CanFire")) {
            cutsceneSprites.gameObject.SetActive(true);
            corpseSprites.gameObject.SetActive(true);
            StartCoroutine("RoseCutscene");
        } else {
            level1Enemies.gameObject.SetActive(true);
        }
    }

    IEnumerator RoseCutscene() {
        // In a flipped room the dialogue portrait starts on the right side instead of the left.
        PortraitType myPortraitType = PortraitType.LeftPortrait;
        if (PseudoSingleton<DungeonMapLoader>.instance.playerRoom.flip) {
            myPortraitType = PortraitType.RightPortrait;
        }
        // After a 0.75 s delay, players are stopped and the cutscene flag is set. The same pair is
        // set again after the door opens and again after the dialogue box opens.
        yield return new WaitForSeconds(0.75f);
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;
        myKeyDoor.OpenDoor();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("RoseCutscene", "1", gameObject, myPortraitType, bunnyPortrait, "Idle", true, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        //camera moves to the target
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The camera's current position is saved so it can be tweened back after Rose vanishes.
        // The target is clamped by the camera system before the 1.5 s tween. SetUpdate(true) makes
        // the DOTween tween ignore Unity's time scale.
        Vector3 tempCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        Vector3 temp = cameraTarget.position;
        temp = PseudoSingleton<CameraSystem>.instance.ClampPosition(temp);
        // The 2 s wait that follows lets this 1.5 s pan finish before the next dialogue box opens.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(temp, 1.5f).SetEase(DG.Tweening.Ease.OutSine).SetUpdate(true);

        //pause for a bit
        yield return new WaitForSeconds(2);

        //...more dialogue
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("RoseCutscene", "2", gameObject, myPortraitType, rosePortrait, "Idle", true, true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        //pause
        yield return new WaitForSeconds(0.25f);

        //flip Rose sprite
        roseSprite.flipX = !roseSprite.flipX;
        myPortraitType = PseudoSingleton<Helpers>.instance.FlipPortraitOrientation(myPortraitType);

        //pause
        yield return new WaitForSeconds(0.25f);

        //...more dialogue
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("RoseCutscene", "3", gameObject, myPortraitType, rosePortrait, "Idle", true, true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        //pause
        yield return new WaitForSeconds(0.25f);

        //flip Rose sprite
        roseSprite.flipX = !roseSprite.flipX;
        myPortraitType = PseudoSingleton<Helpers>.instance.FlipPortraitOrientation(myPortraitType);

        //pause
        yield return new WaitForSeconds(0.25f);

        //more dialogue
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("RoseCutscene", "4", gameObject, myPortraitType, rosePortrait, "Idle", true, true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        //pause
        yield return new WaitForSeconds(0.75f);

        //Rose disappears
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.energySound, 1f, 1f);
        // The vanish effect is shown and Rose's sprite is hidden in the same frame.
        roseDisappearEffect.gameObject.SetActive(true);
        roseSprite.gameObject.SetActive(false);

        //wait for a bit before moving the camera back
        yield return new WaitForSeconds(1.75f);
        // The camera tweens back to the position saved before the first pan, and the 1.5 s wait
        // matches the tween length before Bunny speaks.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(tempCameraPosition, 1.5f).SetEase(DG.Tweening.Ease.OutSine).SetUpdate(true);
        yield return new WaitForSeconds(1.5f);

        //Bunny's crying
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("RoseCutscene", "5", gameObject, myPortraitType, bunnyPortrait, "Cry", true, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("RoseCutscene", "6", gameObject, myPortraitType, bunnyPortrait, "Idle", true, false));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // The completion flag is added only after the last dialogue closes. If the scene is left
        // before this point, the save still lacks "RoseCutscene1" and Start plays the scene again.
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add("RoseCutscene1");
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        cutsceneSprites.gameObject.SetActive(false);
        // The cutscene sprites are hidden and the cutscene enemies are turned on only after
        // control has been handed back.
        cutsceneEnemies.gameObject.SetActive(true);
    }
}
