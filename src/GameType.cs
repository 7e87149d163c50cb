/// <summary>
/// Kind of run a save slot holds. SaveSlotPopup.ChangeGameType maps tab ids 0, 1, 2 to these in
/// order, and a fresh PlayerData (value 0) is a main story run.
/// </summary>
public enum GameType
{
    MainStory,
    Dungeon,
    BossRush,
    // Modes a single check reads and no writer sets; kept as the code names them.
    Tutorial,
    RoomDesigner,
    trueCoopStory,
    HardMode
}
