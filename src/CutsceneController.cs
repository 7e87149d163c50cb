/*
 * Plays a cutscene prefab and restores the game afterwards. PlayCutscene moves UI lights off the
 * UI layer and calls EnterCutsceneMode, which freezes time and hides the HUD. It then instantiates
 * the prefab at the origin and waits until that instance is destroyed, either by the cutscene
 * itself or by SkipCutsceneInput, which runs alongside it. Afterwards it restores the lights, the
 * camera view and the input popup, and optionally calls ExitCutsceneMode. EnterInGameCutsceneMode
 * is a variant that leaves time running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CutsceneController : PseudoSingleton<CutsceneController> 
{
    public SpriteRenderer fadeSprite;
    /// <summary>
    /// Set by the Enter and Exit cutscene modes; unlike duringCutscene, it stays true after
    /// PlayCutscene finishes when returnToGameAfter is false.
    /// </summary>
    public bool cutscene;
    public bool duringCutscene;
    GameObject cutscenePrefabInstance;
    /// <summary>
    /// Cleared at the start of each PlayCutscene and set only by the third skip press.
    /// </summary>
    public bool lastCutsceneWasSkipped;
    bool fadeWhiteAtBeginning;
    bool fadeWhiteAtEnd;

 
	public IEnumerator PlayCutscene(GameObject cutscenePrefab, bool returnToGameAfter = true, bool fadeInAfter = true, bool stopTime = true, bool whiteFadeAtEnd = false, bool fadeOutAtTheBeginning = true, bool whiteFadeAtBeginning = false)
    {
        RemoveLightsFromUI();
        lastCutsceneWasSkipped = false;
        duringCutscene = true;

        if (cutscenePrefab == null)
        {
            yield break;
        }

        fadeWhiteAtBeginning = whiteFadeAtBeginning;
        fadeWhiteAtEnd = whiteFadeAtEnd;

        if(fadeOutAtTheBeginning)
        yield return FadeOut();

        EnterCutsceneMode();

        // EnterCutsceneMode has just set timeScale to 0, so this restore must come after it to
        // keep time running when stopTime is false.
        if (!stopTime)
            Time.timeScale = 1;

        

        cutscenePrefabInstance = Instantiate(cutscenePrefab);
        cutscenePrefabInstance.transform.position = Vector3.zero;

        yield return null;

        if(whiteFadeAtEnd)
        fadeSprite.color = Color.white;

        // Started by name because the string-based StopCoroutine below only stops coroutines that
        // were started through the string overload.
        StartCoroutine("SkipCutsceneInput");
        // Unity's null check is true once the instance has been destroyed, so this loop ends
        // whether the cutscene removes itself or SkipCutsceneInput destroys it.
        while (cutscenePrefabInstance != null)
        {
            yield return null;
        }

        StopCoroutine("SkipCutsceneInput");
        duringCutscene = false;
        // The camera view is re-enabled even when returnToGameAfter is false.
        LevelController.instance.cameraSystem.cameraView.enabled = true;

        if (fadeInAfter)
            yield return FadeIn();

        LightsBackAtUI();
        fadeSprite.enabled = false;

        IngameInputPopupManager.instance.gameObject.SetActive(true);

        // When this is false, time stays at 0 (unless stopTime was false) and PlayerInfo.cutscene
        // stays true until a caller runs ExitCutsceneMode.
        if (returnToGameAfter)
            ExitCutsceneMode();
    }
    /// <summary>
    /// Reset when each cutscene starts reading skip input, so presses do not carry over.
    /// </summary>
    int numberOfPresses;

    IEnumerator SkipCutsceneInput()
    {
        numberOfPresses = 0;
        // Presses during this first 0.3 s are not counted.
        yield return gameTime.IndependentWaitSeconds(.3f);

        while (cutscenePrefabInstance != null)
        {
            if (PressedButton())
            {
                numberOfPresses++;


                // This is true after every press, so presses one and two just show the prompt, for
                // example; press three hides it and skips.
                if (numberOfPresses >= 1)
                {
                    Lists.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }

                if (numberOfPresses >= 3)
                {
                    Lists.instance.skipCutsceneInputText.gameObject.SetActive(false);

                    DialogueSystem.instance.CloseDialogueBoxCaller();

                    LightsBackAtUI();

                    IngameInputPopupManager.instance.gameObject.SetActive(true);

                    // Stops any tween still running on the fade sprite, so it cannot change the
                    // colour after it is cleared to transparent here.
                    fadeSprite.DOKill();

                    fadeSprite.color = new Color(0, 0, 0, 0);
                    fadeSprite.enabled = false;
                    lastCutsceneWasSkipped = true;
                    // Destroying the instance lets PlayCutscene's wait loop end and run its usual
                    // restore steps; break stops this loop from reading further input.
                    Destroy(cutscenePrefabInstance.gameObject);
                    break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// True on the frame Escape or the skip button of the profile for TButtonNavigation.myPlayer
    /// goes down.
    /// </summary>
    public bool PressedButton()
    {
        if (

        Input.GetKeyDown(KeyCode.Escape)
       || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
        {
            return true;
        }

        return false;
    }

    public IEnumerator FadeOut()
    {
        yield break;
    }
    /// <summary>
    /// Layer 0 is Unity's Default layer; LightsBackAtUI puts the same lights back on layer 5, the
    /// built-in UI layer.
    /// </summary>
    public void RemoveLightsFromUI()
    {
        if (LevelController.instance == null || LevelController.instance.UILights == null)
        {
            return;
        }

        foreach (GameObject light in LevelController.instance.UILights)
        {
            light.layer = 0;
        }
    }
    public void LightsBackAtUI()
    {
        if (LevelController.instance == null || LevelController.instance.UILights == null)
        {
            return;
        }

        foreach (GameObject light in LevelController.instance.UILights)
        {
            light.layer = 5;
        }
    }

    public IEnumerator FadeIn()
    {
        yield break;
    }


    /// <summary>
    /// Freezes time at scale 0; ExitCutsceneMode is what sets it back to 1.
    /// </summary>
    public void EnterCutsceneMode()
    {
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		Time.timeScale = 0;

        PlayerInfo.cutscene = true;

        if (EnemyLifeBarPool.instance != null)
        EnemyLifeBarPool.instance.DeactivateAllLifeBars();

        PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(false);

        IngameInputPopupManager.instance.gameObject.SetActive(false);

        cutscene = true;
    }
    /// <summary>
    /// Leaves time running and hands the camera to scripted movement; unlike EnterCutsceneMode, it
    /// does not hide enemy life bars. It also updates the speedrun clock.
    /// </summary>
    public void EnterInGameCutsceneMode()
    {
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        cutscene = true;

        PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(false);
        IngameInputPopupManager.instance.gameObject.SetActive(false);

        PseudoSingleton<InGameClock>.instance.UpdateSpeedrunClock();
    }
	/// <summary>
	/// Undoes both entry modes: it sets timeScale to 1 whatever it was before and releases the
	/// scripted camera.
	/// </summary>
	public void ExitCutsceneMode()
	{
        Time.timeScale = 1;

        PlayerInfo.cutscene = false;
        cutscene = false;
        PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(true);
        LevelController.instance.cameraSystem.cameraView.enabled = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        IngameInputPopupManager.instance.gameObject.SetActive(true);

        if (LifeBarsManager.instance != null)
        {
            // Needs at least two entries in lifeBarList, or the index throws.
            LifeBarsManager.instance.lifeBarList[0].UpdateBar();
            LifeBarsManager.instance.lifeBarList[1].UpdateBar();
        }
    }

}
