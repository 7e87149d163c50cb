/// <summary>
/// 0 is the opening greeting, the value the popup starts with; TerminalPopup tests it as
/// (int)currentStatus == 0, so it has no member.
/// </summary>
public enum TerminalStatus
{
    ChooseSkill = 1,
    AnythingElse,
    TeleportUnlocked,
    LeveledUp
}
