using System.Collections;
using UnityEngine;
using Xunit;
using static Build;

public class LevelTests : GameTest
{
    // The global managers (the map keeper among them) and one
    // area's rooms as the map database lists them (made as Unity's loader makes them: no constructor, empty strings).
    internal static MapManager Map(params string[] rooms)
    {
        Load("GlobalGameManagerScene");
        var area = new AreaDescription { roomsDatabase = ScriptableObject.CreateInstance<RoomsDatabase>() };
        foreach (var f in typeof(AreaDescription).GetFields()) if (f.FieldType == typeof(string)) f.SetValue(area, "");
        area.areaName = "Forest";
        area.roomsDatabase.availableRooms = new RoomDescription[rooms.Length];
        for (int i = 0; i < rooms.Length; i++)
        {
            var r = (RoomDescription)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(RoomDescription));
            foreach (var f in typeof(RoomDescription).GetFields()) if (f.FieldType == typeof(string)) f.SetValue(r, "");
            r.sceneName = rooms[i];
            r.areaName = "Forest";
            area.roomsDatabase.availableRooms[i] = r;
            StubEngine.RegisterScene(rooms[i], () => Obj("Floor"));
        }
        Lists.instance.areaDatabase.areas = new[] { area };
        Frames(1);
        return MapManager.instance;
    }

    // Loading a room by name: its scene replaces the current one, the global managers stay, the map knows the
    // player's room and the save records it as seen (once, however often it is entered).
    [Fact]
    public void LoadRoomLoadsItsSceneAndRecordsItAsSeen()
    {
        var map = Map("Clearing", "Cave");
        map.LoadRoom("Cave", false);
        Frames(2);
        Assert.Equal("Cave", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Floor"));
        Assert.Same(map, MapManager.instance);
        Assert.Equal("Cave", map.playerRoom.sceneName);
        map.LoadRoom("Clearing", false);
        Frames(2);
        map.LoadRoom("Cave", false);
        Frames(2);
        var seen = Helpers.instance.GetPlayerData().seenRooms;
        Assert.Equal(2, seen.Count);
        Assert.Equal("Cave", seen[0].roomDescriptionName);
        Assert.Null(StubEngine.LastException);
    }

    int done;
    IEnumerator Count(IEnumerator wait) { yield return wait; done++; }

    // Pause stops the game's scaled waits while real-time waits go on; unpause restores the speed a moment later.
    [Fact]
    public void PauseHoldsScaledWaitsUntilUnpause()
    {
        Load("GlobalGameManagerScene");
        gameTime.pauseGame();
        Assert.Equal(0f, Time.timeScale);
        gameTime.instance.StartCoroutine(Count(gameTime.WaitForSeconds(0.2)));
        gameTime.instance.StartCoroutine(Count(gameTime.IndependentWaitSeconds(0.2)));
        Seconds(1);
        Assert.Equal(1, done);
        gameTime.unpauseGame();
        Frames(2);
        Assert.True(gameTime.paused);
        Seconds(0.1f);
        Assert.False(gameTime.paused);
        Assert.Equal(1f, Time.timeScale);
        Seconds(0.3f);
        Assert.Equal(2, done);
    }

    // A hit freeze stops time for its real-time length, then restores it; if the game is paused meanwhile,
    // the speed stays 0 for the unpause to restore. Slow motion freezes, runs at 30%, then returns to full speed.
    // A freeze that lasts past 2.5 real seconds is released by the safety check.
    [Fact]
    public void TimeStopAndSlowDownRestoreTheSpeedUnlessPaused()
    {
        Load("GlobalGameManagerScene");
        var t = gameTime.instance;
        t.TimeStop(0.1f);
        Frames(2);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(gameTime.duringTimeStop);
        Seconds(0.2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(gameTime.duringTimeStop);

        t.SlowDown(0.1f, 0.3f);
        Seconds(0.2f);
        Assert.Equal(0.3f, Time.timeScale);
        Seconds(0.3f);
        Assert.Equal(1f, Time.timeScale);

        t.TimeStop(0.1f);
        Frames(2);
        gameTime.pauseGame();
        Seconds(0.3f);
        Assert.Equal(0f, Time.timeScale);
        gameTime.unpauseGame();
        Seconds(0.2f);
        Assert.Equal(1f, Time.timeScale);

        t.TimeStop(10f);
        Seconds(2);
        Assert.Equal(0f, Time.timeScale);
        Seconds(2);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(gameTime.duringTimeStop);
    }

    // A hit's slow motion that the pause interrupts during its freeze leaves time stopped behind the pause, through
    // the slow-motion phase and after; the unpause restores the speed.
    [Fact]
    public void APauseDuringSlowMotionKeepsTimeStopped()
    {
        Load("GlobalGameManagerScene");
        gameTime.instance.SlowDown(0.1f, 0.2f);
        Frames(2);
        gameTime.pauseGame();
        Seconds(0.5f);
        Assert.Equal(0f, Time.timeScale);
        gameTime.unpauseGame();
        Seconds(0.2f);
        Assert.Equal(1f, Time.timeScale);
    }

    // A door's destination is the room the map lists on that side of the player's room, by the door's number.
    [Fact]
    public void DoorsLeadToTheRoomTheMapListsOnTheirSide()
    {
        var map = Map("Clearing", "Cave", "Hut");
        var popup = StubEngine.NewPrefab("MapPopup");
        var rooms = popup.AddComponent<MapPopupController>();
        var clearing = Obj("Clearing", popup.transform).AddComponent<MapPopupRoom>();
        var cave = Obj("Cave", popup.transform).AddComponent<MapPopupRoom>();
        var hut = Obj("Hut", popup.transform).AddComponent<MapPopupRoom>();
        hut.isInteriorRoom = true;
        clearing.rightRooms = new[] { cave.gameObject, hut.gameObject };
        cave.leftRooms = new[] { clearing.gameObject };
        rooms.surfaceRooms = new[] { clearing.gameObject, cave.gameObject, hut.gameObject };
        map.mapPopup = popup;
        map.InstantiateMapPopup();
        map.LoadRoom("Clearing", false);
        Frames(2);
        Assert.Equal("Cave", map.GetNextRoomName(AxisDirections.RIGHT, 0));
        Assert.Equal("Hut", map.GetNextRoomName(AxisDirections.RIGHT, 1));
        Assert.False(map.IsNextRoomInterior(AxisDirections.RIGHT, 0));
        Assert.True(map.IsNextRoomInterior(AxisDirections.RIGHT, 1));
        map.LoadRoom("Cave", false);
        Frames(2);
        Assert.Equal("Clearing", map.GetNextRoomName(AxisDirections.LEFT, 0));
    }

    // A level as the game lays its pools out: the manager under a holder whose parent gathers the pool parents.
    internal static void Level()
    {
        Obj("Level").AddComponent<LevelController>();
        var pools = Obj("Pools");
        var manager = Obj("Manager", pools.transform).AddComponent<ObjectPoolManager>();
        var effects = Obj("Effects", pools.transform).transform;
        manager.poolParents = new[] { effects };
        foreach (var name in new[] { "HitParticle", "EnemyDeath" })
            Obj(name, effects).AddComponent<ObjectPool>().prefab = StubEngine.NewPrefab("Effect");
    }

    // Effects are asked for by pool name: the copy comes active, at the scale asked (zero keeps its own), an unknown
    // name gives null; ResetPools puts them all away. The pools move under the global managers and outlive the level;
    // the next level's own manager stands down for them.
    [Fact]
    public void PoolManagerHandsOutEffectsByNameAndIsSharedBetweenLevels()
    {
        StubEngine.RegisterScene("Level", Level);
        Load("GlobalGameManagerScene");
        Load("Level");
        var manager = ObjectPoolManager.instance;
        var hit = manager.ActivatePoolObject("HitParticle", Vector3.one * 0.5f);
        Assert.True(hit.activeInHierarchy);
        Assert.Equal("HitParticle", hit.transform.parent.name);
        Assert.Equal(0.5f, hit.transform.localScale.x);
        Assert.Equal(1f, manager.ActivatePoolObject("EnemyDeath").transform.localScale.x);
        Assert.Null(manager.ActivatePoolObject("Nothing"));
        manager.ResetPools();
        Assert.False(hit.activeSelf);
        Assert.Same(GlobalGameManager.instance.transform, manager.transform.parent.parent);

        Load("Level");
        Assert.Same(manager, ObjectPoolManager.instance);
        Assert.Single(Object.FindObjectsOfType<ObjectPoolManager>());
        Assert.True(manager.ActivatePoolObject("HitParticle").activeInHierarchy);
    }

    // Quest banners wait until a level is loaded, then show one at a time; an entry leaves the queue only once its
    // banner has gone.
    [Fact]
    public void QuestBannersWaitForALevelThenShowOneAtATime()
    {
        StubEngine.RegisterScene("Level", Level);
        Load("GlobalGameManagerScene");
        PlayerInfo.cutscene = false;
        var quests = NewQuestPopupManager.instance;
        var phases = new System.Collections.Generic.List<QuestPhases> { new QuestPhases { objectiveName = "FindKey" } };
        Lists.instance.questDatabase.questList = new[] { new QuestObject { questName = "LostKey", questPhases = phases } };
        quests.questPopupRow.Add(new NewQuestPopupRowItem("LostKey", QuestPopupType.NewQuest, 0));
        quests.questPopupRow.Add(new NewQuestPopupRowItem("LostKey", QuestPopupType.NewQuest, 0));
        Seconds(2);
        Assert.Empty(Object.FindObjectsOfType<NewQuestPopup>());

        Load("Level");
        Seconds(1);
        var first = Assert.Single(Object.FindObjectsOfType<NewQuestPopup>());
        Assert.Equal(2, quests.questPopupRow.Count);
        Seconds(1);
        Assert.StartsWith("-", first.questObjectiveLabel.text);
        Seconds(4);
        Assert.True(first == null);
        Assert.Single(quests.questPopupRow);
        Assert.Single(Object.FindObjectsOfType<NewQuestPopup>());
    }

    // A pool whose template is a prefab: it prewarms ten inactive copies, hands out inactive ones first,
    // grows up to its limit, then recycles in turn; ResetPool takes every copy back, inactive, under the pool.
    [Fact]
    public void ObjectPoolReusesGrowsToItsLimitThenRecyclesAndResets()
    {
        Load("GlobalGameManagerScene");
        var prefab = StubEngine.NewPrefab("Spark");
        var pool = Obj("Sparks").AddComponent<ObjectPool>();
        pool.prefab = prefab;
        pool.limit = 12;
        Frames(1);
        Assert.Equal(11, pool.transform.childCount);
        var first = pool.activateObject();
        Assert.True(first.activeSelf);
        Assert.Same(pool.transform, first.transform.parent);
        var handed = new System.Collections.Generic.List<GameObject> { first };
        for (int i = 0; i < 11; i++) handed.Add(pool.activateObject());
        Assert.Equal(12, new System.Collections.Generic.HashSet<GameObject>(handed).Count);
        Assert.Equal(13, pool.transform.childCount);
        Assert.Same(handed[1], pool.activateObject());
        Assert.Same(handed[2], pool.activateObject());
        first.transform.SetParent(null);
        pool.ResetPool();
        Assert.Same(pool.transform, first.transform.parent);
        Assert.All(handed, g => Assert.False(g.activeSelf));
        Assert.Same(first, pool.activateObject());
    }
}
