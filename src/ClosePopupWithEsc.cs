using UnityEngine;

/// <summary>
/// Closes the top popup on Escape, the negative UI button, or optionally the map button, after a
/// short delay so the opening press is not read as a close.
/// </summary>
public class ClosePopupWithEsc : MonoBehaviour
{
    float startingPopupTime;
    public float inputDetectionDelay = 0.3f;
    public bool closeWithMapButtonToo;
    /// <summary>
    /// Static so that every popup shares one close timestamp and one press cannot close several
    /// stacked popups.
    /// </summary>
    public static float lastTimePopupClose;

    public bool returnToGameWithPause;
    bool hasAPausePopupSomewhere;
    
    public void OnEnable()
    {
        startingPopupTime = Time.unscaledTime;
    }

    public void Update()
    {
        if (Time.unscaledTime < startingPopupTime + inputDetectionDelay)
            return;

        if (TEventSystem.instance.ignoreInputs)
            return;

        if (this.enabled == false)
            return;

        if (returnToGameWithPause)
            DetectPauseInput();

        if (InputDetected()) {
            lastTimePopupClose = Time.unscaledTime;

            AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative, 1, 1);
            PopupManager.instance.ClosePopup();
        }
    }

    public bool InputDetected()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).NegativeInterfaceButtonDown() || (closeWithMapButtonToo && ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).map)))
        {
            //A winning/losing map popup shouldn't be closed. Instead, ignore the input.
            if (GetComponent<MapPopupController>() != null && GetComponent<MapPopupController>().mapCutscene)
            {
                return false;
            }

            //There's a bug where the current popup gets closed multiple times per frame. To avoid this, return false if the popup was closed recently.
            if (Time.unscaledTime - lastTimePopupClose < 0.1f)
            {
                return false;
            }

            return true;
        }

        return false;
    }


    public void DetectPauseInput()
    {
        if (LevelController.instance == null)
            return;

        // Pad pause only; on keyboard, Escape already closes popups through InputDetected.
        if (GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).myInputType == InputType.Keyboard)
            return;

        //Use the pause button to close the pause popup and return to gameplay.
        if (!hasAPausePopupSomewhere)
        {
            // Cached once found, so removing the pause popup later does not clear it for this
            // component.
            foreach (PopupObject buttons in PopupManager.instance.currentPopups)
            {
                if (buttons.GetComponent<PausePopup>() != null)
                {
                    hasAPausePopupSomewhere = true;
                }
            }
        }

        // Ignored while the positive button is held, so a combined press does not close the menus.
        if (hasAPausePopupSomewhere && ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).pause)
           && !GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton())
        {
            //A winning/losing map popup shouldn't be closed. Instead, ignore the input.
            if (GetComponent<MapPopupController>() != null && GetComponent<MapPopupController>().mapCutscene)
            {
                return;
            }

            //There's a bug where the current popup gets closed multiple times per frame. To avoid this, ignore the input if the popup was closed recently.
            if (Time.unscaledTime - lastTimePopupClose < 0.1f)
            {
                return;
            }

            AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative, 1, 1);

            // Closes every open popup to return straight to gameplay.
            while (PopupManager.instance.currentPopups.Count > 0)
            {
                PopupManager.instance.ClosePopup();
            }
        }
    }
}
