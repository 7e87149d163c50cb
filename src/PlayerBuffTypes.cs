/// <summary>
/// None is zero and so the default; seven buff kinds follow it.
/// </summary>
public enum PlayerBuffTypes
{
    None,
    Attack,
    Defense,
    Speed,
    Stamina,
    Reload,
    Revive,
    Syringe
}
