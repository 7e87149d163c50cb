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

    // A menu button: the game's navigation component with an Image and, as its first child, a label translated from Terms.
    public static TButtonNavigation Button(GameObject g, string term)
    {
        var img = g.AddComponent<Image>();
        img.sprite = Blank();
        FLabel(g.activeInHierarchy ? Ui("Label", g.transform) : Prefab("Label", g.transform), term);
        return g.AddComponent<TButtonNavigation>();
    }

    // A label drawn as the game's are: an FText (shown at once) whose lines, made from lineModel, go under linesParent;
    // with a term, UITranslateText fills it in and registers it for language changes. Built inactive: FText wakes set up.
    public static FText FLabel(GameObject g, string term = null)
    {
        bool active = g.activeSelf;
        g.SetActive(false);
        var text = g.AddComponent<FText>();
        text.timeBetweenChars = 0f;
        text.linesParent = Prefab("Lines", g.transform).GetComponent<RectTransform>();
        text.linesParent.gameObject.AddComponent<GridLayoutGroup>();
        text.lineModel = Prefab("Line");
        text.lineModel.AddComponent<HorizontalLayoutGroup>();
        if (term != null) g.AddComponent<UITranslateText>().myElement = term;
        g.SetActive(active);
        return text;
    }

    public static Sprite Blank() { return new Sprite { name = "blank" }; }
}
