/// <summary>
/// None is zero and the default; twelve button names follow, one to twelve.
/// </summary>
public enum XboxButton
{
    None,
    A,
    B,
    X,
    Y,
    LeftShoulder,
    RightShoulder,
    Back,
    Start,
    LeftStick,
    RightStick,
    RightTrigger,
    LeftTrigger
}
