/// <summary>
/// Same numbering as MapPopupController.SetMapLevel: 0 underground, 1 surface, 2 aboveground.
/// </summary>
public enum MapLevel
{
    Underground = 0,
    Aboveground = 2
}
