/*
 * Plays a one-time tutorial cutscene for the current room. It exits if this room's flag is already
 * stored or the "Iris" flag is missing. It waits for doorToBeOpened to be gone or inactive, then
 * checks every 0.5 s until conditions allow it. It then pans the camera to the nearest spot, shows
 * the dialogue, pans back and records the room's flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HoleTutorial : MonoBehaviour
{
    public GameObject portraitPrefab;
    public Transform[] possibleCameraPos;
    Transform cameraPos;
    public GameObject doorToBeOpened;

    IEnumerator Start()
    {
        // The key joins "HoleTutorial" with the scene name, so each room keeps its own seen-flag.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HoleTutorial" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
        {
            Debug.Log("Ja viu esse tutorial");
            yield break;
        }
        else if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield break;
        }

        yield return gameTime.WaitForSeconds(0.5f);
        
        // A null door skips this wait.
        while(doorToBeOpened != null && doorToBeOpened.activeInHierarchy)
        {
            yield return gameTime.WaitForSeconds(0.5f);
        }

        while (true)
        {
            yield return gameTime.WaitForSeconds(0.5f);

            // Waits while music-activating enemies remain, museum lights are off, or a cutscene is
            // running.
            if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0 || !PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn || PlayerInfo.cutscene)
            {
                continue;
            }

            // Picks the spot nearest the camera on every pass. It must be within 35 units, or the
            // loop keeps waiting.
            cameraPos = PseudoSingleton<Helpers>.instance.GetNearestObject(possibleCameraPos, PseudoSingleton<CameraSystem>.instance.transform.position);

            if(Vector3.Distance(PseudoSingleton<CameraSystem>.instance.transform.position, cameraPos.transform.position) >= 35)
            {
                continue;
            }

            break;
        }


        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        Time.timeScale = 1f;

        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The starting position is saved so the camera can tween back after the dialogue.
        Vector3 cameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // Target is the chosen spot offset by -15 on z. The 1 s tween is followed by a 1.5 s wait
        // so it finishes before the dialogue opens.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos.position + (Vector3.forward * -15), 1).SetEase(Ease.InOutSine);
        
        yield return gameTime.WaitForSeconds(1.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "HoleTutorial", gameObject,
            PortraitType.RightPortrait, portraitPrefab, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPosition, 1).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1.5f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        // The flag is written only at the end, so if the coroutine stops earlier, the tutorial can
        // run again later.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HoleTutorial" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
    }
}
