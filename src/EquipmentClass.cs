/// <summary>
/// Three equipment classes: Melee 0, Gun 1, Armor 2; Melee is default.
/// </summary>
public enum EquipmentClass
{
    Melee,
    Gun,
    Armor
}
