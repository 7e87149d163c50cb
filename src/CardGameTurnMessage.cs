using System.Collections;
using UnityEngine;

/// <summary>
/// Shared text and backdrop for the turn banner in the card mini-game.
/// </summary>
public class CardGameTurnMessage : PseudoSingleton<CardGameTurnMessage>
{
	public FText text;
	public RectTransform bg;

	/// <summary>
	/// Shows the banner with the message for one second, then hides it again.
	/// </summary>
	public IEnumerator ShowMessageCoroutine(string message)
	{
		text.text = message;
		text.originalText = "";
		bg.gameObject.SetActive(true);
		text.gameObject.SetActive(true);
		text.ApplyText(true);
		yield return gameTime.WaitForSeconds(1f);
		text.gameObject.SetActive(false);
		bg.gameObject.SetActive(false);
	}
}
