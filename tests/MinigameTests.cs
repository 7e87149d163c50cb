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
    // template whose copies stay still (an enemy's own behaviour needs more of a level).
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
        Lists.instance.npcDatabase.npcList = new NPCObject[0];
        Save.npcData = new System.Collections.Generic.List<NPCData> { new NPCData("AvatarNPC", 48, new System.Collections.Generic.List<string>(), "") };
        Seconds(1);
        var gym = GymMinigame.instance;
        gym.StartCoroutine(gym.Challenge());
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

    // A label in the game's own text component with the line layout it writes into, under a hidden holder (not drawn).
    internal static FText Text(Transform labels)
    {
        var text = Ui("Text", labels).AddComponent<FText>();
        text.linesParent = Ui("Lines", text.transform).GetComponent<RectTransform>();
        text.linesParent.gameObject.AddComponent<UnityEngine.UI.GridLayoutGroup>();
        text.lineModel = Prefab("Line");
        text.lineModel.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
        return text;
    }

    static RectTransform Rect(string name, Transform parent, bool active = true) { return Ui(name, parent, active).GetComponent<RectTransform>(); }

    // The card table as its popup lays it out: the info labels, the selection frame, both hands with their draw points,
    // three field slots a side, both players' stamina and life boxes, the turn banner, the message window and a card
    // template with its faces.
    static CardGamePopup CardTable()
    {
        var g = Ui("CardGamePopup", null, false);
        var game = g.AddComponent<CardGamePopup>();
        var labels = Ui("Labels", g.transform, false).transform;
        game.cardName = Text(labels);
        game.cardDescription = Text(labels);
        game.cardType = Text(labels);
        game.cardChipSlots = Text(labels);
        game.cardHealth = Text(labels);
        game.damageText = Text(labels);
        game.cardSelection = Rect("Selection", g.transform);
        var frame = Ui("Frame", game.cardSelection);
        Ui("Sparks", frame.transform).AddComponent<ParticleSystem>();
        Ui("Outline", frame.transform).AddComponent<UnityEngine.UI.Image>();
        game.highlightContainer = Ui("Highlight", g.transform).transform;
        game.drawCardOrigin = Ui("Deck", g.transform).transform;
        game.endTurnButton = Ui("EndTurn", g.transform);
        game.attackPopup = Ui("AttackPopup", g.transform, false).AddComponent<CardGameAttackPopup>();
        CardFieldSlot Slot(bool opponent)
        {
            var slot = Ui("Slot", g.transform).AddComponent<CardFieldSlot>();
            slot.opponentField = opponent;
            slot.slotLight = Ui("Light", slot.transform, false);
            slot.heartIcon = Ui("Heart", slot.transform, false);
            return slot;
        }
        game.playerFieldSlots = new[] { Slot(false), Slot(false), Slot(false) };
        game.opponentFieldSlots = new[] { Slot(true), Slot(true), Slot(true) };
        game.playersInterface = new CardGamePlayerInterface[2];
        for (int i = 0; i < 2; i++)
        {
            var box = game.playersInterface[i] = Ui("Player" + i, g.transform).AddComponent<CardGamePlayerInterface>();
            box.staminaBarContainer = Rect("Stamina", box.transform);
            box.staminaBarFill = Rect("Fill", box.staminaBarContainer);
            box.staminaBarMaxIndicator = Rect("Max", box.staminaBarContainer);
            box.staminaBarDepletion = Rect("Depletion", box.staminaBarContainer);
            box.particles = Ui("Particles", box.transform);
            box.heartParticles = Ui("Hearts", box.transform).AddComponent<ParticleSystem>();
            box.staminaText = Text(labels);
            box.deckText = Text(labels);
            box.heartText = Text(labels);
        }
        Ui("Hand", g.transform).AddComponent<CardHandController>().GetComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
        var opponent = Ui("OpponentHand", g.transform).AddComponent<OpponentCardHandController>();
        opponent.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 40);
        opponent.p2DrawCardOrigin = Ui("OpponentDeck", g.transform).transform;
        var banner = Ui("TurnMessage", g.transform).AddComponent<CardGameTurnMessage>();
        banner.text = Text(labels);
        banner.bg = Rect("Background", banner.transform, false);
        Ui("MessageWindow", g.transform).AddComponent<CardGameMessageWindow>().myText = Text(labels);

        var card = Prefab("Card").AddComponent<CardController>();
        card.cardSideLeft = Rect("Left", card.transform);
        card.spritesParent = Rect("Face", card.transform);
        card.cardBack = Rect("Back", card.transform);
        card.cardSideRight1 = Rect("Right1", card.transform);
        card.cardSideRight2 = Rect("Right2", card.transform);
        card.cardSideRight3 = Rect("Right3", card.transform);
        card.cardSideRight4 = Rect("Right4", card.transform);
        card.cardSideRight5 = Rect("Right5", card.transform);
        card.cardSideRight6 = Rect("Right6", card.transform);
        card.cardSideRight7 = Rect("Right7", card.transform);
        card.cardFaceLightning = Ui("Lightning", card.transform).AddComponent<UnityEngine.UI.Image>();
        card.subSelectionOutline = Ui("Outline", card.transform, false);
        game.cardPrefab = card.gameObject;
        g.SetActive(true);
        return game;
    }

    // One turn at the card table: both sides are dealt five cards and start at 20 life; the player draws a sixth, sets a
    // hand card on a field slot and ends the turn; the opponent then draws and play comes back to the player, who draws
    // again. Ending the turn while the cards are still being dealt is ignored.
    [Fact]
    public void ACardGameTurnDealsSetsACardAndPassesPlay()
    {
        WorldObjectTests.Room("CardRoom", () => { WorldObjectTests.Level(); CardTable(); });
        var game = CardGamePopup.instance;
        var hand = CardHandController.instance.transform;
        var opponentHand = OpponentCardHandController.instance.transform;
        Seconds(0.5f);
        game.EndTurn();
        Seconds(3);
        Assert.True(game.playerTurn);
        Assert.Equal(6, hand.childCount);
        Assert.Equal(5, opponentHand.childCount);
        Assert.All(game.playersInterface, p => Assert.Equal(20, p.currentLife));
        Assert.True(PlayerInfo.cutscene);

        var card = hand.GetChild(2).GetComponent<CardController>();
        card.OnClick();
        Assert.Same(card, game.highlightedCard);
        game.playerFieldSlots[1].OnClick();
        Assert.Same(card, game.playerFieldSlots[1].currentCardOnThisField);
        Assert.True(card.cardOnField);
        Assert.Same(game.playerFieldSlots[0], game.FindEmptySlot(0));

        game.EndTurn();
        Frames(1);
        Assert.False(game.playerTurn);
        Seconds(1.2f);
        Assert.True(game.opponentTurn);
        Seconds(4);
        Assert.Equal(6, opponentHand.childCount);
        Assert.False(game.opponentTurn);
        Assert.True(game.playerTurn);
        Assert.Equal(6, hand.childCount);
        Assert.Null(StubEngine.LastException);
    }
}
