/*
 * On-screen keyboard popup for typing a name. Awake clones one key per charList entry from a
 * hidden prefab. Key presses call EnterLetter, SpaceBar, Backspace and Capslock, which edit the
 * static currentName and redraw the dash-padded label. Finish refuses an empty or underscore-only
 * name; otherwise it opens a confirmation that refers to NameConfirmed on this object.
 * NameConfirmed closes the popup and sends the name, with underscores turned into spaces, to
 * lastButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnterNamePopup : PopupObject
{
	/// <summary>
	/// Static, so every instance shares it; Awake resets it to empty each time a popup is created.
	/// </summary>
	public static string currentName;

	public int maxChars;

	public FText writtenName;

	public string[] charList;

	public KeyboardKey keyPrefab;

	public KeyboardKey[] keys;

	public GridLayoutGroup keyboardGrid;

	public Vector2 standardKeySize;

	public Vector2 widescreenKeySize;

	public bool upperOnly;

	public GameObject confirmButton;

	public SpriteAnimator myPortrait;

	private bool upper = true;

	public void Awake()
	{
		currentName = "";
		if (Helpers.isWidescreen())
		{
			keyboardGrid.cellSize = widescreenKeySize;
		}
		else
		{
			keyboardGrid.cellSize = standardKeySize;
		}
		// The prefab stays hidden as a template. Clones are parented beside it and their scale is
		// reset, because SetParent keeps the world scale.
		keyPrefab.gameObject.SetActive(value: false);
		keys = new KeyboardKey[charList.Length];
		for (int i = 0; i < charList.Length; i++)
		{
			GameObject key = Object.Instantiate(keyPrefab.gameObject);
			key.transform.SetParent(keyPrefab.transform.parent);
			key.transform.localScale = Vector3.one;
			key.gameObject.SetActive(value: true);
			keys[i] = key.GetComponent<KeyboardKey>();
			keys[i].ApplyChar(charList[i]);
			if (i == 0)
			{
				PseudoSingleton<TEventSystem>.instance.SelectObject(key);
			}
		}
		GenerateNameLabel();
		UpdateLabel();
	}

	public void ApplyPortrait(Sprite[] spriteList)
	{
		myPortrait.GetComponent<SpriteAnimator>().GetComponent<SpriteAnimations>().GetAnimation("Idle")
			.sprites = spriteList;
		myPortrait.gameObject.SetActive(value: true);
		myPortrait.GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle", true);
	}

	public void GenerateNameLabel()
	{
		UpdateLabel();
	}

	public void EnterLetter(string letter)
	{
		// Before the first letter is stored, the keys switch to lower case, so only the opening
		// letter is typed in upper case. Backspacing back to empty switches them to upper case
		// again; with upperOnly set, Capslock does nothing.
		if (currentName.Length == 0 && upper)
		{
			Capslock();
		}
		if (currentName.Length >= maxChars)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
			return;
		}
		currentName += letter;
		UpdateLabel();
	}

	public void UpdateLabel()
	{
		string text = "";
		// Pads the name to maxChars with dashes: maxChars 6 and "Ann" give "Ann---".
		for (int i = 0; i < maxChars; i++)
		{
			if (i < currentName.Length)
			{
				text = text.Insert(text.Length, currentName[i].ToString());
			}
			else
			{
				text = text.Insert(text.Length, "-");
			}
		}
		writtenName.text = text;
		writtenName.originalText = "";
		writtenName.ApplyText(true, true, "", true);
	}

	public void SpaceBar()
	{
		EnterLetter(" ");
	}

	public void Backspace()
	{
		if (currentName.Length > 0)
		{
			currentName = currentName.Remove(currentName.Length - 1);
			UpdateLabel();
		}
		if (currentName.Length == 0 && !upper)
		{
			Capslock();
		}
	}

	public void Capslock()
	{
		if (upperOnly)
		{
			return;
		}
		upper = !upper;
		for (int i = 0; i < keys.Length; i++)
		{
			if (!upper)
			{
				keys[i].ApplyChar(charList[i].ToLower());
			}
			else
			{
				keys[i].ApplyChar(charList[i].ToUpper());
			}
		}
	}

	public void Finish()
	{
		// Underscores count as blanks, so a name made only of underscores is refused with the
		// negative sound.
		if (currentName.Length == 0 || string.IsNullOrEmpty(currentName.Replace("_", "")))
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
		}
		else
		{
			// Hands this object and the method name NameConfirmed to the confirmation popup.
			PseudoSingleton<PopupManager>.instance.ConfirmationPopup(base.gameObject, "NameConfirmed", "'" + currentName.Replace("_", " ") + "' ?", false, false, null, true, "");
		}
	}

	public void OnSelect()
	{
		PseudoSingleton<TEventSystem>.instance.SelectObject(confirmButton);
	}

	public void NameConfirmed()
	{
		PseudoSingleton<PopupManager>.instance.ClosePopup();
		lastButton.SendMessage("NameConfirmed", currentName.Replace("_", " "), SendMessageOptions.DontRequireReceiver);
	}
}
