using UnityEngine;
using Xunit;
using static Build;

public class EnemyTests : GameTest
{
    // An enemy's life is scaled once, when it first wakes, by the save's difficulty and assist: Hard x1.4,
    // combat assist x0.75, a boss bar on Hard another x1.2, each rounded up; waking again doesn't compound it.
    [Theory]
    [InlineData(Difficulty.Medium, false, false, 100, 100)]
    [InlineData(Difficulty.Hard, false, false, 100, 140)]
    [InlineData(Difficulty.Medium, true, false, 100, 75)]
    [InlineData(Difficulty.Hard, true, true, 50, 64)]
    public void LifeIsScaledOnceByDifficultyAndAssist(Difficulty difficulty, bool assist, bool bossBar, int total, int life)
    {
        Load("GlobalGameManagerScene");
        var save = Helpers.instance.GetPlayerData();
        save.difficulty = difficulty;
        save.combatAssist = assist;
        var box = Obj("HitBox", null, false);
        box.AddComponent<EnemyHitBox>().bossBar = bossBar;
        box.GetComponent<Atributes>().totalLife = total;
        box.SetActive(true);
        box.SetActive(false);
        box.SetActive(true);
        Assert.Equal(life, box.GetComponent<Atributes>().totalLife);
    }

    // Outside the story, bosses and enemies flagged for it drop 66% of their coins; life starts full.
    [Theory]
    [InlineData(GameType.MainStory, true, 30f)]
    [InlineData(GameType.BossRush, true, 19.8f)]
    [InlineData(GameType.BossRush, false, 30f)]
    public void BossDropsAreCutOutsideTheStory(GameType mode, bool boss, float coins)
    {
        Load("GlobalGameManagerScene");
        Helpers.instance.GetPlayerData().gameType = mode;
        var box = Obj("Boss", null, false).AddComponent<EnemyHitBox>();
        box.bossBar = boss;
        box.dropValue = 30f;
        box.GetComponent<Atributes>().totalLife = 200;
        box.gameObject.SetActive(true);
        Frames(1);
        Assert.Equal(coins, box.dropValue, 3);
        Assert.Equal(200, box.myAtributes.life);
    }

    // Each kill of an enemy kind drops the next entry of its drop list, empty entries dropping nothing, and
    // the turn is shared by every enemy of that kind and wraps round. A drop the player reaches is his, as is a key he
    // picks up, each listed on the HUD as it is added.
    [Fact]
    public void DropsFollowTheListInTurnAcrossEnemiesOfAKind()
    {
        WorldObjectTests.Room("Clearing", () => { WorldObjectTests.Level(); Key(); });
        LevelController.dropInfo.Clear();
        var kind = new DropController { enemyNameID = "Slime", itemList = new System.Collections.Generic.List<string> { "Scrap", "" } };
        EnemyController Enemy()
        {
            var e = Obj("Slime", null, false).AddComponent<EnemyController>();
            e.dropController = kind;
            return e;
        }
        var a = Enemy();
        var b = Enemy();
        a.DropItem();
        b.DropItem();
        a.DropItem();
        var drops = Object.FindObjectsOfType<MaterialCollectable>();
        Assert.Equal(2, drops.Length);
        Assert.All(drops, d => Assert.Equal("Scrap", d.itemName));

        Seconds(3);
        drops[0].ItemCollected(); // as its trigger does when the player reaches it
        Object.FindObjectsOfType<KeyCollectable>()[0].KeyCollected();
        Seconds(1.5f);
        Assert.Equal(1, Helpers.instance.PlayerHaveItem("Scrap"));
        Assert.Equal(1, Helpers.instance.PlayerHaveItem("Key"));
        var lines = ItemCollectUI.instance.transform;
        Assert.True(lines.GetChild(0).gameObject.activeSelf && lines.GetChild(1).gameObject.activeSelf);
        Assert.Null(StubEngine.LastException);
    }

    // A key as a room holds it, and the level's pool of the flash its pickup shows.
    static void Key()
    {
        var g = Obj("Key", null, false);
        var body = g.AddComponent<SortingObject>();
        body.objectSprite = Obj("Sprite", g.transform).transform;
        body.groundObject = Obj("Ground", g.transform).transform;
        g.AddComponent<KeyCollectable>().mySortingObject = body;
        g.SetActive(true);
        var flash = StubEngine.NewPrefab("KeyFlash").AddComponent<SortingObject>();
        flash.objectSprite = Obj("Sprite", flash.transform).transform;
        flash.groundObject = Obj("Ground", flash.transform).transform;
        Obj("KeyCollected", Object.FindObjectsOfType<ObjectPoolManager>()[0].poolParents[0]).AddComponent<ObjectPool>().prefab = flash.gameObject;
    }

    // An enemy's parts as a level lays them out: body, sprite, rotation axis and hit box.
    internal static void Body(EnemyController e)
    {
        var body = e.GetComponent<TopdownPhysics>();
        body.objectSprite = Obj("Sprite", e.transform).transform;
        body.groundObject = Obj("Ground", e.transform).transform;
        body.myCollider = e.gameObject.AddComponent<BoxCollider2D>();
        e.myAnimator = body.objectSprite.gameObject.AddComponent<SpriteAnimator>();
        e.myAnimator.mySpriteRenderer = body.objectSprite.gameObject.AddComponent<SpriteRenderer>();
        e.spriteRotationAxis = Obj("Axis", e.transform).AddComponent<Rotate>();
        e.myHitBox = Obj("HitBox", e.transform).AddComponent<EnemyHitBox>();
        e.myHitBox.myController = e;
    }

    // A room with a level and an enemy in it.
    static void Arena()
    {
        LevelTests.Level();
        var e = Obj("Slime").AddComponent<EnemyController>();
        Body(e);
        e.myHitBox.GetComponent<Atributes>().totalLife = 10;
    }

    // An enemy that fell to its death in a room stays dead there when the room is entered again; one of the same
    // name in another room doesn't.
    [Fact]
    public void AnEnemyKilledInARoomStaysDeadThere()
    {
        LevelController.deceasedEnemiesInfo.Clear();
        var map = LevelTests.Map("Clearing", "Cave");
        StubEngine.RegisterScene("Clearing", Arena);
        StubEngine.RegisterScene("Cave", Arena);
        map.LoadRoom("Clearing", false);
        Seconds(0.5f);
        var slime = LevelController.instance.roomEnemyList[0];
        Assert.True(slime.gameObject.activeSelf);
        slime.DeathByHole();
        Assert.False(slime.gameObject.activeSelf);

        map.LoadRoom("Cave", false);
        Frames(2);
        Assert.True(LevelController.instance.roomEnemyList[0].gameObject.activeSelf);
        map.LoadRoom("Clearing", false);
        Frames(2);
        var again = LevelController.instance.roomEnemyList[0];
        Assert.True(again.dead);
        Assert.False(again.gameObject.activeSelf);
    }

    // The crab asleep in its room (outside the aquarium): its Start greys it and turns off the hit box of each of its
    // colliders that has one, then poses and turns off both claws' limbs and shows the platform on its body.
    [Fact]
    public void TheSleepingCrabIsSetUpThoughAColliderHasNoHitBox()
    {
        CrabBossController crab = null;
        WorldObjectTests.Room("CrabRoom", () =>
        {
            WorldObjectTests.Level();
            crab = Obj("Crab", Obj("Boss", Obj("Arena").transform).transform, false).AddComponent<CrabBossController>();
            crab.gameObject.AddComponent<AddCameraAnchor>();
            EnemyHitBox Box(Transform parent) { return Obj("HitBox", parent).AddComponent<EnemyHitBox>(); }
            crab.myHitBox = Box(crab.transform);
            crab.heart1 = Box(crab.transform);
            crab.heart2 = Box(crab.transform);
            crab.defaultCameraBoundaries = crab.bossCameraBoundaries = new GameObject[0];
            crab.coloredSprites = new[] { crab.mySprite = crab.gameObject.AddComponent<SpriteRenderer>() };
            crab.mySprite.sharedMaterial = new Material((Shader)null);
            crab.palette1 = Blank();
            crab.colliders = new[] { crab.myHitBox.gameObject.AddComponent<BoxCollider2D>(), Obj("Shell", crab.transform).AddComponent<BoxCollider2D>() };
            crab.addedPlatform = Obj("Platform", crab.transform, false);
            CrabBossClaw Claw()
            {
                var claw = Obj("Claw", crab.transform).AddComponent<CrabBossClaw>();
                claw.myHitBox = Box(claw.transform);
                claw.myLimb = Obj("Limb", claw.transform).AddComponent<SegmentedLimb>();
                claw.myLimb.beginningPos = claw.myLimb.endingPos = claw.transform;
                return claw;
            }
            crab.claw1 = Claw();
            crab.claw2 = Claw();
            crab.gameObject.SetActive(true);
        });
        Assert.True(crab.addedPlatform.activeSelf);
        Assert.False(crab.myHitBox.enabled);
        Assert.False(crab.claw1.myLimb.enabled || crab.claw2.myLimb.enabled);
        Assert.Null(StubEngine.LastException);
    }
}
