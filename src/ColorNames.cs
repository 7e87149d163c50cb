/// <summary>
/// Seven named colors numbered 0 to 6; White is 0, the default.
/// </summary>
public enum ColorNames
{
    White,
    Black,
    Red,
    Green,
    Blue,
    Yellow,
    Orange
}
