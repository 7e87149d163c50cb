/*
 * Plays a one-time cutscene of looking at a living dark monster, in two variants chosen by
 * axeVersion. Start hides the real monster and its spawner 1000 units down when the cutscene is
 * due. Cutscene, called from elsewhere, runs CutsceneCoroutine. That coroutine records a
 * completion key, shows the cutscene copy and pans the camera up to cameraPos and back, optionally
 * out to cameraPos2 as well. Dialogue lines depend on the "Iris" key. At the end it lifts the
 * monster back and hides the copy. CutsceneShouldPlay gates both steps through the saved player
 * data strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using DG.Tweening;

public class DarkMonsterReencounterScene : MonoBehaviour
{
    public DarkMonster targetDarkMonster;
    public GameObject cutsceneDarkMonster;

    public Transform cameraPos;
    public Transform cameraPos2;
    public GameObject portraitPrefab;

    public bool dontMoveMonsterDown;
    public bool showAnotherPath;

    public bool axeVersion;

    public IEnumerator Start()
    {
        yield return gameTime.WaitForSeconds(0.3f);

        if (CutsceneShouldPlay() && dontMoveMonsterDown == false)
        {
            Debug.Log("Moved monster down");
            // The monster and its spawner move by the same 1000 units, so they stay lined up with
            // each other.
            targetDarkMonster.transform.position -= Vector3.up * 1000f;
            targetDarkMonster.mySpawner.transform.position -= Vector3.up * 1000f;
        }
    }

    public void Cutscene()
    {
        if (CutsceneShouldPlay())
        {
            StartCoroutine("CutsceneCoroutine");
        }
    }

    public IEnumerator CutsceneCoroutine()
    {
        // The key is recorded first, so a second call to Cutscene, or a later Start in this room,
        // finds it and CutsceneShouldPlay returns false for the non-axe variant. The axe variant
        // relies on "PreAxeCutscene", which is added further down.
        Helpers.instance.GetPlayerData().dataStrings.Add(GetCutsceneDataName());

        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);
        // Forces the time scale back to 1, so the scaled-time DOTween camera pans below run at
        // normal speed.
        Time.timeScale = 1f;

        cutsceneDarkMonster.gameObject.SetActive(true);
        if (axeVersion == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "DarkMonsterReencounterScene1", this.gameObject, PortraitType.LeftPortrait, portraitPrefab, "Cry"));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }

        //Up camera
        CameraSystem.instance.scriptedMovement = true;
        // Remembered so that both return pans go back to the exact starting view.
        Vector3 oldCameraPos = CameraSystem.instance.myTransform.position;
        // The -15 on z keeps the camera in front of the target point. The 3 s wait holds the view
        // for about 1.7 s after the 1.3 s pan ends.
        CameraSystem.instance.myTransform.DOMove(cameraPos.position + Vector3.forward * -15f, 1.3f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(3f);

        //Dialogue
        if (axeVersion)
        {
            // In the axe variant, CutsceneShouldPlay checks this key rather than the per-room key.
            Helpers.instance.GetPlayerData().dataStrings.Add("PreAxeCutscene");
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("LookingAtMonster", "Alma", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));

            // Iris lines appear only when the "Iris" key is present. Alma's lines are shown either
            // way, and the same pattern repeats in the closing dialogue.
            if (Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("LookingAtMonster", "Iris", this.gameObject, PortraitType.RightPortrait, portraitPrefab, "Unhappy"));
            }

            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("LookingAtMonster", "Alma2", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }

        //Down camera
        CameraSystem.instance.myTransform.DOMove(oldCameraPos, 1f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1f);

        // For the non-axe variant, the "Iris" check repeats a requirement already made by
        // CutsceneShouldPlay.
        if (axeVersion == false && Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Iris", "DarkMonsterReencounterScene2", this.gameObject, PortraitType.LeftPortrait, portraitPrefab, "Unhappy"));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }

        if (showAnotherPath)
        {
            //Camera to the other path and back
            CameraSystem.instance.myTransform.DOMove(cameraPos2.position + Vector3.forward * -15f, 1.3f).SetEase(Ease.InOutSine);
            // This pan uses the same 3 s hold and 1 s return as the first one.
            yield return gameTime.WaitForSeconds(3f);

            CameraSystem.instance.myTransform.DOMove(oldCameraPos, 1f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1f);
        }

        if (axeVersion)
        {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));

            if (Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("LookingAtMonster", "Iris2", this.gameObject, PortraitType.RightPortrait, portraitPrefab, "Unhappy"));
            }

            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("LookingAtMonster", "Alma3", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Angry"));

            if (Helpers.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("LookingAtMonster", "Iris3", this.gameObject, PortraitType.RightPortrait, portraitPrefab, "Unhappy"));
            }

            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }

        // Camera control and cutscene mode are released before the monster is restored and the
        // copy is hidden.
        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();
        // This is added only when Start did the lowering, so the monster returns to where it began.
        if (dontMoveMonsterDown == false)
        {
            targetDarkMonster.transform.position += Vector3.up * 1000f;
            targetDarkMonster.mySpawner.transform.position += Vector3.up * 1000f;
        }
        cutsceneDarkMonster.gameObject.SetActive(false);
    }

    public string GetCutsceneDataName()
    {
        // Builds one key per room. For example, a playerRoom sceneName of "Lab" gives
        // "DarkMonsterReencounterCutsceneLab", so the non-axe cutscene plays once per room.
        return "DarkMonsterReencounterCutscene" + MapManager.instance.playerRoom.sceneName;
    }
    public bool CutsceneShouldPlay()
    {
        // The non-axe variant needs four things: the monster alive by both the dead flag and
        // DarkMonsterDead, the "Iris" key present, this room's key absent, and no
        // "CraftedMeteorWeapon" key. The axe variant needs only the monster alive and no
        // "PreAxeCutscene" key.
        if (axeVersion == false)
        {
            if (targetDarkMonster.dead == true || Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") == false || Helpers.instance.GetPlayerData().dataStrings.Contains(GetCutsceneDataName()))
            {
                return false;
            }
            if (targetDarkMonster.DarkMonsterDead())
            {
                return false;
            }
            if (Helpers.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"))
            {
                return false;
            }
        }
        else
        {
            if (targetDarkMonster.dead == true || Helpers.instance.GetPlayerData().dataStrings.Contains("PreAxeCutscene"))
            {
                return false;
            }
            if (targetDarkMonster.DarkMonsterDead())
            {
                return false;
            }
        }

        return true;
    }
}
