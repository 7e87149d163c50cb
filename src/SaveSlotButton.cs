/*
 * Drives one entry in a save-slot menu. It reads the slot's player data to decide whether a save
 * exists, then fills in the summary labels, character sprite, weapon-tinted palette and crystal
 * icons. On click it either opens a follow-up popup or loads the game. The methods that read slot
 * data first point GlobalGameData.loadedSlot at saveSlot, because the reads that follow index
 * player data through loadedSlot. The owning SaveSlotPopup supplies the current game type and a
 * beganLoadingGame flag; once LoadGameCoroutine sets that flag, the guarded methods return at once
 * and leave shared state alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveSlotButton : MonoBehaviour
{
    /// <summary>
    /// Reports whether the slot holds a save for the popup's current game type, and gives false
    /// outright once loading has begun. Main story needs a scene name on the last terminal or the
    /// last checkpoint; every other mode needs the GameStarted entry in dataStrings. It also leaves
    /// loadedSlot pointing at this slot, and UpdateInfo and OnClick read through loadedSlot right
    /// after calling it.
    /// </summary>
    public bool SaveExist()
    {
        if (this.mySaveSlotPopup.beganLoadingGame)
        {
            return false;
        }
        PseudoSingleton<GlobalGameData>.instance.loadedSlot = this.saveSlot;
        if (this.mySaveSlotPopup.currentGameType == GameType.MainStory)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData == null && PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint == null)
            {
                return false;
            }
            // A slot counts as empty when neither the terminal nor the checkpoint has a scene
            // name. A null terminal or checkpoint counts as having no scene name.
            if ((PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData == null || string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName)) && (PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint == null || string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint.sceneName)))
            {
                return false;
            }
            return true;
        }
        else
        {
            // Non-story modes mark a started run with a flag string rather than a saved position;
            // a null dataStrings list counts as not started.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings == null || !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GameStarted"))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// True only for a non-story slot whose dataStrings contain FinishedGame. Main story always
    /// gives false here, so OnClick's story branch checks FinishedGame itself.
    /// </summary>
    public bool CompletedRun()
    {
        if (this.mySaveSlotPopup.beganLoadingGame)
        {
            return false;
        }
        PseudoSingleton<GlobalGameData>.instance.loadedSlot = this.saveSlot;
        if (this.mySaveSlotPopup.currentGameType == GameType.MainStory)
        {
            return false;
        }
        return PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[this.saveSlot].dataStrings.Contains("FinishedGame");
    }

    /// <summary>
    /// Rebuilds the whole display for this slot: empty or filled layout, labels, life bar, sprite,
    /// palette, fairy, crystals and finished icon. A slot that has no save stops after the layout
    /// swap, so none of the later reads run against it.
    /// </summary>
    public void UpdateInfo()
    {
        Debug.Log("Updating button");
        if (this.mySaveSlotPopup.beganLoadingGame)
        {
            return;
        }
        PseudoSingleton<GlobalGameData>.instance.loadedSlot = this.saveSlot;
        if (!this.SaveExist())
        {
            this.haveSaveStuff.gameObject.SetActive(false);
            this.dontHaveSaveStuff.gameObject.SetActive(true);
            this.myEraseButton.gameObject.SetActive(false);
            this.copyButton.gameObject.SetActive(false);
            return;
        }
        this.dontHaveSaveStuff.gameObject.SetActive(false);
        this.haveSaveStuff.gameObject.SetActive(true);
        this.myEraseButton.gameObject.SetActive(true);
        this.copyButton.gameObject.SetActive(true);
        // Details are switched on here unless the AlmaUNSIGHTED flag is set, and the block at the
        // end switches them off again for that flag. The two steps together decide what shows.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaUNSIGHTED"))
        {
            this.hoursRemain.gameObject.SetActive(true);
            this.playerLocation.gameObject.SetActive(true);
            this.lifeBar.gameObject.SetActive(true);
            this.playTime.gameObject.SetActive(true);
        }
        // The width grows 8 per life unit from a base of 14. For example, a total life of 5 gives
        // 14 + 4 * 8 = 46 wide and 8 tall.
        this.lifeBar.sizeDelta = new Vector2(14 + (PseudoSingleton<Helpers>.instance.CalculateTotalLife(this.saveSlot, 0) - 1) * 8, 8f);
        this.UpdatePlayerPalette();
        // Indexed through loadedSlot, which was set to saveSlot above, so this is this button's
        // play time.
        GameplayTime currentGameplayTime = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentGameplayTime;
        this.playTime.originalText = "";
        this.playTime.text = PseudoSingleton<Helpers>.instance.NumberWithZero(currentGameplayTime.hours) + "h " + PseudoSingleton<Helpers>.instance.NumberWithZero(currentGameplayTime.minutes) + "m ";
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            this.hoursRemain.originalText = "";
            // When timeOfDayPasses is false, hoursRemain's text is not assigned in this branch and
            // keeps whatever it already showed.
            if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].timeOfDayPasses)
            {
                // Large text with the regular font shows only the time string. Large text with
                // another font drops the spaces around the slash. Any other size uses " / ".
                if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large && PseudoSingleton<Helpers>.instance.UsingRegularFont(null))
                {
                    this.hoursRemain.text = PseudoSingleton<Helpers>.instance.GetNPCTimeString("player");
                }
                else if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large)
                {
                    this.hoursRemain.text = currentGameplayTime.GetInGameDayString() + "/" + PseudoSingleton<Helpers>.instance.GetNPCTimeString("player");
                }
                else
                {
                    this.hoursRemain.text = currentGameplayTime.GetInGameDayString() + " / " + PseudoSingleton<Helpers>.instance.GetNPCTimeString("player");
                }
            }
        }
        else
        {
            this.hoursRemain.originalText = "";
            // Non-story modes reuse the hoursRemain label to show the death count.
            this.hoursRemain.text = TranslationSystem.FindTerm("Terms", "Deaths", false) + ": " + PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths;
        }
        // Large text moves these labels to fixed x positions and keeps each one's current y.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large)
        {
            this.lifeBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(92f, this.lifeBar.GetComponent<RectTransform>().anchoredPosition.y);
            this.hoursRemain.GetComponent<RectTransform>().anchoredPosition = new Vector2(92f, this.hoursRemain.GetComponent<RectTransform>().anchoredPosition.y);
            this.playerMoney.GetComponent<RectTransform>().anchoredPosition = new Vector2(92f, this.playerMoney.GetComponent<RectTransform>().anchoredPosition.y);
            this.playerLocation.GetComponent<RectTransform>().anchoredPosition = new Vector2(353f, this.playerLocation.GetComponent<RectTransform>().anchoredPosition.y);
            this.playTime.GetComponent<RectTransform>().anchoredPosition = new Vector2(353f, this.playTime.GetComponent<RectTransform>().anchoredPosition.y);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            this.playerLocation.originalText = "";
            // The terminal's scene takes precedence over the checkpoint's, which matches the room
            // LoadGameCoroutine loads.
            if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData != null && !string.IsNullOrEmpty(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData.sceneName))
            {
                this.playerLocation.text = TranslationSystem.FindTerm("RoomNames", PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData.sceneName, false);
            }
            else if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint != null && !string.IsNullOrEmpty(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint.sceneName))
            {
                this.playerLocation.text = TranslationSystem.FindTerm("RoomNames", PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint.sceneName, false);
            }
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
        {
            this.playerLocation.originalText = "";
            // Shows the translated label, then area and room joined by a dash. For example, area 2
            // and room 5 give the label followed by " 2-5".
            this.playerLocation.text = string.Concat(new object[]
            {
                TranslationSystem.FindTerm("Terms", "DungeonRaidProgress", false),
                " ",
                PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonArea,
                "-",
                PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom
            });
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            this.playerLocation.originalText = "";
            this.playerLocation.text = TranslationSystem.FindTerm("Terms", "BossRushProgress", false) + " " + PseudoSingleton<Helpers>.instance.GetPlayerData().bossRushProgress;
        }
        // The AlmaUNSIGHTED flag replaces the money amount with a fixed label and a different font
        // id.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaUNSIGHTED"))
        {
            this.playerMoney.fontID = 0;
            this.playerMoney.originalText = "";
            this.playerMoney.text = "UNSIGHTED";
        }
        else
        {
            this.playerMoney.fontID = 3;
            this.playerMoney.originalText = "";
            this.playerMoney.text = "$" + PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats.playerMoney;
        }
        // Applied only after all four texts have been assigned.
        this.playTime.ApplyText(true, true, "", true);
        this.playerMoney.ApplyText(true, true, "", true);
        this.playerLocation.ApplyText(true, true, "", true);
        this.hoursRemain.ApplyText(true, true, "", true);
        // An unrecognised class, or "None", keeps noneSprite.
        Sprite[] idleSprites = this.noneSprite;
        string equipmentClass = this.CurrentEquipmentClass();
        if (equipmentClass == "Axe")
        {
            idleSprites = this.axeSprite;
        }
        else if (equipmentClass == "Sword")
        {
            idleSprites = this.swordSprite;
        }
        else if (equipmentClass == "Shuriken")
        {
            idleSprites = this.shurikenSprite;
        }
        this.myAnimations.GetAnimation("Idle").sprites = idleSprites;
        // Frame 0 of the chosen array is the resting frame, so every sprite array must hold at
        // least one sprite.
        this.targetImage.sprite = idleSprites[0];
        // SetNativeSize must run before AdjustSpritePivot, which divides the sprite pivot by the
        // resized sizeDelta.
        this.targetImage.SetNativeSize();
        this.AdjustSpritePivot();
        // The fairy is shown only when the slot's dataStrings contain Iris, and OnSelect and
        // OnDeselect animate it only while it is active.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[this.saveSlot].dataStrings.Contains("Iris"))
        {
            this.fairySprite.gameObject.SetActive(true);
        }
        else
        {
            this.fairySprite.gameObject.SetActive(false);
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // All five shards are hidden first. CheckCrystal then shows every one again, lit if
            // its flag is collected and dimmed if not, so only main story shows crystals at all.
            this.DisableAllCrystals();
            this.CheckCrystal(this.gardenShard, "GardenBossCrystalCollected");
            this.CheckCrystal(this.museumShard, "MuseumBossCrystalCollected");
            this.CheckCrystal(this.aquariumShard, "AquariumBossCrystalCollected");
            this.CheckCrystal(this.highwayShard, "EagleBossCrystalCollected");
            this.CheckCrystal(this.factoryShard, "FactoryBossCrystalCollected");
        }
        else
        {
            this.DisableAllCrystals();
        }
        if (!PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[this.saveSlot].dataStrings.Contains("FinishedGame"))
        {
            this.finishedGameIcon.gameObject.SetActive(false);
        }
        else
        {
            this.finishedGameIcon.gameObject.SetActive(true);
        }
        // Runs last so the AlmaUNSIGHTED flag overrides every visibility set above, including the
        // crystals and the finished icon.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaUNSIGHTED"))
        {
            this.hoursRemain.gameObject.SetActive(false);
            this.playerLocation.gameObject.SetActive(false);
            this.lifeBar.gameObject.SetActive(false);
            this.finishedGameIcon.gameObject.SetActive(false);
            this.playTime.gameObject.SetActive(false);
            this.DisableAllCrystals();
        }
    }

    public void DisableAllCrystals()
    {
        this.gardenShard.gameObject.SetActive(false);
        this.museumShard.gameObject.SetActive(false);
        this.aquariumShard.gameObject.SetActive(false);
        this.highwayShard.gameObject.SetActive(false);
        this.factoryShard.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows one shard. It is lit with its cached color and the default sprite material when the
    /// slot's dataStrings contain crystalString, otherwise dimmed to dark grey with fontMaterial.
    /// </summary>
    public void CheckCrystal(Image crystalImage, string crystalString)
    {
        // The first call caches all five shards' starting colors before any of them is dimmed.
        // Without this, a shard dimmed on an earlier refresh would later be restored to grey.
        if (!this.checkOriginalColors)
        {
            this.gardenColor = this.gardenShard.color;
            this.museumColor = this.museumShard.color;
            this.aquariumColor = this.aquariumShard.color;
            this.highwayColor = this.highwayShard.color;
            this.factoryColor = this.factoryShard.color;
            this.checkOriginalColors = true;
        }
        crystalImage.gameObject.SetActive(true);
        if (!PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[this.saveSlot].dataStrings.Contains(crystalString))
        {
            crystalImage.material = this.fontMaterial;
            crystalImage.color = new Color(0.2f, 0.2f, 0.2f, 1f);
            return;
        }
        crystalImage.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
        // The shard is matched by reference to pick its cached color, so an Image that is not one
        // of the five shards keeps its current color.
        if (crystalImage == this.gardenShard)
        {
            crystalImage.color = this.gardenColor;
        }
        if (crystalImage == this.museumShard)
        {
            crystalImage.color = this.museumColor;
        }
        if (crystalImage == this.aquariumShard)
        {
            crystalImage.color = this.aquariumColor;
        }
        if (crystalImage == this.highwayShard)
        {
            crystalImage.color = this.highwayColor;
        }
        if (crystalImage == this.factoryShard)
        {
            crystalImage.color = this.factoryColor;
        }
    }

    /// <summary>
    /// While selected, the character, and the fairy if shown, loop their Idle animation.
    /// </summary>
    public void OnSelect()
    {
        this.myAnimations.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle", true);
        if (this.fairySprite.gameObject.activeInHierarchy)
        {
            this.fairySprite.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle", true);
        }
    }

    /// <summary>
    /// Stops the animations and puts the character back on Idle frame 0, the same resting frame
    /// UpdateInfo set. The pivot is recomputed because the sprite changed.
    /// </summary>
    public void OnDeselect()
    {
        this.myAnimations.GetComponent<SpriteAnimator>().StopAllAnimations();
        this.targetImage.sprite = this.myAnimations.GetComponent<SpriteAnimations>().GetAnimation("Idle").sprites[0];
        this.targetImage.SetNativeSize();
        this.AdjustSpritePivot();
        if (this.fairySprite.gameObject.activeInHierarchy)
        {
            this.fairySprite.GetComponent<SpriteAnimator>().StopAllAnimations();
            this.fairySprite.GetComponent<Image>().sprite = this.fairySprite.GetComponent<SpriteAnimations>().GetAnimation("Idle").sprites[0];
        }
    }

    /// <summary>
    /// Turns the sprite's pixel pivot into a normalized RectTransform pivot, then moves the image
    /// so that point lands on playerSpritePos. For example, a pivot of (16, 4) on a 32 by 48 image
    /// gives (0.5, 0.083).
    /// </summary>
    public void AdjustSpritePivot()
    {
        Vector2 sizeDelta = this.targetImage.GetComponent<RectTransform>().sizeDelta;
        Vector2 pivot = this.targetImage.GetComponent<Image>().sprite.pivot;
        Vector2 pivot2 = new Vector2(pivot.x / sizeDelta.x, pivot.y / sizeDelta.y);
        this.targetImage.GetComponent<RectTransform>().pivot = pivot2;
        this.targetImage.transform.position = this.playerSpritePos.transform.position;
    }

    /// <summary>
    /// Builds a per-button copy of the player palette in which four fixed entries take the current
    /// melee weapon's colors, and assigns it through a copied material's _SwapTex. Both the
    /// material and the texture are instantiated, so the shared assets are never written to.
    /// </summary>
    public void UpdatePlayerPalette()
    {
        if (this.mySaveSlotPopup.beganLoadingGame)
        {
            return;
        }
        PseudoSingleton<GlobalGameData>.instance.loadedSlot = this.saveSlot;
        WeaponObject weaponObject = this.CurrentMeleeWeapon();
        PseudoSingleton<Helpers>.instance.GetArmorObject("BlueMail");
        // Each call creates a new material and texture, so every refresh replaces the ones this
        // image used before.
        Material material = UnityEngine.Object.Instantiate<Material>(this.paletteMaterial);
        this.newColorPalette = UnityEngine.Object.Instantiate<Texture2D>(this.originalPlayerPalette);
        // Walks only row 0 of the palette, one pixel per column across its width.
        for (int i = 0; i < this.originalPlayerPalette.width; i++)
        {
            Color32 pixel = this.originalPlayerPalette.GetPixel(i, 0);
            // Black entries stay black no matter what the weapon colors are.
            if (pixel != Color.black)
            {
                // Only these four column indices take weapon colors; every other non-black entry
                // is copied unchanged.
                if (i == 227)
                {
                    if (weaponObject != null)
                    {
                        this.newColorPalette.SetPixel(i, 0, weaponObject.mainColor);
                    }
                }
                else if (i == 230)
                {
                    this.newColorPalette.SetPixel(i, 0, weaponObject.slashColor);
                }
                else if (i == 139)
                {
                    this.newColorPalette.SetPixel(i, 0, weaponObject.smokeColor);
                }
                else if (i == 197)
                {
                    this.newColorPalette.SetPixel(i, 0, weaponObject.effectColor);
                }
                else
                {
                    this.newColorPalette.SetPixel(i, 0, pixel);
                }
            }
            else
            {
                this.newColorPalette.SetPixel(i, 0, Color.black);
            }
        }
        // SetPixel changes are not visible to the GPU until Apply uploads them.
        this.newColorPalette.Apply();
        this.newColorPalette.name = "UpdatedColorPalette";
        material.SetTexture("_SwapTex", this.newColorPalette);
        this.targetImage.material = material;
    }

    /// <summary>
    /// Scans the first player's equipped weapons in order. The first melee weapon named other than
    /// "Null" whose class is Axe, Shuriken or Sword decides the result. A melee weapon of another
    /// class is skipped and the scan goes on. With no match it returns "None".
    /// </summary>
    public string CurrentEquipmentClass()
    {
        foreach (string text in PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[0].weapons)
        {
            MeleeWeaponClass meleeWeaponClass = PseudoSingleton<Helpers>.instance.GetWeaponObject(text).meleeWeaponClass;
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(text).weaponClass == EquipmentClass.Melee && text != "Null")
            {
                if (meleeWeaponClass == MeleeWeaponClass.Axe)
                {
                    return "Axe";
                }
                if (meleeWeaponClass == MeleeWeaponClass.Shuriken)
                {
                    return "Shuriken";
                }
                if (meleeWeaponClass == MeleeWeaponClass.Sword)
                {
                    return "Sword";
                }
            }
        }
        return "None";
    }

    /// <summary>
    /// Returns the first equipped melee weapon of the first player whose name is not "Null". If
    /// there is none, it falls back to the IronEdge weapon object.
    /// </summary>
    public WeaponObject CurrentMeleeWeapon()
    {
        foreach (string text in PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[0].weapons)
        {
            PseudoSingleton<Helpers>.instance.GetWeaponObject(text);
            if (PseudoSingleton<Helpers>.instance.GetWeaponObject(text).weaponClass == EquipmentClass.Melee && text != "Null")
            {
                return PseudoSingleton<Helpers>.instance.GetWeaponObject(text);
            }
        }
        return PseudoSingleton<Helpers>.instance.GetWeaponObject("IronEdge");
    }

    /// <summary>
    /// Story slots: no save opens the difficulty popup, a slot with AlmaUNSIGHTED or FinishedGame
    /// opens the new-game-plus popup, and any other slot loads. Other modes: an existing,
    /// unfinished run loads; otherwise the slot is prepared for a new run and a popup is chosen.
    /// </summary>
    public void OnClick()
    {
        if (this.mySaveSlotPopup.beganLoadingGame)
        {
            return;
        }
        PseudoSingleton<GlobalGameData>.instance.loadedSlot = this.saveSlot;
        // Writes the popup's mode into the slot before any check, so the coroutine and later
        // popups see the right gameType.
        PseudoSingleton<Helpers>.instance.GetPlayerData().gameType = this.mySaveSlotPopup.currentGameType;
        if (this.mySaveSlotPopup.currentGameType == GameType.MainStory)
        {
            if (!this.SaveExist())
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(this.difficultyPopup, base.gameObject);
                return;
            }
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaUNSIGHTED"))
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(this.tryNewGamePlusPopup, base.gameObject);
                return;
            }
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedGame"))
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(this.tryNewGamePlusPopup, base.gameObject);
                return;
            }
            base.StartCoroutine("LoadGameCoroutine");
            return;
        }
        else
        {
            if (this.SaveExist() && !this.CompletedRun())
            {
                base.StartCoroutine("LoadGameCoroutine");
                return;
            }
            // A new non-story run always starts on Medium difficulty.
            PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Medium;
            PseudoSingleton<Helpers>.instance.GetPlayerData().gameType = this.mySaveSlotPopup.currentGameType;
            // Until the main story has been completed, the spoiler popup is shown instead of the
            // mode's options popup.
            if (!PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory)
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(this.spoilerPopup, base.gameObject);
                return;
            }
            if (this.mySaveSlotPopup.currentGameType == GameType.Dungeon)
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(this.dungeonRaidOptionsPopup, base.gameObject);
            }
            if (this.mySaveSlotPopup.currentGameType == GameType.BossRush)
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(this.bossRushOptionsPopup, base.gameObject);
                return;
            }
            return;
        }
    }

    /// <summary>
    /// Opens a confirmation popup that carries the translated prompt and the name EraseConfirm.
    /// </summary>
    public void EraseClicked()
    {
        PseudoSingleton<PopupManager>.instance.ConfirmationPopup(base.gameObject, "EraseConfirm", TranslationSystem.FindTerm("Terms", "EraseConfirm", false), false, false, null, true, "");
    }

    /// <summary>
    /// Switches to the empty layout, resets the slot to default data, then writes all data through
    /// SaveData.
    /// </summary>
    public void EraseConfirm()
    {
        PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "EraseConfirmed", false), true);
        this.haveSaveStuff.gameObject.SetActive(false);
        this.dontHaveSaveStuff.gameObject.SetActive(true);
        this.myEraseButton.gameObject.SetActive(false);
        this.copyButton.gameObject.SetActive(false);
        PseudoSingleton<GlobalGameData>.instance.CreateDefaultDataSlot(this.saveSlot);
        PseudoSingleton<GlobalGameData>.instance.SaveData();
    }

    /// <summary>
    /// Copying needs a free slot; with none free, a CantCopy message is shown instead.
    /// </summary>
    public void CopyClicked()
    {
        if (this.mySaveSlotPopup.HasEmptyFile())
        {
            this.mySaveSlotPopup.CopyFile(this.saveSlot);
            return;
        }
        PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, TranslationSystem.FindTerm("Terms", "CantCopy", false), true);
    }

    /// <summary>
    /// Sets beganLoadingGame first, so every guarded method in this class returns early from here
    /// on. Inputs are ignored while the transition plays in, then re-enabled once the popups are
    /// cleared. Story mode loads the room of the last terminal, or of the checkpoint when no
    /// terminal scene is set; other modes load currentDungeonScene.
    /// </summary>
    private IEnumerator LoadGameCoroutine()
    {
        this.mySaveSlotPopup.beganLoadingGame = true;
        PseudoSingleton<TEventSystem>.instance.ignoreInputs = true;
        // Waits for the transition to finish before hiding the overlay and loading the scene.
        yield return base.StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));
        PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(false);
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // Story loads always refill life. Other modes refill it only when the first player's
            // life is at zero or below.
            PlayersManager.refillPlayerLife = true;
        }
        PseudoSingleton<PopupManager>.instance.ResetPopupList();
        PseudoSingleton<TEventSystem>.instance.ignoreInputs = false;
        PseudoSingleton<TutorialController>.instance.HideTutorial(false);
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData == null || string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName))
            {
                PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint.sceneName);
            }
            else
            {
                PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName);
            }
            // Marks the load as a player restart for the level code before the scene changes.
            LevelController.restartingPlayer = true;
            // The pool manager may not exist yet, hence the null check before resetting its pools.
            if (ObjectPoolManager.instance != null)
            {
                ObjectPoolManager.instance.ResetPools();
            }
            PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
            SceneManager.LoadScene(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
            yield break;
        }
        if (ObjectPoolManager.instance != null)
        {
            ObjectPoolManager.instance.ResetPools();
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentLife[0] <= 0)
        {
            PlayersManager.refillPlayerLife = true;
        }
        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
        SceneManager.LoadScene(PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonScene);
        yield break;
    }

    /// <summary>
    /// Source palette read one pixel at a time; GetPixel needs the texture to be readable.
    /// </summary>
    public Texture2D originalPlayerPalette;

    /// <summary>
    /// Rebuilt by every UpdatePlayerPalette call.
    /// </summary>
    public Texture2D newColorPalette;

    public Material paletteMaterial;

    public Image targetImage;

    public RectTransform lifeBar;

    /// <summary>
    /// Index into playerDataSlots that every read in this class targets, either directly or through
    /// loadedSlot.
    /// </summary>
    public int saveSlot;

    public FText playTime;

    public FText hoursRemain;

    public FText playerMoney;

    public FText playerLocation;

    public GameObject finishedGameIcon;

    public GameObject tryNewGamePlusPopup;

    public GameObject dungeonRaidOptionsPopup;

    public GameObject bossRushOptionsPopup;

    public Transform playerSpritePos;

    /// <summary>
    /// Idle frames for each weapon class; element 0 is the resting frame.
    /// </summary>
    public Sprite[] noneSprite;

    public Sprite[] axeSprite;

    public Sprite[] swordSprite;

    public Sprite[] shurikenSprite;

    public SpriteAnimator fairySprite;

    public SpriteAnimations myAnimations;

    public Material fontMaterial;

    public Image gardenShard;

    public Image museumShard;

    public Image aquariumShard;

    public Image highwayShard;

    public Image factoryShard;

    /// <summary>
    /// These two layouts are always toggled opposite each other.
    /// </summary>
    public GameObject haveSaveStuff;

    public GameObject dontHaveSaveStuff;

    /// <summary>
    /// Overwritten from the shard images the first time CheckCrystal runs, so values set here
    /// before then are replaced.
    /// </summary>
    public Color gardenColor;

    public Color museumColor;

    public Color aquariumColor;

    public Color highwayColor;

    public Color factoryColor;

    /// <summary>
    /// Set once the shard colors have been cached, so later CheckCrystal calls keep the first
    /// values.
    /// </summary>
    private bool checkOriginalColors;

    public GameObject difficultyPopup;

    public GameObject newGamePopup;

    public GameObject spoilerPopup;

    /// <summary>
    /// Owning popup whose currentGameType selects each branch and whose beganLoadingGame flag halts
    /// the guarded methods.
    /// </summary>
    public SaveSlotPopup mySaveSlotPopup;

    public GameObject copyButton;

    public GameObject myEraseButton;
}
