/// <summary>
/// Values index PlayerInputRecieverContainer.inputType, which GenerateDefaultInputData fills in the
/// order keyboard 0, Ps4 1, XboxOne 2, Joycons 3; Xbox360 has no profile
/// of its own (GetInputProfile reads it as XboxOne).
/// </summary>
public enum InputType
{
    Keyboard,
    Ps4,
    XboxOne,
    Joycons,
    Xbox360
}
