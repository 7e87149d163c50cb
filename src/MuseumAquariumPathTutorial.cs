/*
 * Plays a one-time Iris dialogue cutscene on the museum path to the aquarium. It skips if the
 * museum boss room or aquarium entrance was already seen, if "Iris" is not in the player's data
 * strings, or, for the library-connection variant, if the radio room was not seen. Otherwise it
 * polls until the camera is in the area with no music-activating enemies and the statue has been
 * moved. Then it pans the camera, shows the dialogue, pans back and deactivates its object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MuseumAquariumPathTutorial : MonoBehaviour {

    public GameObject portraitPrefab;
    public Transform statue;
    public Transform cameraPos;
    public bool libraryConnectionVersion;

    IEnumerator Start()
    {
        if (PseudoSingleton<Helpers>.instance.SeenRoom("MuseumBossRoom") ||
            PseudoSingleton<Helpers>.instance.SeenRoom("AquariumEntrance"))
            yield break;

        if (libraryConnectionVersion)
        {
            if (!PseudoSingleton<Helpers>.instance.SeenRoom("SuburbsRailsRadioRoom"))
                yield break;
        }

        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            yield break;

        while (PlayerInfo.cutscene) { yield return gameTime.WaitForSeconds(1); }

        // The library variant also waits until the camera is above this object.
        while (libraryConnectionVersion && CameraSystem.instance.transform.position.y < this.transform.position.y) { yield return gameTime.WaitForSeconds(.5f); }
        // Polls every 2 s until no music-activating enemies remain and the camera is at x 147 or
        // more and y -17 or more.
        while(LevelController.instance.enemiesActivatingMusic.Count > 0 || CameraSystem.instance.transform.position.x < 147f || CameraSystem.instance.transform.position.y < -17f) { yield return gameTime.WaitForSeconds(2f); }
        // Exits when the statue is pushed below x 155. It also exits if the player leaves the area
        // or enemies appear, and the cutscene still follows.
        while(LevelController.instance.enemiesActivatingMusic.Count == 0 && CameraSystem.instance.transform.position.x > 147f && CameraSystem.instance.transform.position.y > -17f) {
            if(statue.transform.position.x < 155f) {
                break;
            }
            yield return gameTime.WaitForSeconds(1f);
        }

        while(PlayerInfo.cutscene) {
            yield return gameTime.WaitForSeconds(1f);
        }

        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);

        // Restores the default time scale in case play was slowed when the cutscene began.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;

        yield return gameTime.WaitForSeconds(.5f);

        CameraSystem.instance.scriptedMovement = true;
        // The camera position is saved so the pan can return there after the dialogue.
        Vector3 previousCameraPos = CameraSystem.instance.myTransform.position;

        // The camera keeps a -15 z offset from the target point.
        CameraSystem.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15f, 0.5f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "MuseumAquariumTutorial",
                    this.gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        yield return gameTime.WaitForSeconds(.5f);

        CameraSystem.instance.myTransform.DOMove(previousCameraPos, 0.5f).SetEase(Ease.InOutSine);

        yield return gameTime.WaitForSeconds(1f);

        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();

        gameObject.SetActive(false);
    }
}
