/*
 * Starts a lab emergency when a collider on layer 10 touches this object after "DoctorsLogRead" is
 * recorded. A siren starts and a dialogue line plays. The camera then pans to where a dark monster
 * is spawned and falls in, and pans back before the monster's behaviour resumes. The static
 * isInEmergency flag is both checked by the trigger and set by the cutscene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class DarkMonsterSpawnLabCutscene : MonoBehaviour
{
    public Vector3 cameraOriginalPos;

    public GameObject darkMonsterPrefab;

    public Transform cameraTargetPos;
    public Transform darkMonsterSpawnPos;

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Once "LabMonsterKilled" or "FinishedFirstPart" is recorded, the trigger does nothing
        // from then on.
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("LabMonsterKilled") || Helpers.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
        {
            return;
        }
        if (collision.gameObject.layer == 10 && Helpers.instance.GetPlayerData().dataStrings.Contains("DoctorsLogRead") && LabEmergencyController.isInEmergency == false)
        {
            StartCoroutine("Cutscene");
        }
    }

    IEnumerator Cutscene()
    {
        // This is set before any wait, so further collisions during the cutscene fail the
        // isInEmergency check and cannot start a second run.
        LabEmergencyController.isInEmergency = true;
        LabEmergencyController.instance.StartSiren();
        FmodMusicController.instance.StopMusic(true);

        // Saved so that the final pan returns to the view the player had.
        cameraOriginalPos = CameraSystem.instance.transform.position;
        CutsceneController.instance.EnterInGameCutsceneMode();
        yield return gameTime.WaitForSeconds(1f);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("LabEmergency", "0", transform.gameObject, PortraitType.LeftPortrait, null));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(1f);

        // SetUpdate(true) makes the tween ignore Time.timeScale, so the pan runs at full speed
        // whatever the time scale is.
        CameraSystem.instance.transform.DOMove(cameraTargetPos.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine).SetUpdate(true);

        // Written on the prefab before Instantiate, so the new copy carries ID 33.
        darkMonsterPrefab.GetComponent<DarkMonster>().darkMonsterID = 33;
        GameObject darkMonster = Instantiate(darkMonsterPrefab, transform);
        darkMonster.GetComponent<DarkMonster>().DeactivateColliders();

        darkMonster.GetComponent<EnemyController>().myHitBox.myAtributes.damage = 3;

        darkMonster.transform.position = darkMonsterSpawnPos.transform.position;
        darkMonster.GetComponent<DarkMonster>().CutsceneFall(false);

        //Music
        FmodMusicController.instance.PlayRoomMusic();
        FmodMusicController.instance.currentMusicEvent.setParameterValue("monster", 1);

        yield return gameTime.WaitForSeconds(2f);

        CameraSystem.instance.transform.DOMove(cameraOriginalPos, 1.5f).SetEase(Ease.InOutSine).SetUpdate(true);
        // This unscaled wait matches the unscaled 1.5 s pan, so control returns only once the
        // camera is back.
        yield return gameTime.IndependentWaitSeconds(1.5f);

        CutsceneController.instance.ExitCutsceneMode();

        darkMonster.GetComponent<DarkMonster>().ResumeBehaviour();
    }
}
