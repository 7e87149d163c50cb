/// <summary>
/// Its one value, SpecificRoom, is zero and so also the default.
/// </summary>
public enum RoomType
{
    SpecificRoom
}
