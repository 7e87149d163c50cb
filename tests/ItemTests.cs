// Items and inventory (Helpers' item functions), chips, the shop, weapon upgrades and pickups, on the loaded save slot.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemTests : GameTest
{
    readonly PlayerInfo p;

    public ItemTests()
    {
        Load("GlobalGameManagerScene");
        PlayerKit.World();
        p = PlayerKit.Players();
    }

    static Helpers H { get { return Helpers.instance; } }
    static PlayerData Data { get { return PlayerKit.Data; } }
    static int Money { get { return Data.currentStats.playerMoney; } set { Data.currentStats.playerMoney = value; } }
    static List<PopupObject> Popups { get { return PopupManager.instance.currentPopups; } }

    // Picking up materials stacks them (up to 99); using them lowers the stack and an empty stack is gone.
    [Fact]
    public void ItemsAreAddedAndConsumed()
    {
        Assert.True(H.AddPlayerItem("Scrap", 3));
        Assert.True(H.AddPlayerItem("Scrap", 2));
        Assert.Equal(5, H.PlayerHaveItem("Scrap"));
        H.ConsumeItem("Scrap", 4);
        Assert.Equal(1, H.PlayerHaveItem("Scrap"));
        H.ConsumeItem("Scrap");
        Assert.Equal(0, H.PlayerHaveItem("Scrap"));
        Assert.DoesNotContain(Data.playerItems, i => i.itemName == "Scrap");
        H.AddPlayerItem("Scrap", 98);
        H.AddPlayerItem("Scrap", 5);
        Assert.Equal(99, H.PlayerHaveItem("Scrap"));
        H.ConsumeItem("Key");
        Assert.Equal(99, H.PlayerHaveItem("Scrap"));
    }

    // What the player has: stack size for items, 1 for owned weapons and armor, copies for chips, 0 otherwise.
    [Fact]
    public void PlayerHaveItemCountsEachKind()
    {
        H.AddPlayerItem("HealthChip", 2);
        Assert.Equal(1, H.PlayerHaveItem("Syringe"));
        Assert.Equal(1, H.PlayerHaveItem("Blaster"));
        Assert.Equal(1, H.PlayerHaveItem("BlueMail"));
        Assert.Equal(2, H.PlayerHaveItem("HealthChip"));
        Assert.Equal(0, H.PlayerHaveItem("WarAxe"));
        Assert.True(H.PlayerHaveGun());
        Assert.Equal("WarAxe", H.GetItemPlayerLacks(new List<string> { "Syringe", "WarAxe" }));
    }

    // Weapons and armor are owned once: a second copy is refused; a new one joins the owned list.
    [Fact]
    public void EquipmentIsOwnedOnce()
    {
        Assert.False(H.AddPlayerItem("Blaster"));
        Assert.Equal(1, H.PlayerEquipeedItem("Blaster"));
        Assert.True(H.AddPlayerItem("WarAxe"));
        Assert.Contains(Data.currentWeapons, w => w.equipmentName == "WarAxe");
        Assert.False(H.AddPlayerItem("BlueMail"));
        Assert.Single(Data.currentArmors);
    }

    // Chip caps: a single-copy chip is not added twice; from 7 copies on, no more are added.
    [Fact]
    public void ChipCopiesAreCapped()
    {
        H.AddPlayerItem("SoloChip");
        H.AddPlayerItem("SoloChip");
        Assert.Equal(1, H.PlayerHaveItem("SoloChip"));
        H.AddPlayerItem("HealthChip", 7);
        H.AddPlayerItem("HealthChip");
        Assert.Equal(7, H.PlayerHaveItem("HealthChip"));
    }

    // Chip slots: chips fit while their sizes add up to the slots (3 in a new game); each player counts his own chips.
    [Fact]
    public void ChipsFitTheSlots()
    {
        Assert.True(H.HaveChipSlotFor("BigChip", 0));
        PlayerKit.Chips(0, "BigChip");
        Assert.True(H.HaveChipSlotFor("HealthChip", 0));
        Assert.False(H.HaveChipSlotFor("BigChip", 0));
        PlayerKit.Chips(0, "HealthChip");
        Assert.False(H.HaveChipSlotFor("HealthChip", 0));
        Assert.True(H.HaveChipSlotFor("BigChip", 1));
        Assert.Equal(1, H.NumberOfChipsEquipped("BigChip", 0));
        Assert.Equal(0, H.NumberOfChipsEquipped("BigChip", 1));
    }

    // Auto-equip of a picked-up chip: it goes into a free slot and the stats follow; without room nothing is equipped.
    [Fact]
    public void PickedUpChipsAreEquippedAutomatically()
    {
        Data.equipItemsAutomatically = true;
        H.AddPlayerItem("HealthChip");
        Assert.False(H.AutoEquipItem("HealthChip"));
        Assert.Equal(new[] { "HealthChip" }, Data.playersEquipData[0].chips);
        Assert.Equal(8, p.totalLife);
        PlayerKit.Chips(0, "BigChip");
        Assert.True(H.AutoEquipItem("HealthChip"));
        Assert.Equal(2, Data.playersEquipData[0].chips.Count);
        Assert.Single(Popups);
    }

    // Item names: English puts "Blueprint" first, other languages after the item's name.
    [Fact]
    public void BlueprintNamesFollowTheLanguage()
    {
        string bp = TranslationSystem.FindTerm("ItemNames", "Blueprint"), axe = TranslationSystem.FindTerm("ItemNames", "WarAxe");
        Assert.Equal(bp + " " + axe, H.GetCorrectItemName("WarAxeBlueprint"));
        Assert.Equal(TranslationSystem.FindTerm("ItemNames", "WarAxe"), H.GetCorrectItemName("War Axe"));
        GlobalGameData.instance.currentData.language = Languages.French;
        Assert.Equal(axe + " " + bp, H.GetCorrectItemName("WarAxeBlueprint"));
    }

    // Weapons that can still be upgraded: not the empty "Null" weapon, not at level 5.
    [Fact]
    public void UpgradableWeaponsLeaveOutNullAndMaxLevel()
    {
        H.GetEquipmentData("IronEdge").currentLevel = 5;
        Assert.Equal(new[] { "Blaster" }, H.GetPlayerUpgradableWeapons().ConvertAll(w => w.equipmentName));
        H.PutWeaponAtTopOfTheList("IronEdge");
        Assert.Equal(new[] { "Null", "IronEdge", "Blaster" }, Data.currentWeapons.ConvertAll(w => w.equipmentName));
    }

    // The shop window: its list of wares, each button priced with the merchant's multiplier.
    ShopPopup Shop(float multiplier, params string[] wares)
    {
        var g = new GameObject("ShopPopup");
        g.SetActive(false);
        var shop = g.AddComponent<ShopPopup>();
        shop.playerMoney = Label("Money", g.transform);
        var list = new GameObject("List").transform;
        list.SetParent(g.transform);
        shop.itemButtonPrefab = new GameObject("ItemButton");
        shop.itemButtonPrefab.transform.SetParent(list);
        foreach (var w in wares)
        {
            var b = new GameObject(w);
            b.transform.SetParent(list);
            Label("Name", b.transform);
            Label("Price", b.transform);
            new GameObject("Icon").AddComponent<UnityEngine.UI.Image>().transform.SetParent(b.transform);
        }
        shop.shopPriceMultiplier = multiplier;
        shop.selectedAmount = 1;
        g.SetActive(true);
        return shop;
    }

    static FText Label(string name, Transform parent)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        g.transform.SetParent(parent);
        return g.AddComponent<FText>();
    }

    static string Price(ShopPopup shop, string item)
    {
        return shop.itemButtonPrefab.transform.parent.Find(item).GetChild(1).GetComponent<FText>().text;
    }

    // Buying: the shop shows prices rounded up, asks to confirm, then gives the items and takes their price; money
    // short of the rounded-up price is refused.
    [Fact]
    public void ShopSellsItemsForTheirPrice()
    {
        Money = 100;
        var shop = Shop(0.75f, "Scrap", "Key");
        Assert.Equal("[white]$8", Price(shop, "Scrap"));
        Assert.Equal("[white]$75", Price(shop, "Key"));
        shop.selectedAmount = 3;
        var scrap = shop.itemButtonPrefab.transform.parent.Find("Scrap").gameObject;
        shop.ClickedOnItem(scrap);
        Assert.Single(Popups).GetComponent<ConfirmationPopup>().positiveButton.OnClick();
        Assert.Equal(3, H.PlayerHaveItem("Scrap"));
        Assert.Equal(77, Money);
        Money = 22;
        shop.ClickedOnItem(scrap);
        Assert.NotNull(Popups[Popups.Count - 1].GetComponent<MessagePopup>());
        Assert.Equal(22, Money);
        Assert.Null(StubEngine.LastException);
    }

    // What the shop refuses: too little money, a weapon already owned, a full stack of disposable syringes, and the
    // key's price rising with each key bought.
    [Fact]
    public void ShopRefusesWhatCannotBeBought()
    {
        Money = 50;
        var shop = Shop(1f, "Key", "Blaster", "DisposableSyringe");
        Assert.Equal("[red]$100", Price(shop, "Key"));
        foreach (var item in new[] { "Key", "Blaster" })
        {
            shop.ClickedOnItem(shop.itemButtonPrefab.transform.parent.Find(item).gameObject);
            Assert.NotNull(Popups[Popups.Count - 1].GetComponent<MessagePopup>());
        }
        Data.playerItems.Add(new PlayerItemData("DisposableSyringe", 3, false));
        shop.ClickedOnItem(shop.itemButtonPrefab.transform.parent.Find("DisposableSyringe").gameObject);
        Assert.Equal(3, Popups.Count);
        Assert.All(Popups, x => Assert.Null(x.GetComponent<ConfirmationPopup>()));
        Assert.Equal(50, Money);
        Data.keysBought = 2;
        Assert.Equal(300f, H.GetItemObject("Key").GetRealItemValue());
    }

    // Upgrading a weapon: it needs one of each recipe material and the price of the next level; both are taken and
    // the level rises. A missing material refuses the upgrade.
    [Fact]
    public void UpgradeTakesMaterialsAndMoneyAndRaisesTheLevel()
    {
        var g = new GameObject("UpgradeEquipmentPopup");
        g.SetActive(false);
        var popup = g.AddComponent<UpgradeEquipmentPopup>();
        popup.shopPriceMultiplier = 0.8f;
        var blaster = new GameObject("Blaster");
        Money = 1000;
        H.AddPlayerItem("Scrap", 2);
        popup.ClickedOnItem(blaster);
        Assert.NotNull(Assert.Single(Popups).GetComponent<MessagePopup>());
        H.AddPlayerItem("Gear", 1);
        popup.ClickedOnItem(blaster);
        Assert.NotNull(Popups[1].GetComponent<ConfirmationPopup>());
        popup.FinishPurchase2();
        Assert.Equal(1, H.GetEquipmentData("Blaster").currentLevel);
        Assert.Equal(1000 - Mathf.CeilToInt(500 * 0.8f), Money);
        Assert.Equal(1, H.PlayerHaveItem("Scrap"));
        Assert.Equal(0, H.PlayerHaveItem("Gear"));
        Assert.Contains("UpgradedWeaponOnce", Data.dataStrings);
    }

    // The free upgrade (the window a found "Upgrade" opens) raises the level without a check, and takes no money and
    // no materials for it.
    [Fact]
    public void AFreeUpgradeTakesNoMoneyOrMaterials()
    {
        var g = new GameObject("UpgradeEquipmentPopup");
        g.SetActive(false);
        var popup = g.AddComponent<UpgradeEquipmentPopup>();
        popup.freeUpgradeType = true;
        popup.shopPriceMultiplier = 1f;
        Money = 1000;
        H.AddPlayerItem("Scrap", 1);
        popup.ClickedOnItem(new GameObject("Blaster"));
        Assert.NotNull(Assert.Single(Popups).GetComponent<ConfirmationPopup>());
        popup.FinishPurchase2();
        Assert.Equal(1, H.GetEquipmentData("Blaster").currentLevel);
        Assert.Equal(1000, Money);
        Assert.Equal(1, H.PlayerHaveItem("Scrap"));
        Assert.Null(StubEngine.LastException);
    }

    // A pickup in the world, sold or given (the level's trigger and label objects included).
    CollectableItem Pickup(string item, bool shop)
    {
        var g = new GameObject(item);
        g.SetActive(false);
        var c = g.AddComponent<CollectableItem>();
        c.itemName = item;
        c.shop = shop;
        c.iconRenderer = g.AddComponent<SpriteRenderer>();
        var trigger = new GameObject("Trigger");
        trigger.SetActive(false);
        c.myTrigger = trigger.AddComponent<InteractionTrigger>();
        c.myTrigger.myBalloon = new GameObject("Balloon");
        g.SetActive(true);
        Frames(1);
        return c;
    }

    // Pickup prices: 1.5 times the value, rounded up; disposable syringes 1500; an upgrade 400 per level owned (plus
    // one); a MerchantChip on either player halves it.
    [Theory]
    [InlineData("Scrap", 0, "", 15)]
    [InlineData("DisposableSyringe", 0, "", 1500)]
    [InlineData("DisposableSyringe", 0, "MerchantChip", 750)]
    [InlineData("Upgrade", 2, "", 1800)]
    [InlineData("Refill", 0, "", 750)]
    public void PickupPricesFollowTheRules(string item, int level, string chip, int price)
    {
        H.GetEquipmentData("IronEdge").currentLevel = level;
        if (chip != "") PlayerKit.Chips(1, chip);
        Assert.Equal(price, Pickup(item, true).itemValue);
    }

    // Buying a pickup: without the money nothing happens; with it, the price is paid and the item given, with a message.
    [Fact]
    public void BuyingAPickupPaysAndGivesTheItem()
    {
        var pickup = Pickup("Scrap", true);
        Money = 10;
        pickup.Interaction(p);
        Assert.Equal(0, H.PlayerHaveItem("Scrap"));
        Assert.Equal(10, Money);
        Assert.True(pickup.myTrigger.myBalloon.activeSelf);
        Money = 20;
        pickup.Interaction(p);
        Assert.Equal(1, H.PlayerHaveItem("Scrap"));
        Assert.Equal(5, Money);
        Assert.NotNull(Assert.Single(Popups).GetComponent<MessagePopup>());
    }

    // What the crafting table makes from the materials laid on its 4x4 grid (cell -> material index), one craft per
    // opened crafting popup.
    static string Craft(params int[] cellAndMaterial)
    {
        var g = new GameObject("CraftingPopup");
        g.SetActive(false);
        var craft = g.AddComponent<CraftingPopup>();
        craft.generatedRecipe = new CraftingRecipe { line1 = new int[4], line2 = new int[4], line3 = new int[4], line4 = new int[4] };
        craft.craftingTableParent = new GameObject("Table").transform;
        craft.craftingTableParent.SetParent(g.transform);
        for (int i = 0; i < 16; i++) new GameObject("Cell").AddComponent<CraftingTableButton>().transform.SetParent(craft.craftingTableParent);
        for (int i = 0; i < cellAndMaterial.Length; i += 2)
            craft.craftingTableParent.GetChild(cellAndMaterial[i]).GetComponent<CraftingTableButton>().materialIndex = cellAndMaterial[i + 1];
        return craft.GetGeneratedItem();
    }

    // Crafting: the pattern makes the item whose recipe it matches, wherever it lies on the table; another pattern
    // (or the same materials in another order or shape) makes nothing.
    [Fact]
    public void CraftingTableMakesTheItemOfTheMatchingRecipe()
    {
        Assert.Equal("Blaster", Craft(0, 1, 1, 2));
        Assert.Equal("Blaster", Craft(10, 1, 11, 2));
        Assert.Equal("", Craft(10, 2, 11, 1));
        Assert.Equal("", Craft(1, 1, 5, 2));
        Assert.Equal("", Craft(0, 1, 1, 2, 2, 1));
    }
}
