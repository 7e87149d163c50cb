/*
 * Asset that holds the list of weapon definitions. Each WeaponObject extends ItemObject with
 * colors, directional animations, combo steps and attack values, and works out its attack, bullet
 * count, upgrade price and stats label at a given level. The small serializable classes below hold
 * one combo animation, a named float and a named damage value.
 */
using UnityEngine;

public class WeaponDatabase : ScriptableObject
{
    public WeaponObject[] weaponList;
}
[System.Serializable]
public class WeaponObject : ItemObject
{    
    public Sprite gunSecondaryIcon;
    public EquipmentClass weaponClass;
    public MeleeWeaponClass meleeWeaponClass;
    public int cost;
    public int totalBullets;
    public bool meteorWeapon;
    public Color mainColor;
    public Color slashColor;
    public Color effectColor;
    public Color smokeColor;
    public AttackValues[] myAttackValues;

    public DirectionalSpriteAnimation[] bodyAttack;
    public DirectionalSpriteAnimation[] bodyRun;
    public DirectionalSpriteAnimation[] fullIdle;
    public Sprite[] semiDiagonal1;
    public Sprite[] semiDiagonal2;
    public Sprite[] semiDiagonal3;
    public Sprite[] semiDiagonal4;
    public Sprite[] tiredIdle;
    public Sprite[] tiredWalking;
    public Sprite[] guardAnimation1;
    public Sprite[] guardAnimation2;

    public MeeleComboAnimation[] meeleAttacks;

    public MiscVariable[] miscVariables;
    public bool twoHandedGun;
    public GameObject equipScreenPrefab;
    public GameObject equipScreenPrefabType2;
    public GameObject shurikenPrefab;


    /// <summary>
    /// Range limits only the inspector slider to 0..100; code can still assign any int.
    /// </summary>
    [Range(0, 100)]
    public int freezePossibility;
    [Range(0, 100)]
    public int firePossibility;
    [Range(0, 100)]
    public int eletricPossibility;

    /// <summary>
    /// Builds a label of bracketed tags, each followed by a number formatted through
    /// Helpers.NumberWithZero. Melee weapons show attack and the stamina cost looked up again by
    /// itemName; guns show attack and the bullet total from Helpers.GetTotalBullets. Other classes,
    /// and the item named "Null", give an empty string, while both hookshots always get dashes.
    /// </summary>
    public string WeaponStatsLabel(int weaponLevel = 0)
    {
        string localDescription = "";
        if (itemName != "Null")
        {
            if (weaponClass == EquipmentClass.Melee)
            {
                localDescription += "[attack] " + PseudoSingleton<Helpers>.instance.NumberWithZero(GetWeaponAttackAtLevel(weaponLevel));
                localDescription += " [stamina] " + PseudoSingleton<Helpers>.instance.NumberWithZero(PseudoSingleton<Helpers>.instance.GetWeaponObject(itemName).cost);
                
            }
            if (weaponClass == EquipmentClass.Gun)
            {
                localDescription += "[attack] " + PseudoSingleton<Helpers>.instance.NumberWithZero(GetWeaponAttackAtLevel(weaponLevel));
                localDescription += " [bullet] " + PseudoSingleton<Helpers>.instance.NumberWithZero(PseudoSingleton<Helpers>.instance.GetTotalBullets(itemName, weaponLevel));
            }
        }
        if (itemName == "Hookshot1" || itemName == "Hookshot2")
            localDescription = "[attack] -- [bullet] --";
        return localDescription;
    }


    /// <summary>
    /// Requires at least one attack value. Guns ignore the level. The meteor names are checked
    /// before the axe rule, so they gain 1 per level whatever their melee class. Other axes gain 2
    /// per level, so base 10 at level 3 gives 16, and everything else gains 1 per level.
    /// </summary>
    public int GetWeaponAttackAtLevel(int weaponLevel = 0)
    {
        if (weaponClass == EquipmentClass.Gun)
        {
            return myAttackValues[0].attackDamage;
        }
        else if (itemName == "MeteorBlade" || itemName == "MeteorAxe")
        {
            return myAttackValues[0].attackDamage + weaponLevel;
        }
        else if (meleeWeaponClass == MeleeWeaponClass.Axe)
            return myAttackValues[0].attackDamage + (weaponLevel * 2);
        else
            return myAttackValues[0].attackDamage + weaponLevel;
    }
    /// <summary>
    /// More than 19 base bullets adds 4 per level (20 at level 2 gives 28); otherwise it adds 1 per
    /// level (19 at level 2 gives 21).
    /// </summary>
    public int GetBulletsAtLevel(int weaponLevel = 0)
    {
        if (totalBullets > 19)
        {
            return totalBullets + (weaponLevel * 4);
        }
        return totalBullets + weaponLevel;
    }

    /// <summary>
    /// Price is value plus a quarter of value times the level squared, rounded; for example 100 at
    /// level 3 gives 100 + 25 * 9 = 325, and level 0 gives the base value.
    /// </summary>
    public int GetUpgradePriceAtLevel(int weaponLevel = 0)
    {
        return Mathf.RoundToInt((itemValue * 1f) + ((itemValue * .25f) * weaponLevel * weaponLevel));
    }
}

[System.Serializable]
public class MeeleComboAnimation
{
    public string name;
    /// <summary>
    /// Defaults to 8 unless the asset sets another value.
    /// </summary>
    public int endingFrame = 8;
    public float frameTime;
    /// <summary>
    /// Marks the string in the inspector as an FMOD event reference.
    /// </summary>
    [FMODUnity.EventRef]
    public string soundEffect;
    public DirectionalSpriteAnimation[] attackAnimation;    
}

[System.Serializable]
public class MiscVariable
{
    public string varName;
    public float value;
}

[System.Serializable]
public class AttackValues
{
    public string attackName;
    public int attackDamage;

}
