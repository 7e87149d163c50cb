/// <summary>
/// Declares no members, so its fields hold only the unnamed value 0.
/// </summary>
public enum DungeonConnectionType
{
}
