/*
 * Sets up a boss room from saved progress and plays the cutscene that reveals its exit platform.
 * On load, Start picks one of three layouts: defeated (corpse and exit shown, spider and its
 * collider hidden), boots already owned without the defeat flag (exit shown, spider and puzzle
 * hidden, boots chest detached and shown), or the live fight with the spider active.
 * ExitPlatformCutscene records the defeat flag once and then starts the coroutine, which pans the
 * camera to the platform, blinks it, hands control back and finally shows the jump tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RotatingSpiderBossRoom : MonoBehaviour
{
    public GameObject exitPlatform;
    public GameObject rotatingSpider;
    public GameObject rotatingSpiderPlatformCollider;
    public GameObject rotatingSpiderCorpse;
    public GameObject multiButtonPuzzle;
    public GameObject jumpBootsChest;

    private void Start()
    {
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RotatingSpiderDefeated"))
        {
            rotatingSpiderCorpse.gameObject.SetActive(true);
            exitPlatform.gameObject.SetActive(true);
            rotatingSpider.gameObject.SetActive(false);
            rotatingSpiderPlatformCollider.gameObject.SetActive(false);
        }
        else
        {
            if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") >= 1)
            {
                exitPlatform.gameObject.SetActive(true);
                rotatingSpider.gameObject.SetActive(false);
                rotatingSpiderPlatformCollider.gameObject.SetActive(false);
                multiButtonPuzzle.gameObject.SetActive(false);
                // Unparenting makes the chest a root object, so its visibility no longer depends
                // on its former parent; a child under an inactive parent stays hidden even after
                // SetActive(true).
                jumpBootsChest.transform.parent = null;
                jumpBootsChest.gameObject.SetActive(true);
            }
            else
            {
                rotatingSpider.gameObject.SetActive(true);
            }
        }
    }

    public void ExitPlatformCutscene()
    {
        // The check keeps the flag from being added a second time if this is triggered again.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RotatingSpiderDefeated"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("RotatingSpiderDefeated");
        }
        StartCoroutine("ExitPlatformCutsceneCoroutine");
    }

    public IEnumerator ExitPlatformCutsceneCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();

        yield return gameTime.IndependentWaitSeconds(2);

        // SetUpdate(true) makes the tween ignore Time.timeScale, like the independent waits around
        // it; the camera ends 15 units back along z from the platform.
        PseudoSingleton<CameraSystem>.instance.transform.DOMove(exitPlatform.transform.position + Vector3.forward * -15, 0.75f).SetUpdate(true).SetEase(Ease.InOutSine);

        yield return gameTime.IndependentWaitSeconds(1);

        // Fifteen off/on cycles of 0.03 s per half, about 0.9 s of blinking in total; unlike the
        // other waits here these use gameTime.WaitForSeconds, not the independent variant.
        for (int i = 0; i < 15; i++)
        {
            exitPlatform.gameObject.SetActive(false);
            yield return gameTime.WaitForSeconds(0.03f);
            exitPlatform.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(0.03f);
        }

        yield return gameTime.IndependentWaitSeconds(1);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        yield return gameTime.IndependentWaitSeconds(1);

        // Polls once per second until PlayerInfo.cutscene clears, so the tutorial is not shown
        // while a cutscene is still running.
        while(PlayerInfo.cutscene)
        {
            yield return gameTime.IndependentWaitSeconds(1);
        }

        // Invincibility is cleared only once that wait has finished.
        PseudoSingleton<LevelController>.instance.playerInvencible = false;
        PseudoSingleton<TutorialController>.instance.ShowTutorial("JumpTutorial", 12, false);
    }
}
