/*
 * Runs a room sequence that locks the entrance for a fight with two fire mechas and then plays a
 * camera cutscene. Start waits briefly, then branches on whether enemySpawners is active. If it
 * is, it waits for the first mecha to appear, closes the entrance, waits for both mechas to die,
 * pans over the opening final and hookshot doors, may show two Iris tutorial dialogues, returns
 * the camera and may reopen the entrance. If it is not, the doors are removed and the dark monster
 * group is shown instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FactoryHookshotRoomController : MonoBehaviour
{
    public GameObject enemySpawners;
    public EnemyController fireMecha1, fireMecha2;
    public BarrierDoor entranceDoor, finalDoor, hookshotDoor;
    public Transform cameraPos1, cameraPos2;

    public GameObject portraitPrefab;

    public GameObject darkMonsterParent;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // enemySpawners is checked only after 0.2 s, so its active state reflects changes made
        // during the first frames.
        yield return gameTime.WaitForSeconds(0.2f);
        if (enemySpawners.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(0.3f);
            // Polls every 0.3 s; the entrance closes only once the first mecha is active in the
            // hierarchy.
            while (!fireMecha1.gameObject.activeInHierarchy)
            {
                yield return gameTime.WaitForSeconds(0.3f);
            }
            entranceDoor.CloseDoorCaller();

            // The loop ends only when both mechas report dead; a mecha that is never killed leaves
            // this coroutine waiting forever.
            while (!fireMecha1.dead || !fireMecha2.dead)
            {
                yield return gameTime.WaitForSeconds(0.3f);
            }
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
            // timeScale is forced back to 1 so the DOTween camera moves that follow run at normal
            // speed.
            Time.timeScale = 1;
            yield return gameTime.WaitForSeconds(1.5f);
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            // Saved so the camera can go back to the player's view at the end.
            Vector3 originalCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

            // The first view sits 8 units above cameraPos1, then the later move drops to
            // cameraPos1 itself.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos1.position + Vector3.up * 8 + Vector3.forward * -15, 1.0f).SetEase(Ease.OutCubic);
            yield return gameTime.WaitForSeconds(1.5f);

            finalDoor.cutsceneDoor = false;
            finalDoor.OpenDoorCaller();
            hookshotDoor.cutsceneDoor = false;
            hookshotDoor.OpenDoorCaller();
            // Waits 3 s while both doors open before the camera moves on.
            yield return gameTime.WaitForSeconds(3f);

            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos1.position + Vector3.forward * -15, 0.5f).SetEase(Ease.OutCubic);
            yield return gameTime.WaitForSeconds(0.6f);

            // The tutorial shows only when all four hold: the Iris flag is present, lava is off,
            // the player has no Hookshot2 and difficulty is Easy; otherwise a plain 1 s pause
            // replaces the dialogue.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") &&
            !PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn &&
                PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") == 0 &&
                PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Easy)
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                // Each dialogue is yielded on, so the camera waits until the box is closed before
                // moving.
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", 
                    "FactoryHookshot", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Doubt", true));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return gameTime.WaitForSeconds(0.5f);
            }
            else
                yield return gameTime.WaitForSeconds(1f);

            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.position + Vector3.forward * -15, 1.0f).SetEase(Ease.OutCubic);
            yield return gameTime.WaitForSeconds(1.5f);

            // The same four conditions are read again from player data before the second line at
            // cameraPos2.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") &&
                !PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn &&
                PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2") == 0 &&
                PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Easy)
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "FactoryHookshot2", 
                    gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                yield return gameTime.WaitForSeconds(0.5f);
            }
            else
                yield return gameTime.WaitForSeconds(1f);

            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(originalCamPos, 1.0f).SetEase(Ease.OutCubic);
            yield return gameTime.WaitForSeconds(1f);

            // Camera control and cutscene mode are released only after the 1 s return move has
            // finished.
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

            // The entrance reopens only if FinishedFirstPart is absent; with that flag set it
            // stays closed after the fight.
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
            {
                entranceDoor.cutsceneDoor = false;
                entranceDoor.OpenDoorCaller();
            }
        }
        else
        {
            // Spawners inactive: the three doors are hidden, the dark monster group is shown, and
            // no fight or cutscene runs.
            entranceDoor.gameObject.SetActive(false);
            hookshotDoor.gameObject.SetActive(false);
            finalDoor.gameObject.SetActive(false);
            darkMonsterParent.gameObject.SetActive(true);
        }
    }
}
