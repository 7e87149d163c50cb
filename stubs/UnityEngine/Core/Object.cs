// Stands in for UnityEngine.Object: names, null-equality of destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName;
        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// This stub uses the runtime's default object hash, which two live objects can share,
        /// whereas Unity gives each object a distinct instance ID.
        /// </summary>
        public int GetInstanceID() { return base.GetHashCode(); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aa = Alive(a), bb = Alive(b);
            if (!aa || !bb) return aa == bb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool stays, Vector3? pos, Quaternion? rot)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original is GameObject g0 ? g0 : original is Component c0 ? c0.go : null;
            var map = new Dictionary<Object, Object>();
            if (srcGo == null)
            {
                var copy = (Object)Cloner.New(original.GetType());
                Cloner.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = Cloner.CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            var t = root.transform;
            if (parent != null && !stays) { t.parentT = parent; parent.children.Add(t); }
            else
            {
                t.localPosition = srcGo.transform.position; t.localRotation = srcGo.transform.rotation; t.localScale = srcGo.transform.lossyScale;
                if (parent != null) { t.parentT = parent; parent.children.Add(t); t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
            }
            if (pos.HasValue) t.position = pos.Value;
            if (rot.HasValue) t.rotation = rot.Value;
            root.SetScene(parent != null ? parent.go.sceneHandle : SceneManagement.SceneManager.current);
            Cloner.Register(root);
            StubEngine.Activate(root);
            return map[original];
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0f) StubEngine.delayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else StubEngine.toDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) DestroyNow(obj); }
        [Obsolete] public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is GameObject g ? g : target is Component c ? c.go : null;
            // A non-root object is ignored silently here, whereas Unity logs a warning that
            // DontDestroyOnLoad only works for root GameObjects.
            if (go != null && go.transform.parentT == null) go.SetScene(SceneManagement.SceneManager.dontDestroy);
        }
        /// <summary>
        /// This stub searches only GameObjects and their components, whereas Unity's
        /// FindObjectsOfType also returns other loaded objects, such as ScriptableObject instances.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var g in StubEngine.objects)
                if (!g.destroyed && g.activeInHierarchy)
                {
                    if (g is T tg) list.Add(tg);
                    foreach (var c in g.components) if (c is T tc && !(c is Behaviour b && !b.isEnabled)) list.Add(tc);
                }
            return list.ToArray();
        }

        // Destroys now: OnDisable and OnDestroy of the behaviours (children first), then unlinks.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.go);
                bool wasActive = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) DestroyComponent(c, wasActive);
                go.components.Clear();
                var p = go.transform.parentT;
                if (p != null) p.children.Remove(go.transform);
                go.destroyed = true;
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                DestroyComponent(comp, comp.go != null && comp.go.activeInHierarchy);
                if (comp.go != null) comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                if (m.onEnableCalled) { m.onEnableCalled = false; StubEngine.Call(m, m.msgs.OnDisable); }
                if (m.awoken) StubEngine.Call(m, m.msgs.OnDestroy);
            }
            c.destroyed = true;
        }
    }
}
