// The room games: a puzzle of bulbs hit in order, the gym's parry drill and the card game, in a room loaded through the map.
using System.Linq;
using UnityEngine;
using Xunit;
using static Build;

public class MinigameTests : GameTest
{
    static PlayerData Save { get { return Helpers.instance.GetPlayerData(); } }

    // A bulb as a room holds it: its sorting body, the hit box it is struck through, its animator and (unlit) spotlight.
    static BulbButton Bulb(int i, GameObject puzzle)
    {
        var g = Obj("Bulb" + i, null, false);
        var body = g.AddComponent<SortingObject>();
        body.objectSprite = Obj("Sprite", g.transform).transform;
        body.groundObject = Obj("Ground", g.transform).transform;
        var bulb = g.AddComponent<BulbButton>();
        bulb.myEnemyHitBox = Obj("HitBox", g.transform).AddComponent<EnemyHitBox>();
        bulb.mySpriteAnimator = body.objectSprite.gameObject.AddComponent<SpriteAnimator>();
        body.objectSprite.gameObject.AddComponent<SpriteAnimations>();
        bulb.mySpriteAnimator.mySpriteRenderer = body.objectSprite.gameObject.AddComponent<SpriteRenderer>();
        bulb.mySpotlightCaller = Obj("Spotlight", g.transform, false).AddComponent<CallSpotlight>();
        bulb.messageRecievers = new[] { puzzle };
        bulb.canBeTurnedOff = true;
        g.SetActive(true);
        return bulb;
    }

    static void Puzzle()
    {
        WorldObjectTests.Level();
        var g = Obj("Puzzle", null, false);
        var puzzle = g.AddComponent<OrderedButtonsPuzzle>();
        puzzle.numberedPadsSprite = new[] { Blank(), Blank(), Blank() };
        puzzle.puzzleSolvedData = "LabBulbsSolved";
        puzzle.message = "Open";
        puzzle.messageReciever = Obj("Door");
        for (int i = 0; i < 3; i++)
            puzzle.buttons.Add(new ButtonAndPad { myButton = Bulb(i, g), myPad = Obj("Pad" + i).AddComponent<SpriteRenderer>() });
        g.SetActive(true);
    }

    // A hit as the bulb's hit box reports it to the bulb (its damage path needs a level's effects and the striking player).
    static void Strike(BulbButton bulb) { bulb.myEnemyHitBox.hitDelegate(Obj("Sword").AddComponent<Atributes>()); }
    static void Hit(BulbButton bulb)
    {
        Strike(bulb);
        Frames(7);
    }

    // The bulbs are numbered in a shuffled order; lighting all of them out of that order turns them all off again and
    // solves nothing, lighting them in order solves the puzzle and saves it. A second hit in the same moment counts once.
    [Fact]
    public void BulbsLitInTheirOrderSolveThePuzzle()
    {
        WorldObjectTests.Room("Lab", Puzzle);
        Seconds(0.5f);
        var puzzle = GameObject.Find("Puzzle").GetComponent<OrderedButtonsPuzzle>();
        var order = puzzle.buttons.Select(b => b.myButton).OrderBy(b => b.targetOrderedIndex).ToArray();
        Assert.Equal(new[] { 0, 1, 2 }, order.Select(b => b.targetOrderedIndex));
        Assert.Same(puzzle.numberedPadsSprite[1], puzzle.buttons.First(b => b.myButton == order[1]).myPad.sprite);

        Hit(order[1]);
        Hit(order[0]);
        Assert.True(order[1].active && order[0].active);
        Hit(order[2]);
        Assert.All(order, b => Assert.False(b.active));
        Assert.DoesNotContain("LabBulbsSolved", Save.dataStrings);

        Strike(order[0]);
        Strike(order[0]);
        Frames(7);
        Assert.True(order[0].active);
        Hit(order[1]);
        Hit(order[2]);
        Assert.All(order, b => Assert.True(b.active));
        Assert.Contains("LabBulbsSolved", Save.dataStrings);
        Assert.Null(StubEngine.LastException);
    }

    // The gym as its room holds it: the trainer, the parry counter (its label not drawn), two spawn points and a spider
    // template whose copies stay still (an enemy's own behaviour needs more of a level). Beside the global managers, the
    // cutscene controller the round ends through (the host's global scene has none yet).
    static void Gym()
    {
        WorldObjectTests.Level();
        var gym = Obj("Gym").AddComponent<GymMinigame>();
        gym.challengeMusic = "event:/music/challenge";
        gym.myNPC = Obj("Trainer", null, false).AddComponent<AvatarNPC>();
        gym.inGameText = Obj("Counter", Obj("Labels", gym.transform, false).transform).AddComponent<ShowInGameText>();
        gym.originPoints = new[] { Obj("West").transform, Obj("East").transform };
        gym.originPoints[1].position = Vector3.right * 20;
        gym.spiderPrefab = StubEngine.NewPrefab("Spider");
        gym.spiderPrefab.SetActive(false);
        gym.spiderPrefab.AddComponent<EnemyController>().mySpawner = gym.spiderPrefab.AddComponent<EnemyVisibilitySpawner>();
        gym.sharkPrefab = gym.slugPrefab = gym.spiderPrefab;
    }

    // An endurance round: parries and deflected bullets count (a critical hit only counts in the spider drill), the music
    // rises with them, spiders come in from the point away from the player, and the first hit on the player ends the round
    // with the count saved as the new record.
    [Fact]
    public void AGymRoundCountsParriesUntilThePlayerIsHit()
    {
        WorldObjectTests.Room("Gym", Gym);
        var cutscenes = Obj("CutsceneController", GlobalGameManager.instance.transform).AddComponent<CutsceneController>();
        cutscenes.fadeSprite = Obj("Fade", cutscenes.transform).AddComponent<SpriteRenderer>();
        Lists.instance.npcDatabase.npcList = new NPCObject[0];
        Save.npcData = new System.Collections.Generic.List<NPCData> { new NPCData("AvatarNPC", 48, new System.Collections.Generic.List<string>(), "") };
        Seconds(1);
        var gym = GymMinigame.instance;
        gym.StartCoroutine("EnduranceMinigame");
        Seconds(1);
        Assert.True(gym.duringMinigame);
        var spider = Assert.Single(gym.spawnedEnemies);
        Assert.Equal(20f, spider.transform.position.x);
        for (int i = 0; i < 6; i++) gym.EnemyParry();
        gym.BulletDeflected();
        gym.EnemyCriticalHit();
        Assert.Equal(7, gym.numberOfParries);
        float level;
        FmodMusicController.instance.currentMusicEvent.getParameterValue("parrychallenge", out level);
        Assert.Equal(1f, level);

        gym.PlayerGotHit();
        Seconds(3);
        Assert.True(spider == null);
        Assert.Equal(7, Save.parryChallengeRecord);
        Assert.NotNull(Assert.Single(PopupManager.instance.currentPopups).GetComponent<MessagePopup>());
        Assert.Null(StubEngine.LastException);
    }
}
