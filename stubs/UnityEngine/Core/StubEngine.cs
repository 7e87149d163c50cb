// Stands in for Unity's player loop (the host drives it). Host API:
//  Step(dt): one frame (scene loads, Start, fixed steps: FixedUpdate + FixedStep + WaitForFixedUpdate, Update, coroutines,
//    LateUpdate, OnGUI (once per keyboard key pressed, then once), end-of-frame coroutines, destroys).
//  RegisterScene(name, build) / SetBuildScenes(names): SceneManager loads run `build`, which creates the scene's objects;
//    Awake/OnEnable of what it creates run after it returns.
//  NewPrefab(name): an object outside every scene that gets no messages, to Instantiate from (make its children with
//  NewPrefab too, then SetParent them). PressKey/SetKey/SetAxis/SetMouse*/SetJoystickNames feed Input.
//  QuitRequested; LastException (last error a message threw, also printed); Reset() (destroys all, clears time/input/prefs cache/scenes; keeps registered scenes and FixedStep handlers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
    public static class StubEngine
    {
        public static event Action FixedStep;
        public static bool QuitRequested;
        public static Exception LastException;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
        internal static List<MonoBehaviour> deferred;
        internal static int fixedSteps;
        internal static bool inFixed;

        public static void RegisterScene(string name, Action build) { SceneManager.builders[name] = build; }
        public static void SetBuildScenes(params string[] names) { SceneManager.buildScenes = new List<string>(names); }
        public static GameObject NewPrefab(string name) { var g = new GameObject(name); g.isAsset = true; return g; }
        public static void PressKey(KeyCode key) { Input.SetKey(key, true); Input.pulses.Add(key); }
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetMousePosition(Vector3 p) { Input.mousePos = p; }
        public static void SetMouseScroll(Vector2 d) { Input.scroll = d; }
        public static void SetJoystickNames(params string[] names) { Input.joysticks = names; }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed) Object.DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); toDestroy.Clear(); delayedDestroy.Clear(); deferred = null;
            QuitRequested = false; LastException = null; fixedSteps = 0; inFixed = false;
            Time.ResetClock(); Input.Clear(); SceneManager.Clear(); PlayerPrefs.prefs = null;
        }

        public static void Step(float deltaTime)
        {
            SceneManager.RunPending();
            Time.Advance(deltaTime);
            RunStarts();
            // Fixed steps have no catch-up cap here, so a single long step runs every fixed step
            // it covers (Step(1f) at 0.02 runs about 50), while Unity limits one frame's fixed
            // steps through Time.maximumDeltaTime.
            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime; inFixed = true; fixedSteps++;
                foreach (var b in behaviours.ToArray()) if (b.Live && b.started) Call(b, b.msgs.FixedUpdate);
                FixedStep?.Invoke();
                ResumeAll(Coroutine.Wait.Fixed);
                inFixed = false;
            }
            RunStarts();
            foreach (var b in behaviours.ToArray()) if (b.Live && b.started) Call(b, b.msgs.Update);
            ResumeAll(Coroutine.Wait.Frame);
            foreach (var b in behaviours.ToArray()) if (b.Live && b.started) Call(b, b.msgs.LateUpdate);
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (k > KeyCode.None && k < KeyCode.Mouse0 && Input.GetKeyDown(k)) Gui(k);
            Gui(KeyCode.None);
            ResumeAll(Coroutine.Wait.EndOfFrame);
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                if (delayedDestroy[i].Key <= Time.time) { toDestroy.Add(delayedDestroy[i].Value); delayedDestroy.RemoveAt(i); }
            FlushDestroys();
            Input.EndFrame();
        }

        internal static void FlushDestroys()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray(); toDestroy.Clear();
                foreach (var o in list) if (!o.destroyed) Object.DestroyNow(o);
            }
            objects.RemoveAll(g => g.destroyed); behaviours.RemoveAll(b => b.destroyed); coroutines.RemoveAll(c => c.done);
        }

        static void Gui(KeyCode key)
        {
            Event.current = new Event { keyCode = key };
            foreach (var b in behaviours.ToArray()) if (b.Live && b.started) Call(b, b.msgs.OnGUI);
        }

        static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.started && b.awoken && b.Live) { b.started = true; Call(b, b.msgs.Start); }
        }

        static void ResumeAll(Coroutine.Wait kind)
        {
            foreach (var c in coroutines.ToArray()) if (!c.done && c.wait == kind && c.Ready()) c.Resume();
        }

        // Awake then OnEnable for each behaviour of the tree that is now active (Unity's order on creation/activation).
        internal static void Activate(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            var list = new List<MonoBehaviour>();
            Collect(root, list);
            if (deferred != null) { deferred.AddRange(list); return; }
            foreach (var b in list) Wake(b);
        }
        static void Collect(GameObject g, List<MonoBehaviour> list)
        {
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour m) list.Add(m);
            foreach (var t in g.transform.children.ToArray()) if (t.go.activeSelf) Collect(t.go, list);
        }
        internal static void Wake(MonoBehaviour b)
        {
            if (b.destroyed || b.go == null || !b.go.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, b.msgs.Awake); }
            if (b.isEnabled && !b.onEnableCalled && !b.destroyed && b.go.activeInHierarchy) { b.onEnableCalled = true; Call(b, b.msgs.OnEnable); }
        }
        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour m) { m.StopAllCoroutines(); if (m.onEnableCalled) { m.onEnableCalled = false; Call(m, m.msgs.OnDisable); } }
            foreach (var t in g.transform.children.ToArray()) if (t.go.activeSelf) Deactivate(t.go);
        }

        internal static object Call(MonoBehaviour b, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try
            {
                object r = m.Invoke(b, args);
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // and LateUpdate included, while Unity accepts a coroutine for Start but reports
                // an error for an Update written as one.
                if (r is IEnumerator e && b.go != null && b.go.activeInHierarchy) b.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Log(ex.InnerException ?? ex); }
            catch (Exception ex) { Log(ex); }
            return null;
        }
        internal static void Log(Exception ex) { LastException = ex; Console.Error.WriteLine(ex); }
    }

    // The messages a MonoBehaviour type answers, found by reflection (private ones too), cached per type.
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> named = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;
        public static Messages For(Type t)
        {
            Messages m;
            if (cache.TryGetValue(t, out m)) return m;
            m = new Messages
            {
                Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0), FixedUpdate = Find(t, "FixedUpdate", 0),
                Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0), OnGUI = Find(t, "OnGUI", 0), OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0)
            };
            cache[t] = m;
            return m;
        }
        // A method taking at most one argument (for SendMessage and StartCoroutine by name).
        public static MethodInfo Named(Type t, string name)
        {
            var key = new KeyValuePair<Type, string>(t, name);
            MethodInfo m;
            if (!named.TryGetValue(key, out m)) named[key] = m = Find(t, name, 1);
            return m;
        }
        public static MethodInfo Find(Type t, string name, int maxParams)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= maxParams) return mi;
            return null;
        }
    }
}
