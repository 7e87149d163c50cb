// The player: PlayerInfo's stats, life, syringes, money and damage, on a player object made as a level holds it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Build;

// Shared set-up: a few database entries (the game's data assets are not here; material 0 is the empty crafting cell) and
// the players under a PlayersManager, with what BasicCharacterController.Awake reads. Its Start/Update, the physics'
// and the animations' need a level (map, HUD, pools) that is not built here, so those three stay switched off.
public static class PlayerKit
{
    public static void World()
    {
        var l = Lists.instance;
        l.weaponDatabase.weaponList = new[] { Weapon("Null", EquipmentClass.Melee, MeleeWeaponClass.Shuriken, 0, 0),
            Weapon("IronEdge", EquipmentClass.Melee, MeleeWeaponClass.Sword, 10, 0), Weapon("WarAxe", EquipmentClass.Melee, MeleeWeaponClass.Axe, 10, 0),
            Weapon("Blaster", EquipmentClass.Gun, MeleeWeaponClass.Sword, 5, 20) };
        l.weaponDatabase.weaponList[3].myRecipe = new CraftingRecipe { line1 = new[] { 1, 2 } };
        l.armorDatabase.armorList = new[] { new ArmorObject { itemName = "BlueMail", itemType = ItemType.armor, itemValue = 100 } };
        l.itemDatabase.itemList = new[] { new ItemObject("Empty", ItemType.material, 0), new ItemObject("Scrap", ItemType.material, 10),
            new ItemObject("Gear", ItemType.material, 20), new ItemObject("Syringe", ItemType.material, 50),
            new ItemObject("DisposableSyringe", ItemType.material, 25), new ItemObject("Key", ItemType.questItem, 100) };
        var chips = new List<ChipObject>();
        foreach (var c in new[] { "HealthChip", "VigorChip", "VirusChip", "StaminaChip", "FatigueChip", "DefenseChip", "GlitchChip",
            "OffenseChip", "StrengthChip", "SwordChip", "BulletChip", "MerchantChip" })
            chips.Add(new ChipObject { itemName = c, itemType = ItemType.chip, chipSize = 1, itemValue = 200 });
        chips.Add(new ChipObject { itemName = "BigChip", itemType = ItemType.chip, chipSize = 2, itemValue = 300 });
        chips.Add(new ChipObject { itemName = "SoloChip", itemType = ItemType.chip, chipSize = 1, canOnlyHaveOne = true, itemValue = 300 });
        l.chipDatabase.chipList = chips.ToArray();
    }

    static WeaponObject Weapon(string name, EquipmentClass c, MeleeWeaponClass m, int damage, int bullets)
    {
        return new WeaponObject { itemName = name, itemType = c == EquipmentClass.Gun ? ItemType.gun : ItemType.weapon, weaponClass = c,
            meleeWeaponClass = m, totalBullets = bullets, itemValue = 400, myAttackValues = new[] { new AttackValues { attackDamage = damage } },
            meeleAttacks = new MeeleComboAnimation[0] };
    }

    // The players' parent with PlayersManager; both players are made, the second stays off with one player.
    public static PlayerInfo Players()
    {
        var root = new GameObject("Players");
        root.SetActive(false);
        var manager = root.AddComponent<PlayersManager>();
        manager.playerObjects = new List<PlayerInfo> { Body("Player1", 0, root.transform), Body("Player2", 1, root.transform) };
        manager.originalPlayerPalette = new[] { new Texture2D(256, 1), new Texture2D(256, 1) };
        root.SetActive(true);
        StubEngine.Step(1f / 60f);
        return manager.playerObjects[0];
    }

    static PlayerInfo Body(string name, int num, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        var physics = g.AddComponent<TopdownPhysics>();
        physics.enabled = false;
        physics.myCollider = g.AddComponent<BoxCollider2D>();
        var animations = g.AddComponent<BasicCharacterAnimations>();
        animations.enabled = false;
        animations.myAnimator = Child("Sprite", g.transform).AddComponent<SpriteAnimator>();
        animations.myAnimator.mySpriteRenderer = animations.myAnimator.gameObject.AddComponent<SpriteRenderer>();
        animations.myAnimator.mySpriteRenderer.sharedMaterial = new Material((Shader)null);
        animations.myAnimator.myReflex = Child("Reflex", Child("Shadow", g.transform).transform).AddComponent<SpriteRenderer>();
        g.AddComponent<BasicCharacterController>().enabled = false;
        var info = g.GetComponent<PlayerInfo>(); // added by the controller's RequireComponent
        info.playerNum = num;
        return info;
    }

    static GameObject Child(string name, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        return g;
    }

    public static PlayerData Data { get { return Helpers.instance.GetPlayerData(); } }
    public static void Chips(int player, params string[] chips) { Data.playersEquipData[player].chips.AddRange(chips); }
}

public class PlayerTests : GameTest
{
    readonly PlayerInfo p;

    public PlayerTests()
    {
        Load("GlobalGameManagerScene");
        PlayerKit.World();
        p = PlayerKit.Players();
    }

    // A player entering a level starts full: 7 life, 27 stamina, one syringe from the starting Syringe item.
    [Fact]
    public void PlayerStartsWithFullStats()
    {
        Assert.Equal(new[] { p }, PlayersManager.instance.players);
        Assert.False(PlayersManager.instance.playerObjects[1].gameObject.activeSelf);
        Assert.Equal(7, p.totalLife);
        Assert.Equal(7, p.currentLife);
        Assert.Equal(27f, p.totalStamina);
        Assert.Equal(1f, p.currentSyringe);
        Assert.True(p.FullLife());
        Assert.Equal(1, PlayerInfo.NumberOfAlivePlayers());
        Assert.Null(StubEngine.LastException);
    }

    // Chips set the maximums (HealthChip +1, VigorChip +4, VirusChip halves; StaminaChip +6, FatigueChip halves)
    // and life above a lowered maximum is cut down to it.
    [Theory]
    [InlineData("", 7, 27f)]
    [InlineData("HealthChip HealthChip", 9, 27f)]
    [InlineData("VigorChip HealthChip", 12, 27f)]
    [InlineData("VirusChip", 3, 27f)]
    [InlineData("VirusChip VirusChip VirusChip", 1, 27f)]
    [InlineData("StaminaChip StaminaChip", 7, 39f)]
    [InlineData("StaminaChip FatigueChip", 7, 16f)]
    public void ChipsSetTheMaximumLifeAndStamina(string chips, int life, float stamina)
    {
        if (chips != "") PlayerKit.Chips(0, chips.Split(' '));
        p.LoadPlayerStats();
        Assert.Equal(life, p.totalLife);
        Assert.Equal(stamina, p.totalStamina);
        Assert.Equal(Mathf.Min(7, life), p.currentLife);
    }

    // The damage a hit does after chips: DefenseChip lowers it but never under 1, GlitchChip and OffenseChip add,
    // the invincibility assist cancels it.
    [Theory]
    [InlineData(3, "", false, 3)]
    [InlineData(3, "DefenseChip", false, 2)]
    [InlineData(2, "DefenseChip DefenseChip DefenseChip", false, 1)]
    [InlineData(2, "DefenseChip DefenseChip DefenseChip GlitchChip", false, 2)]
    [InlineData(3, "OffenseChip", false, 4)]
    [InlineData(3, "OffenseChip", true, 0)]
    public void ChipsChangeTheDamageTaken(int damage, string chips, bool assist, int taken)
    {
        if (chips != "") PlayerKit.Chips(0, chips.Split(' '));
        PlayerKit.Data.invencibilityAssist = assist;
        Assert.Equal(taken, p.ApplyChipAndCogsToDamage(damage));
    }

    // A dead player counts as down: with the only player dead, no one is left alive (what starts the death scene).
    [Fact]
    public void ADeadPlayerCountsAsDown()
    {
        Assert.True(PlayerInfo.AtLeastOnePlayerAlive() && PlayerInfo.AllPlayersAreAlive());
        p.myCharacter.dead = true;
        Assert.False(PlayerInfo.AtLeastOnePlayerAlive());
        Assert.False(PlayerInfo.AllPlayersAreAlive());
        Assert.Equal(0, PlayerInfo.NumberOfAlivePlayers());
        Assert.Null(PlayersManager.instance.GetFirstAlivePlayer());
    }

    // Healing adds up to the maximum (low life is under 4 here); a dead player is not healed.
    [Fact]
    public void HealingStopsAtTheMaximum()
    {
        p.currentLife = 2;
        Assert.True(p.LowLife());
        p.HealPlayer(3);
        Assert.Equal(5, p.currentLife);
        Assert.False(p.LowLife() || p.FullLife());
        p.HealPlayer(10);
        Assert.Equal(7, p.currentLife);
        Assert.True(p.FullLife());
        p.currentLife = 1;
        p.myCharacter.dead = true;
        p.RechargeLife(3);
        Assert.Equal(1, p.currentLife);
    }

    // Healing (the heal button) is refused at full life, without a syringe, with VigorChip, and when dead or in a
    // popup: nothing starts and no syringe is spent.
    [Theory]
    [InlineData("full")]
    [InlineData("nosyringe")]
    [InlineData("VigorChip")]
    [InlineData("dead")]
    [InlineData("popup")]
    public void HealingIsRefusedWhenItCannotHappen(string why)
    {
        p.currentLife = why == "full" ? 7 : 3;
        if (why == "nosyringe") p.currentSyringe = 0;
        if (why == "VigorChip") PlayerKit.Chips(0, why);
        p.myCharacter.dead = why == "dead";
        if (why == "popup") PopupManager.instance.ConfirmationPopup(p.gameObject, "", "", false, false);
        p.myCharacter.HealPressed();
        Assert.False(p.myCharacter.healing);
        Assert.Equal(why == "nosyringe" ? 0f : 1f, p.currentSyringe);
    }

    // A syringe use spends a rechargeable syringe; without one, only a disposable syringe allows it.
    [Fact]
    public void SyringeUseSpendsASyringe()
    {
        Assert.True(p.CanUseSyringe());
        p.UseSyringe();
        Assert.Equal(0f, p.currentSyringe);
        Assert.False(p.CanUseSyringe());
        PlayerKit.Data.playerItems.Add(new PlayerItemData("DisposableSyringe", 1, false));
        Assert.True(p.CanUseSyringe());
    }

    // Paying: refused without enough money (nothing taken), otherwise the cost is taken from the shared stats.
    [Fact]
    public void MoneyIsTakenOnlyWhenThereIsEnough()
    {
        p.currentPlayerStats.playerMoney = 100;
        Assert.False(p.MoneyTransaction(150));
        Assert.Equal(100, PlayerKit.Data.currentStats.playerMoney);
        Assert.True(p.MoneyTransaction(60));
        Assert.Equal(40, PlayerKit.Data.currentStats.playerMoney);
        Assert.False(p.CanHaveMoneyTransaction(41));
    }

    // The damage a player deals: weapon level, StrengthChip (melee only), SwordChip (swords), BulletChip (guns), OffenseChip.
    [Theory]
    [InlineData("IronEdge", 0, "", 10)]
    [InlineData("IronEdge", 2, "", 12)]
    [InlineData("IronEdge", 0, "StrengthChip StrengthChip", 14)]
    [InlineData("IronEdge", 0, "SwordChip", 12)]
    [InlineData("IronEdge", 0, "BulletChip", 10)]
    [InlineData("Blaster", 3, "BulletChip", 6)]
    [InlineData("Blaster", 0, "StrengthChip", 5)]
    [InlineData("IronEdge", 0, "OffenseChip", 12)]
    public void WeaponAndChipsSetTheDamageDealt(string weapon, int level, string chips, int damage)
    {
        if (chips != "") PlayerKit.Chips(0, chips.Split(' '));
        Helpers.instance.GetEquipmentData(weapon).currentLevel = level;
        Assert.Equal(damage, p.CalculatePlayerDamage(Helpers.instance.GetWeaponObject(weapon)));
    }

    // Weapons: the equipped weapon is taken in hand shortly after the player appears; switching slots and equipping
    // another weapon change what is held; a reload fills the bullets to the level's capacity.
    [Fact]
    public void EquippedWeaponsAreHeldAndLoaded()
    {
        GlobalGameManager.instance.inGameHUD.SetActive(true); // as a level shows it
        Seconds(0.2f);
        Assert.Equal("IronEdge", p.lastHoldWeapon);
        p.HoldWeaponAt(1);
        Assert.Equal("Blaster", p.lastHoldWeapon);
        Assert.Equal("Blaster", p.GetHoldWeapon());
        Assert.Null(StubEngine.LastException);
        Assert.Equal("Blaster", p.GetPlayerGunWeapon());
        Assert.Equal("IronEdge", p.GetPlayerMeleeWeapon());
        Assert.True(p.PlayerHaveGunWeapon() && p.PlayerHaveMeleeWeapon());
        Helpers.instance.EquipWeapon("WarAxe", 0, 0);
        Assert.Equal("WarAxe", p.GetCurrentEquippedWeapon());
        Assert.Equal(EquipmentClass.Melee, p.GetCurrentWeaponClass());
        Helpers.instance.GetEquipmentData("Blaster").currentLevel = 2;
        p.EmptyAllBullets();
        p.AddTenthOfBullets();
        Assert.Equal(3, Helpers.instance.GetEquipmentData("Blaster").currentBullets[0]);
        // A reload left alone (the reload pose as ReloadAnimation sets it, and the HUD's bar it opens): the bar's
        // cursor crosses it, the reload ends and the gun fills up.
        p.myCharacter.reloadPressed = p.myCharacter.healing = p.myCharacter.duringReload = true;
        var bar = LifeBarsManager.instance.weaponHUDList[0];
        bar.ReloadBarAppear();
        Seconds(3);
        Assert.False(bar.reloadBar.gameObject.activeSelf);
        Assert.Equal(28, Helpers.instance.GetEquipmentData("Blaster").currentBullets[0]);
        Assert.Null(StubEngine.LastException);
    }

    // The weapons HUD shows both weapon slots with their own icons and costs, whichever slot is in hand.
    [Fact]
    public void TheWeaponsHudShowsBothSlots()
    {
        var hud = Ui("WeaponsHUD").AddComponent<IngameWeaponsHUD>();
        hud.weapon1Image = Ui("Weapon1", hud.transform).AddComponent<Image>();
        hud.weapon1Cost = Ui("Cost1", hud.transform).AddComponent<ApplyOutlineText>();
        hud.weapon2Image = Ui("Weapon2", hud.transform).AddComponent<Image>();
        hud.weapon2Cost = Ui("Cost2", hud.transform).AddComponent<ApplyOutlineText>();
        var cost2 = hud.weapon2Cost.gameObject.AddComponent<Text>();
        Helpers.instance.GetWeaponObject("IronEdge").itemMenuIcon = Blank();
        Helpers.instance.GetWeaponObject("Blaster").itemMenuIcon = Blank();
        Helpers.instance.GetWeaponObject("Blaster").cost = 5;

        p.HoldWeaponAt(1);
        Assert.Same(Helpers.instance.GetWeaponObject("IronEdge").itemMenuIcon, hud.weapon1Image.sprite);
        Assert.Same(Helpers.instance.GetWeaponObject("Blaster").itemMenuIcon, hud.weapon2Image.sprite);
        Assert.Equal("5", cost2.text);
        Assert.Null(StubEngine.LastException);
    }
}
