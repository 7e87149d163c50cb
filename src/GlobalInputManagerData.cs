/*
 * Stores each player's input setup and finds input receivers by player index or by controller
 * type. Each container links a player to a joystick number, an active input type and a list of
 * receivers. Type lookups and button checks treat Xbox360 as XboxOne and scan only players whose
 * active type matches. Button checks build Unity's legacy joystick key names from the receiver's
 * own container.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

[System.Serializable]
public class PlayerInputRecieverContainer
{
    public int playerNum = 0;
    public int joystickNumber = 0;
    public InputType currentInputType;
    public bool usingXInput = false;
    public PlayerIndex xInputPlayerIndex;
    /// <summary>
    /// GetInputProfile(int) indexes this list by casting currentInputType to int, so entries must
    /// sit at positions matching their enum values.
    /// </summary>
    public List<InputReciever> inputType = new List<InputReciever>();
}


[System.Serializable]
public class GlobalInputManagerData
{
    public List< PlayerInputRecieverContainer >playersInputList = new List<PlayerInputRecieverContainer>();
    public int numberOfPlayers = 1;

    public InputReciever GetInputProfile(int player)
    {
        // There is no bounds check: the player index and the cast input type must both be valid
        // list indexes, or this throws.
        return playersInputList[player].inputType[(int)playersInputList[player].currentInputType];
    }

    public InputReciever GetInputProfile(InputType controllerType)
    {
        // Xbox360 is folded into XboxOne, so both controller kinds resolve to the same receiver.
        if (controllerType == InputType.Xbox360)
            controllerType = InputType.XboxOne;

        for (int i = 0; i < playersInputList.Count; i++)
        {
            if(playersInputList[i].currentInputType == controllerType)
            {
                foreach(InputReciever input in playersInputList[i].inputType)
                {
                    if (input.myInputType == controllerType)
                        return input;
                }
            }
        }
        // Null when no player's active type matches, or when the matching players hold no receiver
        // of that type.
        return null;
    }

    public bool DetectButtonOnAllJoysticksOfType(InputType controllerType, int buttonNum)
    {
        if (controllerType == InputType.Xbox360)
            controllerType = InputType.XboxOne;

        for (int i = 0; i < playersInputList.Count; i++)
        {
            if (playersInputList[i].currentInputType == controllerType)
            {
                foreach (InputReciever input in playersInputList[i].inputType)
                {
                    if(input.myInputType == controllerType)
                    {
                        // For joystickNumber 2 and buttonNum 0 the name is "joystick 2 button 0".
                        // The number comes from input.myContainer, not from playersInputList[i].
                        if (Input.GetKey("joystick " + input.myContainer.joystickNumber.ToString() + " button " + buttonNum.ToString()))
                            return true;
                    }
                }
            }
        }
        return false;
    }

    public bool DetectButtonDownOnAllJoysticksOfType(InputType controllerType, int buttonNum)
    {
        if (controllerType == InputType.Xbox360)
            controllerType = InputType.XboxOne;

        for (int i = 0; i < playersInputList.Count; i++)
        {
            if (playersInputList[i].currentInputType == controllerType)
            {
                foreach (InputReciever input in playersInputList[i].inputType)
                {
                    if (input.myInputType == controllerType)
                    {
                        // Same scan as above, but GetKeyDown is true only on the frame the button
                        // goes down, not while it is held.
                        if (Input.GetKeyDown("joystick " + input.myContainer.joystickNumber.ToString() + " button " + buttonNum.ToString()))
                            return true;
                    }
                }
            }
        }
        return false;
    }
    
}
