/*
 * Holds references assigned in the scene that the rest of the game shares, reached through the
 * PseudoSingleton base: materials, colors, databases, font presets, effect prefabs, sprites and
 * portraits. Two helpers choose an asset when they are called: the bolt sprite by the font in use,
 * and the splash prefab by whether the ground is lava. AnalyzeChestList is a diagnostic pass that
 * only writes to the Unity log. It walks every chest in chestList and tallies rewards by type, per
 * area and in total. It then checks the chip and weapon databases against what chests, NPC shops
 * and chest blueprints provide.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class Lists : PseudoSingleton<Lists>
{
    #region Materials
    public Color[] playerColors;
    public Material defaultSpriteMaterial;
    public Material reflexMaterial;
    public Material semiTransparentMaterial;
    public Material antiReflexMaterial;
    public Material silhouettedSpriteMaterial;
    public Material flashMaterial;
    public Material flashMaterial3D;
    public Material semiMapMask;
    public Material shadowMaterial;
    public Sprite interfaceTransparency;
    public GameObject radarTutorialPopup;
    #endregion Materials

    #region Databases
    public DungeonAreaDatabase dungeonAreaDatabase;
    public AchievementDatabase achievementDatabase;
    public NPCDatabase npcDatabase;
    public WeaponDatabase weaponDatabase;
    public QuestDatabase questDatabase;
    public ArmorDatabase armorDatabase;
    public ItemDatabase itemDatabase;
    public CogsDatabase cogsDatabase;
    public ChipDatabase chipDatabase;
    public DeviceIconDatabase deviceIconDatabase;
    public AreasDatabase areaDatabase;
    public RegionDatabase regionDatabase;
    public MapPinDatabase mapPinDatabase;
    #endregion Databases

    #region GlobalFonts
    public Material regularFontOutlineMaterial;
    public TMP_ColorGradient whiteLetterPreset;
    public TMP_ColorGradient redLetterPreset;
    public TMP_ColorGradient blueLetterPreset;
    public TMP_ColorGradient greenLetterPreset;
    public TMP_ColorGradient greyLetterPreset;
    #endregion GlobalFonts

    #region FX
    public GameObject unsightedTransformationEffect;
    public GameObject deathPopup;
    public GameObject redVignetteEffect;
    public GameObject raquelBody;
    public GameObject skipCutsceneInputText;
    #endregion FX

    #region Sprites
    public Sprite chestIcon;
    public Sprite staminaIcon;
    public Sprite pixelFontBolt;
    public Sprite regularFontBolt;

    public GameObject singleChipGlow;
    public GameObject doubleChipGlow;
    public GameObject tripleChipGlow;

    [FMODUnity.EventRef]
    public string dogMusic;

    public GameObject equipNewWeaponPopup;

    // Map Info Icons

    public Sprite attackIcon;
    public Sprite timeIcon;
    public Sprite meteorDustIcon;
    public Sprite bulletIcon;

    public Sprite dayIcon, eveningIcon, nightIcon;

    /// <summary>
    /// Returns the regular-font bolt when Helpers reports that the regular font is in use, and the
    /// pixel-font bolt otherwise, so the icon matches the surrounding text style.
    /// </summary>
    public Sprite boltIcon()
    {
        if (Helpers.instance.UsingRegularFont()) { return regularFontBolt; }
        else { return pixelFontBolt; }
    }

    #endregion Sprites

    #region CharacterPortraits
    public GameObject irisPortrait;
    public GameObject almaPortrait;
    public GameObject raquelPortrait;
    #endregion CharacterPortraits

    #region Fonts
    public TMP_FontAsset regularLatinFont;
    public TMP_FontAsset regularJapaneseFont;
    public TMP_FontAsset japanesePixelFont;
    public TMP_FontAsset koreanFont;
    public TMP_FontAsset simplifiedChineseFont;
    #endregion Fonts
    public GameObject doubtReaction, playerFoundReaction, mapPopup;

    public Color enemyBloodColor, playerBloodColor;
    public Sprite[] irisSprites;

    #region ParticlesFX
    public GameObject fireParticle, eletricParticle, sploshParticle, deepWaterSplosh, lavaSplosh, spikeFallFX;
    #endregion ParticlesFX

    public GameObject materialPrefab, playerSpriteTrailPrefab;

    #region chestlist
    public ChestList chestList;
    #endregion

    /// <summary>
    /// A null ground, or ground whose lava flag is false, falls through to the deep-water splash;
    /// only lava ground returns the lava splash.
    /// </summary>
    public GameObject waterOrLavaSplosh(ElevatedGround ground)
    {
        if (ground != null && ground.lava == true)
        {
            return lavaSplosh;
        }
        return deepWaterSplosh;
    }

    public void Start()
    {
    }

    /// <summary>
    /// Changes no game state and reports only through Debug.Log and Debug.LogError; the three
    /// string lists collect reward names across all areas for the database checks after the area
    /// loop.
    /// </summary>
    public void AnalyzeChestList()
    {
        int totalMeteorDusts = 0;
        List<string> chipList = new List<string>(), weaponList = new List<string>(), blueprintList = new List<string>();
        int totalChests = 0;
        foreach (AreaChestList area in chestList.areas)
        {
            Debug.Log("Analyzing area = " + area.areaName.ToUpper() + " ***************************************************");
            // These per-area counters restart for each area, while totalMeteorDusts keeps running
            // across areas.
            int meteorDusts = 0, chips = 0;
            foreach (ChestObject chest in area.chestList)
            {
                // A reward that Helpers cannot resolve is logged as an error and left out of every
                // type tally, but it still counts toward totalChests below.
                if (Helpers.instance.GetItemObject(chest.reward) == null)
                {
                    Debug.LogError("Could not find item " + chest.reward + " = in " + chest.chestName + " in " +
                                   chest.roomName + "<<<<<<<<<<<<<<<<<<<<<<<<<<");

                }
                else
                {

                    // Blueprint rewards are kept by full name so the weapon check below can strip
                    // the suffix and match them to weapons.
                    if (Helpers.instance.GetItemObject(chest.reward).itemType == ItemType.blueprint)
                    {
                        Debug.Log(
                            "BLUEPRINT " + chest.reward + " = in " + chest.chestName + " in " +
                            chest.roomName);
                        blueprintList.Add(chest.reward);
                    }

                    // Melee weapons and guns go into one list, because both are checked against
                    // the single weapon database below.
                    if (Helpers.instance.GetItemObject(chest.reward).itemType == ItemType.weapon ||
                        Helpers.instance.GetItemObject(chest.reward).itemType == ItemType.gun)
                    {
                        weaponList.Add(chest.reward);
                        Debug.Log(
                            "WEAPON " + chest.reward + " = in " + chest.chestName + " in " +
                            chest.roomName);
                    }

                    if (Helpers.instance.GetItemObject(chest.reward).itemType == ItemType.chip)
                    {
                        chips++;
                        chipList.Add(chest.reward);
                    }

                    // Meteor dust is matched by its exact reward string, not by item type, so it
                    // is counted whatever type checks above also matched.
                    if (chest.reward == "MeteorDust")
                    {
                        meteorDusts++;
                        totalMeteorDusts++;
                    }
                }

                // Incremented for every chest, whether or not its reward resolved.
                totalChests++;
            }

            Debug.Log("Meteor dusts in " + area.areaName + " = " + meteorDusts);
            Debug.Log("Chips in " + area.areaName + " = " + chips);
        }

        Debug.Log("***************************************************************");
        Debug.Log("Total meteor dusts in chests = " + totalMeteorDusts);
        // The chip total comes from chipList.Count, since the per-area chip counters are never
        // summed.
        Debug.Log("Total chips in chests = " + chipList.Count);
        Debug.Log("Total chests = " + totalChests);

        //check if whether there's a chip not in chest anywhere

        foreach (ChipObject chip in PseudoSingleton<Lists>.instance.chipDatabase.chipList)
        {
            // List.Contains compares whole names exactly, so a chip is reported unless some chest
            // reward string equals its itemName.
            if (!chipList.Contains(chip.itemName))
            {
                Debug.Log("Could not find chip = " + chip.itemName + " in any chests");
            }
        }

        foreach (WeaponObject weapon in PseudoSingleton<Lists>.instance.weaponDatabase.weaponList)
        {
            // A weapon missing from chests is reported only if no shop sells it or its blueprint
            // and no chest holds its blueprint; for example, a weapon named Sword is cleared if
            // any NPC lists Sword or SwordBlueprint, or if a chest rewards SwordBlueprint.
            if (!weaponList.Contains(weapon.itemName))
            {
                bool selling = false;
                foreach (NPCObject npc in PseudoSingleton<Lists>.instance.npcDatabase.npcList)
                {
                    // The break stops the shop scan at the first NPC that sells the weapon or its
                    // blueprint.
                    if (npc.itemsOnSale.Contains(weapon.itemName) || npc.itemsOnSale.Contains(weapon.itemName + "Blueprint"))
                    {
                        selling = true;
                        break;
                    }
                }

                foreach (string blueprint in blueprintList)
                {
                    // Replace removes every occurrence of Blueprint, so SwordBlueprint maps back
                    // to Sword; this loop runs even when a shop already matched.
                    if (blueprint.Replace("Blueprint", "") == weapon.itemName)
                    {
                        selling = true;
                    }
                }
                if (!selling)
                    Debug.Log("Weapon = " + weapon.itemName +
                              " is not being sold by anyone and isn't on chests neither is it's blueprint");
            }
        }
    }
}
