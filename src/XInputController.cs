/*
 * Polls the four XInput gamepads each Update, keeping this frame's and last frame's states, and
 * answers Unity KeyCode queries from them. The Get, GetDown and GetUp wrappers defer to Unity's
 * Input unless ShouldUseXInput is true and the code has the form JoystickNButtonM with N of 5 or
 * more. In that case N minus 5 picks the pad and M picks a button or trigger, and ButtonToKeyCode
 * builds such codes from a button and a pad. Update also records the last held button and its pad,
 * and the interface helpers test single buttons on every pad. Several fields are scratch values
 * that each query overwrites.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class XInputController : PseudoSingleton<XInputController> 
{
    /// <summary>
    /// Scratch values written by the KeyCode queries and GetTargetStates; each call overwrites
    /// them.
    /// </summary>
    PlayerIndex targetIndex;
    ButtonState button;
    int keyCodeNum;
    string keyCodeString;
    GamePadState currentState;
    GamePadState prevState;
    int stateIndex;
    /// <summary>
    /// Indexes 0 to 3 hold pads One to Four; both arrays are null until the first Update allocates
    /// them.
    /// </summary>
    GamePadState[] states;
    GamePadState[] prevStates;

    public XboxButton lastPressedButton;
    public PlayerIndex lastPlayerIndex;
    KeyCode lastKeyCode;
    /// <summary>
    /// True only while some pad holds a button during the latest Update; lastPressedButton and
    /// lastPlayerIndex keep their old values when nothing is held.
    /// </summary>
    public bool pressingKey;

    float value;

    /// <summary>
    /// Loop counter shared by the interface helpers.
    /// </summary>
    int i;

	public bool XInputGetKeyDown(KeyCode originalKeyCode)
    {
        if(!ShouldUseXInput())
        {
            return Input.GetKeyDown(originalKeyCode);
        }

        keyCodeString = originalKeyCode.ToString();
        // Index 8 is the digit after "Joystick", and 15 is the length of a prefix such as
        // "Joystick5Button". Only JoystickNButtonM codes with N of 5 or more reach XInput:
        // "JoystickButton0" fails the digit test and "Joystick1Button0" fails the N of 5 or more
        // test.
        if(keyCodeString[0].ToString() != "J" || keyCodeString.Length < 15 || !char.IsDigit(keyCodeString[8]) || int.Parse(keyCodeString[8].ToString()) < 5)
        {
            return Input.GetKeyDown(originalKeyCode);
        }

        // Sets keyCodeNum and the state pair from keyCodeString, which must be assigned first.
        GetTargetStates();

        // A press is reported only on the Update where the button went from Released to Pressed,
        // so repeated calls in one frame give the same answer.
        if(GetButtonFromState(prevState, keyCodeNum) == ButtonState.Released && GetButtonFromState(currentState, keyCodeNum) == ButtonState.Pressed)
        {
            return true;
        }
        return false;
    }

    public bool XInputGetKeyUp(KeyCode originalKeyCode)
    {
        if(!ShouldUseXInput())
        {
            return Input.GetKeyUp(originalKeyCode);
        }

        keyCodeString = originalKeyCode.ToString();
        if(keyCodeString[0].ToString() != "J" || keyCodeString.Length < 15 || !char.IsDigit(keyCodeString[8]) || int.Parse(keyCodeString[8].ToString()) < 5)
        {
            return Input.GetKeyUp(originalKeyCode);
        }

        GetTargetStates();

        // The mirror of the down test: Pressed last Update, Released now.
        if(GetButtonFromState(prevState, keyCodeNum) == ButtonState.Pressed && GetButtonFromState(currentState, keyCodeNum) == ButtonState.Released)
        {
            return true;
        }
        return false;
    }

    public bool XInputGetKey(KeyCode originalKeyCode)
    {
        if(!ShouldUseXInput())
        {
            return Input.GetKey(originalKeyCode);
        }

        keyCodeString = originalKeyCode.ToString();
        if(keyCodeString[0].ToString() != "J" || keyCodeString.Length < 15 || !char.IsDigit(keyCodeString[8]) || int.Parse(keyCodeString[8].ToString()) < 5)
        {
            return Input.GetKey(originalKeyCode);
        }

        GetTargetStates();

        // Held state only, with no comparison to the previous frame.
        if(GetButtonFromState(currentState, keyCodeNum) == ButtonState.Pressed)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the trailing button number of a KeyCode to a pad input. 0 to 9 are the face, shoulder,
    /// Back, Start and stick buttons, 18 is the right trigger and 19 the left; any other number
    /// reads as Released.
    /// </summary>
    ButtonState GetButtonFromState(GamePadState state, int keyNum)
    {
        if(keyNum == 0)
        {
            return state.Buttons.A;
        }
        if(keyNum == 1)
        {
            return state.Buttons.B;
        }
        if(keyNum == 2)
        {
            return state.Buttons.X;
        }
        if(keyNum == 3)
        {
            return state.Buttons.Y;
        }
        if(keyNum == 4)
        {
            return state.Buttons.LeftShoulder;
        }
        if(keyNum == 5)
        {
            return state.Buttons.RightShoulder;
        }
        if(keyNum == 6)
        {
            return state.Buttons.Back;
        }
        if(keyNum == 7)
        {
            return state.Buttons.Start;
        }
        if(keyNum == 8)
        {
            return state.Buttons.LeftStick;
        }
        if(keyNum == 9)
        {
            return state.Buttons.RightStick;
        }

        // A trigger counts as pressed past half travel; otherwise it falls through to Released.
        if(keyNum == 19)
        {
            if(state.Triggers.Left > 0.5f)
            {
                return ButtonState.Pressed;
            }
        }
        
        if(keyNum == 18)
        {
            if(state.Triggers.Right > 0.5f)
            {
                return ButtonState.Pressed;
            }
        }
        
        return ButtonState.Released;
    }

    /// <summary>
    /// Decodes keyCodeString: for example, "Joystick6Button18" gives pad Two (6 minus 5) and
    /// keyCodeNum 18, the right trigger.
    /// </summary>
    public void GetTargetStates()
    {
        targetIndex = IntToPlayerIndex(int.Parse(keyCodeString[8].ToString()) - 5);
        keyCodeNum = int.Parse(keyCodeString.Remove(0, 15));
        if(targetIndex == PlayerIndex.One)
        {
            stateIndex = 0;
        }
        if(targetIndex == PlayerIndex.Two)
        {
            stateIndex = 1;
        }
        if(targetIndex == PlayerIndex.Three)
        {
            stateIndex = 2;
        }
        if(targetIndex == PlayerIndex.Four)
        {
            stateIndex = 3;
        }

        // prevState is last Update's reading, so edge tests see a one-frame change.
        currentState = states[stateIndex];
        prevState = prevStates[stateIndex]; 
    }
 
    /// <summary>
    /// Polling must come before the last-button scan, which reads the freshly filled states.
    /// </summary>
    public void Update()
    {
        GetXboxJoystickStates();
        GetLastPressedButtons();
    } 
 
    public void GetXboxJoystickStates()
    {
        // Allocated lazily on the first poll; ShouldUseXInput stays false until this has happened.
        if(states == null || states.Length == 0)
        {
            states = new GamePadState[4];
            prevStates = new GamePadState[4];
        }

        // Last frame's readings move to prevStates before new ones are fetched, giving the pairs
        // the edge tests compare; on the first poll prevStates hold default values.
        prevStates[0] = states[0];
        prevStates[1] = states[1];
        prevStates[2] = states[2];
        prevStates[3] = states[3];

        states[0] = GamePad.GetState(PlayerIndex.One);
        states[1] = GamePad.GetState(PlayerIndex.Two);
        states[2] = GamePad.GetState(PlayerIndex.Three);
        states[3] = GamePad.GetState(PlayerIndex.Four);
    }

    /// <summary>
    /// Static so callers can check without a reference. Returns true when GlobalInputManager's
    /// isSomeoneUsingXbox is set, a DetectDeviceWindow instance exists, or
    /// PCControllerReconnectManager is showing its disconnected screen.
    /// </summary>
    public static bool ShouldUseXInput()
    {
        
        // No instance or no polled states yet means XInput cannot answer, so queries fall back to
        // Unity Input.
        if(PseudoSingleton<XInputController>.instance == null || PseudoSingleton<XInputController>.instance.states == null || PseudoSingleton<XInputController>.instance.states.Length == 0)
        {
            return false;
        }

        if(PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingXbox)
        {
            return true;
        }

        // The reconnect manager is null-checked here, so a missing one just skips this test.
        if(DetectDeviceWindow.instance != null || (PseudoSingleton<PCControllerReconnectManager>.instance != null && PseudoSingleton<PCControllerReconnectManager>.instance.duringControllerDisconnectedScreen))
        {
            return true;        
        }

        return false;
    }

    public KeyCode ButtonToKeyCode(XboxButton xb, PlayerIndex pi)
    {
        lastKeyCode = ButtonToKeyCode(xb);
        stateIndex = PlayerIndexToInt(pi);
        // Inverse of GetTargetStates: for example, B on pad Three gives "JoystickButton1", and
        // inserting 7 at index 8 makes "Joystick7Button1".
        return (KeyCode)System.Enum.Parse(typeof(KeyCode), lastKeyCode.ToString().Insert(8, (stateIndex + 5).ToString()));
    }

    public int PlayerIndexToInt(PlayerIndex pi)
    {
        if(pi == PlayerIndex.One)
        {
            return 0;
        }
        if(pi == PlayerIndex.Two)
        {
            return 1;
        }
        if(pi == PlayerIndex.Three)
        {
            return 2;
        }
        if(pi == PlayerIndex.Four)
        {
            return 3;
        }
        // Any other value falls back to 0.
        return 0;
    }

    public PlayerIndex IntToPlayerIndex(int index)
    {
        if(index == 0)
        {
            return PlayerIndex.One;
        }
        else if(index == 1)
        {
            return PlayerIndex.Two;
        }
        else if(index == 2)
        {
            return PlayerIndex.Three;
        }
        else if(index == 3)
        {
            return PlayerIndex.Four;
        }
        else
        {
            // Out-of-range indexes map to pad One.
            return PlayerIndex.One;
        }
    }

    public KeyCode ButtonToKeyCode(XboxButton xb)
    {
        if(xb == XboxButton.A)
        {
            return KeyCode.JoystickButton0;
        }
        if(xb == XboxButton.B)
        {
            return KeyCode.JoystickButton1;
        }
        if(xb == XboxButton.X)
        {
            return KeyCode.JoystickButton2;
        }
        if(xb == XboxButton.Y)
        {
            return KeyCode.JoystickButton3;
        }
        if(xb == XboxButton.LeftShoulder)
        {
            return KeyCode.JoystickButton4;
        }
        if(xb == XboxButton.RightShoulder)
        {
            return KeyCode.JoystickButton5;
        }
        if(xb == XboxButton.Back)
        {
            return KeyCode.JoystickButton6;
        }
        if(xb == XboxButton.Start)
        {
            return KeyCode.JoystickButton7;
        }
        if(xb == XboxButton.LeftStick)
        {
            return KeyCode.JoystickButton8;
        }
        if(xb == XboxButton.RightStick)
        {
            return KeyCode.JoystickButton9;
        }
        if(xb == XboxButton.RightTrigger)
        {
            return KeyCode.JoystickButton18;
        }
        if(xb == XboxButton.LeftTrigger)
        {
            return KeyCode.JoystickButton19;
        }
        // Unlisted buttons, including None, map to JoystickButton7, the Start code.
        return KeyCode.JoystickButton7;
    }

    public void GetLastPressedButtons()
    {
        pressingKey = false;
        int index = 0;
        // Each pad with a held button overwrites the previous result, so the highest-numbered such
        // pad wins.
        foreach (GamePadState state in states)
        {
            if(ButtonPressedInThisState(state) != XboxButton.None)
            {
                pressingKey = true;
                lastPressedButton = ButtonPressedInThisState(state);
                lastPlayerIndex = IntToPlayerIndex(index);
            }
            index++;
        }
    }

    /// <summary>
    /// Returns the first held input in a fixed priority: A, B, X, Y, LeftShoulder, LeftStick,
    /// RightShoulder, RightStick, Start, Back, then triggers past 0.5, left before right.
    /// </summary>
    public XboxButton ButtonPressedInThisState(GamePadState cState)
    {
        if(cState.Buttons.A == ButtonState.Pressed)
        {
            return XboxButton.A;
        }
        if(cState.Buttons.B == ButtonState.Pressed)
        {
            return XboxButton.B;
        }
        if(cState.Buttons.X == ButtonState.Pressed)
        {
            return XboxButton.X;
        }
        if(cState.Buttons.Y == ButtonState.Pressed)
        {
            return XboxButton.Y;
        }
        if(cState.Buttons.LeftShoulder == ButtonState.Pressed)
        {
            return XboxButton.LeftShoulder;
        }
        if(cState.Buttons.LeftStick == ButtonState.Pressed)
        {
            return XboxButton.LeftStick;
        }
        if(cState.Buttons.RightShoulder == ButtonState.Pressed)
        {
            return XboxButton.RightShoulder;
        }
        if(cState.Buttons.RightStick == ButtonState.Pressed)
        {
            return XboxButton.RightStick;
        }
        if(cState.Buttons.Start == ButtonState.Pressed)
        {
            return XboxButton.Start;
        }
        if(cState.Buttons.Back == ButtonState.Pressed)
        {
            return XboxButton.Back;
        }
        if(cState.Triggers.Left > 0.5f)
        {
            return XboxButton.LeftTrigger;
        }
        if(cState.Triggers.Right > 0.5f)
        {
            return XboxButton.RightTrigger;
        }
        return XboxButton.None;
    }

    /// <summary>
    /// The D-pad overrides the stick with full deflection; right wins over left when both are held.
    /// </summary>
    public float LeftAnalogH(PlayerIndex pi)
    {
        if(states[PlayerIndexToInt(pi)].DPad.Right == ButtonState.Pressed)
        {
            return 1f;
        }
        else if(states[PlayerIndexToInt(pi)].DPad.Left == ButtonState.Pressed)
        {
            return -1f;
        }
        return states[PlayerIndexToInt(pi)].ThumbSticks.Left.X;
    }

    /// <summary>
    /// Same as LeftAnalogH on the vertical axis, with up winning over down.
    /// </summary>
    public float LeftAnalogV(PlayerIndex pi)
    {
         if(states[PlayerIndexToInt(pi)].DPad.Up == ButtonState.Pressed)
        {
            return 1f;
        }
        else if(states[PlayerIndexToInt(pi)].DPad.Down == ButtonState.Pressed)
        {
            return -1f;
        }
        return states[PlayerIndexToInt(pi)].ThumbSticks.Left.Y;
    }

    /// <summary>
    /// Raw right stick values with no D-pad override.
    /// </summary>
    public float RightAnalogH(PlayerIndex pi)
    {
        return states[PlayerIndexToInt(pi)].ThumbSticks.Right.X;
    }

    public float RightAnalogV(PlayerIndex pi)
    {
        return states[PlayerIndexToInt(pi)].ThumbSticks.Right.Y;
    }   
    
    public bool LeftAnalogButton(PlayerIndex pi)
    {
        if(states[PlayerIndexToInt(pi)].Buttons.LeftStick == ButtonState.Pressed)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True if any pad's A went from Released to Pressed since the last Update; states must already
    /// be polled.
    /// </summary>
    public bool PositiveInterfaceButtonDown()
    {
        for (i = 0; i < states.Length; i++)
        {
            if(states[i].Buttons.A == ButtonState.Pressed)
            {
                if(prevStates[i].Buttons.A == ButtonState.Released)
                {
                    return true;
                }
            } 
        }
        return false;
    }
 
   /// <summary>
   /// A held on any pad, without edge detection.
   /// </summary>
   public bool PositiveInterfaceButton()
    {
        for (i = 0; i < states.Length; i++)
        {
            if(states[i].Buttons.A == ButtonState.Pressed)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Edge test of B across all pads, like PositiveInterfaceButtonDown.
    /// </summary>
    public bool NegativeInterfaceButtonDown()
    {
        for (i = 0; i < states.Length; i++)
        {
            if(states[i].Buttons.B == ButtonState.Pressed)
            {
                if(prevStates[i].Buttons.B == ButtonState.Released)
                {
                    return true;
                }
            }
        }
        return false;
    }

     /// <summary>
     /// Edge test of Y across all pads.
     /// </summary>
     public bool SkipCutsceneButtonDown()
    {
         for (i = 0; i < states.Length; i++)
        {
            if(states[i].Buttons.Y == ButtonState.Pressed)
            {
                if(prevStates[i].Buttons.Y == ButtonState.Released)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Edge test of LeftShoulder across all pads.
    /// </summary>
    public bool SecondaryInterfaceButtonDown()
    {
         for (i = 0; i < states.Length; i++)
        {
            if(states[i].Buttons.LeftShoulder == ButtonState.Pressed)
            {
                if(prevStates[i].Buttons.LeftShoulder == ButtonState.Released)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Edge test of RightShoulder across all pads.
    /// </summary>
    public bool TertiaryInterfaceButtonDown()
    {
         for (i = 0; i < states.Length; i++)
        {
            if(states[i].Buttons.RightShoulder == ButtonState.Pressed)
            {
                if(prevStates[i].Buttons.RightShoulder == ButtonState.Released)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
