// Music and sound through FmodMusicController (the FMOD stand-in's instances and VCAs), and the level camera.
using FMOD.Studio;
using UnityEngine;
using Xunit;

public class AudioCameraTests : GameTest
{
    static PLAYBACK_STATE State(EventInstance e) { e.getPlaybackState(out var s); return s; }
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.05f, actual.ToString()); }
    static float Param(EventInstance e, string name) { e.getParameterValue(name, out var v); return v; }

    // A room's music (as a level plays it on entry) is its
    // area's, with the ambiance (outdoors, combat 0); a room with its own music replaces it, the old instance stops,
    // the room's parameter is turned on, and asking again doesn't restart it. The final boss's music comes from the
    // music database by name, in combat; stopping frees it, and an empty event name is refused.
    [Fact]
    public void RoomAndBossMusicPlayAndStop()
    {
        var map = LevelTests.Map("Clearing", "Cave");
        var area = Lists.instance.areaDatabase.areas[0];
        area.music = "event:/Music/Forest";
        area.ambiance = "event:/Ambiance/Forest";
        var cave = area.roomsDatabase.availableRooms[1];
        cave.music = "event:/Music/Cave";
        cave.parameterToTurnOn = "drums";
        var music = FmodMusicController.instance;

        map.LoadRoom("Clearing", false);
        Frames(2);
        music.PlayRoomMusic();
        var forest = music.currentMusicEvent;
        Assert.Equal("event:/Music/Forest", music.currentMusicName);
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(forest));
        Assert.Equal(0f, Param(forest, "combat"));
        Assert.Equal("event:/Ambiance/Forest", music.currentAmbianceName);
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(music.currentAmbianceEvent));
        Assert.Equal(0f, Param(music.currentAmbianceEvent, "indoor"));

        map.LoadRoom("Cave", false);
        Frames(2);
        music.PlayRoomMusic();
        Assert.Equal("event:/Music/Cave", music.currentMusicName);
        Assert.False(forest.isValid());
        var caveMusic = music.currentMusicEvent;
        Assert.Equal(1f, Param(caveMusic, "drums"));
        music.PlayRoomMusic();
        Assert.Equal(caveMusic, music.currentMusicEvent);

        music.fmodMusicDatabase.musicList = new[] { new FmodMusic { musicName = "FinalBossPhase2", eventName = "event:/Music/Boss" } };
        music.CombatCutscene = true;
        music.PlayMusicFromDatabase("FinalBossPhase2");
        var boss = music.currentMusicEvent;
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(boss));
        Assert.Equal(1f, Param(boss, "combat"));
        music.StopMusic(false);
        Assert.False(boss.isValid());
        music.PlayMusic("");
        Assert.Equal("", music.currentMusicName);
        Assert.Null(StubEngine.LastException);
    }

    // The level camera on the first player, in a room 60 x 30 wide (the view is 32 x 18 at size 9): it follows the
    // player, stops where the view meets the room's edge, and holds still while the game is paused, then goes on; a
    // shake moves the lens (on real time, so also while paused) and settles back on the rig.
    [Fact]
    public void CameraFollowsThePlayerWithinTheRoomAndShakesThenSettles()
    {
        // The level's own room entry (map room, HUD, companions) is not built here: its controller stays switched off.
        StubEngine.RegisterScene("Level", () => { LevelTests.Level(); GameObject.Find("Level").GetComponent<LevelController>().enabled = false; });
        Load("GlobalGameManagerScene");
        Load("Level");
        PlayerKit.World();
        var player = PlayerKit.Players().myCharacter.myAnimations.myAnimator.transform;
        var room = Build.Obj("Room", null, false);
        room.transform.localScale = new Vector3(60f, 30f, 1f);
        room.AddComponent<SpriteRenderer>().sprite = new Sprite { rect = new Rect(0, 0, 100, 100), pivot = new Vector2(50, 50) };
        room.AddComponent<CameraBoundaries>();
        room.SetActive(true);
        var rig = Build.Obj("CameraSystem", null, false).AddComponent<CameraSystem>();
        rig.cameraView = Build.Obj("Camera", rig.transform).AddComponent<Camera>();
        rig.UICamera = Build.Obj("UICamera", rig.transform).AddComponent<Camera>();
        rig.gameObject.SetActive(true);
        Seconds(0.5f);
        Assert.Equal(32f, rig.cameraSizeX, 3);

        player.position = new Vector3(10f, 2f, 0f);
        Seconds(1);
        Near(new Vector3(10f, 2f, -15f), rig.transform.position);
        player.position = new Vector3(50f, -40f, 0f);
        Seconds(1);
        Near(new Vector3(14f, -6f, -15f), rig.transform.position);

        gameTime.pauseGame();
        player.position = Vector3.zero;
        rig.startShake(5, 5);
        Frames(1);
        Assert.NotEqual(Vector3.zero, rig.cameraView.transform.localPosition);
        Seconds(1);
        Assert.Equal(Vector3.zero, rig.cameraView.transform.localPosition);
        Near(new Vector3(14f, -6f, -15f), rig.transform.position);
        gameTime.unpauseGame();
        Seconds(1.5f);
        Near(new Vector3(0f, 0f, -15f), rig.transform.position);
        Assert.Null(StubEngine.LastException);
    }
}
