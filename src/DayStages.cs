/// <summary>
/// Four stages of the day in order, Morning 0 through Night 3.
/// </summary>
public enum DayStages
{
    Morning,
    Day,
    Evening,
    Night
}
