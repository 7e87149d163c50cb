// Music and sound through FmodMusicController (the FMOD stand-in's instances and VCAs), and the level camera.
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Xunit;

public class AudioCameraTests : GameTest
{
    static PLAYBACK_STATE State(EventInstance e) { e.getPlaybackState(out var s); return s; }
    static float Param(EventInstance e, string name) { e.getParameterValue(name, out var v); return v; }

    // The music volume setting (0-10) reaches the VCA squared. A room's music (as a level plays it on entry) is its
    // area's, with the ambiance (outdoors, combat 0); a room with its own music replaces it, the old instance stops,
    // the room's parameter is turned on, and asking again doesn't restart it. The final boss's music comes from the
    // music database by name, in combat; stopping frees it, and an empty event name is refused.
    [Fact]
    public void RoomAndBossMusicPlayAndStopAndTheVolumeReachesTheVca()
    {
        var map = LevelTests.Map("Clearing", "Cave");
        var popup = new GameObject("Volume").AddComponent<VolumeLevelPopup>();
        popup.icon = Build.Ui("Icon", popup.transform).GetComponent<RectTransform>();
        popup.volumeLevelText = Build.Ui("Text", popup.transform, false).AddComponent<FText>();
        popup.isMusic = true;
        popup.SetVolumeTo(5);
        RuntimeManager.GetVCA("vca:/Music").getVolume(out var volume);
        Assert.Equal(0.25f, volume, 4);
        Assert.Equal(5, GlobalGameData.instance.currentData.musicVolume);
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

        music.fmodMusicDatabase = ScriptableObject.CreateInstance<FmodMusicDatabase>();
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
}
