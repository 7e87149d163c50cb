/// <summary>
/// None is zero and the default; Cogs, Key and UnlockDoors follow.
/// </summary>
public enum RoomReward
{
    None,
    Cogs,
    Key,
    UnlockDoors
}
