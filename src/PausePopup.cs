/*
 * Base behaviour for popups that pause the game while they are open. Enabling one records the
 * opening time, pauses game time and pausable sounds, and starts a coroutine that pauses again
 * every 0.2 unscaled seconds; Start plays the pause audio snapshot when at most one popup is
 * listed. After an input delay, Update closes the popup through PopupManager on the pause key,
 * Escape, the negative button, or the optional click and heal triggers. Disabling and destroying
 * stop the snapshot, and disabling also unpauses when at most one popup remains listed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PausePopup : MonoBehaviour
{
    public static PausePopup instance;
    public FMOD.Studio.EventInstance snapshotEvent;

    public virtual void OnEnable()
    {
        // Stored in unscaled time so the input delay still runs out while game time is paused.
        startingPopupTime = Time.unscaledTime;
        // pause the game & show popup
        print("paused");
        gameTime.pauseGame();
        StartCoroutine("ForcePause");
        AudioController.PausePausableSounds();
        // The static instance always points to the popup enabled most recently.
        instance = this;
    }

    private float startingPopupTime;
    public float inputDetectionDelay;

    IEnumerator ForcePause()
    {
        while (true)
        {
            // Waits in unscaled time, so a resume from elsewhere lasts at most about 0.2 seconds
            // while this object stays active.
            yield return gameTime.IndependentWaitSeconds(0.2f);
            gameTime.pauseGame();
        }
    }

    public virtual void Start()
    {
        // add snapshot
        if (PopupManager.instance.currentPopups.Count <= 1)
            snapshotEvent = AudioController.PlaySnapshot(GlobalGameManager.instance.snapshots.pause);
    }

    public bool closeWithAnyClick, closeWithHealButton;

    public virtual void Update()
    {
        // With an inputDetectionDelay of 0.5, input is ignored until half a second of real time
        // has passed after enabling.
        if (Time.unscaledTime < startingPopupTime + inputDetectionDelay)
            return;
        if (TEventSystem.instance.ignoreInputs)
            return;
        // Because && binds tighter than ||, the pause key counts only when the positive interface
        // button is not held; each of the other triggers works on its own.
        if (ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData
                    .GetInputProfile(TButtonNavigation.myPlayer).pause) &&
                !GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer)
                    .PositiveInterfaceButton(false) ||
            Input.GetKeyDown(KeyCode.Escape) ||
            GlobalInputManager.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer)
                .NegativeInterfaceButtonDown() ||
            closeWithAnyClick && (GlobalInputManager.instance.PositiveInterfaceButton() ||
                                 Input.GetMouseButtonDown(0)) ||
            closeWithHealButton && PressedHealButton())
        {
            // An ongoing map cutscene or pet sleep animation blocks closing even after a valid
            // input.
            if (GetComponent<MapPopupController>() != null && GetComponent<MapPopupController>().mapCutscene)
                return;
            if (GetComponent<PetPopup>() != null && GetComponent<PetPopup>().sleepAnimationStarted)
                return;
            AudioController.Play(GlobalGameManager.instance.gameSounds.menuNegative, 1, 1);
            PopupManager.instance.ClosePopup();
        }
    }

    public bool PressedHealButton()
    {
        // Checks the heal binding of input profiles 0 and 1, not only the profile of the
        // navigating player.
        if (ButtonSystem.GetKeyDown(GlobalInputManager.instance.inputData
                .GetInputProfile(0).heal) ||
            ButtonSystem.GetKeyDown(
                GlobalInputManager.instance.inputData
                    .GetInputProfile(1).heal))
        {
            return true;
        }

        return false;
    }

    public virtual void OnDisable()
    {
        // unpause the game
        if (PopupManager.instance.currentPopups.Count <= 1)
        {
            gameTime.unpauseGame();
            snapshotEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            snapshotEvent.release();
            AudioController.UnpausePausableSounds();
        }
    }

    public void OnDestroy()
    {
        snapshotEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        snapshotEvent.release();
        if ((this.gameObject.activeInHierarchy) || (this.GetComponent<PauseMenuPopup>() != null))
            AudioController.UnpausePausableSounds();
    }
}
