// A cutscene played and skipped, and a boss fight, in a room with the players, a level and its camera.
using UnityEngine;
using Xunit;
using static Build;

public class BossCutsceneTests : GameTest
{
    // The global managers (the HUD among them) and a room, entered through the map, that holds the players, a level
    // and its camera.
    internal static PlayerInfo Room()
    {
        var map = LevelTests.Map("Clearing");
        PlayerKit.World();
        PlayerKit.Data.dataStrings.Remove("Iris"); // no Iris bot in this room
        StubEngine.RegisterScene("Clearing", RoomObjects);
        map.LoadRoom("Clearing", false);
        Seconds(1);
        var p = PlayersManager.instance.playerObjects[0];
        p.myCharacter.myPhysics.grounded = true;
        return p;
    }

    // The room's scene: the players, with the pieces their death and respawn use (shadow, ground mark, overlay, parry
    // box, upper body, particle effects, sorting group); a level with the effect pools a hit and a death ask for; its
    // camera.
    internal static void RoomObjects()
    {
        foreach (var player in PlayerKit.Players().transform.parent.GetComponentsInChildren<BasicCharacterController>(true))
        {
            player.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
            player.GetComponent<TopdownPhysics>().shadowSprite = Obj("Shadow", player.transform).transform;
            player.GetComponent<TopdownPhysics>().groundObject = Obj("Ground", player.transform).transform;
            player.deathOverlay = Obj("DeathOverlay", player.transform, false);
            player.deathParticles = Obj("DeathParticles", player.transform, false);
            player.parryCollider = Obj("Parry", player.transform, false);
            var animations = player.GetComponent<BasicCharacterAnimations>();
            animations.myController = player;
            var upper = animations.myUpperBodyAnimator = Obj("UpperBody", player.transform).AddComponent<SpriteAnimator>();
            upper.mySpriteRenderer = upper.gameObject.AddComponent<SpriteRenderer>();
            upper.myReflex = Obj("Reflex", upper.transform).AddComponent<SpriteRenderer>();
            animations.myUpperBodyAnimations = upper.gameObject.AddComponent<SpriteAnimations>();
            foreach (var f in typeof(BasicCharacterController).GetFields())
                if (f.FieldType == typeof(ParticleSystem)) f.SetValue(player, Obj(f.Name, player.transform).AddComponent<ParticleSystem>());
            player.GetComponent<TopdownPhysics>().SetDependencies(); // as its first ground check does; the physics stay off
        }
        LevelTests.Level();
        var level = Object.FindObjectsOfType<LevelController>()[0];
        level.locationPopupPrefab = StubEngine.NewPrefab("LocationPopup");
        var effects = Object.FindObjectsOfType<ObjectPoolManager>()[0].poolParents[0];
        foreach (var name in new[] { "HitParticleSmaller", "Explosion" })
            Obj(name, effects).AddComponent<ObjectPool>().prefab = StubEngine.NewPrefab("Effect");
        LostBolts(level, effects);
        var cam = Obj("CameraSystem", null, false).AddComponent<CameraSystem>();
        cam.cameraView = Obj("Camera", cam.transform).AddComponent<Camera>();
        cam.UICamera = Obj("UICamera", cam.transform).AddComponent<Camera>();
        cam.silhouetteRenderer = Obj("Silhouette", cam.transform).AddComponent<SpriteRenderer>();
        level.cameraSystem = cam;
        cam.gameObject.SetActive(true);
    }

    // The ball that keeps the bolts a death drops (hidden until then), and the pools of the bolts it pays back and of
    // their trails.
    static void LostBolts(LevelController level, Transform pools)
    {
        var ball = level.parafusoBall = Obj("ParafusoBall", null, false).AddComponent<ParafusoBallCollectable>();
        var body = ball.gameObject.AddComponent<TopdownPhysics>();
        body.objectSprite = Obj("Sprite", ball.transform).transform;
        body.groundObject = Obj("Ground", ball.transform).transform;
        body.shadowSprite = Obj("Shadow", ball.transform).transform;
        ball.gameObject.AddComponent<BoxCollider2D>();
        ball.parafusoSprite = Obj("Bolt", Obj("Icon", body.objectSprite).transform);
        ball.parafusoSprite.AddComponent<SpriteRenderer>();
        ball.parafusoCollectedAnimation = Obj("Collected", ball.transform, false);
        ball.popupPrefab = Prefab("BoltsRecovered");
        var bolt = StubEngine.NewPrefab("Bolt").AddComponent<ParafusoCollectable>();
        bolt.myCollider = bolt.gameObject.AddComponent<BoxCollider2D>();
        bolt.myCollider.isTrigger = true; // it reaches the player by its flight (the stand-in knows no layers that never collide)
        bolt.spritePivot = Obj("Pivot", bolt.transform).transform;
        (level.parafusoPool = Obj("Bolts", pools).AddComponent<ObjectPool>()).prefab = bolt.gameObject;
        var trail = StubEngine.NewPrefab("Trail").AddComponent<TrailController>();
        Obj("Line", trail.transform).AddComponent<TrailRenderer>();
        trail.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
        (level.trailPool = Obj("Trails", pools).AddComponent<ObjectPool>()).prefab = trail.gameObject;
    }

    // Iris's contacts tutorial plays once the player holds meteor dust and stands still: the HUD hides for it, three
    // skip presses end it and give the HUD back, and it stays seen, so the room's next visit doesn't play it again.
    // Without meteor dust it doesn't start.
    [Fact]
    public void ACutsceneIsSkippedAndStaysSeen()
    {
        Room();
        var save = PlayerKit.Data;
        save.dataStrings.Add("Iris");
        var hud = GlobalGameManager.instance.inGameHUD;
        Obj("Tutorial").AddComponent<IrisContactsListTutorial>();
        Seconds(1);
        Assert.False(PlayerInfo.cutscene);
        Assert.True(hud.activeSelf);

        save.playerItems.Add(new PlayerItemData("MeteorDust", 1));
        Obj("Tutorial").AddComponent<IrisContactsListTutorial>();
        Seconds(1);
        Assert.True(PlayerInfo.cutscene && CutsceneController.instance.cutscene);
        Assert.False(hud.activeSelf);
        Assert.Contains("IrisContactsListTutorial", save.dataStrings);
        Press(KeyCode.Escape);
        Assert.True(Lists.instance.skipCutsceneInputText.activeSelf);
        Press(KeyCode.Escape);
        Press(KeyCode.Escape);
        Frames(2);
        Assert.False(PlayerInfo.cutscene);
        Assert.True(hud.activeSelf);
        Assert.False(Lists.instance.skipCutsceneInputText.activeSelf);

        Obj("Tutorial").AddComponent<IrisContactsListTutorial>();
        Seconds(1);
        Assert.False(PlayerInfo.cutscene);
        Assert.Single(save.dataStrings.FindAll(s => s == "IrisContactsListTutorial"));
    }

    // A villager whose time has run out turns into its enemy once no other cutscene plays and the camera sees it: the
    // cutscene flashes it, shows the transformation, lets the enemy out where it stood, gives the game back and saves
    // it.
    [Fact]
    public void AVillagerWhoseTimeRanOutTurnsIntoItsEnemy()
    {
        Room();
        Lists.instance.npcDatabase.npcList = new[] { new NPCObject { npcName = "Rat" } };
        var npc = Obj("Rat", null, false).AddComponent<NPCCharacter>();
        npc.npcName = "Rat";
        npc.interactionTrigger = Obj("Trigger", npc.transform);
        var body = npc.GetComponent<TopdownPhysics>();
        body.objectSprite = Obj("Sprite", npc.transform).transform;
        body.groundObject = Obj("Ground", npc.transform).transform;
        npc.myAnimator = body.objectSprite.gameObject.AddComponent<SpriteAnimator>();
        npc.myRenderer = npc.myAnimator.mySpriteRenderer = body.objectSprite.gameObject.AddComponent<SpriteRenderer>();
        var enemy = Obj("RatEnemy", null, false).AddComponent<EnemyController>();
        EnemyTests.Body(enemy);
        npc.myTargetEnemy = enemy.gameObject;
        npc.gameObject.SetActive(true);
        npc.StartCoroutine(npc.WaitForTransformation());
        Seconds(2);
        Assert.True(PlayerInfo.cutscene);
        Seconds(9);
        Assert.False(PlayerInfo.cutscene);
        Assert.True(enemy.gameObject.activeSelf && enemy.npcUnsighted);
        Assert.False(npc.gameObject.activeSelf);
        Assert.Contains("Ratunsighted", PlayerKit.Data.dataStrings);
        Assert.Null(StubEngine.LastException);
    }

    // The ending in the SavedRaquel ending (a player carried Raquel out; Olga and Vana gone): the tombstone scene plays
    // (Alma reads the names, Raquel answers), and at the cliff Alma is there with Raquel once it fades in.
    [Fact]
    public void TheEndingKeepsRaquelWhenSheWasSaved()
    {
        Load("GlobalGameManagerScene");
        Lists.instance.npcDatabase.npcList = new[] { new NPCObject { npcName = "OlgaNPC" }, new NPCObject { npcName = "VanaNPC" } };
        var ending = Obj("Ending").AddComponent<EndingCutscene>();
        ending.enabled = false; // its Start would play the whole ending; only the tombstone and the cliff are started
        ending.fadeSprite = Obj("Fade", ending.transform).AddComponent<SpriteRenderer>();
        ending.fadeSprite.color = Color.black;
        foreach (var name in new[] { "tombstoneScene", "cliffScene", "bikeSprite", "irisSprite", "raquelSprite", "cat" })
            typeof(EndingCutscene).GetField(name).SetValue(ending, Obj(name, ending.transform, false));
        ending.almaSprite = Obj("Alma", ending.transform, false);
        ending.almaSprite.AddComponent<SpriteAnimator>().mySpriteRenderer = ending.almaSprite.AddComponent<SpriteRenderer>();
        CraterTowerExplosionCutscene.myLevel = FinalCutsceneLevel.SavedRaquel;
        try
        {
            ending.StartCoroutine("TombstoneScene");
            Seconds(0.5f);
            Assert.True(ending.tombstoneScene.activeSelf);
            ending.StopAllCoroutines();
            ending.StartCoroutine("CliffScene");
            Seconds(1.5f);
            Assert.True(ending.cliffScene.activeSelf && ending.almaSprite.activeSelf);
            Assert.True(ending.raquelSprite.activeSelf);
            Assert.Null(StubEngine.LastException);
        }
        finally { CraterTowerExplosionCutscene.myLevel = FinalCutsceneLevel.Nobody; }
    }

    // The moon goddess as her room holds her: body, sprite, shadow, rotation axis, and a hit box (no blood) with the boss
    // bar and her name.
    static MoongodessController Goddess(Vector3 at)
    {
        var g = Obj("Moongodess", null, false).AddComponent<MoongodessController>();
        g.transform.position = at;
        EnemyTests.Body(g);
        g.GetComponent<TopdownPhysics>().shadowSprite = Obj("Shadow", g.transform).transform;
        g.myHitBox.gameObject.AddComponent<BoxCollider2D>();
        g.myHitBox.bossBar = true;
        g.myHitBox.dripBlood = false;
        var life = g.myHitBox.GetComponent<Atributes>();
        life.totalLife = 30;
        life.bossName = "Moongodess";
        g.gameObject.SetActive(true);
        return g;
    }

    // The boss's fight starts when she appears: she turns to the player. Each swing of the player's sword that reaches
    // her hit box takes its damage off her life and shows her bar with her name; at no life she dies, and a swing at
    // her then does nothing; the boss bars clear and she leaves.
    [Fact]
    public void ABossTakesThePlayersHitsAndDies()
    {
        var p = Room();
        var sword = Obj("Sword", p.transform, false);
        sword.transform.localPosition = new Vector3(10, 0, 0);
        sword.layer = 11;
        sword.AddComponent<BoxCollider2D>();
        var swing = sword.AddComponent<Atributes>();
        swing.myOwner = p.myCharacter.myPhysics;
        swing.myType = HitObjectType.PlayerMelee;
        swing.damage = 20;
        var goddess = Goddess(new Vector3(10, 0, 0));
        var life = goddess.myHitBox.myAtributes;
        void Swing() { sword.SetActive(true); Seconds(0.2f); sword.SetActive(false); Seconds(0.4f); }
        Frames(2);
        Assert.True(goddess.facingDirection.x < 0);
        Swing();
        Assert.Equal(10, life.life);
        Assert.True(EnemyLifeBarPool.instance.bossNameText.gameObject.activeSelf);
        Swing();
        Assert.True(goddess.dead);
        Assert.Equal(-10, life.life);
        Swing();
        Assert.Equal(-10, life.life);
        Seconds(2);
        Assert.False(goddess.gameObject.activeSelf);
        Assert.False(EnemyLifeBarPool.instance.bossNameText.gameObject.activeSelf);
    }
}
