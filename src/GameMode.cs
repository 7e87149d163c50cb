/// <summary>
/// Regular is the plain first run and the value of a fresh PlayerData.
/// </summary>
public enum GameMode
{
    Regular,
    NGPlus,
    NGExtra
}
