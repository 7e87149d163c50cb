using System.Collections;
using UnityEngine;

/// <summary>
/// Types the dialogue box's text. writeText shows one text with the typing effect, then waits for
/// a confirm press; a press while typing shows the whole text at once. A press counts only after
/// the button was released (hasReleasedButton), so one press never skips two texts.
/// </summary>
public class DialogueWriter : MonoBehaviour
{
	public FText dialogueText;
	[HideInInspector]
	public bool hasReleasedButton;
	/// <summary>
	/// Set for texts shown inside the terminal, whose own buttons take the confirm press: the text
	/// is typed and no press is waited for.
	/// </summary>
	[HideInInspector]
	public bool terminalDialogue;
	private float typingTime = -1f;

	/// <summary>
	/// Erases the text in the box.
	/// </summary>
	public void ApagarTudo()
	{
		StopAllCoroutines();
		dialogueText.text = "";
		dialogueText.originalText = "";
		dialogueText.RemoveEveryChild();
	}

	public IEnumerator writeText(string text, bool instant)
	{
		// The inspector's time per character, kept before a skip sets it to zero.
		if (typingTime < 0f)
		{
			typingTime = dialogueText.timeBetweenChars;
		}
		dialogueText.timeBetweenChars = instant ? 0f : typingTime;
		dialogueText.text = text;
		dialogueText.originalText = "";
		dialogueText.ApplyText(true);
		float typingEnd = Time.unscaledTime + text.Length * dialogueText.timeBetweenChars;
		while (Time.unscaledTime < typingEnd && !Pressed())
		{
			yield return null;
		}
		if (Time.unscaledTime < typingEnd)
		{
			dialogueText.timeBetweenChars = 0f;
			dialogueText.ApplyText(true);
		}
		if (terminalDialogue)
		{
			yield break;
		}
		while (!Pressed())
		{
			yield return null;
		}
	}

	private bool Pressed()
	{
		if (!PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).PositiveInterfaceButton())
		{
			hasReleasedButton = true;
			return false;
		}
		if (!hasReleasedButton)
		{
			return false;
		}
		hasReleasedButton = false;
		return true;
	}
}
