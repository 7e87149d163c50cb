// Stands in for UnityEngine.SceneManagement: a scene is built by the setup the host registered for its name (none: empty).
using System;
using System.Collections.Generic;
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        internal SceneManager.Info info { get { SceneManager.Info i; return SceneManager.scenes.TryGetValue(handle, out i) ? i : null; } }
        internal int Handle { get { return handle; } }
        public string name { get { return info != null ? info.name : null; } }
        public int buildIndex { get { return info != null ? info.buildIndex : -1; } }
        public bool isLoaded { get { return info != null && info.loaded; } }
        public bool IsValid() { return info != null; }
        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            foreach (var g in StubEngine.objects) if (!g.destroyed && g.sceneHandle == handle && g.transform.parentT == null && !g.isAsset) l.Add(g);
            return l.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }
    public static class SceneManager
    {
        internal sealed class Info { public string name; public int buildIndex; public bool loaded; }
        internal static Dictionary<int, Info> scenes = new Dictionary<int, Info>();
        internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static List<string> buildScenes = new List<string>();
        static readonly List<KeyValuePair<AsyncOperation, Action>> pending = new List<KeyValuePair<AsyncOperation, Action>>();
        internal static int current, dontDestroy = -1, nextHandle = 1;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Clear()
        {
            nextHandle = 1; scenes[dontDestroy] = new Info { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            current = 0; scenes[0] = new Info { name = "", buildIndex = -1, loaded = true };
        }
        static SceneManager() { Clear(); }

        public static Scene GetActiveScene() { return new Scene(current); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            current = scene.Handle;
            return true;
        }
        public static Scene GetSceneByName(string name)
        {
            // Only an exact scene name matches here, while Unity's GetSceneByName also accepts the
            // scene's path as listed in the build settings.
            foreach (var kv in scenes) if (kv.Value.loaded && kv.Value.name == name && kv.Key != dontDestroy) return new Scene(kv.Key);
            return new Scene(0x7fffffff);
        }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int index) { LoadScene(NameOf(index), LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int index) { return Queue(NameOf(index), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Unload(scene.Handle, true)));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        static string NameOf(int index) { return index >= 0 && index < buildScenes.Count ? buildScenes[index] : null; }
        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            // Only a build index outside the list is refused here: LoadScene given a name that is
            // not in the build list still loads it, while Unity logs this error for such names too
            // and loads nothing.
            if (name == null) { Debug.LogError("Scene couldn't be loaded because it has not been added to the build settings"); return null; }
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, () => Load(name, mode)));
            return op;
        }

        // Called at the start of each frame: performs the loads and unloads asked for since the last one, in order.
        internal static void RunPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.Key.allowSceneActivation) { p.Key.prog = 0.9f; return; }
                pending.RemoveAt(0);
                p.Value();
                p.Key.Finish();
            }
        }
        static void Unload(int handle, bool pickActive)
        {
            Info info;
            if (!scenes.TryGetValue(handle, out info) || !info.loaded) return;
            foreach (var g in new Scene(handle).GetRootGameObjects()) Object.DestroyNow(g);
            StubEngine.FlushDestroys();
            info.loaded = false;
            if (pickActive && current == handle)
                foreach (var kv in scenes) if (kv.Value.loaded && kv.Key != dontDestroy) { SetActiveScene(new Scene(kv.Key)); break; }
        }
        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var kv in new List<KeyValuePair<int, Info>>(scenes)) if (kv.Key != dontDestroy && kv.Value.loaded) Unload(kv.Key, false);
            int h = nextHandle++;
            scenes[h] = new Info { name = name, buildIndex = buildScenes.IndexOf(name), loaded = true };
            int active = current;
            current = h;
            var woken = StubEngine.deferred = new List<MonoBehaviour>();
            Action build;
            try { if (builders.TryGetValue(name, out build)) build(); }
            catch (Exception ex) { StubEngine.Log(ex); }
            finally { StubEngine.deferred = null; }
            if (mode == LoadSceneMode.Single || !scenes[active].loaded) Time.LevelLoaded(); else current = active;
            foreach (var b in woken) StubEngine.Wake(b);
            sceneLoaded?.Invoke(new Scene(h), mode);
        }
    }
}
