// Small helpers the scene builders use to make objects, UI pieces and inactive prefab templates.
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

    public static Sprite Blank() { return new Sprite { name = "blank" }; }
}
