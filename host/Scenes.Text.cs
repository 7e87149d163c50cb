// The global scene's text drawing: FontLoader with its pool of character objects and a font database of blank
// sprites, one per character of FontLoader's characterOrder, for each fontID the game's labels use (0 to 4).
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static partial void GlobalFonts(GameObject root, GameObject canvas)
    {
        var loader = Ui("FontLoader", canvas.transform).AddComponent<FontLoader>();
        loader.fontCharacterPool = Ui("FontCharacterPool", loader.transform).AddComponent<FontCharacterPool>();

        // The pool clones its first child: an Image for the font's sprite, and a TextMeshPro child (its first) for the
        // regular font.
        var character = Ui("Character", loader.fontCharacterPool.transform, false).AddComponent<FontCharacterObject>();
        character.myRectTransform = character.GetComponent<RectTransform>();
        character.myImage = character.gameObject.AddComponent<Image>();
        character.myRegularTextObject = Ui("RegularText", character.transform, false);
        character.myRegularRectTransform = character.myRegularTextObject.GetComponent<RectTransform>();
        character.textComponent = character.myRegularTextObject.AddComponent<TextMeshProUGUI>();

        // characterOrder is set when FontLoader is enabled (after this scene is built): read it from a bare copy.
        var order = Prefab("CharacterOrder").AddComponent<FontLoader>();
        typeof(FontLoader).GetMethod("OnEnable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(order, null);
        loader.fontDatabase = ScriptableObject.CreateInstance<FontDatabase>();
        for (int id = 0; id < 5; id++)
        {
            var font = new TextFont { fontName = "Font" + id, characters = new Sprite[order.characterOrder.Length] };
            for (int i = 0; i < font.characters.Length; i++) font.characters[i] = Blank();
            loader.fontDatabase.fontList.Add(font);
        }
    }
}
