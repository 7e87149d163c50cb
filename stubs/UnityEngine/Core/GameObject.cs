// Stands in for UnityEngine.GameObject: components, activation, tags, layers, lookup, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, isAsset;
        internal int sceneHandle;
        Transform t;
        public Transform transform { get { return t; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when a tag not
        /// defined in the Tag Manager is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, whereas Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            SetScene(SceneManager.current);
            Cloner.Register(this);
            foreach (var c in components) AddComponent(c);
        }
        internal GameObject(string name, bool bare) { this.name = name; t = new Transform(); t.go = this; components.Add(t); }
        internal void UseRectTransform()
        {
            if (t is RectTransform) return;
            var r = new RectTransform { go = this, parentT = t.parentT, localPosition = t.localPosition, localRotation = t.localRotation, localScale = t.localScale };
            r.children.AddRange(t.children);
            foreach (var c in r.children) c.parentT = r;
            if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(t)] = r;
            components[0] = r; t.destroyed = true; t = r;
        }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return new Scene(sceneHandle); } }
        internal void SetScene(int handle) { sceneHandle = handle; foreach (var c in t.children) c.go.SetScene(handle); }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return activeSelfFlag && (t.parentT != null ? t.parentT.go.activeInHierarchy : !isAsset); } }
        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            if (before) StubEngine.Deactivate(this);
            activeSelfFlag = value;
            if (!before && activeInHierarchy) StubEngine.Activate(this);
        }
        /// <summary>
        /// This stub does a plain string comparison, whereas Unity reports an error when the tag is
        /// not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return t;
            if (type == typeof(RectTransform)) { UseRectTransform(); return t; }
            // This stub adds only the first type of each RequireComponent attribute, whereas Unity
            // also adds the second and third types that the attribute can name.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerialized(c);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                if (!isAsset) StubEngine.behaviours.Add(m);
                if (activeInHierarchy)
                {
                    if (StubEngine.deferred != null) StubEngine.deferred.Add(m); else StubEngine.Wake(m);
                }
            }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T x && !c.destroyed) return x; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in components) if (c.GetType().Name == type && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T x && !c.destroyed) l.Add(x); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Gather(this, includeInactive, l); return l.ToArray(); }
        static void Gather<T>(GameObject g, bool inactive, List<T> l)
        {
            if (!inactive && !g.activeInHierarchy) return;
            l.AddRange(g.GetComponents<T>());
            foreach (var c in g.t.children) Gather(c.go, inactive, l);
        }
        public T GetComponentInParent<T>()
        {
            for (var x = t; x != null; x = x.parentT) if (x.go.activeInHierarchy) { var c = x.go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour m) || c.destroyed) continue;
                var mi = Messages.Named(m.GetType(), methodName);
                if (mi == null) continue;
                received = true;
                StubEngine.Call(m, mi, mi.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (var g in StubEngine.objects)
                if (!g.destroyed && g.activeInHierarchy && Matches(g, name)) return g;
            return null;
        }
        static bool Matches(GameObject g, string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            var x = g.t;
            for (int i = parts.Length - 1; i >= 0; i--, x = x.parentT) if (x == null || x.go.name != parts[i]) return false;
            return !rooted || x == null;
        }
    }
}
