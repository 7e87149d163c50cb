// Small helpers the scene builders use to make objects, UI pieces and inactive prefab templates.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        if (!active) g.SetActive(false);
        return g;
    }

    public static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        var g = Obj(name, parent, active);
        g.AddComponent<RectTransform>();
        return g;
    }

    // A template outside every scene (gets no messages until instantiated), with a RectTransform.
    public static GameObject Prefab(string name, Transform parent = null)
    {
        var g = StubEngine.NewPrefab(name);
        g.AddComponent<RectTransform>();
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    // A menu button: the game's navigation component with an Image and a label translated from Terms.
    public static TButtonNavigation Button(GameObject g, string term)
    {
        var img = g.AddComponent<Image>();
        img.sprite = Blank();
        g.AddComponent<Text>();
        g.AddComponent<UITranslateText>().myElement = term;
        return g.AddComponent<TButtonNavigation>();
    }

    // As Unity's scene loading does: the game's serialized strings, arrays and lists that the builder left null are
    // empty, on every component of the tree.
    public static void Serialized(GameObject root)
    {
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) Serialized(c);
    }
    public static T Serialized<T>(T o) where T : UnityEngine.Object
    {
        for (var t = o.GetType(); t.Assembly == typeof(Helpers).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(o) != null) continue;
                var ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(o, "");
                else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && typeof(IList).IsAssignableFrom(ft)) f.SetValue(o, Activator.CreateInstance(ft));
            }
        return o;
    }

    public static Sprite Blank() { return new Sprite { name = "blank" }; }
}
