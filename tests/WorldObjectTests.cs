// Things a room holds: chests, terminals and the teleport map, dogs, dig holes, fish spots and item barriers, in a
// room loaded through the map.
using System;
using UnityEngine;
using Xunit;
using static Build;

public class WorldObjectTests : GameTest
{
    // The global managers, the map with one room, and that room loaded with what build() puts in it (built anew on each
    // load). The save is one from before the companion bot joins (a level would need the bot's body otherwise).
    internal static MapManager Room(string room, Action build)
    {
        var map = LevelTests.Map(room, "Elsewhere");
        Save.dataStrings.Remove("Iris");
        StubEngine.RegisterScene(room, build);
        map.LoadRoom(room, false);
        Frames(2);
        return map;
    }

    static PlayerData Save { get { return Helpers.instance.GetPlayerData(); } }

    // A dig spot as a room holds it: a box on the dig layer, its sprite and the treasure that jumps out.
    static DigHole Hole(string name, bool rare)
    {
        var g = Obj(name);
        g.layer = 9;
        g.AddComponent<BoxCollider2D>();
        var hole = g.AddComponent<DigHole>();
        hole.rareHole = rare;
        hole.mySpriteRenderer = g.AddComponent<SpriteRenderer>();
        hole.mySpriteRenderer.sprite = Blank();
        hole.openSprite = Blank();
        hole.materialTransform = Obj("Treasure", g.transform, false).transform;
        return hole;
    }

    // A dug hole is saved by name and room once, however often it is dug (a rare one also counts as a rare treasure
    // once); entering the room again shows both open and no longer diggable. (The shovel's SaveHole is called as the
    // player's dig does it: the player's shovel needs the full player body, which a test player lacks.)
    [Fact]
    public void ADugHoleIsRecordedOnce()
    {
        Room("Beach", () => { Hole("Hole", false); Hole("Rare", true); });
        var hole = GameObject.Find("Hole").GetComponent<DigHole>();
        var rare = GameObject.Find("Rare").GetComponent<DigHole>();
        Assert.True(hole.GetComponent<BoxCollider2D>().enabled);
        Assert.Null(rare.mySpriteRenderer.sprite);
        Assert.False(hole.HoleUsed());
        hole.SaveHole();
        rare.SaveHole();
        rare.SaveHole();
        Assert.True(hole.HoleUsed() && rare.HoleUsed());
        Assert.Equal(new[] { "DigHoleHoleBeach", "DigHoleRareBeach", "RareTreasureBeach" }, Save.dataStrings.FindAll(s => s.EndsWith("Beach")));
        Assert.Equal(1, Save.numberOfRareTreasuresDig);

        MapManager.instance.LoadRoom("Beach", false);
        Frames(2);
        foreach (var name in new[] { "Hole", "Rare" })
        {
            var again = GameObject.Find(name).GetComponent<DigHole>();
            Assert.False(again.GetComponent<BoxCollider2D>().enabled);
            Assert.Same(again.openSprite, again.mySpriteRenderer.sprite);
        }
        Assert.Null(StubEngine.LastException);
    }

    // The digger's welcome was saved but the game was left before he handed over the shovel: on the next visit the
    // shovel is given, with its popup, the dig arrows show over the unused holes and time holds until the photos are
    // found.
    [Fact]
    public void AWelcomeLeftBeforeTheShovelGivesItOnTheNextVisit()
    {
        Room("DigSite", () =>
        {
            Level();
            Lists.instance.npcDatabase.npcList = new[] { new NPCObject { npcName = "DrillNPC", totalHours = 48 } };
            var items = new System.Collections.Generic.List<ItemObject>(Lists.instance.itemDatabase.itemList) { new ItemObject("Shovel", ItemType.questItem, 0) };
            Lists.instance.itemDatabase.itemList = items.ToArray();
            Save.dataStrings.Add("NPCWelcomeDrillNPC");
            var npc = Obj("DrillNPC", null, false).AddComponent<DrillNPC>();
            npc.npcName = "DrillNPC";
            npc.interactionTrigger = Obj("Trigger", npc.transform, false);
            var welcome = Obj("Welcome").AddComponent<DrillNPCWelcome>();
            welcome.myNPC = npc;
            welcome.digTutorialArrows = new[] { Obj("Arrow", Hole("Hole", false).transform, false) };
        });
        Assert.Equal(1, Helpers.instance.PlayerHaveItem("Shovel"));
        Assert.True(GameObject.Find("Arrow").activeSelf);
        Assert.True(LevelController.instance.dontPassTime);
        Seconds(1);
        Assert.NotNull(Assert.Single(PopupManager.instance.currentPopups).GetComponent<MessagePopup>());
    }

    // A room's energy puzzle with one platform: the ball laid on it once the room has settled slides onto it, the
    // platform lights and, being the last one off, the room's puzzle is solved.
    [Fact]
    public void AnEnergyBallLaidOnTheLastPlatformSolvesThePuzzle()
    {
        int solved = 0;
        EnergyPlatform energy = null;
        Transform ball = null;
        Room("Reactor", () =>
        {
            Level();
            Obj("Puzzle").AddComponent<RoomPuzzleController>().puzzleSolvedDelegate = () => solved++;
            var platform = Obj("EnergyPlatform", null, false);
            var ground = platform.AddComponent<SortingObject>();
            ground.objectSprite = Obj("Sprite", platform.transform).transform;
            ground.groundObject = Obj("Ground", platform.transform).transform;
            platform.AddComponent<BoxCollider2D>();
            energy = platform.AddComponent<EnergyPlatform>();
            energy.mySpriteAnimator = ground.objectSprite.gameObject.AddComponent<SpriteAnimator>();
            energy.mySpriteAnimator.mySpriteRenderer = ground.objectSprite.gameObject.AddComponent<SpriteRenderer>();
            energy.particleEffect = Obj("Particles", platform.transform, false);
            energy.messageRecievers = new GameObject[0];
            energy.energizedSound = "";
            platform.SetActive(true);
            var g = Obj("EnergyBall", null, false);
            g.transform.position = new Vector3(5, 0, 0);
            var body = g.AddComponent<TopdownPhysics>();
            body.objectSprite = Obj("Sprite", g.transform).transform;
            body.groundObject = Obj("Ground", g.transform).transform;
            body.myCollider = Obj("Body", g.transform).AddComponent<BoxCollider2D>();
            var holdable = g.AddComponent<HoldableObject>();
            holdable.myProjectileSimulator = Obj("Simulator", g.transform, false);
            holdable.spriteRotationComponent = body.objectSprite.gameObject.AddComponent<Rotate>();
            holdable.mySpriteRenderer = body.objectSprite.gameObject.AddComponent<SpriteRenderer>();
            Obj("Trigger", g.transform).AddComponent<HoldableObjectTrigger>().myHoldableObject = holdable;
            g.SetActive(true);
            ball = g.transform;
        });
        Seconds(3.5f);
        ball.position = energy.transform.position + Vector3.right * 0.5f;
        Seconds(1);
        Assert.True(energy.active);
        Assert.Equal(energy.transform.position, ball.position);
        Assert.Equal(1, solved);
    }

    // A fish spot: the first catch saves the time it was fished, a second doesn't move that time; after two catches the
    // spot hides, and it comes back (with its save entry gone) once more than ten minutes have passed. (A catch is
    // counted and the spot checked as the player's fishing does after a catch.)
    [Fact]
    public void AFishSpotHidesAfterCatchesUntilTimePasses()
    {
        Room("Lake", () =>
        {
            var g = Obj("Spot");
            g.AddComponent<FishSpot>().particlesParent = Obj("Bubbles", g.transform).transform;
        });
        var spot = GameObject.Find("Spot").GetComponent<FishSpot>();
        Seconds(0.3f);
        Assert.False(spot.deactivated);
        Save.currentGameplayTime.minutes = 5;
        spot.AddUse();
        spot.CheckIfDisappear();
        Save.currentGameplayTime.minutes = 8;
        spot.AddUse();
        spot.CheckIfDisappear();
        var saved = Assert.Single(Save.usedFishLocations);
        Assert.Equal(5f, saved.minutes);
        Assert.True(spot.deactivated);
        Assert.False(spot.particlesParent.gameObject.activeSelf);
        Seconds(5);
        Assert.True(spot.deactivated);

        Save.currentGameplayTime.minutes = 16;
        Seconds(5);
        Assert.False(spot.deactivated);
        Assert.True(spot.particlesParent.gameObject.activeSelf);
        Assert.Empty(Save.usedFishLocations);
        Assert.Null(StubEngine.LastException);
    }

    // What a level's room has around its objects: the level, a camera rig and the players.
    internal static void Level()
    {
        LevelTests.Level();
        var cam = Obj("CameraSystem", null, false).AddComponent<CameraSystem>();
        cam.cameraView = Obj("Camera", cam.transform).AddComponent<Camera>();
        cam.UICamera = Obj("UICamera", cam.transform).AddComponent<Camera>();
        cam.gameObject.SetActive(true);
        var level = GameObject.Find("Level").GetComponent<LevelController>();
        level.cameraSystem = cam;
        level.locationPopupPrefab = StubEngine.NewPrefab("LocationPopup");
        PlayerKit.World();
        PlayerKit.Players();
    }

    // A chest as a room holds it: its sorting body, the ground box on it, the animator, hologram, spotlight and dust ping.
    static ItemChest Chest(string name)
    {
        var g = Obj(name, null, false);
        var body = g.AddComponent<SortingObject>();
        body.objectSprite = Obj("Sprite", g.transform).transform;
        body.groundObject = Obj("Ground", g.transform).transform;
        var chest = g.AddComponent<ItemChest>();
        chest.myCollider = Obj("Top", g.transform).AddComponent<BoxCollider2D>();
        chest.myCollider.gameObject.AddComponent<ElevatedGround>();
        chest.myAnimator = body.objectSprite.gameObject.AddComponent<SpriteAnimator>();
        chest.myAnimator.mySpriteRenderer = body.objectSprite.gameObject.AddComponent<SpriteRenderer>();
        chest.interactionTrigger = Obj("Trigger", g.transform);
        chest.ItemHologram = Obj("Hologram", g.transform, false).AddComponent<SpriteRenderer>();
        Obj("Glow", chest.ItemHologram.transform);
        chest.spotlightObject = Obj("Spotlight", g.transform, false);
        var collected = Obj("Collected", g.transform, false);
        Obj("Glow", collected.transform);
        chest.collectedSprite = Obj("Icon", collected.transform).AddComponent<SpriteRenderer>();
        chest.dustIcon = Obj("DustIcon", g.transform, false);
        chest.dustIcon.AddComponent<SpriteRenderer>();
        chest.meteorPing = Obj("Ping", g.transform, false);
        chest.chestShadow = Obj("Shadow", g.transform);
        g.SetActive(true);
        return chest;
    }

    static void Open(ItemChest chest)
    {
        chest.Interaction(PlayersManager.instance.players[0]);
        Seconds(3);
    }

    // A chest gives its item once: the item is added, the chest saved as opened (and the save written) and shown closed
    // when the room is entered again. An item the player owns is refused: nothing is added or saved, the offer to break
    // it for bolts declined leaves the chest to be opened again.
    [Fact]
    public void AChestGivesItsItemOnceAndRefusesAnOwnedOne()
    {
        Room("Clearing", () => { Level(); Chest("NewChest"); Chest("OwnedChest"); });
        Lists.instance.chestList.areas = new System.Collections.Generic.List<AreaChestList> { new AreaChestList("Forest") };
        foreach (var c in new[] { "NewChest WarAxe", "OwnedChest Blaster" })
            Lists.instance.chestList.areas[0].chestList.Add(new ChestObject { roomName = "Clearing", chestName = c.Split(' ')[0], reward = c.Split(' ')[1] });
        var chest = GameObject.Find("NewChest").GetComponent<ItemChest>();
        var owned = GameObject.Find("OwnedChest").GetComponent<ItemChest>();
        Seconds(1);

        Open(chest);
        Assert.Equal(1, Helpers.instance.PlayerHaveItem("WarAxe"));
        Assert.True(chest.ObjectRegistred());
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataDir, "GlobalGameData.dat")));
        PopupManager.instance.ClosePopup();
        Seconds(1);
        Assert.False(PlayerInfo.cutscene);
        Assert.False(chest.interactionTrigger.activeSelf);

        Open(owned);
        Assert.Single(Save.currentWeapons.FindAll(w => w.equipmentName == "Blaster"));
        PopupManager.instance.ClosePopup();
        Frames(2);
        Assert.NotNull(Assert.Single(PopupManager.instance.currentPopups).GetComponent<ConfirmationPopup>());
        PopupManager.instance.ClosePopup();
        Seconds(1);
        Assert.False(owned.ObjectRegistred());
        Assert.True(owned.interactionTrigger.activeSelf);

        MapManager.instance.LoadRoom("Clearing", false);
        Seconds(1);
        Assert.False(GameObject.Find("NewChest").GetComponent<ItemChest>().interactionTrigger.activeSelf);
        Assert.True(GameObject.Find("OwnedChest").GetComponent<ItemChest>().interactionTrigger.activeSelf);
        Assert.Null(StubEngine.LastException);
    }

    // A barrier door as a room holds it, closed: the box that blocks the way (ground that the hookshot reads) and the
    // parent of its bars.
    static BarrierDoor Door()
    {
        var g = Obj("Door", null, false);
        g.transform.position = new Vector3(0, 6, 0);
        var door = g.AddComponent<BarrierDoor>();
        door.myCollider = Obj("Block", g.transform).AddComponent<BoxCollider2D>();
        door.myCollider.gameObject.AddComponent<ElevatedGround>();
        door.barsParent = Obj("Bars", g.transform).transform;
        door.doorClosed = true;
        g.SetActive(true);
        return door;
    }

    // Once the player has played in the room, opening a closed door stops time and the players while the camera shows
    // it; a request to close it while that runs ends the door's cutscene: time, the players and the camera come back.
    [Fact]
    public void ADoorClosedDuringItsOpeningCutsceneGivesTimeBack()
    {
        Room("Clearing", () => { Level(); Door(); });
        var door = GameObject.Find("Door").GetComponent<BarrierDoor>();
        Seconds(5);
        LevelController.playerInteractedWithScene = true;
        door.OpenDoorCaller();
        Frames(2);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PlayerInfo.cutscene);
        Assert.False(door.doorClosed);

        door.CloseDoorCaller();
        Seconds(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PlayerInfo.cutscene);
        Assert.False(CameraSystem.instance.scriptedMovement);
        Assert.True(door.doorClosed && door.myCollider.enabled);
        Assert.Null(StubEngine.LastException);
    }

    // A terminal as a room holds it: under its stand and the stand's holder, with its animator and spotlight.
    static Terminal Terminal()
    {
        var stand = Obj("Stand", Obj("TerminalHolder").transform);
        var g = Obj("Terminal", stand.transform, false);
        var t = g.AddComponent<Terminal>();
        t.terminalActivatedPopup = Prefab("TerminalActivated");
        t.terminalAnimator = g.AddComponent<SpriteAnimator>();
        t.mySpotlight = Obj("Spotlight", g.transform, false).AddComponent<CallSpotlight>();
        t.balloonPosition = g.transform;
        g.SetActive(true);
        return t;
    }

    static void Reach(Terminal t)
    {
        t.currentPlayer = PlayersManager.instance.players[0].myCharacter;
        t.PlayersEnteredMyTrigger();
        Frames(2);
    }

    // Reaching a terminal makes it the save's last terminal and lights it; reaching another room's moves it there.
    // One touched while the player is passing between screens is not recorded.
    [Fact]
    public void ReachingATerminalRecordsItAsTheLast()
    {
        var map = Room("Clearing", () => { Level(); Terminal(); });
        StubEngine.RegisterScene("Elsewhere", () => { Level(); Terminal(); });
        Seconds(0.5f);
        var first = GameObject.Find("Terminal").GetComponent<Terminal>();
        Assert.False(first.IsCurrentTerminalOn());
        Reach(first);
        Assert.Equal("Forest Clearing", Save.lastTerminalData.areaName + " " + Save.lastTerminalData.sceneName);
        Assert.True(first.IsCurrentTerminalOn());
        Assert.True(first.mySpotlight.enabled);

        map.LoadRoom("Elsewhere", false);
        Seconds(0.5f);
        var second = GameObject.Find("Terminal").GetComponent<Terminal>();
        ScreenTransition.playerTransitioningScreens = true;
        Reach(second);
        Assert.Equal("Clearing", Save.lastTerminalData.sceneName);
        Assert.False(second.IsCurrentTerminalOn());
        ScreenTransition.playerTransitioningScreens = false;
        Reach(second);
        Assert.Equal("Elsewhere", Save.lastTerminalData.sceneName);
        Assert.Null(StubEngine.LastException);
    }

    // The teleport map shows only the terminals the save has unlocked; choosing one records its region's terminal as
    // the last and takes the player to its room. A button that names no region does nothing.
    [Fact]
    public void TeleportGoesToAnUnlockedRegionOnly()
    {
        Room("Clearing", () => Level());
        StubEngine.RegisterScene("Elsewhere", () => { Level(); Terminal(); });
        Seconds(0.5f);
        Lists.instance.regionDatabase.regionList = new[] { new RegionDescription { regionName = "Woods", terminalArea = "Forest", terminalNode = "Elsewhere" },
            new RegionDescription { regionName = "Peak", terminalArea = "Forest", terminalNode = "Clearing" } };
        Save.dataStrings.Add("WoodsTerminal");
        var popup = Prefab("TeleportPopup");
        popup.AddComponent<PopupObject>();
        var teleport = popup.AddComponent<TeleportPopup>();
        teleport.worldMapPrefab = Prefab("WorldMap");
        var worldMap = teleport.worldMapPrefab.AddComponent<WorldMapScreenController>();
        worldMap.areaNames = new GameObject[0];
        teleport.worldMapParent = Ui("MapParent", popup.transform);
        teleport.terminalsParent = Ui("Terminals", popup.transform).transform;
        foreach (var name in new[] { "Woods", "Peak", "Nowhere" }) Button(Ui(name, teleport.terminalsParent), name).transform.position = Vector3.right * name.Length;
        teleport.lastTerminalButton = Button(Ui("LastTerminal", popup.transform), "LastTerminal").gameObject;
        teleport.returnButton = Button(Ui("Return", popup.transform), "Return").gameObject;
        PopupManager.instance.AddPopup(popup, GameObject.Find("Level"));
        Frames(2);
        var open = PopupManager.instance.currentPopups[0].GetComponent<TeleportPopup>();
        Assert.True(open.terminalsParent.Find("Woods").gameObject.activeSelf);
        Assert.False(open.terminalsParent.Find("Peak").gameObject.activeSelf);
        Assert.Same(open.terminalsParent.Find("Woods").gameObject, open.returnButton.GetComponent<TButtonNavigation>().onRight);

        open.ClickedOn(open.terminalsParent.Find("Nowhere").gameObject);
        Frames(2);
        Assert.Null(Save.lastTerminalData);
        Assert.Single(PopupManager.instance.currentPopups);

        // The restart then recharges the players at the terminal, which stops all their actions: that needs the whole
        // player body (effects, upper body) that the test players lack, so the test stops once the room is loaded and
        // takes the restart flag down itself.
        open.ClickedOn(open.terminalsParent.Find("Woods").gameObject);
        for (int i = 0; i < 300 && MapManager.instance.playerRoom.sceneName != "Elsewhere"; i++) Frames(1);
        Frames(1);
        LevelController.restartingPlayer = false;
        Assert.Equal("Forest Elsewhere", Save.lastTerminalData.areaName + " " + Save.lastTerminalData.sceneName);
        Assert.Equal("Elsewhere", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("Elsewhere", MapManager.instance.playerRoom.sceneName);
        Assert.Empty(PopupManager.instance.currentPopups);
        Assert.Null(StubEngine.LastException);
    }

    // A sprite animator with an idle animation of one blank frame.
    static SpriteAnimator Animator(string name, Transform parent, bool active = true)
    {
        var g = Obj(name, parent, active);
        var animator = g.AddComponent<SpriteAnimator>();
        animator.mySpriteRenderer = g.AddComponent<SpriteRenderer>();
        g.GetComponent<SpriteAnimations>().animationList = new[] { new SpriteAnimations.SpriteAnimationObject { animationName = "Idle",
            sprites = new[] { Blank() }, frameTimes = new[] { 0.1f } } };
        return animator;
    }

    // The on-screen keyboard that names a rescued dog: its typed-name label, key template and portrait.
    static GameObject NamePopup()
    {
        var popup = Prefab("EnterNamePopup");
        var names = popup.AddComponent<EnterNamePopup>();
        var labels = Ui("Labels", popup.transform, false).transform;
        names.maxChars = 6;
        names.charList = new[] { "A", "B" };
        names.writtenName = MinigameTests.Text(labels);
        names.keyboardGrid = Ui("Keys", popup.transform).AddComponent<UnityEngine.UI.GridLayoutGroup>();
        names.keyPrefab = Ui("Key", names.keyboardGrid.transform).AddComponent<KeyboardKey>();
        names.keyPrefab.keyLabel = MinigameTests.Text(labels);
        names.myPortrait = Animator("Portrait", popup.transform, false);
        names.confirmButton = Ui("Confirm", popup.transform);
        return popup;
    }

    // A caged dog as a room holds it: the five breeds' animators (dogID picks one), the cage, its floor, the love balloon
    // and the trigger; and the level's companion template: body, sprite, walk, bite and mood balloon.
    static void Kennel()
    {
        Level();
        var level = GameObject.Find("Level").GetComponent<LevelController>();
        var dog = StubEngine.NewPrefab("StBernard");
        var body = dog.AddComponent<TopdownPhysics>();
        body.objectSprite = Obj("Sprite", dog.transform).transform;
        body.groundObject = Obj("Ground", dog.transform).transform;
        body.shadowSprite = Obj("Shadow", dog.transform).transform;
        body.myCollider = dog.AddComponent<BoxCollider2D>();
        dog.AddComponent<Move>();
        var companion = dog.AddComponent<CompanionController>();
        companion.myPhysics = body;
        companion.myAnimator = Animator("Body", body.objectSprite);
        companion.myAnimations = companion.myAnimator.GetComponent<SpriteAnimations>();
        companion.myAttackCollider = Obj("Bite", dog.transform, false).AddComponent<BoxCollider2D>();
        companion.myAttackCollider.gameObject.AddComponent<Atributes>();
        companion.walkSpeed = companion.runSpeed = 6f;
        companion.acceleration = 30f;
        var mood = companion.myEmotionController = Animator("Mood", dog.transform).gameObject.AddComponent<DogEmotionController>();
        mood.dogID = 1;
        mood.myAnimator = mood.GetComponent<SpriteAnimator>();
        mood.myCompanionController = companion;
        level.shibaCompanion = level.stBernardCompanion = dog;
        var g = Obj("Cage", null, false);
        g.transform.position = new Vector3(3, 1, 0);
        var cage = g.AddComponent<DogRescue>();
        cage.dogID = 1;
        cage.dog0 = Animator("Shiba", g.transform, false);
        cage.dog1 = Animator("StBernard", g.transform, false);
        cage.dog2 = Animator("Doberman", g.transform, false);
        cage.dog3 = Animator("Poodle", g.transform, false);
        cage.dog4 = Animator("Cat", g.transform, false);
        cage.jailAnimator = Animator("Jail", g.transform);
        cage.jailGround = Obj("JailGround", g.transform);
        cage.loveBalloon = Obj("Love", g.transform, false);
        cage.myInteractionTrigger = Obj("Trigger", g.transform).AddComponent<InteractionTrigger>();
        cage.myInteractionTrigger.balloonPosition = cage.transform;
        cage.enterNamePopup = NamePopup();
        g.SetActive(true);
    }

    // The dogs' music, which the rescue plays (an asset's setting; the host's is empty).
    static void RescueParts()
    {
        Lists.instance.dogMusic = "event:/music/dogs";
    }

    // The dog menu as its prefab lays it out: the menu's own mood balloon, the five breeds' pictures, the berry count,
    // clock and name labels, the fade and five hearts; petting opens the breed's petting popup.
    static GameObject PetMenu()
    {
        var popup = Prefab("PetPopup");
        popup.AddComponent<PopupObject>();
        var menu = popup.AddComponent<PetPopup>();
        var labels = Ui("Labels", popup.transform, false).transform;
        menu.myEmotionController = Animator("Mood", popup.transform, false).gameObject.AddComponent<DogEmotionController>();
        menu.myEmotionController.myAnimator = menu.myEmotionController.GetComponent<SpriteAnimator>();
        menu.shibaSprite = Ui("Shiba", popup.transform, false);
        menu.stBernardSprite = Ui("StBernard", popup.transform, false);
        menu.dobermanSprite = Ui("Doberman", popup.transform, false);
        menu.poodleSprite = Ui("Poodle", popup.transform, false);
        menu.catSprite = Ui("Cat", popup.transform, false);
        menu.berryQuanty = MinigameTests.Text(labels);
        menu.hoursText = MinigameTests.Text(labels);
        menu.dogName = MinigameTests.Text(labels);
        menu.fadeImage = Ui("Fade", popup.transform, false).AddComponent<UnityEngine.UI.Image>();
        menu.heartsParent = Ui("Hearts", popup.transform).transform;
        for (int i = 0; i < 5; i++) Ui("Heart", menu.heartsParent).AddComponent<UnityEngine.UI.Image>();
        menu.fullHeart = Blank();
        menu.emptyHeart = Blank();
        menu.petStBernardPopup = Prefab("PetStBernard");
        menu.petStBernardPopup.AddComponent<PopupObject>();
        return popup;
    }

    static void PressUntil(System.Func<bool> done)
    {
        for (int i = 0; i < 60 && !done(); i++) { Press(KeyCode.Return); Frames(10); }
    }

    // Rescuing a dog: the cage opens, the dog is named on the keyboard (an empty name is refused), it is saved as
    // rescued and taken, with its starting stats, and joins the player at the cage. Then it is fed from its menu.
    [Fact]
    public void ARescuedDogIsNamedAndJoins()
    {
        Room("Kennel", Kennel);
        RescueParts();
        Seconds(0.5f);
        var cage = GameObject.Find("Cage").GetComponent<DogRescue>();
        Assert.True(cage.dog1.gameObject.activeSelf);
        cage.Interaction(PlayersManager.instance.players[0]);
        Seconds(3.5f);
        Assert.True(cage.jailOpen && cage.loveBalloon.activeSelf);
        PressUntil(() => PopupManager.instance.currentPopups.Count > 0);
        var names = Assert.Single(PopupManager.instance.currentPopups).GetComponent<EnterNamePopup>();
        names.Finish();
        Assert.Single(PopupManager.instance.currentPopups);
        names.EnterLetter("R");
        names.EnterLetter("e");
        names.EnterLetter("x");
        names.Finish();
        Frames(2);
        Press(KeyCode.Return);
        Frames(5);
        PressUntil(() => !cage.gameObject.activeSelf);
        var saved = Helpers.instance.GetDogData(1);
        Assert.Equal("Rex", saved.dogName);
        Assert.True(saved.rescued && saved.taken);
        Assert.Equal(new[] { 1f, 9f, 1299f }, new[] { (float)saved.love, (float)saved.hunger, (float)saved.sleep }); // after its mood's first tick
        Assert.Same(saved, Helpers.instance.GetCurrentDog());
        var companion = Assert.Single(LevelController.instance.currentDogs);
        Assert.Equal(cage.transform.position, companion.transform.position);
        Assert.Contains("RescuePupper", GlobalGameData.instance.currentData.achievements);
        Assert.False(PlayerInfo.cutscene);
        // It follows the player to within a step, and there shows the player's prompt to interact with it.
        var player = PlayersManager.instance.players[0].transform;
        player.gameObject.layer = 10; // the players' layer
        player.position = new Vector3(-6, 0, 0);
        Seconds(4);
        Assert.True(Vector3.Distance(companion.transform.position, player.position) < 1.5f);
        Assert.True(PetInteractionHUD.instance.p1PetHud.activeSelf);
        Assert.Null(StubEngine.LastException);

        // Feeding, from the dog menu opened at the companion: refused without a berry; a berry makes the dog less hungry
        // (by 300) and happier while it was hungry, saved to its data; a dog that is not hungry refuses it.
        var list = new System.Collections.Generic.List<ItemObject>(Lists.instance.itemDatabase.itemList) { new ItemObject("PetBerry", ItemType.material, 5) };
        Lists.instance.itemDatabase.itemList = list.ToArray();
        var mood = companion.GetComponent<CompanionController>().myEmotionController;
        var menuPrefab = PetMenu();
        PetPopup Menu()
        {
            PopupManager.instance.AddPopup(menuPrefab, companion);
            var menu = PopupManager.instance.currentPopups[0].GetComponent<PetPopup>();
            menu.SetDogID(1);
            menu.inGameEmotionController = mood;
            return menu;
        }
        var open = Menu();
        Assert.True(open.stBernardSprite.activeSelf);
        int hunger = mood.hunger;
        open.Feed();
        Assert.Equal(hunger, mood.hunger);
        Assert.Single(PopupManager.instance.currentPopups);
        PopupManager.instance.ClosePopup();
        Helpers.instance.AddPlayerItem("PetBerry", 4);
        for (int i = 0; i < 3; i++)
        {
            hunger = mood.hunger;
            int happiness = mood.happiness;
            Menu().Feed();
            Assert.Equal(System.Math.Min(1000, hunger + 300) - 1, mood.hunger); // its mood clock restarts with a tick
            Assert.Equal(happiness + (hunger < 650 ? 1 : 0), mood.happiness);
            Assert.Equal(mood.hunger, saved.hunger);
            Assert.Empty(PopupManager.instance.currentPopups);
        }
        Assert.Equal(1, Helpers.instance.PlayerHaveItem("PetBerry"));
        hunger = mood.hunger;
        Menu().Feed();
        Assert.Equal(hunger, mood.hunger);
        Assert.Equal(1, Helpers.instance.PlayerHaveItem("PetBerry"));
        Assert.Null(StubEngine.LastException);
    }

    // A handcar as a rail room holds it: on its starting waypoint (the rails' layer), with its body, ground, sprite,
    // handle and particles.
    static Handcar Cart(Vector3 at)
    {
        var waypoint = Obj("Waypoint");
        waypoint.layer = 18;
        waypoint.transform.position = at;
        waypoint.AddComponent<BoxCollider2D>();
        var g = Obj("Handcar", null, false);
        var body = g.AddComponent<TopdownPhysics>();
        body.myCollider = g.AddComponent<BoxCollider2D>();
        body.objectSprite = Obj("Sprite", g.transform).transform;
        body.groundObject = Obj("Ground", g.transform).transform;
        g.AddComponent<ElevatedGround>();
        var cart = g.AddComponent<Handcar>();
        cart.startingWaypoint = waypoint;
        cart.spriteObjectToRotate = body.objectSprite;
        cart.spriteObjectToRotate.gameObject.AddComponent<SpriteRenderer>();
        cart.handlePhysics = Obj("Handle", g.transform).AddComponent<SortingObject>();
        cart.handlePhysics.objectSprite = Obj("Sprite", cart.handlePhysics.transform).transform;
        cart.handlePhysics.groundObject = Obj("Ground", cart.handlePhysics.transform).transform;
        cart.particlesParent = Obj("Particles", g.transform).transform;
        g.SetActive(true);
        return cart;
    }

    // Its eye button hit with no other waypoint on the rails in any direction, the cart has nowhere to go and stays on
    // its waypoint, instead of rolling off to the world's origin.
    [Fact]
    public void AHandcarWithNowhereToGoStaysOnItsWaypoint()
    {
        Room("Rails", () => { Level(); Cart(new Vector3(12, 8, 0)); });
        var cart = GameObject.Find("Handcar").GetComponent<Handcar>();
        Seconds(0.5f);
        cart.SendMessage("EyeButtonHit");
        Seconds(2);
        Assert.False(cart.moving);
        Assert.Equal(new Vector3(12, 8, 0), cart.transform.position);
        Assert.Null(StubEngine.LastException);
    }

    // A barrier as a room holds it, over the item it guards: its platform (ground to stand on) and the animation of its
    // breaking; it opens without moving the camera.
    static ItemBarrier Barrier()
    {
        var g = Obj("Barrier", null, false);
        var barrier = g.AddComponent<ItemBarrier>();
        barrier.reactToRoomPuzzle = false;
        barrier.dontPlayCutscene = true;
        barrier.mySortingObjects = new SortingObject[0];
        barrier.myPlatformCollider = Obj("Platform", g.transform).AddComponent<BoxCollider2D>();
        barrier.myPlatformCollider.gameObject.AddComponent<ElevatedGround>();
        barrier.barrierDestroyAnimation = Obj("Breaking", g.transform, false);
        barrier.myItem = Obj("Item").AddComponent<UniqueCollectable>();
        barrier.myItem.myCollider = barrier.myItem.gameObject.AddComponent<BoxCollider2D>();
        g.SetActive(true);
        return barrier;
    }

    // A barrier keeps its item out of reach until it breaks, and is saved as broken: when the room is entered again it
    // is gone and the item can be taken.
    [Fact]
    public void ABrokenBarrierLeavesItsItemReachableOnTheNextVisit()
    {
        Room("Clearing", () => { Level(); Barrier(); });
        var barrier = GameObject.Find("Barrier").GetComponent<ItemBarrier>();
        Assert.False(barrier.myItem.myCollider.enabled);
        barrier.BlockButtonActivated();
        Seconds(3);
        Assert.True(barrier.myItem.myCollider.enabled);
        Assert.True(barrier.ObjectRegistred());

        MapManager.instance.LoadRoom("Clearing", false);
        Seconds(1);
        Assert.Null(GameObject.Find("Barrier"));
        Assert.True(GameObject.Find("Item").GetComponent<BoxCollider2D>().enabled);
        Assert.Null(StubEngine.LastException);
    }

    // A player who touches a holdable while guarding isn't offered it, but still counts among the players nearby until
    // leaving; then the count is back at none, and the next player to arrive is the only one nearby.
    [Fact]
    public void AGuardingPlayerPassingAHoldableLeavesNoOneCountedNearby()
    {
        Load("GlobalGameManagerScene");
        PlayerKit.World();
        var player = PlayerKit.Players().myCharacter;
        var feet = Obj("Feet");
        feet.layer = 10;
        feet.AddComponent<BoxCollider2D>();
        feet.AddComponent<BasicCharacterCollider>().myController = player;
        feet.transform.position = Vector3.right * 10;
        var g = Obj("CrateTrigger", null, false);
        g.AddComponent<BoxCollider2D>();
        var trigger = g.AddComponent<HoldableObjectTrigger>();
        trigger.myHoldableObject = Obj("Crate", null, false).AddComponent<HoldableObject>();
        trigger.myHoldableObject.breakable = true;
        g.SetActive(true);

        player.guarding = true;
        feet.transform.position = Vector3.zero;
        Frames(2);
        Assert.DoesNotContain(trigger.myHoldableObject, player.nearHoldingObjects);
        feet.transform.position = Vector3.right * 10;
        Frames(2);
        Assert.Equal(0, trigger.numberOfPlayersNearby);

        player.guarding = false;
        feet.transform.position = Vector3.zero;
        Frames(2);
        Assert.Contains(trigger.myHoldableObject, player.nearHoldingObjects);
        Assert.Equal(1, trigger.numberOfPlayersNearby);
        Assert.Null(StubEngine.LastException);
    }

    // A timed platform switched on by its activator shows and can be stood on (its collider is on) while its time runs.
    [Fact]
    public void ATimedPlatformSwitchedOnCanBeStoodOn()
    {
        Load("GlobalGameManagerScene");
        var g = Obj("TimedPlatform", null, false);
        var collider = g.AddComponent<BoxCollider2D>();
        var platform = g.AddComponent<TimedPlatform>();
        platform.duration = 3f;
        platform.groundRenderer = Obj("Ground", Obj("GroundParent", g.transform).transform).AddComponent<SpriteRenderer>();
        platform.wallRenderer = Obj("Wall", g.transform).AddComponent<SpriteRenderer>();
        platform.shadow = Obj("Shadow", g.transform).AddComponent<SpriteRenderer>();

        platform.ActivatePlatform(false);
        Seconds(1);
        Assert.True(platform.groundRenderer.enabled);
        Assert.True(collider.enabled);
        Assert.Null(StubEngine.LastException);
    }
}
