/// <summary>
/// Three weapon kinds, numbered zero to two in the order declared.
/// </summary>
public enum MeleeWeaponClass
{
    Sword,
    Axe,
    Shuriken
}
