/*
 * Keeps a Text and the Text copies on its direct children (an outline stack) in step: they all get
 * the same string, with one color for the main text and another for the children. Components are
 * found on first use and cached. TextMesh components get only the string and are looked up again
 * on each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApplyOutlineText : MonoBehaviour
{
	private Transform myTransform;

	private Text myText;

	private Text[] myChildText;

	public void ApplyColoredText(Color myColor, Color childColor, string text)
	{
		ApplyColor(myColor, childColor);
		ApplyText(text);
	}

	public void ApplyColor(Color myColor, Color childColor)
	{
		if (myTransform == null)
		{
			SetDependencies();
		}
		if (myText != null)
		{
			myText.color = myColor;
			for (int i = 0; i < myChildText.Length; i++)
			{
				if (myChildText[i] != null)
				{
					myChildText[i].color = childColor;
				}
			}
		}
	}

	public void SetDependencies()
	{
		myTransform = base.transform;
		if (myText == null)
		{
			myText = GetComponent<Text>();
		}
		if (myChildText == null)
		{
			// Slots line up with child indices and stay null for children without Text; the cache
			// is built once, so children added later are left out.
			myChildText = new Text[myTransform.childCount];
			for (int i = 0; i < myTransform.childCount; i++)
			{
				Text childText = myTransform.GetChild(i).GetComponent<Text>();
				if (childText != null)
				{
					myChildText[i] = childText;
				}
			}
		}
	}

	public void ApplyText(string text)
	{
		if (myTransform == null)
		{
			SetDependencies();
		}
		if (myText != null)
		{
			myText.text = text;
			for (int i = 0; i < myChildText.Length; i++)
			{
				if (myChildText[i] != null)
				{
					myChildText[i].text = text;
				}
			}
		}
		if (GetComponent<TextMesh>() != null)
		{
			GetComponent<TextMesh>().text = text;
			for (int j = 0; j < myTransform.childCount; j++)
			{
				TextMesh childMesh = myTransform.GetChild(j).GetComponent<TextMesh>();
				if (childMesh != null)
				{
					childMesh.text = text;
				}
			}
		}
	}
}
