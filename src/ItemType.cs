/// <summary>
/// Eight item kinds numbered 0 to 7; material is 0, the default.
/// </summary>
public enum ItemType
{
    material,
    weapon,
    gun,
    armor,
    chip,
    cog,
    blueprint,
    questItem
}
