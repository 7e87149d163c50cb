/*
 * Renders one text character in the UI, either as a sprite glyph on an Image or as a TextMeshPro
 * string on a child object, switching between the two according to the game's regular-font
 * setting, language and per-text overrides. ApplyText and ApplyColoredText choose the path; the
 * regular path calls SetRegularFontStyle before SetRegularText, because SetRegularText sizes the
 * rect from the styled text's preferred width. The sprite path goes through SetSprite, which
 * scales the glyph by the font-size setting. ManageRegularFont keeps the Image and the text object
 * from showing at once, and a static flag carries across all instances whether a Japanese or
 * Korean font was used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FontCharacterObject : MonoBehaviour {
	public RectTransform myRectTransform;
	public Image myImage;
	public GameObject myRegularTextObject;
	public RectTransform myRegularRectTransform;
	public TextMeshProUGUI textComponent;
	public bool buttonIconSprite;
	public bool centralizePivot = true;
	
	Vector3 originalPos;
	/// <summary>
	/// Shared by every instance; set by the Japanese and Korean branches of SetRegularFontStyle so
	/// that later Latin text gets the outline material.
	/// </summary>
	public static bool alreadyUsedJapanese;
	
	/// <summary>
	/// The Helpers check, given this FText, decides whether the colour goes to the gradient preset
	/// or straight to the sprite Image.
	/// </summary>
	public void SetColor (Color targetColor, FText myFText = null) {
		if (PseudoSingleton<Helpers>.instance.UsingRegularFont(myFText)) {
			SetRegularTextColor(targetColor);
		}
		else {
			myImage.color = targetColor;
		}
	}
	
	/// <summary>
	/// Maps any colour to one of five gradient presets by its dominant channel, e.g. (0.2, 0.6,
	/// 0.4) has green highest and gets the green preset. Colours with no strict maximum, such as
	/// grey (0.5, 0.5, 0.5) or black, fall to the grey preset.
	/// </summary>
	public void SetRegularTextColor (Color targetColor) {
		if (targetColor == Color.white) {
			textComponent.colorGradientPreset = PseudoSingleton<Lists>.instance.whiteLetterPreset;
		}
		else if ((targetColor == Color.green) || (targetColor == Color.yellow) || ((targetColor.g > targetColor.b) && (targetColor.g > targetColor.r))) {
			textComponent.colorGradientPreset = PseudoSingleton<Lists>.instance.greenLetterPreset;
		}
		else if ((targetColor == Color.red) || ((targetColor.r > targetColor.b) && (targetColor.r > targetColor.g))) {
			textComponent.colorGradientPreset = PseudoSingleton<Lists>.instance.redLetterPreset;
		}
		else if ((targetColor == Color.blue) || ((targetColor.b > targetColor.r) && (targetColor.b > targetColor.g))) {
			textComponent.colorGradientPreset = PseudoSingleton<Lists>.instance.blueLetterPreset;
		}
		else {
			textComponent.colorGradientPreset = PseudoSingleton<Lists>.instance.greyLetterPreset;
		}
	}
	
	/// <summary>
	/// Sizes the sprite to its native pixel size, then shrinks it by the font-size setting: a 10x12
	/// glyph at Small or with keepSizeSmall becomes 7.8x9.36, at Medium 8.7x10.44. keepSizeLarge
	/// skips scaling.
	/// </summary>
	public void SetSprite (Sprite targetSprite, bool buttonSprite = false, bool keepSizeLarge = false, bool keepSizeSmall = false) {
		ManageRegularFont(false);
		buttonIconSprite = buttonSprite;
		gameObject.SetActive(true);
		myImage.sprite = targetSprite;
		myImage.SetNativeSize();
		if (keepSizeLarge == false) {
			// The bolt icon keeps native size while the regular font is on, so it matches the
			// TextMeshPro line height.
			if ((targetSprite != PseudoSingleton<Lists>.instance.boltIcon()) || (PseudoSingleton<Helpers>.instance.UsingRegularFont(null) == false)) {
				if ((PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Small) || (keepSizeSmall == true)) {
					myRectTransform.sizeDelta *= 0.78f;
				}
				else if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Medium) {
					myRectTransform.sizeDelta *= 0.87f;
				}
				else if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large) {
					myRectTransform.sizeDelta *= 1f;
				}
			}
		}
		// Pivot (0.5, 0.25) centres the glyph horizontally; otherwise (0, 0.25) anchors it at the
		// left edge.
		if (centralizePivot == true) {
			myRectTransform.pivot = (Vector2.up/4f) + (Vector2.right/2f);
		}
		else {
			myRectTransform.pivot = (Vector2.up/4f);
		}
	}
	
	/// <summary>
	/// Waits 0.05 s of unscaled time, then for button icons on the sprite font nudges the object
	/// down by 0.15 units each eighth of a second until its position differs from the recorded one,
	/// and finally resets the native size.
	/// </summary>
	IEnumerator UpdateCharacterSize () {
		yield return gameTime.IndependentWaitSeconds(0.05f);
		originalPos = transform.position;
		if ((buttonIconSprite == true) && (PseudoSingleton<Helpers>.instance.UsingRegularFont(null) == false)) {
			do {
				transform.position += Vector3.up/-6.6666666666666666666666f;
				yield return gameTime.IndependentWaitSeconds(1f/8f);
			} while (transform.position == originalPos);
		}
		myImage.SetNativeSize();
	}
	
	/// <summary>
	/// The passed useRegularFont is replaced by the Helpers setting, then overridden in order:
	/// fontID 1 and dontUseRegularFont force the sprite path, and alwaysUseRegularFont, checked
	/// last, wins over both.
	/// </summary>
	public void ApplyText (string text, int fontID = 0, bool useRegularFont = false, FText myFText = null, bool keepSizeLarge = false, bool keepSizeSmall = false, bool regularTextCantBeBig = false) {
		if (PseudoSingleton<Helpers>.instance.UsingRegularFont(null)) {
			useRegularFont = true;
		}
		else {
			useRegularFont = false;
		}
		if (fontID == 1) {
			useRegularFont = false;
		}
		if ((myFText != null) && (myFText.dontUseRegularFont == true)) {
			useRegularFont = false;
		}
		if ((myFText != null) && (myFText.alwaysUseRegularFont == true)) {
			useRegularFont = true;
		}
		if (gameObject.activeInHierarchy == false) {
			gameObject.SetActive(true);
		}
		if (useRegularFont == true) {
			// Font, size and style must be applied before SetRegularText measures preferredWidth.
			SetRegularFontStyle(fontID, Color.white, text, keepSizeLarge, keepSizeSmall, regularTextCantBeBig);
			ManageRegularFont(true);
			SetRegularText(text);
		}
		else {
			ManageRegularFont(false);
			SetSprite(PseudoSingleton<FontLoader>.instance.GetCharacterFromFont(text, fontID), false, keepSizeLarge, keepSizeSmall);
		}
	}
	
	/// <summary>
	/// Unlike ApplyText, this ignores fontID 1 and any FText overrides; only the global setting
	/// picks the path.
	/// </summary>
	public void ApplyColoredText (Color targetColor, string text, int fontID = 0, bool useRegularFont = false) {
		if (PseudoSingleton<Helpers>.instance.UsingRegularFont(null)) {
			useRegularFont = true;
		}
		else {
			useRegularFont = false;
		}
		if (gameObject.activeInHierarchy == false) {
			gameObject.SetActive(true);
		}
		if (useRegularFont == true) {
			SetRegularFontStyle(fontID, targetColor, text);
			ManageRegularFont(true);
			SetRegularText(text);
		}
		else {
			ManageRegularFont(false);
			SetSprite(PseudoSingleton<FontLoader>.instance.GetCharacterFromFont(text, fontID));
			// Set after SetSprite, which leaves the Image colour unchanged.
			myImage.color = targetColor;
		}
	}
	
	/// <summary>
	/// A "$" is drawn as the white bolt sprite instead of text. Other text gets a rect 24 high and
	/// as wide as the text, or 3 wide for a single space.
	/// </summary>
	public void SetRegularText (string targetText) {
		if (targetText == "$") {
			SetSprite(PseudoSingleton<Lists>.instance.boltIcon());
			myImage.color = Color.white;
			myRectTransform.pivot = (Vector2.up/4f) + (Vector2.right/2f);
			ManageRegularFont(false);
		}
		else {
			textComponent.text = targetText;
			myRectTransform.pivot = (Vector2.up/4f) + (Vector2.right/2f);
			if (targetText == " ") {
				myRectTransform.sizeDelta = (Vector3.right * 3f) + (Vector3.up * 24f);
			}
			else {
				myRectTransform.sizeDelta = (Vector3.right * textComponent.preferredWidth) + (Vector3.up * 24f);
			}
			if (textComponent.fontStyle == FontStyles.Bold) {
				// Bold text resets the child's horizontal offset to 0 while keeping its vertical
				// offset; ")" then gets 1 unit more width and a half-unit shift right.
				transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.up * transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y;
				if (targetText == ")") {
					myRectTransform.sizeDelta += Vector2.right * 1f;
					transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition += Vector2.right * 1f/2f;
				}
			}
		}
	}
	
	/// <summary>
	/// fontID 2 and 4 use the small scale 6, 7.5 or 9 for Small, Medium and Large, with no vertical
	/// offset; other IDs use 8, 9.5 or 11 with offsets -1, -1 and -2, one and two units lower for
	/// Japanese, Korean and Chinese.
	/// </summary>
	public void SetRegularFontStyle (int fontID, Color color, string text, bool keepSizeLarge = false, bool keepSizeSmall = false, bool regularTextCantBeBig = false) {
		//related to correct font loading:
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Japanese) {
			alreadyUsedJapanese = true;
			textComponent.font = PseudoSingleton<Lists>.instance.regularJapaneseFont;
		} else if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Korean) {
			alreadyUsedJapanese = true;
			textComponent.font = PseudoSingleton<Lists>.instance.koreanFont;
		} else if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Chinese) {
			textComponent.font = PseudoSingleton<Lists>.instance.koreanFont;	//for parentheses
			textComponent.font = PseudoSingleton<Lists>.instance.simplifiedChineseFont;
		} else {
			textComponent.font = PseudoSingleton<Lists>.instance.regularLatinFont;
			if (alreadyUsedJapanese == true) {
				textComponent.fontMaterial = PseudoSingleton<Lists>.instance.regularFontOutlineMaterial;
			}
		}
		if (fontID == 0) {
			textComponent.fontStyle = FontStyles.Bold;
		} else {
			textComponent.fontStyle = FontStyles.Normal;
		}
		if ((fontID == 2) || (fontID == 4)) {
			if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Small) {
				textComponent.fontSize = 6f;
			}
			if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Medium) {
				textComponent.fontSize = 6f * 10f/8f;
			}
			if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large) {
				textComponent.fontSize = 6f * 12f/8f;
			}
			// keepSizeLarge is checked after keepSizeSmall, so it wins when both are set.
			if (keepSizeSmall == true) {
				textComponent.fontSize = 6f;
			}
			if (keepSizeLarge == true) {
				textComponent.fontSize = 6f * 12f/8f;
			}
			myRegularRectTransform.anchoredPosition = Vector3.up * 6f - Vector3.up * 6f;	
		} else {
			if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Small) {
				textComponent.fontSize = 8f;
				myRegularRectTransform.anchoredPosition = Vector3.up * 6f - Vector3.up * 7f;
			}
			// regularTextCantBeBig caps a Large setting at the Medium size and offset.
			if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Medium || (regularTextCantBeBig == true && PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large)) {
				textComponent.fontSize = 9.5f;
				myRegularRectTransform.anchoredPosition = Vector3.up * 6f - Vector3.up * 7f;
				if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Japanese || PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Korean || PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Chinese) {
					myRegularRectTransform.anchoredPosition += Vector2.up * -1f;
				}
			}
			if (PseudoSingleton<GlobalGameData>.instance.currentData.fontSize == FontSize.Large && regularTextCantBeBig == false) {
				textComponent.fontSize = 11f;
				myRegularRectTransform.anchoredPosition = Vector3.up * 6f - Vector3.up * 8f;
				if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Japanese || PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Korean || PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Chinese) {
					myRegularRectTransform.anchoredPosition += Vector2.up * -2f;
				}
			}
			if (keepSizeSmall == true) {
				textComponent.fontSize = 8f;
				myRegularRectTransform.anchoredPosition = Vector3.up * 6f - Vector3.up * 6f;
			}
			// Only the size changes here; the vertical offset stays as set by the size setting
			// above.
			if (keepSizeLarge == true) {
				textComponent.fontSize = 11f;
			}
		}
		SetRegularTextColor(color);
	}
	
	/// <summary>
	/// The active check means the Image and text object are toggled only on a change of mode.
	/// </summary>
	public void ManageRegularFont (bool activateRegularFont) {
		if (activateRegularFont == true) {
			if (myRegularTextObject.activeInHierarchy == false) {
				myImage.enabled = false;
				myRegularTextObject.gameObject.SetActive(true);
			}
		} 
		else {
			if (myRegularTextObject.activeInHierarchy == true) {
				myImage.enabled = true;
				myRegularTextObject.gameObject.SetActive(false);
			}
		}
	}
}
