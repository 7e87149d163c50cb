/*
 * Keeps a stack of UI popups: AddPopup instantiates a prefab under this object, pushes its
 * PopupObject onto currentPopups, shows the overlay and hides other in-game input, and ClosePopup
 * pops the top entry and undoes that state once the stack is empty. ConfirmationPopup,
 * MessagePopup, MessagePopupCoroutine and ChoicePopup each call AddPopup first and then configure
 * the component on the last list entry. On mobile a per-frame coroutine turns the back input into
 * closing the top popup, or into the onReturnPressed event when nothing is open. A separate
 * coroutine fades the Aycee face in and out on unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class PopupManager : PseudoSingleton<PopupManager> {
    /// <summary>
    /// Used as a stack: the last entry is the top popup and is the one kept active.
    /// </summary>
    public List<PopupObject> currentPopups;

    public GameObject confirmationPopupPrefab;
    public GameObject redConfirmationPopupPrefab;
    public GameObject choicePopupPrefab;
    public GameObject pressAnyKeyPopupPrefab;

    public GameObject pausePopup;
    public GameObject mapPopup;

    public GameObject popupOverlay;
    public GameObject popupLetterbox;

    public GameObject p1InGameText;
    public GameObject p2InGameText;
    public GameObject neutralInGameText;

    public delegate void OnReturnPressed();
    public delegate void VoidDelegate();

    /// <summary>
    /// Raised only from WaitForInput, when back is pressed while no popup is open.
    /// </summary>
    public event OnReturnPressed onReturnPressed;
    /// <summary>
    /// newPopupDelegate runs at the end of every AddPopup; popupClosedDelegate runs at the end of
    /// each ClosePopup that actually removed a popup.
    /// </summary>
    public VoidDelegate newPopupDelegate;
    public VoidDelegate popupClosedDelegate;

    /// <summary>
    /// Kept so that a new fade request stops the fade still running.
    /// </summary>
    Coroutine ayceeFaceCoroutine;
    public GameObject ayceeFace;
    Tween alphaTween;

    public GameObject messagePopupPrefab;

    #region Aycee
    /// <summary>
    /// Starts from alpha 0 and fades to 1 over 0.5 seconds.
    /// </summary>
    public void EnableAyceeFace() {
        ayceeFace.gameObject.SetActive(true);
        ayceeFace.GetComponent<CanvasGroup>().alpha = 0;

        if (ayceeFaceCoroutine != null){ StopCoroutine(ayceeFaceCoroutine); }
        ayceeFaceCoroutine = StartCoroutine(TweenAyceeFace(0.5f, 1));
    }

    public void DisableAyceeFace() {
        // The face is made active at full alpha so the fade-out is visible; TweenAyceeFace
        // deactivates it only after the fade reaches 0.
        ayceeFace.gameObject.SetActive(true);
        ayceeFace.GetComponent<CanvasGroup>().alpha = 1;

        if (ayceeFaceCoroutine != null){ StopCoroutine(ayceeFaceCoroutine); }
        ayceeFaceCoroutine = StartCoroutine(TweenAyceeFace(0.5f, 0));
    }

    public void DisableInGameTexts() {
        p1InGameText.gameObject.SetActive(false);
        p2InGameText.gameObject.SetActive(false);
        neutralInGameText.gameObject.SetActive(false);
    }

    IEnumerator TweenAyceeFace(float duration, float alpha) {
        CanvasGroup faceGroup = ayceeFace.GetComponent<CanvasGroup>();
        // Kills tweens targeting the group; the getter/setter tween below is tracked in alphaTween
        // and killed separately.
        faceGroup.DOKill();

        if (alphaTween != null) { alphaTween.Kill(); }
        // SetUpdate(true) runs the tween on unscaled time, so it still plays while the game is
        // paused, matching the independent wait below.
        alphaTween = DOTween.To(() => faceGroup.alpha, x => faceGroup.alpha = x, alpha, duration).SetEase(Ease.OutCubic).SetUpdate(true);
        yield return gameTime.IndependentWaitSeconds(duration);

        // If another fade stops this coroutine first, the face is left active.
        if (alpha == 0) {
            ayceeFace.gameObject.SetActive(false);
        }
    }
    #endregion
    public void Start() {
        if (PseudoSingleton<GlobalGameManager>.instance.mobile) {
            // Stopping by name before starting ensures only one polling loop runs.
            StopCoroutine("WaitForInput");
            StartCoroutine("WaitForInput");
        }

        // checks for a press any key popup at the start of the game, depending on if it should be on
        if (PseudoSingleton<LevelController>.instance != null && !PseudoSingleton<LevelController>.instance.inGameCutsceneScene && !ConsoleInputController.consoleVersionInput) {
            AddPopup(pressAnyKeyPopupPrefab, gameObject);
        }
    }

    public void AddPopup(GameObject popupPrefab, GameObject lastButton) {
        if (PseudoSingleton<NotificationPopup>.instance != null) {
            PseudoSingleton<NotificationPopup>.instance.StopAllNotifications();
        }

        PseudoSingleton<GlobalGameManager>.instance.ForceGarbageCollect(15f);
        // Choice popups skip the overlay, so the scene behind them stays uncovered; the letterbox
        // is shown only when no LevelController exists.
        if (popupPrefab.name != "ChoicePopup") {
            popupOverlay.gameObject.SetActive(true);

            if (PseudoSingleton<LevelController>.instance == null) {
                popupLetterbox.gameObject.SetActive(true);
            }
        }

        // Hidden while any popup is open; ClosePopup and ResetPopupList re-enable it when the
        // stack empties.
        IngameInputPopupManager.instance.gameObject.SetActive(false);

        // The new popup is a child of the manager with scale, size delta and position forced to
        // one/zero, and last sibling so it draws above earlier popups.
        GameObject go = Instantiate(popupPrefab, transform) as GameObject;
        go.GetComponent<RectTransform>().localScale = Vector3.one;
        go.transform.SetAsLastSibling();
        go.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        go.transform.localPosition = Vector3.zero;

        // The prefab is expected to carry a PopupObject; that component, not the GameObject, is
        // what the stack holds.
        currentPopups.Add(go.GetComponent<PopupObject>());

        if (lastButton != null) {
            // ClosePopup sends OnSelect to this object, so focus returns to the button that opened
            // the popup.
            currentPopups[currentPopups.Count - 1].lastButton = lastButton;
        }

        // Moves the whole popup layer above its sibling UI.
        transform.SetAsLastSibling();
        ActivateOnlyLastPopup();

        if (currentPopups.Count >= 1 && PseudoSingleton<GlobalGameManager>.instance.mobile && PseudoSingleton<MobileControllersManager>.instance != null) {
            PseudoSingleton<MobileControllersManager>.instance.HideMobileControllers();
        }

        if (newPopupDelegate != null) { newPopupDelegate(); }
    }

    /// <summary>
    /// Hides every lower popup whose deactivateWhenInactive is set and leaves the others visible
    /// underneath; the list must not be empty, since the last index is read directly.
    /// </summary>
    public void ActivateOnlyLastPopup() {
        foreach (PopupObject p in currentPopups) {
            if (p != currentPopups[currentPopups.Count - 1]) {
                if (p.deactivateWhenInactive)
                    p.gameObject.SetActive(false);
            }
        }
        currentPopups[currentPopups.Count - 1].gameObject.SetActive(true);
    }

    /// <summary>
    /// Polls once per frame; back closes the top popup with the negative sound unless that popup is
    /// impossibleToReturn.
    /// </summary>
    IEnumerator WaitForInput() {
        while (true) {
            yield return null;

            if (QuitPopupInput()) {
                if (currentPopups.Count > 0) {
                    if (!currentPopups[currentPopups.Count - 1].impossibleToReturn) {
                        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
                        ClosePopup();
                    }
                } else if (onReturnPressed != null) {
                    onReturnPressed();
                }
            }
        }
    }

    public bool blockClicks;

    /// <summary>
    /// On console input only the console negative button counts; otherwise Escape or the negative
    /// button on input profile 0 or 1 does.
    /// </summary>
    public bool QuitPopupInput() {
        if (ConsoleInputController.consoleVersionInput) {
            return PseudoSingleton<ConsoleInputController>.instance.NegativeInterfaceButtonDown();
        } else if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).NegativeInterfaceButtonDown() || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).NegativeInterfaceButtonDown()) {
            return true;
        }

        return false;
    }

    public void ClosePopup() {
        // Closing with an empty stack does nothing, including not raising popupClosedDelegate.
        if (currentPopups.Count == 0) { return; }

        PseudoSingleton<GlobalGameManager>.instance.ForceGarbageCollect(15f);

        // The top popup is destroyed, then removed, and the new top reactivated if one remains.
        PopupObject p = currentPopups[currentPopups.Count - 1];
        p.CloseAnimation();
        currentPopups.Remove(p);
        if (currentPopups.Count != 0) {
            ActivateOnlyLastPopup();
        }

        // DontRequireReceiver means a lastButton without an OnSelect handler raises no error.
        if (!PseudoSingleton<GlobalGameManager>.instance.mobile && p.lastButton != null) {
            p.lastButton.SendMessage("OnSelect", SendMessageOptions.DontRequireReceiver);
        }

        // In intro cutscene mode, once only one popup remains, the popup layer drops back behind
        // its sibling UI.
        if (currentPopups.Count == 1 && PseudoSingleton<DialogueSystem>.instance != null && PseudoSingleton<DialogueSystem>.instance.introCutsceneMode) {
            transform.SetAsFirstSibling();
        }

        // Emptying the stack undoes what AddPopup set up; mobile controls return only if player
        // 0's character is not in companionTime.
        if (currentPopups.Count == 0) {
            popupLetterbox.gameObject.SetActive(false);
            popupOverlay.gameObject.SetActive(false);

            IngameInputPopupManager.instance.gameObject.SetActive(true);

            if (PseudoSingleton<MobileControllersManager>.instance != null && PseudoSingleton<PlayersManager>.instance != null && !PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.companionTime){ 
                PseudoSingleton<MobileControllersManager>.instance.ShowMobileControllers();
            }
        }

        if (popupClosedDelegate != null) { popupClosedDelegate(); }
    }

    /// <summary>
    /// red selects the alternate prefab; caller becomes the positive button's target, so the
    /// positive message is sent back to it.
    /// </summary>
    public void ConfirmationPopup(GameObject caller, string positiveMessage, string question, bool red = false, bool loadScenePopup = true, Transform previousCallerParent = null, bool closeConfirmationPopup = true, string parameters = "") {
        // if the flag is set to true, use the sprite as an alert or negative sign
        if (red) {
            AddPopup(redConfirmationPopupPrefab, caller);
        } else {
            AddPopup(confirmationPopupPrefab, caller);
        }

        // this is for the main menu cases, where the confirmation popup is not to go to a new scene
        // like the quit and surrender cases
        currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().loadScenePopup = loadScenePopup;
        // The caller is reparented under the popup, with its earlier parent stored on the popup
        // for its own use.
        if (loadScenePopup) {
            currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().previousLoadSceneObjectParent = previousCallerParent;
            currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().loadSceneObject = caller.transform;
            caller.transform.parent = currentPopups[currentPopups.Count - 1].transform;
        }

        // in certain cases we want to have the confirmation popup NOT close when the positive button is pressed
        if (!closeConfirmationPopup) {
            Destroy(currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().positiveButton.GetComponent<ClosePopupButton>());
        }

        // An empty string leaves the prefab's own parameters unchanged.
        if (!string.IsNullOrEmpty(parameters)) {
            currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().positiveButton.parameters = parameters;
        }

        // populate the rest of the popup with the correspondent text, and define what will happen when the positive button is pressed
        currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().positiveButton.message = positiveMessage;
        currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().positiveButton.target = caller;

        currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().questionLabel.originalText = "";
        currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().questionLabel.text = question;
        currentPopups[currentPopups.Count - 1].GetComponent<ConfirmationPopup>().questionLabel.ApplyText(true, true, "", true);
    }
    /// <summary>
    /// Same label setup as ConfirmationPopup, with no positive button; automaticallySkipLines goes
    /// to ApplyText.
    /// </summary>
    public void MessagePopup(GameObject caller, string text, bool automaticallySkipLines = true) {
        AddPopup(messagePopupPrefab, caller);

        currentPopups[currentPopups.Count - 1].GetComponent<MessagePopup>().questionLabel.originalText = "";
        currentPopups[currentPopups.Count - 1].GetComponent<MessagePopup>().questionLabel.text = text;
        currentPopups[currentPopups.Count - 1].GetComponent<MessagePopup>().questionLabel.ApplyText(true, true, "", automaticallySkipLines);
    }
    /// <summary>
    /// Finishes as soon as the stack size differs from its size right after the push: with 2 popups
    /// after adding, it ends when one closes (1) or another opens (3). It checks every 0.1 seconds
    /// of unscaled time.
    /// </summary>
    public IEnumerator MessagePopupCoroutine(GameObject caller, string text, bool automaticallySkipLines = true) {
        AddPopup(messagePopupPrefab, caller);

        int currentPopupCount = currentPopups.Count;

        currentPopups[currentPopups.Count - 1].GetComponent<MessagePopup>().questionLabel.originalText = "";
        currentPopups[currentPopups.Count - 1].GetComponent<MessagePopup>().questionLabel.text = text;
        currentPopups[currentPopups.Count - 1].GetComponent<MessagePopup>().questionLabel.ApplyText(true, true, "", automaticallySkipLines);

        while (currentPopups.Count == currentPopupCount) {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }

    public void ChoicePopup(GameObject caller, List<string> choices, List<string> messages, List<string> parameters = null, bool canOfferMeteors = false, bool goodbye = false) {
        AddPopup(choicePopupPrefab, caller);
        // AddPopup skips the overlay for this prefab by its name, and Initiate receives all the
        // choice data.
        currentPopups[currentPopups.Count - 1].GetComponent<ChoicePopup>().Initiate(caller, choices, messages, parameters, canOfferMeteors, goodbye);
    }

    /// <summary>
    /// Destroys every popup at once without CloseAnimation, focus restore or popupClosedDelegate,
    /// then restores the same empty-stack state as ClosePopup.
    /// </summary>
    public void ResetPopupList() {
        for (int i = 0; i < currentPopups.Count; i++) {
            Destroy(currentPopups[i].gameObject);
        }

        currentPopups = new List<PopupObject>();

        if (currentPopups.Count == 0) {
            popupLetterbox.gameObject.SetActive(false);
            popupOverlay.gameObject.SetActive(false);

            IngameInputPopupManager.instance.gameObject.SetActive(true);

            if (PseudoSingleton<MobileControllersManager>.instance != null && PseudoSingleton<PlayersManager>.instance != null && !PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.companionTime){ 
                PseudoSingleton<MobileControllersManager>.instance.ShowMobileControllers();
            }
        }
    }
}
