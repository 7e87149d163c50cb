/// <summary>
/// Three menu places, Menu 0, Equips 1, Map 2; Menu is default.
/// </summary>
public enum LastMenuPosition
{
    Menu,
    Equips,
    Map
}
