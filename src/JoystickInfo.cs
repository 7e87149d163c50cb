/*
 * Plain record pairing an input type with a joystick number.
 */
using UnityEngine;


public class JoystickInfo
{
    public InputType currentInputType;
    public int joyNum;
}
