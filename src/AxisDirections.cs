/// <summary>
/// MIDDLE means no direction; it comes first so an unset direction (e.g. before any screen
/// transition) reads as none.
/// </summary>
public enum AxisDirections
{
    MIDDLE,
    UP,
    DOWN,
    LEFT,
    RIGHT,
    UP_LEFT,
    UP_RIGHT,
    DOWN_LEFT,
    DOWN_RIGHT
}
