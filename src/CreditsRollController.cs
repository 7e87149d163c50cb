/*
 * Controls the scrolling credits popup. Each frame, Update sets the scroll speed, which is faster
 * while the first input profile pushes down or holds the positive interface button. A skip counter
 * works as in the ending cutscene: the first press shows the prompt and the third calls
 * EndCutscene. EndCutscene fades the black overlay in over one second, then calls ClosePopup,
 * which closes the popup and tears down any bike cutscene instance. OnDisable clears the static
 * duringBikeScene and restores title music when the active scene is TitleScreen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;

public class CreditsRollController : MonoBehaviour
{
    public Transform dravaVexLogo;
    public Move creditsMovement;
    public Image blackOverlay;

    public GameObject bikeCutscene;
    Camera titleScreenCamera;
    GameObject bikeCutsceneInstance;

    public GameObject badEndingCutscene;

    [FMODUnity.EventRef]
    public string cutsceneMusic;
    
    [FMODUnity.EventRef]
    public string titleScreenMusic;

    public bool playingCreditsMusic = false;

    /// <summary>
    /// Static flag shared across instances; EndCutscene, ClosePopup and OnDisable all reset it to
    /// false.
    /// </summary>
    public static bool duringBikeScene;

    private int numberOfPresses;

    public void OnDisable()
    {
        duringBikeScene = false;

        // Music is stopped only if playingCreditsMusic was set.
        if (playingCreditsMusic) PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        if (SceneManager.GetActiveScene().name == "TitleScreen") PseudoSingleton<FmodMusicController>.instance.PlayMusic(titleScreenMusic);
    }

    public void Update()
    {
        // Vertical input below -0.5, or the held positive button, speeds the scroll from 13 to 110
        // units along up, about 8.5 times faster.
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).VerticalAxisInterface() < -0.5f || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).PositiveInterfaceButton(true))
        {
            creditsMovement.movement = Vector3.up * 110;
        } else
        {
            creditsMovement.movement = Vector3.up * 13;
        }      
    }

    private IEnumerator SkipCutsceneInput()
    {
        yield return gameTime.WaitForSeconds(0.3f);

        while (true)
        {
            yield return null;

            if (PressedButton())
            {
                numberOfPresses++;

                if (numberOfPresses >= 1) PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);

                if (numberOfPresses >= 3) EndCutscene();
            }
        }
    }

    public void EndCutscene()
    {
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        StopAllCoroutines();
        duringBikeScene = false;
        creditsMovement.gameObject.SetActive(false);
        // ClosePopup runs only when the 1 s fade to opaque black completes.
        blackOverlay.DOColor(new Color(0f, 0f, 0f, 1f), 1f).OnComplete(ClosePopup);

        // Aycee's face is disabled only on the title screen when no bike cutscene instance exists.
        if (SceneManager.GetActiveScene().name == "TitleScreen" && bikeCutsceneInstance == null)
        {
            PseudoSingleton<PopupManager>.instance.DisableAyceeFace();
        }
    }

    public void ClosePopup()
    {
        PseudoSingleton<PopupManager>.instance.ClosePopup();

        if (SceneManager.GetActiveScene().name == "TitleScreen")
        {
            if (bikeCutsceneInstance != null)
            {
                // On the title screen, tearing down the bike scene turns the camera's
                // post-processing, popup overlay and letterbox back on before the ScreenBG child
                // is restored.
                titleScreenCamera.gameObject.GetComponent<PostProcessingBehaviour>().enabled = true;
                PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(true);
                PseudoSingleton<PopupManager>.instance.popupLetterbox.gameObject.SetActive(true);
                Destroy(bikeCutsceneInstance);
                GameObject.Find("ScreenBG").transform.GetChild(0).gameObject.SetActive(true);
            }
        }
        else
        {
            if (bikeCutsceneInstance != null)
            {
                duringBikeScene = false;
                Destroy(bikeCutsceneInstance);
                GameObject.Find("ScreenBG").transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    public bool PressedButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown()) return true;
        return false;
    }
}
