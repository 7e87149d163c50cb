// What every test starts from: a clean engine, an empty save folder (GAME_DATA_DIR) and the host's scenes.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        StubEngine.Reset();
        Scenes.Register();
        // The game's static flags as a new start of the program has them.
        PlayerInfo.cutscene = LevelController.restartingPlayer = LevelController.playerInteractedWithScene = ScreenTransition.playerTransitioningScreens
            = gameTime.paused = false;
        ClosePopupWithEsc.lastTimePopupClose = 0f;
    }

    // Loads a scene as the game does and runs its first frame.
    protected static void Load(string scene, LoadSceneMode mode = LoadSceneMode.Single)
    {
        SceneManager.LoadScene(scene, mode);
        Frames(1);
    }

    protected static void Frames(int n)
    {
        for (int i = 0; i < n; i++) StubEngine.Step(1f / 60f);
    }

    protected static void Seconds(float s) { Frames((int)(s * 60f) + 1); }

    protected static void Press(KeyCode key)
    {
        StubEngine.PressKey(key);
        Frames(1);
    }

    public void Dispose()
    {
        StubEngine.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
