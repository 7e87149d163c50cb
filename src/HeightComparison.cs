/// <summary>
/// Two comparison directions; GreaterThan is 0, the value of an unset field.
/// </summary>
public enum HeightComparison
{
    GreaterThan,
    LesserThan
}
