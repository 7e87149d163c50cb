/*
 * Lets a player choose which device drives their controls and keeps the device-specific UI in
 * step. Clicking opens the detect-input popup without a filter; InputDetected derives the device
 * type and joystick number from the pressed key, stores them in the player's input data, resolves
 * clashes with other players and sets the controller id. UpdateDeviceName then shows the keyboard,
 * PS4 or Xbox panel and the device icon, and the updateButtonNames delegate makes the per-action
 * buttons refresh their labels. UpdateDeviceName also runs on enable and on each
 * controllersChanged event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeInputDeviceButton : MonoBehaviour
{
    public GameObject detectInputPopup;
    public int playerNum;
    public DeviceIcon myDeviceIcon;
    public delegate void VoidDelegate();
    /// <summary>
    /// Multicast callback that per-action buttons subscribe to; invoked after a device change so
    /// their labels follow the new binding set.
    /// </summary>
    public VoidDelegate updateButtonNames;

    public GameObject ps4Specifics;
    public GameObject keyboardSpecifics;
    public GameObject xboxSpecifics;

    public void OnEnable()
    {
        // Subscribe first, then refresh once so the panels match the stored device straight away.
        PseudoSingleton<GlobalInputManager>.instance.controllersChanged += UpdateDeviceName;
        UpdateDeviceName();
        PseudoSingleton<PlayerInputWindowsManager>.instance.AdjustToDevice(playerNum);
    }

    public void OnDisable()
    {
        PseudoSingleton<GlobalInputManager>.instance.controllersChanged -= UpdateDeviceName;
    }

    private void UpdateDeviceName()
    {
        // The first grandchild of the Xbox panel always gets the Xbox d-pad sprite at its native
        // size before a panel is chosen.
        xboxSpecifics.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().sprite = PseudoSingleton<Lists>.instance.deviceIconDatabase.xboxDpad;
        xboxSpecifics.transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().SetNativeSize();

        InputType inputType = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].currentInputType;

        // The matching panel is turned on and the other two off; input types other than Keyboard,
        // Ps4, XboxOne and Xbox360 leave all three as they were.
        if (inputType == InputType.Keyboard)
        {
            if (keyboardSpecifics.gameObject.activeInHierarchy == false)
            {
                keyboardSpecifics.gameObject.SetActive(true);
            }

            xboxSpecifics.gameObject.SetActive(false);
            ps4Specifics.gameObject.SetActive(false);
        }

        if (inputType == InputType.Ps4)
        {
            if (ps4Specifics.gameObject.activeInHierarchy == false)
            {
                ps4Specifics.gameObject.SetActive(true);
            }

            keyboardSpecifics.gameObject.SetActive(false);
            xboxSpecifics.gameObject.SetActive(false);
        }
        else if (inputType == InputType.XboxOne || inputType == InputType.Xbox360)
        {
            if (xboxSpecifics.gameObject.activeInHierarchy == false)
            {
                xboxSpecifics.gameObject.SetActive(true);
            }

            keyboardSpecifics.gameObject.SetActive(false);
            ps4Specifics.gameObject.SetActive(false);
        }

        myDeviceIcon.ApplyIcon(inputType, PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].joystickNumber, PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].usingXInput);
        PseudoSingleton<PlayerInputWindowsManager>.instance.AdjustToDevice(playerNum);
    }

    public void OnClick()
    {
        // No filter, so a key from any device kind is accepted and the key itself decides the
        // device.
        DetectDeviceWindow.useInputFilter = false;
        DetectDeviceWindow.message = TranslationSystem.FindTerm("Terms", "Player") + " " + (playerNum + 1) + " " + TranslationSystem.FindTerm("Terms", "PressKeyInYourController");
        DetectDeviceWindow.messageReciever = gameObject;
        PseudoSingleton<PopupManager>.instance.AddPopup(detectInputPopup, gameObject);
        PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();
    }

    /// <summary>
    /// Detects the device the input came from and assigns it to the player.
    /// </summary>
    public void InputDetected(KeyCode targetKey)
    {
        PseudoSingleton<TEventSystem>.instance.SelectObject(gameObject);

        // The previous type and joystick are kept for SolveDuplicateJoysticks, which receives them
        // after the new values are stored.
        InputType prevInputType = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].currentInputType;
        int prevJoystick = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].joystickNumber;

        InputType inputType = InputType.Keyboard;
        int joystickNum = 0;
        // Keyboard and joystick 0 are the starting values passed by ref for the manager to fill
        // in.
        PseudoSingleton<GlobalInputManager>.instance.DetectWhereInputCameFrom(targetKey, ref inputType, ref joystickNum);

        PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].currentInputType = inputType;
        PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].joystickNumber = joystickNum;

        // Joystick numbers above 4 mark an XInput device: 5 sets usingXInput and records
        // XInputController's last player index, while 4 or lower clear the flag.
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].joystickNumber > 4)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].usingXInput = true;
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].xInputPlayerIndex = PseudoSingleton<XInputController>.instance.lastPlayerIndex;
        }
        else
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].usingXInput = false;
        }

        PseudoSingleton<GlobalInputManager>.instance.SolveDuplicateJoysticks(playerNum, prevInputType, prevJoystick);
        PseudoSingleton<GlobalInputManager>.instance.SetControllerId(playerNum, joystickNum);

        UpdateDeviceName();

        // Null-checked because no per-action button may be subscribed.
        if (updateButtonNames != null)
        {
            updateButtonNames();
        }
    }
}
