// Stands in for Unity's object cloning: copies a GameObject tree and the serialized fields of its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
    // Game classes: public and [SerializeField] fields are copied (as Unity serializes them); stand-in classes: every
    // field not [NonSerialized]. References to objects inside the cloned tree point at their clones.
    internal static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        public static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = Build(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            return root;
        }
        static GameObject Build(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g;
            foreach (var c in src.components)
            {
                Component copy;
                if (c is Transform)
                {
                    if (c is RectTransform) g.UseRectTransform();
                    copy = g.transform;
                }
                else { copy = (Component)New(c.GetType()); copy.go = g; g.components.Add(copy); }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var ct in src.transform.children)
            {
                var child = Build(ct.go, map, pairs);
                child.transform.parentT = g.transform; g.transform.children.Add(child.transform);
            }
            return g;
        }
        public static void Register(GameObject g)
        {
            StubEngine.objects.Add(g);
            foreach (var c in g.components) if (c is MonoBehaviour m) StubEngine.behaviours.Add(m);
            foreach (var t in g.transform.children) Register(t.go);
        }

        static FieldInfo[] Fields(Type t)
        {
            FieldInfo[] f;
            if (fieldCache.TryGetValue(t, out f)) return f;
            var list = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (var fi in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity's serializer leaves out multi-dimensional arrays: they stay null.
                    if (fi.IsNotSerialized || (fi.IsInitOnly || fi.FieldType.IsArray && fi.FieldType.GetArrayRank() > 1) && b.Assembly != stubs) continue;
                    if (b.Assembly == stubs || fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) list.Add(fi);
                }
            f = list.ToArray();
            fieldCache[t] = f;
            return f;
        }

        // As Unity makes an object: by its parameterless constructor, or without one where the class has none (the
        // nearest base class's constructor then runs, with its field initializers).
        public static object New(Type t)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (t.GetConstructor(any, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
            var o = RuntimeHelpers.GetUninitializedObject(t);
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.GetConstructor(any, null, Type.EmptyTypes, null) is ConstructorInfo c) { c.Invoke(o, null); break; }
            return o;
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map) { CopyInto(from, to, false, map, 0); }
        // A new component gets what Unity's serializer gives it: serialized strings, arrays, lists and serializable classes are not null.
        public static void FillSerialized(object o, int depth = 0)
        {
            if (o.GetType().Assembly == stubs) return;
            foreach (var f in Fields(o.GetType()))
                if (f.GetValue(o) == null && Empty(f.FieldType, depth) is object e) { f.SetValue(o, e); if (!(e is string) && !(e is IEnumerable)) FillSerialized(e, depth + 1); }
        }
        static void CopyInto(object from, object to, bool all, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
            {
                bool a = all || f.DeclaringType.Assembly == stubs;
                object v = f.GetValue(from);
                if (v is Delegate && !a) continue;
                if (v == null && !a) v = Empty(f.FieldType, depth);
                if (TryCopy(v, a, map, depth, out object c)) f.SetValue(to, c);
            }
        }
        // As Unity's serializer: a serialized string, array, list or serializable class is never null in the copy.
        static object Empty(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (depth < 7 && t.IsClass && !t.IsAbstract && Ser(t) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
            return null;
        }
        static bool Ser(Type t) { return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"); }

        static bool Plain(Type t)
        {
            bool p;
            if (plainCache.TryGetValue(t, out p)) return p;
            p = t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
            if (!p && t.IsValueType)
            {
                p = true;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) if (!Plain(f.FieldType)) p = false;
            }
            plainCache[t] = p;
            return p;
        }

        // A listener wired as in the inspector calls the clone of an object inside the cloned tree: its target, or an
        // object its closure holds.
        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            object target = d.Target;
            if (d.GetInvocationList().Length > 1) return d;
            if (target is Object o) { if (!map.TryGetValue(o, out Object m)) return d; target = m; }
            else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                bool moved = false;
                target = RuntimeHelpers.GetUninitializedObject(target.GetType());
                foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object x = f.GetValue(d.Target);
                    if (x is Object xo && map.TryGetValue(xo, out Object xm)) { x = xm; moved = true; }
                    f.SetValue(target, x);
                }
                if (!moved) return d;
            }
            else return d;
            return Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }

        static bool TryCopy(object v, bool all, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null) return true;
            var t = v.GetType();
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
            if (v is Delegate dl) { result = Rebind(dl, map); return true; }
            if (Plain(t) || v is Type) return true;
            if (depth > 10) return false;
            if (t.IsArray)
            {
                var a = (Array)v; var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), all, map, depth + 1, out object e)) r.SetValue(e, i);
                result = r; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { TryCopy(x, all, map, depth + 1, out object e); l.Add(e); }
                result = l; return true;
            }
            if (v is IDictionary d)
            {
                if (!all) return false;
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry x in d) { TryCopy(x.Value, all, map, depth + 1, out object e); r[x.Key] = e; }
                result = r; return true;
            }
            if (!t.IsValueType && !Ser(t)) return all;
            // In a game-class field, a value type not marked [Serializable] is copied as it
            // stands, and so is a struct of plain fields at the earlier check, whereas Unity's
            // serializer leaves such a custom struct at its default in the clone.
            if (t.IsValueType && !t.IsSerializable && !all) return true;
            var copy = RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) { var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); if (ctor != null) copy = ctor.Invoke(null); }
            CopyInto(v, copy, all, map, depth + 1);
            result = copy; return true;
        }
    }
}
