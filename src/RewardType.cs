/// <summary>
/// Eight reward kinds numbered zero to seven; Bolts is the default.
/// </summary>
public enum RewardType
{
    Bolts,
    Cog,
    Chip,
    Weapon,
    Upgrade,
    Syringe,
    DisposableSyringe,
    Refill
}
