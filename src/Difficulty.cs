/// <summary>
/// Member names double as translation terms (Medium uses "Medium2"). RecordsScreen cycles the
/// filter Easy, Medium, Hard.
/// </summary>
public enum Difficulty
{
    Easy,
    Medium,
    Hard
}
