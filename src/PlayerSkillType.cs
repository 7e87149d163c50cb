/// <summary>
/// Nine values, Life at zero through NextLevelCost at eight, in order.
/// </summary>
public enum PlayerSkillType
{
    Life,
    Stamina,
    Strength,
    Gun,
    Acid,
    Cog,
    Money,
    PlayerLevel,
    NextLevelCost
}
