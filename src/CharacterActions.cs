/// <summary>
/// Fifteen player actions, numbered 0 (Up) to 14 (Run) in declared order.
/// </summary>
public enum CharacterActions
{
    Up,
    Down,
    Left,
    Right,
    Interact,
    AimLock,
    Guard,
    Weapon1,
    Weapon2,
    Dash,
    Heal,
    Pause,
    Reload,
    Map,
    Run
}
