/*
 * Runs a per-player control rebinding prompt that steps through every action in a fixed order,
 * from main weapon to right. On enable it registers itself as the static instance, takes its label
 * from its first child and starts ControlConfigurationCoroutine. For each action, listenToInput
 * shows the prompt and opens the window, then waits while OnGUI polls input through ChangeKey or
 * ChangeKeyToAxis into the shared recievedKey and recievedAxis fields. AssignExclusiveKey then
 * stores the key in the player's input profile, swapping it out of any slot that already held it,
 * and that player's labels are refreshed. After the four directions it may save, shrinks the
 * window and deactivates its grandparent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XInputDotNetPure;

// Referências:
// https://forum.unity3d.com/threads/any-key-press-including-mouse-and-joystick.306923/
// https://answers.unity.com/questions/1388506/how-do-i-check-for-any-button-on-any-sort-of-contr.html
public class ChangeControllerWindow : MonoBehaviour {

    /// <summary>
    /// One-based player number, used as currentPlayer - 1 for both the profile index and the child
    /// index. It must be set before the object is enabled, because OnEnable starts the sequence at
    /// once.
    /// </summary>
    public int currentPlayer;

    /// <summary>
    /// Gate for OnGUI polling. ChangeKey and ChangeKeyToAxis clear it, so input is ignored between
    /// prompts until listenToInput sets it again.
    /// </summary>
    bool waitingForInput;

    /// <summary>
    /// Set in OnEnable and cleared in OnDestroy.
    /// </summary>
    public static ChangeControllerWindow instance;

    Text myLabel;

    /// <summary>
    /// Input Manager axis names that OnGUI polls, used only by the directional prompts.
    /// </summary>
    public string[] axisNames;

    /// <summary>
    /// Prompt prefix (player number plus instruction), built once per run; each action name is
    /// appended to it in listenToInput.
    /// </summary>
    string myText;

    /// <summary>
    /// Results written by OnGUI through ChangeKey and ChangeKeyToAxis, then read by the coroutine
    /// after each listenToInput finishes.
    /// </summary>
    KeyCode recievedKey;
    string recievedAxis;

    /// <summary>
    /// Scratch fields reused on every OnGUI call.
    /// </summary>
    Event e;
    int i;
    int i2;

    private void OnDestroy() {
        instance = null;
    }


    private void OnEnable () {

        instance = this;

        // The first child must carry the Text component that shows the prompt.
        myLabel = transform.GetChild(0).GetComponent<Text>();

        // Started by name, so the whole sequence runs again from the first action each time the
        // window is enabled.
        StartCoroutine ("ControlConfigurationCoroutine");

    }

    IEnumerator ControlConfigurationCoroutine () {


        myText = TranslationSystem.FindTerm("Terms", "Player", false) + " " + currentPlayer.ToString() + ", \n" + TranslationSystem.FindTerm("Terms", "PressButtonFor", true);
        


        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "MainWeapon", false), false));
        // Example: for currentPlayer 2, both profile 1 and child 1 of the
        // PlayerInputWindowsManager are used. The refresh on the next line runs after the swap, so
        // this player's labels show the new key.
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).weapon0Input,  recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();


        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "SideWeapon", false), false));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).weapon1Input, recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Heal", false), false));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).heal, recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Dash", false), false));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).dash, recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
    
        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Pause", false), false));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).pause, recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Reload", false), false));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).reload, recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Map", false), false));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).map, recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        
        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Run", false), false));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).run, recievedKey);
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();


        // Directional actions pass true, so an axis movement can answer them as well as a key.
        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Up", false), true));
        // When an axis answered, recievedKey is None, and this call just clears the key binding.
        // Example: pushing axis "A" negative leaves up as None and upAxis as "A--".
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).up, recievedKey);
        // recievedAxis is "" when a key answered, so a key press replaces any earlier axis binding
        // for this direction.
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).upAxis = recievedAxis;
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Down", false), true));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).down, recievedKey);
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).downAxis = recievedAxis;
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Left", false), true));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).left, recievedKey);
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).leftAxis = recievedAxis;
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        yield return StartCoroutine(listenToInput(TranslationSystem.FindTerm("Terms", "Right", false), true));
        AssignExclusiveKey(ref PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).right, recievedKey);
        PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (currentPlayer - 1).rightAxis = recievedAxis;
        transform.parent.GetComponentInParent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).GetComponent<PlayerInputWindow>().UpdateInputLabels ();

        Debug.Log("opa foi aqui");


        // Bindings are saved here only in the main story game type and when the game was opened
        // through Steam.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory && GlobalSteamManager.OpenedViaSteam)
        {
            GlobalGameData.instance.SaveData();
        }

        // Fecha a janela de configuração e abre a de seleção de jogador
        transform.DOKill();
        transform.localScale = Vector3.one;
        // SetUpdate(true) runs the tween on unscaled time, and the independent 0.3 second wait
        // matches its length.
        transform.DOScale(Vector3.zero, 0.3f).SetUpdate(true).SetEase(Ease.InBack);
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.3f));
        // Moves UI selection back to this player's entry before the window closes.
        TEventSystem.instance.SelectObject(transform.parent.GetComponent<PlayerInputWindowsManager>().transform.GetChild(currentPlayer - 1).gameObject);

        // Deactivating the grandparent also deactivates this object, which ends the sequence.
        transform.parent.parent.gameObject.SetActive (false);


    }

    /// <summary>
    /// Binds wantedKey to the slot behind keyReference and keeps each key unique across all player
    /// profiles. Any slot, in any profile, that already holds wantedKey receives keyReference's old
    /// value, so the two keys swap. Example: player 1 weapon0 is J, K is pressed, and player 2 heal
    /// holds K; player 2 heal becomes J and player 1 weapon0 becomes K.
    /// </summary>
    public void AssignExclusiveKey (ref KeyCode keyReference, KeyCode wantedKey) {

        // None skips the conflict scan. Otherwise every unbound slot would match and be
        // overwritten.
        if (wantedKey == KeyCode.None) {

            keyReference = KeyCode.None;
            return;
        }

        for (int i = 0; i < PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList.Count; i++) {

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).weapon0Input == wantedKey) {
                // keyReference still holds the old key here. The final assignment comes after the
                // loop, so this order is what makes the swap work.
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).weapon0Input = keyReference;

                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).weapon1Input == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).weapon1Input = keyReference;

                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).heal == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).heal = keyReference;

                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).reload == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).reload = keyReference;

                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).run == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).run = keyReference;

                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).map == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).map = keyReference;
                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }


            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).dash == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).dash = keyReference;
                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).pause == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).pause = keyReference;
                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).up == wantedKey) {
                // A direction that loses its key in a swap also has its axis binding cleared.
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).up = keyReference;
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).upAxis = "";
                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).down == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).down = keyReference;
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).downAxis = "";
                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).right == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).right = keyReference;
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).rightAxis = "";
                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).left == wantedKey) {
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).left = keyReference;
                PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (i).leftAxis = "";
                PseudoSingleton<PlayerInputWindowsManager>.instance.transform.GetChild(i).GetComponent<PlayerInputWindow>().UpdateInputLabels ();
            }
        }

        // This runs last, after every conflicting slot has taken the old value.
        keyReference = wantedKey;
    }

    /// <summary>
    /// Shows the prompt for one action, then waits until a key, or an axis when useAxis is true, is
    /// captured. It leaves at most one of recievedKey and recievedAxis set.
    /// </summary>
    IEnumerator listenToInput (string actionName, bool useAxis) {


        myLabel.text = myText + actionName;

        transform.DOKill();
        transform.localScale = new Vector3(1, 0, 1);
        // The window grows over 0.75 seconds, but input is accepted after 0.3 seconds, while the
        // tween may still be finishing.
        transform.DOScale(Vector3.one, 0.75f).SetUpdate(true).SetEase(Ease.OutBack);
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.3f));


        // Zero is KeyCode.None, which the wait loop treats as "nothing yet".
        recievedKey = (KeyCode)0;

        recievedAxis = "";

        waitingForInput = true;

        // Keeps waiting until a key arrives, or until an axis arrives for a directional prompt.
        // For other prompts an axis is ignored. Because ChangeKeyToAxis cleared waitingForInput,
        // the next line turns polling back on, and a key event whose keyCode is None also keeps
        // the loop waiting.
        while (recievedKey == KeyCode.None && !(useAxis && recievedAxis != "")) {
            waitingForInput = true;

            yield return null;
        }

        // If a key and an axis arrive in the same frame, the key wins and the axis is dropped.
        if (recievedKey != KeyCode.None) {
            recievedAxis = "";
        } else if(recievedAxis != "") {
            recievedKey = KeyCode.None;
        }

        Debug.Log("se pa aqui");

        Helpers.keyName(recievedKey);



        yield return null;
    }

    /// <summary>
    /// Records a key or joystick button and pauses polling.
    /// </summary>
    void ChangeKey (KeyCode teclaLida) {

        recievedKey = teclaLida;

        waitingForInput = false;
    }

    /// <summary>
    /// Records an axis as its name plus a direction suffix. Example: -0.8 on axis "A" gives "A--",
    /// and 0.7 gives "A++".
    /// </summary>
    void ChangeKeyToAxis (string AxisName, float value) {

        if (value < 0) {
            recievedAxis = AxisName + "--";
        } else {

            recievedAxis = AxisName + "++";
        }

        waitingForInput = false;

    }

    /// <summary>
    /// Polls input only while a prompt is waiting, and it may run several times per frame.
    /// Joysticks 1–4 with buttons 0–19 are checked by name, then keyboard events, then the axes. A
    /// later match overwrites an earlier one.
    /// </summary>
    void OnGUI()
    {
        if (!waitingForInput)
            return;

        for (i2 = 1; i2 < 5; i2++)
        {

            for (i = 0; i < 20; i++)
            {

                if (Input.GetKey("joystick " + i2.ToString() + " button " + i))
                {

                    // This local variable shadows the field. The field is written through
                    // ChangeKey. Example: joystick 2, button 3 parses "Joystick2Button3".
                    KeyCode recievedKey = (KeyCode)Enum.Parse(typeof(KeyCode), "Joystick" + i2.ToString() + "Button" + i);
                    ChangeKey(recievedKey);
                }
            }
        }

        e = Event.current;
        if (e.isKey)
        {
            ChangeKey(e.keyCode);
        }

        for (i = 0; i < axisNames.Length; i++) {
            // The 0.5 threshold ignores small stick movement, so only a clear push past halfway
            // counts.
            if (Mathf.Abs(Input.GetAxis(axisNames[i])) > 0.5f) {

                ChangeKeyToAxis(axisNames[i], Input.GetAxis(axisNames[i]));
            }
        }
    }
}
