/*
 * Quit button opening a quit confirmation on click, or on back input with no popup open, and
 * quitting once confirmed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using XInputDotNetPure;

public class QuitGameButton : MonoBehaviour {
    public static bool exitGame;

    public void OnEnable() {
        PseudoSingleton<PopupManager>.instance.onReturnPressed += OnClick;
    }

    public void OnDisable() {
        PseudoSingleton<PopupManager>.instance.onReturnPressed -= OnClick;
    }

    public void OnClick() {
        // "Positive" is the message sent back to this object; loadScenePopup false keeps the
        // button from being reparented under the popup.
        PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "Positive", TranslationSystem.FindTerm("Terms", "QuitConfirm", false), false, false, null, true, "");
    }

    public void Positive() {
        StartCoroutine("WaitQuit");
    }
    IEnumerator WaitQuit() {
        exitGame = true;
        UnityEngine.Scripting.GarbageCollector.GCMode = UnityEngine.Scripting.GarbageCollector.Mode.Enabled;
        System.GC.Collect();
        // Waits one frame after the forced collection before quitting.
        yield return 0;
        Application.Quit();
    }
}
