/*
 * Maps a character to its index in a fixed character string and returns the sprite at that index
 * from the chosen font's sprite array. Each TextFont's characters array must follow the same order
 * as characterOrder.
 */
using System;
using UnityEngine;

public class FontLoader : PseudoSingleton <FontLoader> {
	public FontCharacterPool fontCharacterPool;
	[HideInInspector]
	public string characterOrder;
	public FontDatabase fontDatabase;
	
	void OnEnable () {
		// Set in OnEnable, so lookups before enabling find no string to search.
		characterOrder = "abcdefghijklmnopqrstuvxwyzABCDEFGHIJKLMNOPQRSTUVXWYZ!%$'()@+,-./0123456789:;<=>?àáãèéìíòóõùúçâêôûÀÁÃÈÉÌÍÒÓÕÙÚÇ_ÂÊÔÛ *îÎäÄëËïÏöÖüÜñÑ¿¡ß~";
	}
	
	public int GetCharIndex (char character) {
		for (int i = 0; i < characterOrder.Length; i += 1) {
			if (characterOrder[i] == character) {
				return i;
			}
		}
		// Characters not in the string fall back to index 0, the sprite for "a".
		return 0;
	}
	
	public Sprite GetCharacterFromFont (string character, int fontID) {
		// Only the first character is used; an empty string throws IndexOutOfRangeException.
		int characterIndex = GetCharIndex(character[0]);
		return fontDatabase.fontList[fontID].characters[characterIndex];
	}
	
	public Sprite GetCharacterFromFont (char character, int fontID) {
		int characterIndex = GetCharIndex(character);
		return fontDatabase.fontList[fontID].characters[characterIndex];
	}
}

[Serializable]
public class TextFont {
	public string fontName;
	public Sprite[] characters;
}
