/// <summary>
/// EnemyController treats any value other than 0 as music-activating, so None must be 0.
/// </summary>
public enum CombatMusic
{
    None = 0,
    Regular
}
