/// <summary>
/// Six kinds of hitting object, numbered 0 (SmallBullet) to 5 (Poison).
/// </summary>
public enum HitObjectType
{
    SmallBullet,
    Explosion,
    Fire,
    PlayerMelee,
    DestructableObject,
    Poison
}
