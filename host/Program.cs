// The start: does Unity's part for the game's scripts. Loads the first scene, SplashScreenScene, then runs the
// player loop at about 60 frames a second. Each line on standard input names a KeyCode pressed for one frame;
// --frames N runs N frames and exits (end of input does not end it then); else end of input or Application.Quit ends it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static volatile bool inputEnded;

    public static int Main(string[] args)
    {
        int frames = -1;
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);

        var keys = new ConcurrentQueue<KeyCode>();
        {
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    KeyCode k;
                    if (Enum.TryParse(line.Trim(), true, out k)) keys.Enqueue(k);
                    else if (line.Trim().Length > 0) Console.WriteLine("Unknown key: " + line.Trim());
                }
                inputEnded = true;
            }) { IsBackground = true };
            reader.Start();
        }

        Scenes.Register();
        SceneManager.LoadScene("SplashScreenScene");

        const float dt = 1f / 60f;
        var clock = Stopwatch.StartNew();
        string scene = null;
        GameObject selected = null;
        for (int frame = 0; frames < 0 || frame < frames; frame++)
        {
            KeyCode key;
            if (keys.TryDequeue(out key)) { Console.WriteLine("> " + key); StubEngine.PressKey(key); }
            StubEngine.Step(dt);

            string now = SceneManager.GetActiveScene().name;
            if (now != scene) { scene = now; Console.WriteLine("[scene] " + now); }
            var sel = TEventSystem.instance != null ? TEventSystem.instance.selectedObject : null;
            if (sel != selected) { selected = sel; if (sel != null) Console.WriteLine("[selected] " + sel.name); }

            if (StubEngine.QuitRequested) break;
            if (frames < 0 && inputEnded && keys.IsEmpty) break;
            long wait = (long)((frame + 1) * dt * 1000) - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
        return 0;
    }
}
