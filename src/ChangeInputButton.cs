/*
 * Rebinds one named action of one player to a new key from a UI button. Clicking sets up
 * DetectDeviceWindow with a translated prompt, a filter on the player's current input type and
 * this object as receiver, then opens the detect-input popup. InputDetected takes the pressed key,
 * swaps any action already using it onto this action's old key, and binds the key to this action
 * within the binding set of the player's current input type. Labels are refreshed through
 * ShowInputName, which is hooked to the owning device button's updateButtonNames delegate and the
 * input manager's controllersChanged event while the component is enabled. GetCurrentKey maps the
 * action name to its binding field and serves both the label refresh and the rebind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class ChangeInputButton : MonoBehaviour
{
    public UnityEngine.UI.Image buttonIcon;
    public FText buttonName;
    public GameObject detectInputPopup;

    public int playerNum;
    /// <summary>
    /// Action name, matched case-insensitively in GetCurrentKey and InputDetected; OnClick
    /// upper-cases its first letter permanently, so "guard" stays "Guard" after the first click,
    /// and an empty name throws there when its first character is read.
    /// </summary>
    public string inputName;
    /// <summary>
    /// Key bound to this action before a rebind; InputDetected hands it to any other action that
    /// held the pressed key.
    /// </summary>
    private KeyCode currentKey;
    /// <summary>
    /// Owning device button; its updateButtonNames delegate fans label refreshes out to every
    /// subscribed button, including this one while it is enabled.
    /// </summary>
    public ChangeInputDeviceButton myDeviceButton;

    public void OnClick()
    {
        // Capitalise the first letter so the name can serve as a translation term key, for example
        // "sword" becomes "Sword".
        string firstLetter = inputName[0].ToString().ToUpper();
        inputName = inputName.Remove(0, 1);
        inputName = inputName.Insert(0, firstLetter);
        string rememberInput = inputName;
        // Sword and Gun are looked up under the terms MainWeapon and SideWeapon; rememberInput
        // keeps the capitalised name so only the prompt sees the substituted term.
        if (inputName == "Sword")
        {
            inputName = "MainWeapon";
        }
        if (inputName == "Gun")
        {
            inputName = "SideWeapon";
        }

        // The prompt shows the translated Player word, the one-based player number (playerNum 0
        // shows 1), then the translated press-button text and action name.
        DetectDeviceWindow.message = TranslationSystem.FindTerm("Terms", "Player") + " " + (playerNum + 1) + ", " + TranslationSystem.FindTerm("Terms", "PressButtonFor") + " " + TranslationSystem.FindTerm("Terms", inputName);
        inputName = rememberInput;
        DetectDeviceWindow.useInputFilter = true;
        // Restrict detection to the player's current input type, the same binding set that
        // InputDetected writes into.
        DetectDeviceWindow.inputTypeFilter = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].currentInputType;
        DetectDeviceWindow.messageReciever = gameObject;
        PseudoSingleton<PopupManager>.instance.AddPopup(detectInputPopup, gameObject);
        // Selection is cleared while the popup is open; InputDetected selects this object again.
        PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();
    }

    public void OnEnable()
    {
        // Fall back to the FText on the second child when no label is assigned.
        if (buttonName == null)
        {
            buttonName = transform.GetChild(1).GetComponent<FText>();
        }
        ShowInputName();
        // These subscriptions are undone in OnDisable, so a disabled button gets no refreshes and
        // re-enabling does not add a second handler.
        myDeviceButton.updateButtonNames += ShowInputName;
        PseudoSingleton<GlobalInputManager>.instance.controllersChanged += ShowInputName;
    }

    public void OnDisable()
    {
        myDeviceButton.updateButtonNames -= ShowInputName;
        PseudoSingleton<GlobalInputManager>.instance.controllersChanged -= ShowInputName;
    }

    /// <summary>
    /// Detects the pressed input and changes the key assigned.
    /// </summary>
    public void InputDetected(KeyCode targetKey)
    {
        PseudoSingleton<TEventSystem>.instance.SelectObject(gameObject);

        // All reads and writes below target the binding set of the player's current input type,
        // indexed by its enum value.
        InputType inputType = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].currentInputType;

        // Read this action's old key before any write so it can be handed to displaced actions.
        currentKey = GetCurrentKey();

        // Every action already bound to targetKey, possibly more than one, moves onto the old key,
        // making the rebind a swap: with dash on Space and guard on LeftShift, binding dash to
        // LeftShift moves guard to Space. If this action already holds targetKey it is set to its
        // own old key here and overwritten below.
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].interact == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].interact = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].aimLock == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].aimLock = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].guard == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].guard = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon0Input == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon0Input = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].dash == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].dash = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].heal == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].heal = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon1Input == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon1Input = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].pause == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].pause = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].reload == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].reload = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].map == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].map = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].run == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].run = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].up == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].up = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].left == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].left = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].right == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].right = currentKey;
        }

        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].down == targetKey)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].down = currentKey;
        }

        // Show the new key name in grey at once; labels are refreshed again through
        // updateButtonNames at the end.
        buttonName.text = targetKey.ToString();
        buttonName.color = Color.grey;
        buttonName.ApplyText();


        // Give the pressed key to this action; Sword and Gun map to weapon0Input and weapon1Input,
        // and an unrecognised name assigns nothing.
        if (inputName.ToLower() == "interact")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].interact = targetKey;
        }

        if (inputName.ToLower() == "aimlock")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].aimLock = targetKey;
        }

        if (inputName.ToLower() == "guard")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].guard = targetKey;
        }

        if (inputName.ToLower() == "sword")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon0Input = targetKey;
        }

        if (inputName.ToLower() == "dash")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].dash = targetKey;
        }

        if (inputName.ToLower() == "heal")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].heal = targetKey;
        }

        if (inputName.ToLower() == "gun")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon1Input = targetKey;
        }

        if (inputName.ToLower() == "pause")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].pause = targetKey;
        }

        if (inputName.ToLower() == "reload")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].reload = targetKey;
        }

        if (inputName.ToLower() == "map")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].map = targetKey;
        }

        if (inputName.ToLower() == "run")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].run = targetKey;
        }

        if (inputName.ToLower() == "up")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].up = targetKey;
        }

        if (inputName.ToLower() == "left")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].left = targetKey;
        }

        if (inputName.ToLower() == "right")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].right = targetKey;
        }

        if (inputName.ToLower() == "down")
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].down = targetKey;
        }

        // Re-apply the controller id for the player's stored joystick number now that the bindings
        // have changed.
        PseudoSingleton<GlobalInputManager>.instance.SetControllerId(playerNum, PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].joystickNumber);
        // Refresh every button subscribed to the device button, so an action displaced by the swap
        // also shows its new key.
        myDeviceButton.updateButtonNames();
    }

    private void ShowInputName()
    {
        // Keep currentKey in step with the bindings; the label text and icon are written by
        // GetKeyCodeName from the player number and action name.
        currentKey = GetCurrentKey();
        PseudoSingleton<GlobalInputManager>.instance.GetKeyCodeName(playerNum, inputName, buttonName, buttonIcon);
    }

    /// <summary>
    /// Looks up this action's key in the player's current binding set by lower-cased name, so
    /// "AimLock" and "aimlock" both return aimLock; Sword and Gun map to the two weapon inputs.
    /// </summary>
    public KeyCode GetCurrentKey()
    {
        InputType inputType = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].currentInputType;

        if (inputName.ToLower() == "interact")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].interact;
        }

        if (inputName.ToLower() == "aimlock")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].aimLock;
        }

        if (inputName.ToLower() == "guard")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].guard;
        }

        if (inputName.ToLower() == "sword")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon0Input;
        }

        if (inputName.ToLower() == "dash")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].dash;
        }

        if (inputName.ToLower() == "heal")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].heal;
        }

        if (inputName.ToLower() == "gun")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon1Input;
        }

        if (inputName.ToLower() == "pause")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].pause;
        }

        if (inputName.ToLower() == "reload")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].reload;
        }

        if (inputName.ToLower() == "map")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].map;
        }

        if (inputName.ToLower() == "run")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].run;
        }

        if (inputName.ToLower() == "up")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].up;
        }

        if (inputName.ToLower() == "left")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].left;
        }

        if (inputName.ToLower() == "right")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].right;
        }

        if (inputName.ToLower() == "down")
        {
            return PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].down;
        }

        // Unrecognised names return the enum default, KeyCode.None.
        return default(KeyCode);
    }
}
