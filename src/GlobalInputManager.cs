/*
 * Turns keyboard, XInput, PS4 and Joy-Con input into per-player KeyCode profiles stored in
 * GlobalGameData's current data, and derives button prompts and pad vibration from them. A
 * coroutine started in OnEnable polls Input.GetJoystickNames about every half second, rebuilds the
 * joystick lists when the count of named joysticks changes, and refreshes the isSomeoneUsing flags
 * that gate vibration. XInput pads are tied to joystick slots through xInputJoystickNum, so
 * SimulateXboxTriggers can raise trigger presses as joystick buttons 18 and 19.
 * GenerateDefaultInputData adds four profiles per player, and later lookups index them by the
 * current InputType cast to int.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;
using static UnityEngine.Input;

/* 
    The Global Input Manager serves the purpose of converting all inputs from the player (which can come from keyboard, 
    analog or switch) to acceptable inputs that the game will understand. This simplifies that the whole game uses
    Unity's input system, which outputs a system of keys and buttons, so we need to simulate analog and Switch
    inputs to be recognized as keys and buttons. It also detects which type of device the player is using to play,
    and gives the proper sprite icons, text and functions, along with vibration when using a vibration-capable controller.
*/
[Serializable]
public class GlobalInputManager : PseudoSingleton<GlobalInputManager>
{
    #region Controller Detection
    private int checkingPlayerIndex;
    /// <summary>
    /// Scratch holder for the joystick number of the player SimulateXboxTriggers is currently
    /// looking at; it is overwritten for each XboxOne player in that loop and carries no meaning
    /// between calls.
    /// </summary>
    private int checkingPlayerJoyNum;

    public delegate void VoidDelegate();
    /// <summary>
    /// Raised by SolveDuplicateJoysticks after it moves a player onto another device; the null
    /// check there means no subscriber is required.
    /// </summary>
    public VoidDelegate controllersChanged;

    /// <summary>
    /// Raw names from Input.GetJoystickNames, including empty entries, rebuilt on every
    /// CheckValidJoysticks call. Empty entries are kept so that FillJoystickList can use each
    /// name's position as its one-based joystick number.
    /// </summary>
    public List<string> detectedJoysticks;
    /// <summary>
    /// Maps a zero-based joystick slot to the XInput pad number (1 to 4) that serves it, with 0
    /// meaning no pad assigned. OnEnable creates it with eight zero entries, SyncXInputJoy writes
    /// it and GetXInputTriggers reads it.
    /// </summary>
    public List<int> xInputJoystickNum;

    /// <summary>
    /// Only the joysticks with a non-empty name, each with its one-based position in
    /// detectedJoysticks and the type GetInputType guessed from its name.
    /// </summary>
    public List<JoystickInfo> joysticksInfoList = new List<JoystickInfo>();

    /// <summary>
    /// Lets the first poll of ControllerCheck set the baseline count, so the joysticks already
    /// plugged in at start are not reported as a change.
    /// </summary>
    bool firstTimeCounted = false;
    /// <summary>
    /// Count of non-empty joystick names from the latest poll; ControllerCheck compares it with
    /// oldValidJoysticksCount, which AutomaticAssignControllers brings back in line after a change
    /// is handled.
    /// </summary>
    private int validJoysticksCount;
    private int oldValidJoysticksCount;
    /// <summary>
    /// Running counter used only while FillJoystickList walks detectedJoysticks; it ends equal to
    /// the length of that list.
    /// </summary>
    private int analyzedJoystickId;

    /// <summary>
    /// CheckValidJoysticks reads this on every poll and, while it is active, fills it with one line
    /// per non-empty joystick name.
    /// </summary>
    public Text controllerDebugText;

    /// <summary>
    /// These three flags are cleared and rebuilt by VerifyDevices from the active players' current
    /// input types. isSomeoneUsingXbox covers both Xbox types, and the vibration methods do nothing
    /// while it is false.
    /// </summary>
    public bool isSomeoneUsingKeyboard;
    public bool isSomeoneUsingXbox;
    public bool isSomeoneUsingPs4;
    public Sprite analogJoycon;
    public Sprite analogJoyconButton;
    public Sprite plusJoyconButton;
    public Sprite slJoyconButton;
    public Sprite srJoyconButton;
    public Sprite upJoyconButton;
    public Sprite downJoyconButton;
    public Sprite leftJoyconButton;
    public Sprite rightJoyconButton;
    public Sprite leftMouseButton;
    public Sprite rightMouseButton;
    public Sprite middleMouseButton;

    /// <summary>
    /// Scratch result of GetCorrectXInputControllerFromJoyNum, overwritten on each call.
    /// </summary>
    private PlayerIndex playerIndexNumber;
    /// <summary>
    /// Pending coroutines that will zero the motors for players 0 and 1; StopVibration cancels and
    /// replaces them so only the latest pulse's timer is live.
    /// </summary>
    private Coroutine player1Vibration;
    private Coroutine player2Vibration;

    /// <summary>
    /// Forwards to GlobalGameData's current data on every access rather than caching it, so
    /// replacing that data object changes what every method here reads and writes.
    /// </summary>
    public GlobalInputManagerData inputData
    {
        get
        {
            return PseudoSingleton<GlobalGameData>.instance.currentData.inputData;
        }

        set
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.inputData = value;
        }
    }

    // Get Left Trigger or Right Trigger XBox One analog axis
    public float GetXInputTriggers(int joyNum, string axisName)
    {
        // joyNum is a one-based joystick slot; a null map gives 0, meaning the trigger counts as
        // released.
        if (xInputJoystickNum == null || xInputJoystickNum.Count < joyNum - 2)
        {
            return 0;
        }

        // Converts the slot to the XInput pad number stored for it. For example joyNum 2 with
        // xInputJoystickNum[1] == 3 reads pad Three; a stored 0 or any value other than 2, 3 or 4
        // falls through to PlayerIndex.One.
        joyNum = xInputJoystickNum[joyNum - 1];

        PlayerIndex xinputJoy = PlayerIndex.One;
        if (joyNum == 2)
            xinputJoy = PlayerIndex.Two;
        if (joyNum == 3)
            xinputJoy = PlayerIndex.Three;
        if (joyNum == 4)
            xinputJoy = PlayerIndex.Four;

        var state = XInputDotNetPure.GamePad.GetState(xinputJoy);
        // The analog trigger is reduced to 0 or 1: any non-zero pull counts as pressed. Only the
        // exact name "XboxOneLT" reads the left trigger; every other name reads the right one.
        if (axisName == "XboxOneLT")
        {
            if (state.Triggers.Left != 0)
                return 1;
            else
                return 0;
        }

        if (state.Triggers.Right != 0)
            return 1;
        else
            return 0;
    }
    #endregion Controller Detection

    void Update()
    {
        if(ConsoleInputController.consoleVersionInput)
        {
            return;
        }
        if (isSomeoneUsingXbox)
        {
            if (DetectDeviceWindow.instance != null)
            {
                return;
            }
            if (PseudoSingleton<PCControllerReconnectManager>.instance == null)
            {
                return;
            }
            if (PseudoSingleton<PCControllerReconnectManager>.instance.duringControllerDisconnectedScreen == true)
            {
                return;
            }
        }
    }

    // simulate the Xbox One triggers Axes updates to use it as a button
    public void SimulateXboxTriggers()
    {
        // Only the first numberOfPlayers entries are checked, and only players whose current type
        // is XboxOne; Xbox360 players are not fed through here.
        for (int i = 0; i < inputData.numberOfPlayers; i++)
        {
            if (inputData.playersInputList[i].currentInputType == InputType.XboxOne)
            {
                checkingPlayerJoyNum = inputData.playersInputList[i].joystickNumber;

                // The right trigger becomes button 18 and the left trigger button 19 of the
                // player's own joystick, matching weapon0Input and weapon1Input in
                // SetDefaultXboxOneInput once SetControllerId numbers them. Joystick numbers
                // outside 1 to 4 get no simulated triggers.
                if (checkingPlayerJoyNum == 1)
                {
                    SimulateButtonWithAxis("XboxOneRT", KeyCode.Joystick1Button18, checkingPlayerJoyNum);
                    SimulateButtonWithAxis("XboxOneLT", KeyCode.Joystick1Button19, checkingPlayerJoyNum);
                }
                else if (checkingPlayerJoyNum == 2)
                {
                    SimulateButtonWithAxis("XboxOneRT", KeyCode.Joystick2Button18, checkingPlayerJoyNum);
                    SimulateButtonWithAxis("XboxOneLT", KeyCode.Joystick2Button19, checkingPlayerJoyNum);
                }
                else if (checkingPlayerJoyNum == 3)
                {
                    SimulateButtonWithAxis("XboxOneRT", KeyCode.Joystick3Button18, checkingPlayerJoyNum);
                    SimulateButtonWithAxis("XboxOneLT", KeyCode.Joystick3Button19, checkingPlayerJoyNum);
                }
                else if (checkingPlayerJoyNum == 4)
                {
                    SimulateButtonWithAxis("XboxOneRT", KeyCode.Joystick4Button18, checkingPlayerJoyNum);
                    SimulateButtonWithAxis("XboxOneLT", KeyCode.Joystick4Button19, checkingPlayerJoyNum);
                }
            }
        }
    }

    /// <summary>
    /// Finds the first XInput pad, checking pads 1 to 4 in order, that has a button down now and
    /// binds it to slot defaultJoyNum. If another slot already held that pad, that slot receives
    /// this slot's old value, so the two swap. For example with [0, 2, 0…], pad 2 pressed and
    /// defaultJoyNum 0, the list becomes [2, 0, 0…]. If no pad has a button down, nothing changes.
    /// </summary>
    public void SyncXInputJoy(KeyCode key, int defaultJoyNum)
    {
        // search for all XInputs
        for (int xInpJoy = 1; xInpJoy < 5; xInpJoy++)
        {
            // put the player index to check all controller states on each loop
            PlayerIndex xinputJoy = PlayerIndex.One;
            if (xInpJoy == 2)
                xinputJoy = PlayerIndex.Two;
            if (xInpJoy == 3)
                xinputJoy = PlayerIndex.Three;
            if (xInpJoy == 4)
                xinputJoy = PlayerIndex.Four;

            GamePadState currentState = XInputDotNetPure.GamePad.GetState(xinputJoy);
            if (ButtonPressedInThisState(currentState) == true)
            {
                // Kept before any write so it can be handed to the slot that loses this pad.
                int originalXInputValue = xInputJoystickNum[defaultJoyNum];
                // This returns 0 when no slot holds the number, so the returned slot is only
                // written when it really holds that number.
                int whichArrayUsesThatXInputNum = GetPreviousXInputNumForThisJoy(xInpJoy);
                if (xInputJoystickNum[whichArrayUsesThatXInputNum] == xInpJoy)
                    xInputJoystickNum[whichArrayUsesThatXInputNum] = originalXInputValue;
                // The return means at most one pad is bound per call, even when several pads have
                // buttons down.
                xInputJoystickNum[defaultJoyNum] = xInpJoy;
                return;
            }
        }
    }

    /// <summary>
    /// Linear search for the first slot holding the given XInput number; it returns 0 both when
    /// slot 0 matches and when nothing matches.
    /// </summary>
    public int GetPreviousXInputNumForThisJoy(int xInputJoyNum)
    {
        int currentIndex = 0;
        foreach (int joyNum in xInputJoystickNum)
        {
            if (joyNum == xInputJoyNum)
            {
                return currentIndex;
            }
            currentIndex++;
        }
        return 0;
    }

    /// <summary>
    /// Counts only the digital buttons: face buttons, shoulders, stick clicks, Start, Guide and
    /// Back. Triggers, the D-pad and stick movement do not count, so pulling only a trigger cannot
    /// bind a pad in SyncXInputJoy.
    /// </summary>
    public bool ButtonPressedInThisState(GamePadState state)
    {
        // check buttons input
        if (state.Buttons.A == ButtonState.Pressed)
            return true;
        if (state.Buttons.B == ButtonState.Pressed)
            return true;
        if (state.Buttons.X == ButtonState.Pressed)
            return true;
        if (state.Buttons.Y == ButtonState.Pressed)
            return true;
        if (state.Buttons.LeftShoulder == ButtonState.Pressed)
            return true;
        if (state.Buttons.LeftStick == ButtonState.Pressed)
            return true;
        if (state.Buttons.RightShoulder == ButtonState.Pressed)
            return true;
        if (state.Buttons.RightStick == ButtonState.Pressed)
            return true;
        if (state.Buttons.Start == ButtonState.Pressed)
            return true;
        if (state.Buttons.Guide == ButtonState.Pressed)
            return true;
        if (state.Buttons.Back == ButtonState.Pressed)
            return true;

        return false;
    }

    /// <summary>
    /// Builds press edges for a trigger using ButtonSystem's three lists. Down and Up are removed
    /// at the start of every call, so they last only until the next call. Trace: pressed first call
    /// gives Down and Key; still pressed gives Key only; released gives Up and removes Key; the
    /// following call clears Up.
    /// </summary>
    public void SimulateButtonWithAxis(string axisName, KeyCode button, int joyNum)
    {
        if (ButtonSystem.forceGetKeyDown.Contains(button))
        {
            ButtonSystem.forceGetKeyDown.Remove(button);
        }

        if (ButtonSystem.forceGetKeyUp.Contains(button))
        {
            ButtonSystem.forceGetKeyUp.Remove(button);
        }

        if (GetXInputTriggers(joyNum, axisName) != 0)
        {
            // The forceGetKey check stops a held trigger from adding Down again on every call.
            if (ButtonSystem.forceGetKey.Contains(button) == false)
            {
                ButtonSystem.forceGetKeyDown.Add(button);
                ButtonSystem.forceGetKey.Add(button);
            }
        }
        else
        {
            // Up is added only when the button was held, so a trigger that was never pressed
            // produces no release.
            if (ButtonSystem.forceGetKey.Contains(button) == true)
            {
                ButtonSystem.forceGetKeyUp.Add(button);
                ButtonSystem.forceGetKey.Remove(button);
            }
        }
    }

    void OnEnable()
    {
        // In the console build the slot map and the polling coroutine are never set up, so
        // xInputJoystickNum keeps whatever value it had before.
        if(ConsoleInputController.consoleVersionInput)
        {
            return;
        }  

        // start with 8 empty XInput numbers, one for each joystick slot
        xInputJoystickNum = new List<int>
        {
            0,
            0,
            0,
            0,
            0,
            0,
            0,
            0
        };

        // Recreating the map on every enable above drops earlier pad bindings before polling
        // restarts.
        StartCoroutine("ControllerCheck");
    }

    public void GenerateDefaultInputData()
    {
        // Replaces the whole input data object, so every earlier profile and binding is discarded.
        PseudoSingleton<GlobalGameData>.instance.currentData.inputData = new GlobalInputManagerData();
        PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList.Add(new PlayerInputRecieverContainer());
        PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList.Add(new PlayerInputRecieverContainer());

        // Player 0 defaults to keyboard and player 1 to PS4, while the console build puts both on
        // Joy-Cons.
        PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList[0].currentInputType = InputType.Keyboard;
        if (ConsoleInputController.consoleVersionInput)
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList[0].currentInputType = InputType.Joycons;
        }
        // Each SetDefault method appends a profile and then writes at profileIndex, so the indices
        // 0 to 3 must follow the order of these calls. SetControllerId has to come after them
        // because it picks one of these profiles by the current input type.
        SetDefaultKeyboardInput (0,0);
        SetDefaultPs4Input      (0,1);
        SetDefaultXboxOneInput  (0,2);
        SetDefaultJoyconInput   (0,3);
        // Player 0 starts on joystick 1 and player 1 on joystick 2. Keyboard keys come through
        // SetKeyCodeToIdJoystick unchanged.
        SetControllerId         (0,   1);

        PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList[1].currentInputType = InputType.Ps4;
        if (ConsoleInputController.consoleVersionInput)
        {
            PseudoSingleton<GlobalGameData>.instance.currentData.inputData.playersInputList[1].currentInputType = InputType.Joycons;
        }
        SetDefaultKeyboardInput (1,0);
        SetDefaultPs4Input      (1,1);
        SetDefaultXboxOneInput  (1,2);
        SetDefaultJoyconInput   (1,3);
        SetControllerId         (1,   2);

        // Two players are prepared but only one counts as active, so loops bounded by
        // numberOfPlayers skip player 1.
        PseudoSingleton<GlobalGameData>.instance.currentData.inputData.numberOfPlayers = 1;
    }

    // This finds what device is being used to press the any button from any controller
    public void DetectWhereInputCameFrom(KeyCode targetKey, ref InputType usedDevice, ref int joyNum)
    {
        // if the key is not a joystick key, it came from the keyboard
        InputType targetDevice = InputType.Keyboard;

        // Stays 0 for keyboard keys, so joyNum is 0 for them.
        int joystickNum = 0;

        // find which controller was used if it was the joystick
        // the first number on a Joystick # button is the joystick number
        if (targetKey.ToString().Contains("Joystick"))
        {
            // Reads the single character after "Joystick", for example the 3 in
            // "Joystick3Button5". The key must be a numbered joystick code: an unnumbered name
            // such as "JoystickButton0" puts 'B' there and int.Parse throws.
            joystickNum = int.Parse(targetKey.ToString()[8].ToString());

            // if this number is above 4, we determine it is an XInput controller
            if (joystickNum > 4)
            {
                // Numbers 5 and up are taken to be XInput without any name check, while 1 to 4 are
                // typed from their name at index joystickNum - 1 of the current joystick names.
                targetDevice = InputType.XboxOne;
            }
            // otherwise, we determine the device type from the joystick name
            else
            {
                targetDevice = PseudoSingleton<GlobalInputManager>.instance.GetInputType(Input.GetJoystickNames()[joystickNum - 1]);
            }
        }

        // give any detected XInput device a number
        if (targetDevice == InputType.Xbox360 || targetDevice == InputType.XboxOne)
        {
            // Binds whichever XInput pad currently has a button down to this joystick's slot in
            // xInputJoystickNum, so later trigger reads come from the right pad.
            SyncXInputJoy(targetKey, joystickNum - 1);
        }

        usedDevice = targetDevice;
        joyNum = joystickNum;
    }
    #region ControllerDetection

    IEnumerator ControllerCheck()
    {
        // Two frames pass before the first poll.
        yield return null;

        yield return null;

        while (true)
        {
            // Polls roughly every half second in all, counting this wait and the one at the end of
            // the loop.
            yield return gameTime.IndependentWaitSeconds(0.25);
            CheckValidJoysticks();

            if (firstTimeCounted == false)
            {
                firstTimeCounted = true;
                oldValidJoysticksCount = validJoysticksCount;
            }

            // Only the count of named joysticks is compared, so replacing one pad with another
            // between polls leaves the count equal and nothing here runs.
            if (validJoysticksCount != oldValidJoysticksCount)
            {
                Debug.Log("Joysticks changed!");
                Debug.Log("Valid joystick count = " + validJoysticksCount);
                Debug.Log("Old joystick count = " + oldValidJoysticksCount);

                FillJoystickList();

                // Brings the baseline count up to date so the same change is handled once.
                AutomaticAssignControllers(true);

                if(PCControllerReconnectManager.instance != null)
                {
                    // Device flags are refreshed before the reconnect screen is shown, and the
                    // loop below holds this coroutine until that screen closes.
                    VerifyDevices();
                    PseudoSingleton<PCControllerReconnectManager>.instance.ControllerDisconnected();
                    while (PseudoSingleton<PCControllerReconnectManager>.instance.duringControllerDisconnectedScreen)
                    {
                        yield return gameTime.WaitForSeconds(0.1f);
                    }

                    // Polls again after the screen closes, because joysticks may have been plugged
                    // in or removed while it was shown.
                    CheckValidJoysticks();

                    FillJoystickList();

                    AutomaticAssignControllers(true);
                    Debug.Log("Joysticks updated");
                    Debug.Log("Valid joystick count = " + validJoysticksCount);
                    Debug.Log("Old joystick count = " + oldValidJoysticksCount);
                }
            }

            // Runs on every pass, so the isSomeoneUsing flags follow changes in the players'
            // chosen input types even when no joystick count changed.
            VerifyDevices();

            yield return gameTime.IndependentWaitSeconds(0.25);
        }
    }

    /// <summary>
    /// Unity can report empty names for joystick slots with nothing attached, so only non-empty
    /// names are counted, while every entry is still kept in detectedJoysticks. For example ["",
    /// "Wireless Controller", "Xbox Controller"] gives a count of 2.
    /// </summary>
    public void CheckValidJoysticks()
    {
        if (controllerDebugText.isActiveAndEnabled == true)
        {
            controllerDebugText.text = "";
        }
        validJoysticksCount = 0;
        string[] joysticksDetected = Input.GetJoystickNames();
        detectedJoysticks = new List<string>();
        foreach (string joystick in joysticksDetected)
        {
            detectedJoysticks.Add(joystick);
            if (string.IsNullOrEmpty(joystick) == false)
            {
                validJoysticksCount++;
                if (controllerDebugText.isActiveAndEnabled == true)
                {
                    controllerDebugText.text += joystick + "\n";
                }
            }
        }
    }

    /// <summary>
    /// Only active players, the first numberOfPlayers entries, set a flag; a Joy-Con player sets
    /// none of the three.
    /// </summary>
    public void VerifyDevices()
    {
        isSomeoneUsingKeyboard = false;
        isSomeoneUsingXbox = false;
        isSomeoneUsingPs4 = false;

        for (int i = 0; i < PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers; i++)
        {
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[i].currentInputType == InputType.Keyboard)
            {
                isSomeoneUsingKeyboard = true;
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[i].currentInputType == InputType.XboxOne)
            {
                isSomeoneUsingXbox = true;
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[i].currentInputType == InputType.Xbox360)
            {
                isSomeoneUsingXbox = true;
            }

            if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[i].currentInputType == InputType.Ps4)
            {
                isSomeoneUsingPs4 = true;
            }
        }
    }

    /// <summary>
    /// The only effect is to copy the current count into the baseline, which stops ControllerCheck
    /// from seeing the same change again.
    /// </summary>
    public void AutomaticAssignControllers(bool forceControllerOnP1 = true)
    {
        oldValidJoysticksCount = validJoysticksCount;
    }

    /// <summary>
    /// The counter rises before the empty check, so each joystick keeps its one-based position in
    /// the raw list. For ["", "Wireless Controller", "Xbox Controller"] the result is joystick 2 as
    /// Ps4 and joystick 3 as XboxOne.
    /// </summary>
    public void FillJoystickList()
    {
        joysticksInfoList = new List<JoystickInfo>();

        analyzedJoystickId = 0;
        foreach (string joystick in detectedJoysticks)
        {
            analyzedJoystickId++;
            if (string.IsNullOrEmpty(joystick) == false)
            {
                JoystickInfo newJoy = new JoystickInfo();
                newJoy.currentInputType = GetInputType(joystick);
                newJoy.joyNum = analyzedJoystickId;

                joysticksInfoList.Add(newJoy);
            }
        }
    }

    /// <summary>
    /// A keyboard player always counts as valid; any other player is valid only while its
    /// joystickNumber matches a named joystick from the last FillJoystickList.
    /// </summary>
    public bool HaveAValidJoystick(PlayerInputRecieverContainer currentPlayer)
    {
        if (currentPlayer.currentInputType == InputType.Keyboard)
        {
            return true;
        }
        foreach (JoystickInfo joy in joysticksInfoList)
        {
            if (currentPlayer.joystickNumber == joy.joyNum)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks through every entry in playersInputList, not only the active ones. The current player
    /// counts itself, so a joystick it already holds is treated as taken.
    /// </summary>
    public void GetFirstValidJoystickFor(PlayerInputRecieverContainer currentPlayer)
    {
        bool keyboardIsBeingUsed = false;
        foreach (PlayerInputRecieverContainer input in inputData.playersInputList)
        {
            if (input != currentPlayer)
            {
                if (input.currentInputType == InputType.Keyboard)
                {
                    keyboardIsBeingUsed = true;
                }
            }
        }

        // Takes the first joystick in list order that no non-keyboard player holds. For example,
        // with player 0 on keyboard and the list [2 Ps4], a player on XboxOne joystick 5 moves to
        // Ps4 joystick 2.
        foreach (JoystickInfo joy in joysticksInfoList)
        {
            bool isBeingUsed = false;
            foreach (PlayerInputRecieverContainer input in inputData.playersInputList)
            {
                if (input.currentInputType != InputType.Keyboard)
                {
                    if (input.joystickNumber == joy.joyNum)
                    {
                        isBeingUsed = true;
                    }
                }
            }

            if (isBeingUsed == false)
            {
                currentPlayer.currentInputType = joy.currentInputType;
                currentPlayer.joystickNumber = joy.joyNum;
                break;
            }
        }

        // Keyboard wins over any joystick just assigned: if no other player is on keyboard, this
        // player gets the keyboard with joystick 0. If no joystick is free and the keyboard is
        // taken, the player stays as it was.
        if (keyboardIsBeingUsed == false)
        {
            currentPlayer.currentInputType = InputType.Keyboard;
            currentPlayer.joystickNumber = 0;
        }
    }

    /// <summary>
    /// Works on players 0 and 1 only. The player not named by lastModifiedInput is given the
    /// other's previous device and joystick when both now share a joystick number, which makes a
    /// swap. Two keyboard players with joystickNumber 0 also count as sharing.
    /// </summary>
    public void SolveDuplicateJoysticks(int lastModifiedInput, InputType olderInputType, int olderJoyNum)
    {
        int firstPlayerToChange = 0;
        if (lastModifiedInput == 0)
        {
            firstPlayerToChange = 1;
        }

        if (inputData.playersInputList[0].joystickNumber == inputData.playersInputList[1].joystickNumber)
        {
            inputData.playersInputList[firstPlayerToChange].currentInputType = olderInputType;
            inputData.playersInputList[firstPlayerToChange].joystickNumber = olderJoyNum;

            // set Xinput in case we change to/from Xbox controller
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[firstPlayerToChange].joystickNumber > 4)
            {
                PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[firstPlayerToChange].usingXInput = true;
                PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[firstPlayerToChange].xInputPlayerIndex =
                    PseudoSingleton<XInputController>.instance.IntToPlayerIndex(PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[firstPlayerToChange].joystickNumber - 5);
            }
            else
            {
                PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[firstPlayerToChange].usingXInput = false;
            }

            // Renumbers only the button codes of the profile for the type just assigned.
            SetControllerId(firstPlayerToChange, olderJoyNum);
            if (controllersChanged != null)
            {
                controllersChanged.Invoke();
            }
        }
    }
    #endregion ControllerDetection

    #region DetectJoystickType
    // From the controller string name from a non XInput device, it returns the device type
    public InputType GetInputType(string joyName)
    {
        // The PS4 pad is recognised only by this exact name. Any other non-empty name, with or
        // without "xbox" in it, is typed as XboxOne, and an empty name means Keyboard.
        if (joyName == "Wireless Controller")
        {
            return InputType.Ps4;
        }

        if (joyName.ToLower().Contains("xbox"))
        {
            return InputType.XboxOne;
        }

        if (!string.IsNullOrEmpty(joyName))
        {
            return InputType.XboxOne;
        }
        else
        {
            return InputType.Keyboard;
        }
    }
    #endregion DetectJoystickType

    #region SetDefaultControllerInputs
    /// <summary>
    /// Each SetDefault method appends a new profile and then writes through profileIndex, so
    /// profileIndex must equal the list's count before the call or the values land in another
    /// profile. The keyboard profile aims with the mouse and moves on WASD with no axis names.
    /// </summary>
    public void SetDefaultKeyboardInput(int playerIndex, int profileIndex)
    {
        inputData.playersInputList[playerIndex].inputType.Add(new InputReciever());
        inputData.playersInputList[playerIndex].inputType[profileIndex].myContainer = inputData.playersInputList[playerIndex];
        inputData.playersInputList[playerIndex].inputType[profileIndex].myInputType = InputType.Keyboard;
        inputData.playersInputList[playerIndex].inputType[profileIndex].swordDirection = SwordDirection.Aim;
        inputData.playersInputList[playerIndex].inputType[profileIndex].interact = KeyCode.E;
        inputData.playersInputList[playerIndex].inputType[profileIndex].aimLock = KeyCode.Mouse2;
        inputData.playersInputList[playerIndex].inputType[profileIndex].guard = KeyCode.LeftControl;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon0Input = KeyCode.Mouse0;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon1Input = KeyCode.Mouse1;
        inputData.playersInputList[playerIndex].inputType[profileIndex].dash = KeyCode.Space;
        inputData.playersInputList[playerIndex].inputType[profileIndex].heal = KeyCode.Q;
        inputData.playersInputList[playerIndex].inputType[profileIndex].pause = KeyCode.Escape;
        inputData.playersInputList[playerIndex].inputType[profileIndex].map = KeyCode.Tab;
        inputData.playersInputList[playerIndex].inputType[profileIndex].run = KeyCode.LeftShift;
        inputData.playersInputList[playerIndex].inputType[profileIndex].reload = KeyCode.R;
        inputData.playersInputList[playerIndex].inputType[profileIndex].up = KeyCode.W;
        inputData.playersInputList[playerIndex].inputType[profileIndex].down = KeyCode.S;
        inputData.playersInputList[playerIndex].inputType[profileIndex].left = KeyCode.A;
        inputData.playersInputList[playerIndex].inputType[profileIndex].right = KeyCode.D;
        inputData.playersInputList[playerIndex].inputType[profileIndex].downAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].upAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].leftAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].rightAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].autoAim = true;
        inputData.playersInputList[playerIndex].inputType[profileIndex].lockedMovement = false;
        inputData.playersInputList[playerIndex].inputType[profileIndex].runIsToggle = false;
    }

    /// <summary>
    /// The buttons are unnumbered JoystickButton codes, which SetControllerId turns into codes for
    /// the player's joystick. Movement keys stay on WASD.
    /// </summary>
    public void SetDefaultJoyconInput(int playerIndex, int profileIndex)
    {
        inputData.playersInputList[playerIndex].inputType.Add(new InputReciever());
        inputData.playersInputList[playerIndex].inputType[profileIndex].myContainer = inputData.playersInputList[playerIndex];
        inputData.playersInputList[playerIndex].inputType[profileIndex].myInputType = InputType.Joycons;
        inputData.playersInputList[playerIndex].inputType[profileIndex].swordDirection = SwordDirection.Walk;
        inputData.playersInputList[playerIndex].inputType[profileIndex].aimLock = KeyCode.JoystickButton0;
        inputData.playersInputList[playerIndex].inputType[profileIndex].interact = KeyCode.JoystickButton1;
        inputData.playersInputList[playerIndex].inputType[profileIndex].heal = KeyCode.JoystickButton2;
        inputData.playersInputList[playerIndex].inputType[profileIndex].guard = KeyCode.JoystickButton3;
        inputData.playersInputList[playerIndex].inputType[profileIndex].dash = KeyCode.JoystickButton4;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon0Input = KeyCode.JoystickButton5;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon1Input = KeyCode.JoystickButton6;
        inputData.playersInputList[playerIndex].inputType[profileIndex].pause = KeyCode.JoystickButton7;
        inputData.playersInputList[playerIndex].inputType[profileIndex].run = KeyCode.JoystickButton10;
        inputData.playersInputList[playerIndex].inputType[profileIndex].map = KeyCode.JoystickButton9;
        inputData.playersInputList[playerIndex].inputType[profileIndex].reload = KeyCode.JoystickButton8;
        inputData.playersInputList[playerIndex].inputType[profileIndex].up = KeyCode.W;
        inputData.playersInputList[playerIndex].inputType[profileIndex].down = KeyCode.S;
        inputData.playersInputList[playerIndex].inputType[profileIndex].left = KeyCode.A;
        inputData.playersInputList[playerIndex].inputType[profileIndex].right = KeyCode.D;
        inputData.playersInputList[playerIndex].inputType[profileIndex].downAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].upAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].leftAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].rightAxis = "";
        inputData.playersInputList[playerIndex].inputType[profileIndex].autoAim = true;
        inputData.playersInputList[playerIndex].inputType[profileIndex].lockedMovement = false;
        inputData.playersInputList[playerIndex].inputType[profileIndex].runIsToggle = false;
    }

    /// <summary>
    /// Movement comes from the joystick axes, so the four direction keys are None. The side axis
    /// names are specific to this pad.
    /// </summary>
    public void SetDefaultPs4Input(int playerIndex, int profileIndex)
    {
        inputData.playersInputList[playerIndex].inputType.Add(new InputReciever());
        inputData.playersInputList[playerIndex].inputType[profileIndex].myContainer = inputData.playersInputList[playerIndex];
        inputData.playersInputList[playerIndex].inputType[profileIndex].myInputType = InputType.Ps4;
        inputData.playersInputList[playerIndex].inputType[profileIndex].swordDirection = SwordDirection.Walk;
        inputData.playersInputList[playerIndex].inputType[profileIndex].interact = KeyCode.JoystickButton3;
        inputData.playersInputList[playerIndex].inputType[profileIndex].aimLock = KeyCode.JoystickButton11;
        inputData.playersInputList[playerIndex].inputType[profileIndex].guard = KeyCode.JoystickButton2;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon0Input = KeyCode.JoystickButton7;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon1Input = KeyCode.JoystickButton6;
        inputData.playersInputList[playerIndex].inputType[profileIndex].dash = KeyCode.JoystickButton1;
        inputData.playersInputList[playerIndex].inputType[profileIndex].heal = KeyCode.JoystickButton5;
        inputData.playersInputList[playerIndex].inputType[profileIndex].pause = KeyCode.JoystickButton9;
        inputData.playersInputList[playerIndex].inputType[profileIndex].reload = KeyCode.JoystickButton4;
        inputData.playersInputList[playerIndex].inputType[profileIndex].map = KeyCode.JoystickButton13;
        inputData.playersInputList[playerIndex].inputType[profileIndex].run = KeyCode.JoystickButton0;
        inputData.playersInputList[playerIndex].inputType[profileIndex].up = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].down = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].left = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].right = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].downAxis = "JoystickVertical";
        inputData.playersInputList[playerIndex].inputType[profileIndex].upAxis = "JoystickVertical";
        inputData.playersInputList[playerIndex].inputType[profileIndex].leftAxis = "JoystickHorizontal";
        inputData.playersInputList[playerIndex].inputType[profileIndex].rightAxis = "JoystickHorizontal";
        inputData.playersInputList[playerIndex].inputType[profileIndex].sideAxisHorizontal = "Ps4SideAxisHorizontal";
        inputData.playersInputList[playerIndex].inputType[profileIndex].sideAxisVertical = "Ps4SideAxisVertical";
        inputData.playersInputList[playerIndex].inputType[profileIndex].autoAim = true;
        inputData.playersInputList[playerIndex].inputType[profileIndex].lockedMovement = false;
        inputData.playersInputList[playerIndex].inputType[profileIndex].runIsToggle = false;
    }

    /// <summary>
    /// Weapons use buttons 18 and 19, which SimulateXboxTriggers raises from the right and left
    /// triggers; other buttons and axes follow the same pattern as the PS4 profile.
    /// </summary>
    public void SetDefaultXboxOneInput(int playerIndex, int profileIndex)
    {
        inputData.playersInputList[playerIndex].inputType.Add(new InputReciever());
        inputData.playersInputList[playerIndex].inputType[profileIndex].myContainer = inputData.playersInputList[playerIndex];
        inputData.playersInputList[playerIndex].inputType[profileIndex].myInputType = InputType.XboxOne;
        inputData.playersInputList[playerIndex].inputType[profileIndex].swordDirection = SwordDirection.Walk;
        inputData.playersInputList[playerIndex].inputType[profileIndex].interact = KeyCode.JoystickButton3;
        inputData.playersInputList[playerIndex].inputType[profileIndex].aimLock = KeyCode.JoystickButton9;
        inputData.playersInputList[playerIndex].inputType[profileIndex].guard = KeyCode.JoystickButton1;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon0Input = KeyCode.JoystickButton18;
        inputData.playersInputList[playerIndex].inputType[profileIndex].weapon1Input = KeyCode.JoystickButton19;
        inputData.playersInputList[playerIndex].inputType[profileIndex].dash = KeyCode.JoystickButton0;
        inputData.playersInputList[playerIndex].inputType[profileIndex].heal = KeyCode.JoystickButton5;
        inputData.playersInputList[playerIndex].inputType[profileIndex].pause = KeyCode.JoystickButton7;
        inputData.playersInputList[playerIndex].inputType[profileIndex].reload = KeyCode.JoystickButton4;
        inputData.playersInputList[playerIndex].inputType[profileIndex].map = KeyCode.JoystickButton6;
        inputData.playersInputList[playerIndex].inputType[profileIndex].run = KeyCode.JoystickButton2;
        inputData.playersInputList[playerIndex].inputType[profileIndex].up = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].down = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].left = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].right = KeyCode.None;
        inputData.playersInputList[playerIndex].inputType[profileIndex].downAxis = "JoystickVertical";
        inputData.playersInputList[playerIndex].inputType[profileIndex].upAxis = "JoystickVertical";
        inputData.playersInputList[playerIndex].inputType[profileIndex].leftAxis = "JoystickHorizontal";
        inputData.playersInputList[playerIndex].inputType[profileIndex].rightAxis = "JoystickHorizontal";
        inputData.playersInputList[playerIndex].inputType[profileIndex].sideAxisHorizontal = "XboxOneSideAxisHorizontal";
        inputData.playersInputList[playerIndex].inputType[profileIndex].sideAxisVertical = "XboxOneSideAxisVertical";
        inputData.playersInputList[playerIndex].inputType[profileIndex].autoAim = true;
        inputData.playersInputList[playerIndex].inputType[profileIndex].lockedMovement = false;
        inputData.playersInputList[playerIndex].inputType[profileIndex].runIsToggle = false;
    }

    /// <summary>
    /// Only the profile matching the player's current input type is renumbered; the other three
    /// keep their old joystick numbers. The four direction keys are not touched.
    /// </summary>
    public void SetControllerId(int playerIndex, int joystickNumber)
    {
        inputData.playersInputList[playerIndex].playerNum = playerIndex;

        InputType currentInputType = inputData.playersInputList[playerIndex].currentInputType;
        // Selects the profile by the numeric value of the input type, relying on the profile order
        // set up by GenerateDefaultInputData.
        InputReciever inputProfile = inputData.playersInputList[playerIndex].inputType[((int)currentInputType)];

        inputData.playersInputList[playerIndex].joystickNumber = joystickNumber;

        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.interact);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.weapon0Input);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.weapon1Input);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.dash);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.heal);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.pause);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.map);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.reload);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.guard);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.aimLock);
        SetKeyCodeToIdJoystick(joystickNumber, ref inputProfile.run);
    }

    /// <summary>
    /// Rewrites a KeyCode by name to point at the given joystick. Names shorter than 9 characters,
    /// such as "E" or "Mouse0", are returned unchanged. For example "Joystick2Button3" loses the 2
    /// to become "JoystickButton3", then gains the new number: joystick 1 gives "Joystick1Button3".
    /// </summary>
    public void SetKeyCodeToIdJoystick(int joystickNumber, ref KeyCode targetKey)
    {
        string targetKeyName = targetKey.ToString();
        if (targetKeyName.Length < 9)
        {
            return;
        }
        int result = 0;
        // Index 8 is where a joystick number sits in names like "Joystick2Button3"; removing it
        // makes renumbering start from the unnumbered form every time.
        if (int.TryParse(targetKeyName[8].ToString(), out result))
        {
            targetKeyName = targetKeyName.Remove(8, 1);
        }

        // Non-joystick names such as "LeftControl" do not contain "JoystickB", so they parse back
        // to the same KeyCode.
        if (targetKeyName.Contains("JoystickB") == true)
        {
            targetKeyName = targetKeyName.Insert(8, joystickNumber.ToString());
        }

        targetKey = (KeyCode)Enum.Parse(typeof(KeyCode), targetKeyName);
    }
    #endregion SetDefaultControllerInputs

    #region InputManager
    // when you feed this function with a FText and a Button Image, it gives the proper
    // sprite or text for any action the player wishes to do
    public void GetKeyCodeName(int playerNum, string inputName, FText buttonName, Image buttonIcon)
    {
        // Both start empty so an action the other overload does not handle shows as empty text.
        string buttonString = "";
        Sprite buttonSprite = null;

        // Called through the singleton instance rather than directly on this object.
        PseudoSingleton<GlobalInputManager>.instance.GetKeyCodeName(playerNum, inputName, ref buttonString, ref buttonSprite);

        // if this action requires a sprite, it will establish this sprite and hide text
        if (buttonSprite != null)
        {
            if (buttonIcon != null)
            {
                buttonName.gameObject.SetActive(false);

                buttonIcon.gameObject.SetActive(true);
                buttonIcon.sprite = buttonSprite;
                // Sizes the image to the sprite, because device icons may differ in size. With a
                // sprite but no Image passed, nothing on screen changes, including the text label.
                buttonIcon.SetNativeSize();
            }
        }
        // otherwise, if it requires text, it will establish the text and hide the sprite if required
        // to avoid an image being shown when it needs text instead
        else
        {
            if (buttonIcon != null)
            {
                buttonIcon.gameObject.SetActive(false);
            }

            buttonName.text = buttonString.ToUpper();

            buttonName.gameObject.SetActive(true);

            // ApplyText runs only when the label is active in the scene, which fails when a parent
            // object is hidden even though the label itself was just enabled.
            if (buttonName.gameObject.activeInHierarchy == true)
            {
                buttonName.ApplyText(true, true, "", true);
            }
        }
    }

    // this function decides which string or sprite is assigned to some action,
    // depending on the device the player is using. On console versions the
    // icons come from the console input controller instead
    public void GetKeyCodeName(int playerNum, string inputName, ref string buttonName, ref Sprite buttonIcon)
    {
        // With prompts hidden, a single space and no icon are returned for every action, before
        // the player's profile is read.
        if (HideHUDCheat.buttonPromptsHidden)
        {
            buttonIcon = null;
            buttonName = " ";
            return;
        }
        // Action names are compared in lower case, so the caller's capitalisation does not matter.
        InputType inputType = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].currentInputType;

        // The interface actions below have fixed prompts per device and do not read the player's
        // bindings. PS4 uses different icon database indices from the other pads, and a Joy-Con
        // player on PC gets nothing written, so the caller's starting values stay.
        if (inputName.ToLower() == "positive")
        {
            if (ConsoleInputController.consoleVersionInput)
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetPositiveButtonIcon();
                return;
            }
            if (inputType == InputType.Keyboard)
            {
                buttonIcon = leftMouseButton;
                return;
            }
            if (inputType == InputType.Ps4)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 1);
                return;
            }
            if (inputType != InputType.Joycons)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 0);
                return;
            }
            return;
        }
        if (inputName.ToLower() == "negative")
        {
            if (ConsoleInputController.consoleVersionInput)
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetNegativeButtonIcon();
                return;
            }
            if (inputType == InputType.Keyboard)
            {
                buttonName = "Esc";
                return;
            }
            if (inputType == InputType.Ps4)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 2);
                return;
            }
            if (inputType != InputType.Joycons)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 1);
                return;
            }
            return;
        }
        if (inputName.ToLower() == "skipcutscene")
        {
            if (ConsoleInputController.consoleVersionInput)
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetSkipCutsceneButtonIcon();
                return;
            }
            if (inputType == InputType.Keyboard)
            {
                buttonName = "Esc";
                return;
            }
            if (inputType == InputType.Ps4)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 3);
                return;
            }
            if (inputType != InputType.Joycons)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 3);
                return;
            }
            return;
        }

        if (inputName.ToLower() == "secondary")
        {
            if (ConsoleInputController.consoleVersionInput)
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetSecondaryButtonIcon();
                return;
            }
            if (inputType == InputType.Keyboard)
            {
                buttonName = "Q";
                return;
            }

            if (inputType == InputType.Ps4)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 6);
                return;
            }
            if (inputType != InputType.Joycons)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 4);
                return;
            }
            return;
        }

        if (inputName.ToLower() == "tertiary")
        {
            if (ConsoleInputController.consoleVersionInput)
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetTertiaryButtonIcon();
                return;
            }
            if (inputType == InputType.Keyboard)
            {
                buttonName = "E";
                return;
            }
            if (inputType == InputType.Ps4)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 7);
                return;
            }
            if (inputType != InputType.Joycons)
            {
                buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, 5);
                return;
            }
            return;
        }
        if (inputName.ToLower() == "aim")
        {
            if (ConsoleInputController.consoleVersionInput)
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetRightAnalogButtonIcon();
                return;
            }

            // The aim prompt is always text outside the console build, so any icon the caller
            // passed in is cleared first.
            buttonIcon = null;
            if (inputType == InputType.Keyboard)
            {
                buttonName = "Mouse";
                return;
            }
            else
            {
                buttonName = TranslationSystem.FindTerm("Terms", "RightAnalogStick", false);
                return;
            }
        }

        // In the console build, bindable actions show the console controller's icon for the
        // matching character action and never read the player's profile. An unknown name returns
        // with the caller's values unchanged.
        if (ConsoleInputController.consoleVersionInput)
        {
            if (inputName.ToLower() == "interact")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Interact);
                return;
            }
            if (inputName.ToLower() == "aimlock")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.AimLock);
                return;
            }
            if (inputName.ToLower() == "guard")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Guard);
                return;
            }
            if (inputName.ToLower() == "sword" ||
                inputName.ToLower() == "weapon0input")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Weapon1);
                return;
            }
            if (inputName.ToLower() == "dash")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Dash);
                return;
            }
            if (inputName.ToLower() == "heal")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Heal);
                return;
            }
            if (inputName.ToLower() == "gun" ||
                inputName.ToLower() == "weapon1input")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Weapon2);
                return;
            }
            if (inputName.ToLower() == "pause")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Pause);
                return;
            }
            if (inputName.ToLower() == "reload")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Reload);
                return;
            }
            if (inputName.ToLower() == "map")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Map);
                return;
            }
            if (inputName.ToLower() == "run")
            {
                buttonIcon = PseudoSingleton<ConsoleInputController>.instance.GetButtonIcon(CharacterActions.Run);
                return;
            }
            return;
        }

        // Outside the console build, the bound KeyCode's name is read from the profile for the
        // player's current input type. These checks are independent ifs, but only one name can
        // match a given input.
        if (inputName.ToLower() == "interact")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].interact.ToString();
        }
        if (inputName.ToLower() == "aimlock")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].aimLock.ToString();
        }
        if (inputName.ToLower() == "guard")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].guard.ToString();
        }
        if (inputName.ToLower() == "sword" ||
            inputName.ToLower() == "weapon0input")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon0Input.ToString();
        }
        if (inputName.ToLower() == "dash")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].dash.ToString();
        }
        if (inputName.ToLower() == "heal")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].heal.ToString();
        }
        if (inputName.ToLower() == "gun" ||
            inputName.ToLower() == "weapon1input")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].weapon1Input.ToString();
        }
        if (inputName.ToLower() == "pause")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].pause.ToString();
        }
        if (inputName.ToLower() == "reload")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].reload.ToString();
        }
        if (inputName.ToLower() == "map")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].map.ToString();
        }
        if (inputName.ToLower() == "run")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].run.ToString();
        }
        if (inputName.ToLower() == "up")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].up.ToString();
        }
        if (inputName.ToLower() == "left")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].left.ToString();
        }
        if (inputName.ToLower() == "right")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].right.ToString();
        }
        if (inputName.ToLower() == "down")
        {
            buttonName = PseudoSingleton<GlobalInputManager>.instance.inputData.playersInputList[playerNum].inputType[(int)inputType].down.ToString();
        }

        // Joystick codes are cut down to their button digits to index the icon database. For
        // example "Joystick2Button18" becomes "18", and unnumbered "JoystickButton3" becomes "3".
        // Only the numbers 1 to 6 are stripped after "Joystick".
        if (buttonName.Contains("Joystick") == true)
        {
            buttonName = buttonName.Replace("Joystick1", "");
            buttonName = buttonName.Replace("Joystick2", "");
            buttonName = buttonName.Replace("Joystick3", "");
            buttonName = buttonName.Replace("Joystick4", "");
            buttonName = buttonName.Replace("Joystick5", "");
            buttonName = buttonName.Replace("Joystick6", "");
            buttonName = buttonName.Replace("Button", "");
            buttonName = buttonName.Replace("Joystick", "");

            buttonIcon = PseudoSingleton<Lists>.instance.deviceIconDatabase.GetDeviceButtonIcon(inputType, int.Parse(buttonName));
            buttonName = "";
        }
        else
        {
            buttonIcon = null;
            // Keyboard and mouse names are lowercased, and the mouse buttons come back as labels
            // that are then swapped for sprites. For example Mouse0 gives "LMB" and then the left
            // mouse icon.
            buttonName = FilterKeyCodeName(buttonName.ToLower());

            if (buttonName == "LMB")
            {
                buttonName = "";
                buttonIcon = leftMouseButton;
            }
            else if (buttonName == "RMB")
            {
                buttonName = "";
                buttonIcon = rightMouseButton;
            }
            else if (buttonName == "MMB")
            {
                buttonName = "";
                buttonIcon = middleMouseButton;
            }
            else if (buttonName == "bolt")
            {
                buttonName = "";
                buttonIcon = PseudoSingleton<Lists>.instance.boltIcon();
            }
        }
    }

    // find out if the player is using any of the control sticks to run
    // check which is the key to be pressed/waited down to run
    public bool PlayerIsUsingAnalogStickToRun(int playerNum)
    {
        // Compares the profile's run key against numbered codes for joysticks 1 to 4 only, so a
        // profile not yet numbered by SetControllerId, or on joystick 5 or above, gives false.
        // Xbox types must bind run to button 8 and PS4 to button 10.
        if (inputData.GetInputProfile(playerNum).myInputType == InputType.Keyboard)
        {
            return false;
        }

        if (inputData.GetInputProfile(playerNum).myInputType == InputType.XboxOne ||
            inputData.GetInputProfile(playerNum).myInputType == InputType.Xbox360)
        {
            if (inputData.GetInputProfile(playerNum).run == KeyCode.Joystick1Button8 ||
                inputData.GetInputProfile(playerNum).run == KeyCode.Joystick2Button8 ||
                inputData.GetInputProfile(playerNum).run == KeyCode.Joystick3Button8 ||
                inputData.GetInputProfile(playerNum).run == KeyCode.Joystick4Button8)
            {
                return true;
            }
        }

        if (inputData.GetInputProfile(playerNum).myInputType == InputType.Ps4)
        {
            if (inputData.GetInputProfile(playerNum).run == KeyCode.Joystick1Button10 ||
                inputData.GetInputProfile(playerNum).run == KeyCode.Joystick2Button10 ||
                inputData.GetInputProfile(playerNum).run == KeyCode.Joystick3Button10 ||
                inputData.GetInputProfile(playerNum).run == KeyCode.Joystick4Button10)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Lowercases first, so every result except the three mouse labels comes back in lower case.
    /// For example "Return" becomes "enter" and "LeftShift" becomes "leftshift".
    /// </summary>
    public string FilterKeyCodeName(string targetKeyCode)
    {
        targetKeyCode = targetKeyCode.ToLower();
        if (targetKeyCode == "mouse0")
        {
            return "LMB";
        }
        if (targetKeyCode == "mouse1")
        {
            return "RMB";
        }
        if (targetKeyCode == "mouse2")
        {
            return "MMB";
        }
        if (targetKeyCode == "return")
        {
            return "enter";
        }

        return targetKeyCode;
    }
    #endregion InputSystem

    #region XInput
    /// <summary>
    /// Joystick numbers 5 to 8 map to XInput pads One to Four: for example joystick 6 gives 2 and
    /// PlayerIndex.Two. Any other number, such as 0 for keyboard, gives -4 or less and falls back
    /// to PlayerIndex.One.
    /// </summary>
    public PlayerIndex GetCorrectXInputController(int player)
    {
        int joyNum = inputData.playersInputList[player].joystickNumber - 4;

        PlayerIndex xinputJoy = PlayerIndex.One;
        if (joyNum == 2)
            xinputJoy = PlayerIndex.Two;
        if (joyNum == 3)
            xinputJoy = PlayerIndex.Three;
        if (joyNum == 4)
            xinputJoy = PlayerIndex.Four;

        return xinputJoy;
    }

    /// <summary>
    /// Same mapping as GetCorrectXInputController but from a raw joystick number, with the result
    /// also left in playerIndexNumber.
    /// </summary>
    public PlayerIndex GetCorrectXInputControllerFromJoyNum(int joyNum)
    {
        joyNum = joyNum - 4;

        playerIndexNumber = PlayerIndex.One;
        if (joyNum == 2)
            playerIndexNumber = PlayerIndex.Two;
        if (joyNum == 3)
            playerIndexNumber = PlayerIndex.Three;
        if (joyNum == 4)
            playerIndexNumber = PlayerIndex.Four;

        return playerIndexNumber;
    }

    public void VibrateXInput(PlayerIndex targetController, float leftMotor, float rightMotor)
    {
        // A pad that is not connected is skipped, so calls for a missing pad do nothing.
        if (GamePad.GetState(targetController).IsConnected)
        {
            GamePad.SetVibration(targetController, leftMotor, rightMotor);
        }
    }

    /// <summary>
    /// Acts only when the player is on an Xbox type and the shared flag is set; VerifyDevices sets
    /// that flag from active players only. Both motors run at 0.05, and StopVibration zeroes them
    /// after duration.
    /// </summary>
    public void WeakVibration(int player, float duration = 0.05f)
    {
        if (isSomeoneUsingXbox == true)
        {
            if (inputData.playersInputList[player].currentInputType == InputType.XboxOne || 
                inputData.playersInputList[player].currentInputType == InputType.Xbox360)
            {
                VibrateXInput(GetCorrectXInputController(player), 0.05f, 0.05f);
                StopVibration(player, duration);
            }
        }
    }

    /// <summary>
    /// Same checks as WeakVibration, with both motors at 0.5.
    /// </summary>
    public void NormalVibration(int player, float duration = 0.08f)
    {
        if (isSomeoneUsingXbox == true)
        {
            if (inputData.playersInputList[player].currentInputType == InputType.XboxOne || 
                inputData.playersInputList[player].currentInputType == InputType.Xbox360)
            {
                VibrateXInput(GetCorrectXInputController(player), 0.5f, 0.5f);
                StopVibration(player, duration);
            }
        }
    }

    /// <summary>
    /// Same checks as WeakVibration, with both motors at full strength.
    /// </summary>
    public void StrongVibration(int player, float duration = 0.12f)
    {
        if (isSomeoneUsingXbox == true)
        {
            if (inputData.playersInputList[player].currentInputType == InputType.XboxOne || 
                inputData.playersInputList[player].currentInputType == InputType.Xbox360)
            {
                VibrateXInput(GetCorrectXInputController(player), 1, 1);
                StopVibration(player, duration);
            }
        }
    }

    /// <summary>
    /// Forwards only dur and player to NormalVibration, so the pulse has NormalVibration's
    /// strength.
    /// </summary>
    public void CustomVibration(float ampLow = 0f, float freqLow = 0f, float ampHigh = 0f, float freqHigh = 0f, float dur = 0.1f, int player = 0)
    {
        NormalVibration(player, dur);
    }

    /// <summary>
    /// Cancels the player's pending stop before starting a new one, so the latest pulse decides
    /// when the motors stop. For example, a strong pulse at 0 s for 0.12 s followed by a weak one
    /// at 0.1 s for 0.05 s keeps the weak strength until 0.15 s. Players other than 0 and 1 get no
    /// stop coroutine.
    /// </summary>
    public void StopVibration(int player, float duration)
    {
        if (player == 0 && player1Vibration != null)
        {
            StopCoroutine(player1Vibration);
        }
        if (player == 1 && player2Vibration != null)
        {
            StopCoroutine(player2Vibration);
        }

        if (player == 0)
        {
            player1Vibration = StartCoroutine(StopVibrationCoroutine(player, duration));
        }
        if (player == 1)
        {
            player2Vibration = StartCoroutine(StopVibrationCoroutine(player, duration));
        }
    }

    IEnumerator StopVibrationCoroutine(int playerNum, float duration)
    {
        yield return gameTime.IndependentWaitSeconds(duration);
        // The pad is looked up again when the timer ends, so it follows the player's joystick
        // number at that moment.
        VibrateXInput(GetCorrectXInputController(playerNum), 0.0f, 0.0f);
    }
    #endregion

    /// <summary>
    /// Player 0 is always checked; player 1 only counts while two players are active.
    /// </summary>
    public bool PositiveInterfaceButton()
    {
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(0).PositiveInterfaceButton(false))
        {
            return true;
        }
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2 &&
            PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(1).PositiveInterfaceButton(false))
        {
            return true;
        }
        return false;
    }
}
