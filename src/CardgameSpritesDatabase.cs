/*
 * Holds the sprite sets for drawing cards in a ScriptableObject asset, with small pairs that map
 * each card element or affinity value to its icon sprite.
 */
using UnityEngine;

/// <summary>
/// Serializable so Unity saves and shows these pairs inside the asset's arrays.
/// </summary>
[System.Serializable]
public class ElementalObject
{
    public cardElemental elemental;
    public Sprite sprite;
}

[System.Serializable]
public class AffinityObject
{
    public cardAffinity affinity;
    public Sprite sprite;
}

public class CardgameSpritesDatabase: ScriptableObject
{
    public Sprite[] chipSizeArt;
    public Sprite[] unsighedOneSlotFrames;
    public Sprite[] unsighedTwoSlotFrames;
    public Sprite[] moveFrames;
    public Sprite[] sectorFrames;
    public Sprite[] chipFrames;
    public Sprite[] gadgetFrames;
    public Sprite[] cardNumbers;

    public Sprite attackIcon;
    public Sprite staminaIcon;
    public Sprite healthIcon;
    public ElementalObject[] elementalIcons;
    public AffinityObject[] affinityIcons;
    public Sprite affinityMinus;
    public Sprite affinityPlus;
}
