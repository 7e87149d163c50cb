// The start: does Unity's part for the game's scripts. Loads the first scene, SplashScreenScene, then runs the
// player loop at about 60 frames a second. Each line on standard input names a KeyCode pressed for one frame;
// Application.Quit ends it; so does end of input, unless --frames N is given: then it runs N frames and exits.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static volatile bool inputEnded;
    static string screen;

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
        SceneManager.sceneLoaded += (s, mode) => Console.WriteLine("[scene] " + s.name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
        SceneManager.LoadScene("SplashScreenScene");

        const float dt = 1f / 60f;
        var clock = Stopwatch.StartNew();
        GameObject selected = null;
        for (int frame = 0; frames < 0 || frame < frames; frame++)
        {
            KeyCode key;
            if (keys.TryDequeue(out key)) { Console.WriteLine("> " + key); StubEngine.PressKey(key); }
            StubEngine.Step(dt);

            var sel = TEventSystem.instance != null ? TEventSystem.instance.selectedObject : null;
            if (sel != selected) { selected = sel; if (sel != null) Console.WriteLine("[selected] " + sel.name + Shown(sel)); }

            if (StubEngine.QuitRequested) { Console.WriteLine("[quit]"); break; }
            var shown = Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " windowed");
            if (shown != screen) Console.WriteLine("[screen] " + (screen = shown));
            if (frames < 0 && inputEnded && keys.IsEmpty) break;
            long wait = (long)((frame + 1) * dt * 1000) - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
        return 0;
    }

    // The texts the selected button's popup shows, e.g. " (Play | Options | Quit)".
    static string Shown(GameObject sel)
    {
        var popup = sel.transform.parent;
        if (popup == null) return "";
        var texts = new System.Collections.Generic.List<string>();
        foreach (var t in popup.GetComponentsInChildren<FText>()) if (!string.IsNullOrEmpty(t.text)) texts.Add(t.text);
        return " (" + string.Join(" | ", texts) + ")";
    }
}
