/*
 * Renders a string as rows of line objects filled with pooled per-character glyphs, revealed one
 * at a time. OnEnable scales the per-line character limit to the language and font size. ApplyText
 * then word-wraps the text, resets layout settings and starts ApplyTextCoroutine, which expands
 * bracket tags into colors, icons or inserted values, parents each glyph to the current line and
 * starts new lines on newlines. While glyphs cross minTextPosition or maxTextPosition the
 * coroutine shrinks the whole object, and at the end it disables the layout groups to freeze the
 * result. RemoveEveryChild detaches all glyphs, and UpdateGrid briefly re-enables layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FText : MonoBehaviour
{
	public int fontID;
	public string text;
	
	/// <summary>
	/// Current drawing color. Tags in the text change it while the coroutine runs, and ApplyText
	/// resets it from originalColor.
	/// </summary>
	public Color color = Color.white;
	/// <summary>
	/// Captured once in OnEnable from color. An alpha of 0 is treated as not yet captured.
	/// </summary>
	private Color originalColor;
	public float timeBetweenChars = .1f;
	/// <summary>
	/// Upper bound on the character index the reveal loop reaches. Tags removed from the text don't
	/// count toward it.
	/// </summary>
	public float maxCaracters = 9999f;
	public bool upper;
	/// <summary>
	/// Set after a reveal finishes to the sizeDelta width of the last entry in lines, whether or
	/// not that line was used.
	/// </summary>
	public float lineTotalSize;
	/// <summary>
	/// Player index passed to GlobalInputManager when a tag names an input. CheckAlivePlayerNum may
	/// replace it.
	/// </summary>
	public int targetPlayerButton;
	private int currentLine;
	
	/// <summary>
	/// Line objects cloned from lineModel. They are reused across applies, hidden by
	/// RemoveEveryChild, and their count only grows.
	/// </summary>
	private List<RectTransform> lines = new List<RectTransform>();
	public RectTransform linesParent;
	public GameObject lineModel;
	[HideInInspector]
	public string originalText;
	public bool customLineSpacing;
	public bool alwaysUseRegularFont;
	public bool dontUseRegularFont;
	public bool keepSizeLarge;
	public bool keepSizeSmall;
	public bool regularTextCantBeBig;
	/// <summary>
	/// When true, the reveal waits timeBetweenChars on every third index instead of after every
	/// non-space character.
	/// </summary>
	public bool descriptionWaitTime;
	/// <summary>
	/// Only its length matters: indices up to that length are drawn without delay.
	/// </summary>
	private string dontWaitTimeInThisString = "";
	/// <summary>
	/// World-space x limits. While the first glyph lies left of min, or the last glyph right of
	/// max, the object is shrunk.
	/// </summary>
	public Transform minTextPosition;
	public Transform maxTextPosition;
	/// <summary>
	/// Word-wrap limit for AdaptTextToLines; 0 disables wrapping. OnEnable derives it from
	/// originalMaxCharacters.
	/// </summary>
	public float maxCharactersPerLine;
	public float originalMaxCharacters;
	private bool checkAlivePlayerNum;
	private GameObject firstCharacter;
	private GameObject lastCharacter;
	/// <summary>
	/// When true, every reveal overwrites targetPlayerButton with TButtonNavigation.myPlayer before
	/// the dead-player check.
	/// </summary>
	public bool getPlayerNumFromEventSystem = true;

	/// <summary>
	/// Sets spacing on lineModel and on every existing line; lines cloned later inherit it from
	/// lineModel. Spacing is 1 only for fontID 4 when the regular font is not in use, and 0
	/// otherwise. childControlWidth ends up false in every case.
	/// </summary>
	public void CheckFontSpacing()
	{
		var Spacing = 0;
		var customSpacing = false;

		if (Helpers.instance.UsingRegularFont(this) && fontID != 1)
		{
			customSpacing = false;
			Spacing = 0;
		}
		else
		{
			customSpacing = true;
			if (fontID == 4)
			{
				Spacing = 1;
			}
			else
			{
				Spacing = 0;
			}
		}
		
		customSpacing = false;
		
		lineModel.GetComponent<HorizontalLayoutGroup>().childControlHeight = false;
		
		// Upper anchors become the matching middle anchors, keeping left, center or right
		// placement. Because childControlHeight is off, glyph heights are left to the glyphs.
		if (lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment == TextAnchor.UpperLeft)
		{
			lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleLeft;
		}
		
		if (lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment == TextAnchor.UpperCenter)
		{
			lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
		}
		
		if (lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment == TextAnchor.UpperRight)
		{
			lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleRight;
		}
		
		
		lineModel.GetComponent<HorizontalLayoutGroup>().childControlWidth = customSpacing;
		lineModel.GetComponent<HorizontalLayoutGroup>().spacing = Spacing;

		foreach (var line in lines)
		{
			line.GetComponent<HorizontalLayoutGroup>().childControlWidth = customSpacing;
			line.GetComponent<HorizontalLayoutGroup>().spacing = Spacing;
		}
	}
	
	public void OnEnable()
	{
		// A color whose own alpha is 0 is re-captured on every enable.
		if (originalColor.a == 0)
		{
			originalColor = color;
		}

		// Captured only once. The scaled limit below is always computed from this base, so
		// repeated enables don't compound the factor.
		if (originalMaxCharacters == 0)
		{
			originalMaxCharacters = maxCharactersPerLine;
		}

		// Example: a base of 20 with the regular font, fontID 0 and Small size gives 36. A
		// non-Asian, non-regular font at Large keeps 20. If fontSize matches none of the three
		// values, the previous limit stays.
		if (maxCharactersPerLine != 0)
		{
			if (Helpers.instance.UsingAsianLanguage())
			{
				if (fontID == 0)
				{
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Small)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.85f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Medium)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.75f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Large)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.6f;
					}
				}
				else
				{
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Small)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.55f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Medium)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.45f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Large)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.4f;
					}
				}
			}
			else if (Helpers.instance.UsingRegularFont(this))
			{
				if (fontID == 0)
				{
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Small)
					{
						maxCharactersPerLine = originalMaxCharacters * 1.8f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Medium)
					{
						maxCharactersPerLine = originalMaxCharacters * 1.4f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Large)
					{
						maxCharactersPerLine = originalMaxCharacters * 1.2f;
					}
				}
				else
				{
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Small)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.89f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Medium)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.72f;
					}
            
					if (GlobalGameData.instance.currentData.fontSize == FontSize.Large)
					{
						maxCharactersPerLine = originalMaxCharacters * 0.65f;
					}
				}
			}
			else
			{
				if (GlobalGameData.instance.currentData.fontSize == FontSize.Small)
				{
					maxCharactersPerLine = originalMaxCharacters * 1.175f;
				}
            
				if (GlobalGameData.instance.currentData.fontSize == FontSize.Medium)
				{
					maxCharactersPerLine = originalMaxCharacters * 1.10f;
				}
            
				if (GlobalGameData.instance.currentData.fontSize == FontSize.Large)
				{
					maxCharactersPerLine = originalMaxCharacters;
				}
			}
		}

		CheckFontSpacing();
		
		// Restores the first text applied and forces a redraw even if it matches previousText.
		// With no text, both the template and the lines container are hidden.
		if (!string.IsNullOrEmpty(originalText))
		{
			text = originalText;
		}

		if (!string.IsNullOrEmpty(text))
		{
			ApplyText(true);
		}
		else
		{
			lineModel.gameObject.SetActive(false);
			linesParent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Greedy word wrap. Existing newlines become spaces, so each call rewraps from scratch. A
	/// break is added before a word only once the running count, which includes each word's
	/// trailing space, already exceeds the limit, so a line can pass the limit by up to one word.
	/// Bracket tags count as characters.
	/// </summary>
	public string AdaptTextToLines()
	{
		if (GlobalGameData.instance.currentData.language == Languages.Japanese || GlobalGameData.instance.currentData.language == Languages.Chinese)
		{
			return AdaptTextToLinesJapChinese();
		}
		
		var textToAdapt = text;
		textToAdapt = textToAdapt.Replace("\n", " ");
		
		var resultText = "";
		var auxText = "";
		int i;
		var numCharInLine = 0;
		// Example with limit 10 and "aaaa bbbb cccc dddd": after three words the count is 15, so
		// the last word goes on a new line, giving "aaaa bbbb cccc \ndddd". TrimEnd removes only
		// the final space.
		for (i = 0; i < textToAdapt.Length; i++)
		{
			if (textToAdapt[i].ToString() == " ")
			{
				if (numCharInLine > maxCharactersPerLine)
				{
					resultText += "\n";
					numCharInLine = 0;
				}

				numCharInLine += auxText.Length + 1;
				resultText += auxText + " ";
				auxText = "";
			}
			else
			{
				auxText += textToAdapt[i].ToString();
			}
		}

		// The last word has no following space, so the same check runs once more after the loop.
		if (numCharInLine > maxCharactersPerLine)
		{
			resultText += "\n";
			numCharInLine = 0;
		}
		
		numCharInLine += auxText.Length + 1;
		resultText += auxText + " ";
		auxText = "";
		resultText = resultText.TrimEnd();

		return resultText;
	}
	
	/// <summary>
	/// Character-count wrap for Japanese and Chinese. Once more than maxCharactersPerLine
	/// characters are buffered, the buffer is flushed with a newline before the next character. The
	/// exception is when that character is in FontLoader.instance.characterOrder, is the full stop
	/// mark or is a bracket; such characters stay on the current line.
	/// </summary>
	public string AdaptTextToLinesJapChinese()
	{
		var textToAdapt = text;
		textToAdapt = textToAdapt.Replace("\n", " ");
		
		var resultText = "";
		var auxText = "";

		var i = 0;
		var numCharInLine = 0;
		while (i < textToAdapt.Length)
		{
			if (numCharInLine > maxCharactersPerLine && !FontLoader.instance.characterOrder.Contains(textToAdapt[i].ToString()) &&
			    textToAdapt[i].ToString() != "。" && textToAdapt[i].ToString() != "。"
			    && textToAdapt[i].ToString() != "[" && textToAdapt[i].ToString() != "]")
			{
				resultText += auxText;
				resultText += "\n";
				auxText = "";
				numCharInLine = 0;
				// The index is not advanced. The same character is re-examined with a zero count
				// and then appended as the first character of the new line.
				continue;
			}
			
			auxText += textToAdapt[i].ToString();
			
			numCharInLine++;
			
			i++;
		}
		
		numCharInLine += auxText.Length;
		resultText += auxText;
		auxText = "";

		return resultText;
	}
	
	/// <summary>
	/// Wrapping happens before the active check, so text is rewritten even on an inactive object
	/// although nothing is drawn. Unless forceApply is set, unchanged text is not redrawn.
	/// </summary>
	public void ApplyText(bool forceApply = false, bool checkPlayerNum = true, string dontWaitTimeInThis = "", bool automaticallySkipLines = true)
	{
		if (originalColor.a != 0)
		{
			color = originalColor;
		}

		if( maxCharactersPerLine != 0 && automaticallySkipLines )
		{
			text = AdaptTextToLines();
		}
		

		if (!gameObject.activeSelf)
		{
			return;
		}

		if (text == previousText && !forceApply)
		{
			return;
		}

		if (string.IsNullOrEmpty(originalText))
		{
			originalText = text;
		}

		dontWaitTimeInThisString = dontWaitTimeInThis;
		previousText = text;
		// Each line is one grid cell, 999 wide and 24 high, and negative vertical spacing overlaps
		// the cells. The -19 spacing for fontID 4 survives only when customLineSpacing is set;
		// otherwise the -8 default overwrites it.
		linesParent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(999, 24);
		CheckAligment();
		if (fontID == 4)
		{
			linesParent.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, -19);
		}

		if (!customLineSpacing)
		{
			linesParent.GetComponent<GridLayoutGroup>().spacing = new Vector2(0, -8);
		}

		CheckFontSpacing();
		
		linesParent.gameObject.SetActive(true);
		
		// Stops any reveal already in progress, and any UpdateGridCoroutine, before the new reveal
		// starts.
		StopAllCoroutines();
		checkAlivePlayerNum = checkPlayerNum;
		if (gameObject.activeSelf)
		{
			StartCoroutine("ApplyTextCoroutine");
		}
	}

	public void CheckAligment()
	{
		if (linesParent.GetComponent<GridLayoutGroup>().childAlignment != TextAnchor.LowerLeft && linesParent.GetComponent<GridLayoutGroup>().childAlignment != TextAnchor.MiddleLeft) {}
		var a = linesParent.GetComponent<GridLayoutGroup>().childAlignment;
		if (linesParent.GetComponent<GridLayoutGroup>().childAlignment != TextAnchor.LowerCenter && linesParent.GetComponent<GridLayoutGroup>().childAlignment != TextAnchor.MiddleCenter) {}
		var b = linesParent.GetComponent<GridLayoutGroup>().childAlignment;
		if (linesParent.GetComponent<GridLayoutGroup>().childAlignment != TextAnchor.LowerRight && linesParent.GetComponent<GridLayoutGroup>().childAlignment != TextAnchor.MiddleRight) {}
		var c = linesParent.GetComponent<GridLayoutGroup>().childAlignment;

		if (lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment != TextAnchor.LowerLeft && lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment != TextAnchor.MiddleLeft) {}
		var d = lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment;
		if (lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment != TextAnchor.LowerCenter && lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment != TextAnchor.MiddleCenter) {}
		var e = lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment;
		if (lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment != TextAnchor.LowerRight && lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment != TextAnchor.MiddleRight) {}
		var f = lineModel.GetComponent<HorizontalLayoutGroup>().childAlignment;
	}

	/// <summary>
	/// Picks the player whose bindings are used for input tags. When that player's character is
	/// dead, the first alive player is used, or player 0 if none is alive. Nothing changes when
	/// PlayersManager.instance is null.
	/// </summary>
	public void CheckAlivePlayerNum()
	{
        if( getPlayerNumFromEventSystem )
        {
            targetPlayerButton = TButtonNavigation.myPlayer;
        }

        if (PlayersManager.instance != null && PlayersManager.instance.playerObjects[targetPlayerButton].myCharacter.dead)
		{
			if (PlayersManager.instance.GetFirstAlivePlayer() == null)
			{
				targetPlayerButton = 0;
			}
			else
			{
				targetPlayerButton = PlayersManager.instance.GetFirstAlivePlayer().playerNum;
			}
		}
	}

	/// <summary>
	/// Draws text one glyph per iteration. Tags are expanded in place at index i, so the loop
	/// continues over whatever was inserted. text itself is rewritten and ends up without its tags.
	/// </summary>
	public IEnumerator ApplyTextCoroutine()
	{
		firstCharacter = null;

		// Undoes any shrink from an earlier reveal before measuring again.
		if (alreadyScaledOnce)
		{
			transform.localScale = originalScale;
			transform.localPosition = originalLocalPos;
		}

		// Makes UpdateGridCoroutine do nothing while this coroutine drives the layout groups.
		applyingText = true;

		if (checkAlivePlayerNum || getPlayerNumFromEventSystem)
		{
			CheckAlivePlayerNum();
		}
		
		if (upper)
		{
			text = text.ToUpper();
		}
		
		linesParent.GetComponent<GridLayoutGroup>().enabled = true;

		RemoveEveryChild();
		
		currentLine = 0;
		
		if (lines.Count == 0)
		{
			InstantiateNewLine();
		}
		lines[0].gameObject.SetActive(true);
		lines[0].GetComponent<HorizontalLayoutGroup>().enabled = true;

		var jumpFixer = false;
		var i = 0;
		var holdIndex = false;
		Sprite currentCaracterSprite = null;
		while (i < text.Length && i < maxCaracters)
		{
			// Example: with "[red]Hi" at i 0, the scan stops at index 4 and colorString is "red".
			// Removing 5 characters leaves "Hi", with i still 0.
			if (text[i].ToString() == "[")
			{
				var addChars = 1;
				var colorString = "";
				while (text[i + addChars].ToString() != "]")
				{
					colorString += text[i + addChars].ToString();
					addChars++;
				}

				text = text.Remove(i, addChars + 1);

				colorString = colorString.ToLower();
				colorString = colorString.Trim();

				// A color name applies to every later glyph until another color tag.
				if (colorString == "white")
				{
					color = Color.white;
				}
				else if (colorString == "lightgray")
				{
					color = Color.gray * 1.5f;
				}
				else if (colorString == "gray")
				{
					color = Color.gray;
				}
				else if (colorString == "blue")
				{
					color = Color.blue;
				}
				else if (colorString == "red")
				{
					color = new Color(1, .3f, .3f);
				}
				else if (colorString == "green")
				{
					color = Color.green;
				}
				else
				{
					// Any non-color tag sets lastChar to a non-space, so a space right after it is
					// not dropped by the double-space check.
					lastChar = "O";
					
					if (colorString == "cardgameattack")
					{
						currentCaracterSprite = Lists.instance.attackIcon;
					}
					else if (colorString == "cardgamestamina")
					{
						currentCaracterSprite = Lists.instance.staminaIcon;
					}
					else if (colorString == "attack")
					{
						currentCaracterSprite = Lists.instance.attackIcon;
					}
					else if (colorString == "stamina")
					{
						currentCaracterSprite = Lists.instance.staminaIcon;
					}
					else if (colorString == "bolt")
					{
						currentCaracterSprite = Lists.instance.boltIcon();
					}
					else if (colorString == "bullet")
					{
						currentCaracterSprite = Lists.instance.bulletIcon;
					}
					else if (colorString == "meteordusticon")
					{
						currentCaracterSprite = Lists.instance.meteorDustIcon;
					}
					else if (colorString == "time")
					{
						currentCaracterSprite = Lists.instance.timeIcon;
					}
					else if (colorString == "chest")
					{
						currentCaracterSprite = Lists.instance.chestIcon;
					}
					else if (colorString == "npcname")
					{
						// Value tags insert their text at i followed by "[white]". The value is
						// drawn in the tag's color, and the color resets when the loop reaches the
						// inserted tag.
						color = Color.green;
						text = text.Insert(i, NotificationPopup.globalNpcName);
						text = text.Insert(i + NotificationPopup.globalNpcName.Length, "[white]");
					}
					else if (colorString == "meteordustprice")
					{
						text = text.Insert(i, Helpers.instance.GetMeteorDustPrice().ToString());
					}
					else if (colorString == "currentdog")
					{
						color = Color.grey;
						text = text.Insert(i, Helpers.instance.GetCurrentDog().dogName);
						text = text.Insert(i + Helpers.instance.GetCurrentDog().dogName.Length, "[white]");
					}
					else if (colorString == "newdog")
					{
						color = Color.grey;
						text = text.Insert(i, DogRescue.newDog);
						text = text.Insert(i + DogRescue.newDog.Length, "[white]");
					}
					else if (colorString == "previousdog")
					{
						color = Color.grey;
						text = text.Insert(i, DogRescue.previousDog);
						text = text.Insert(i + DogRescue.previousDog.Length, "[white]");	
					}					
					else if (colorString == "hoursincreased")
					{
						color = Color.green;
						text = text.Insert(i, GrimReaperNPC.instance.addedHours.ToString());
						text = text.Insert(i + GrimReaperNPC.instance.addedHours.ToString().Length, "[white]");
					}	
					else if (colorString == "iristime")
					{
						color = Color.green;
						text = text.Insert(i, Helpers.instance.GetNPCData("IrisNPC").remainingHours.ToString() + " [white]");
					}	
					
					else
					{
						// Unrecognized names are looked up as input names for targetPlayerButton.
						// If a sprite is returned, a space is inserted as its slot; otherwise the
						// key name is spelled out in gray.
						var keycodeName = "";
						GlobalInputManager.instance.GetKeyCodeName(targetPlayerButton, colorString, ref keycodeName, ref currentCaracterSprite);

						if (currentCaracterSprite == null)
						{
							color = Color.gray;
							text = text.Insert(i, keycodeName.ToUpper());
							text = text.Insert(i + keycodeName.Length, "[white]");
						}
						else
						{
							text = text.Insert(i, " ");
							lastChar = "O";
						}
					}
				}
			}

			// A pending sprite must not consume a real character. Stepping i back lets the sprite
			// take this iteration, and the end-of-loop increment returns to the same character; at
			// index 0, holdIndex suppresses the increment instead. Example: "a[attack]5" becomes
			// "a5" with i at 1. i drops to 0, the icon is placed, and then i 1 draws "5".
			if (currentCaracterSprite != null && text.Length > i )
			{
				if (text[i].ToString() != " ")
				{
					i--;
					if (i < 0)
					{
						i = 0;
						holdIndex = true;
					}
				}
			}

			// The text ran out; a tag at the end can shorten it. A pending sprite is still placed
			// even when i is past the end.
			if (i > text.Length - 1 && currentCaracterSprite == null)
			{
				applyingText = false;
				yield break;
			}

			// A newline, or with a non-regular font any character missing from characterOrder,
			// starts a new line instead of drawing. jumpFixer makes a run of such characters
			// produce a single break.
			if (i < text.Length && (text[i].ToString() == "\n" || !Helpers.instance.UsingRegularFont(this) &&
			    !FontLoader.instance.characterOrder.Contains(text[i].ToString())))
			{
				if (jumpFixer == false)
				{
					JumpToNewLine();
				}

				jumpFixer = true;
			}
			else
			{
				// Consecutive spaces collapse to one. A space standing in for a sprite is never
				// skipped.
				if (i < text.Length && lastChar == " " && text[i].ToString() == " " && currentCaracterSprite == null)
				{
					// nothing
				}
				else
				{
					jumpFixer = false;

					// The local transform of the pooled glyph is reset before use.
					var fontChar = FontLoader.instance.fontCharacterPool.activateObject();
					fontChar.myRectTransform.SetParent(lines[currentLine]);
					fontChar.myRectTransform.anchoredPosition3D = Vector3.zero;
					fontChar.myRectTransform.localEulerAngles = Vector3.zero;

					if (currentCaracterSprite != null)
					{
						fontChar.SetSprite(currentCaracterSprite);
						currentCaracterSprite = null;
					}
					else
					{
						lastChar = text[i].ToString();
						fontChar.ApplyText(text[i].ToString(), fontID, false, this, keepSizeLarge, keepSizeSmall, regularTextCantBeBig);
					}

					// Pop-in from scale 1.3 to 1 over 0.1 s, updated independently of
					// Time.timeScale. DOKill first stops any tween left on the reused object.
					if (timeBetweenChars > 0 && GlobalGraphicsSettings.instance.visualEffects > 2)
					{
						fontChar.myRectTransform.DOKill();
						fontChar.myRectTransform.localScale = Vector3.one * 1.3f;
						fontChar.myRectTransform.DOScale(1, .1f).SetUpdate(true);
					}
					else
					{
						fontChar.myRectTransform.localScale = Vector3.one;
					}
					fontChar.SetColor(color, this);
					lastCharacter = fontChar.gameObject;
					if (firstCharacter == null)
					{
						firstCharacter = fontChar.gameObject;
					}
				}
			}

			// Waits use real time, so they are unaffected by Time.timeScale. With a 5-character
			// dontWaitTimeInThisString, indices 0 to 5 skip the wait.
			if (descriptionWaitTime)
			{
				if (i % 3 == 0)
				{
					yield return new WaitForSecondsRealtime(timeBetweenChars);
				}
			}
			else if (i < text.Length && timeBetweenChars > 0 && !string.IsNullOrEmpty(text[i].ToString()))
			{
				if (text[i].ToString() != " " && (string.IsNullOrEmpty(dontWaitTimeInThisString) || i > dontWaitTimeInThisString.Length))
				{
					yield return new WaitForSecondsRealtime(timeBetweenChars);
				}
			}

			// At the last index of an instant reveal, a frame is yielded first so the layout
			// places the glyph before its position is read. Each following frame shrinks the
			// object by 10% and moves it 0.025 units down until the last glyph is inside the
			// limit. The scale and position from before the first shrink are saved for the next
			// reveal.
			if (maxTextPosition != null)
			{
				if (i == text.Length - 1 && (timeBetweenChars == 0 || descriptionWaitTime))
				{
					yield return null;
				}

				while (lastCharacter.transform.position.x > maxTextPosition.position.x)
				{
					if (!alreadyScaledOnce)
					{
						alreadyScaledOnce = true;
						originalScale = transform.localScale;
						originalLocalPos = transform.localPosition;
					}

					transform.localScale *= .9f;
					transform.position += Vector3.down * .025f;
					yield return null;
				}
			}

			// Same shrink for the left limit, measured on the first glyph drawn.
			if (minTextPosition != null && firstCharacter != null)
			{
				if (i == text.Length - 1 && (timeBetweenChars == 0 || descriptionWaitTime))
				{
					yield return null;
				}

				while (firstCharacter.transform.position.x < minTextPosition.position.x)
				{
					if (!alreadyScaledOnce)
					{
						alreadyScaledOnce = true;
						originalScale = transform.localScale;
						originalLocalPos = transform.localPosition;
					}

					transform.localScale *= .9f;
					transform.position += Vector3.down * .025f;
					yield return null;
				}
			}

			if (!holdIndex)
			{
				i++;
			}
			holdIndex = false;
		}

		// After a short real-time pause, the grid and every line's layout are disabled so glyph
		// positions stay fixed. UpdateGrid can re-enable them briefly.
		yield return new WaitForSecondsRealtime(.05f);

		linesParent.GetComponent<GridLayoutGroup>().enabled = false;

		foreach (var line in lines)
		{
			// Each pass overwrites lineTotalSize, so it keeps the width of the last line in the
			// list.
			lineTotalSize = line.GetComponent<RectTransform>().sizeDelta.x;
			line.GetComponent<HorizontalLayoutGroup>().enabled = false;
		}

		applyingText = false;
	}

	/// <summary>
	/// Moves to the next line, creating one only when all existing lines are in use.
	/// </summary>
	public void JumpToNewLine()
	{
		currentLine++;
		if (currentLine >= lines.Count)
		{
			InstantiateNewLine();
		}

		lines[currentLine].gameObject.SetActive(true);
		lines[currentLine].GetComponent<HorizontalLayoutGroup>().enabled = true;
	}

	/// <summary>
	/// Clones lineModel under linesParent with identity local scale, rotation and position, so the
	/// grid alone places it.
	/// </summary>
	public void InstantiateNewLine()
	{
		var newLine = Instantiate(lineModel);
		lines.Add(newLine.GetComponent<RectTransform>());
		lines[lines.Count - 1].SetParent(linesParent);
		lines[lines.Count - 1].localScale = Vector3.one;
		lines[lines.Count - 1].localEulerAngles = Vector3.zero;
		lines[lines.Count - 1].anchoredPosition3D = Vector3.zero;
		lines[lines.Count - 1].GetComponent<HorizontalLayoutGroup>().enabled = true;
	}

	public void OnDisable()
	{
		RemoveEveryChild();
	}

	/// <summary>
	/// Children are taken from the last index down because each reparenting shrinks childCount.
	/// Each glyph is lifted 5000 units and moved under GlobalGameManager.instance.myTransform,
	/// keeping its local values. Lines are hidden but stay in lines for reuse.
	/// </summary>
	public void RemoveEveryChild()
	{
		for (var i = 0; i < lines.Count; i++)
		{
			for (var a = lines[i].childCount; a > 0; a--)
			{
				lines[i].GetChild(a - 1).position += Vector3.up * 5000;
				lines[i].GetChild(a - 1).SetParent(GlobalGameManager.instance.myTransform, false);
			}

			lines[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows every line, including ones left empty by RemoveEveryChild.
	/// </summary>
	public void ActivateEveryLine()
	{
		linesParent.gameObject.SetActive(true);

		for (var i = 0; i < lines.Count; i++)
		{
			lines[i].gameObject.SetActive(true);
		}
	}
	
	public void UpdateGrid()
	{
		StartCoroutine("UpdateGridCoroutine");
	}
	
	/// <summary>
	/// Re-enables layout for 0.1 s through gameTime.WaitForSeconds, then freezes it again. Skipped
	/// while a reveal is running.
	/// </summary>
	IEnumerator UpdateGridCoroutine()
	{
		if (!applyingText)
		{
			SetGridStats(true);

			yield return gameTime.WaitForSeconds(.1f);

			SetGridStats(false);
		}
	}
	
	public void SetGridStats(bool status)
	{
		linesParent.GetComponent<GridLayoutGroup>().enabled = status;

		for (var i = 0; i < lines.Count; i++)
		{
			lines[i].GetComponent<HorizontalLayoutGroup>().enabled = status;
		}
	}
	
	/// <summary>
	/// Last text drawn; ApplyText compares against it to skip redraws.
	/// </summary>
	private string previousText;
	private bool applyingText;
	/// <summary>
	/// Last character drawn as a glyph, or "O" after a tag. The double-space check reads it.
	/// </summary>
	public string lastChar;

	/// <summary>
	/// Set at the first shrink. It makes the next reveal restore originalScale and
	/// originalLocalPos.
	/// </summary>
	private bool alreadyScaledOnce;

	private Vector3 originalLocalPos;
	private Vector3 originalScale;
}
